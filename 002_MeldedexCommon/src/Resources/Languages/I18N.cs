using Meldedex.Common.Helpers;
using System.Resources;

namespace Meldedex.Common.Resources.Languages
{
    /// <summary>
    /// This class provides programmatic friendly methods/approaches to I18N(Internationalization).
    /// </summary>
    public static class I18N
    {
        private static ResourceManager _lang;

        public static ResourceManager Lang
        {
            get
            {
                // Re-reads LangMgr.Lang on every access, so a language switch in LangMgr takes
                // effect on the next lookup without resetting this cache.
                if (_lang == null || !ReferenceEquals(_lang, LangMgr.Lang))
                {
                    _lang = LangMgr.Lang;
                }
                return _lang;
            }
        }

        /// <summary>
        /// Resource localized message
        /// </summary>
        /// <param name="key">the message key</param>
        /// <returns>localized message in the current language, or an empty string if the key is null or not found</returns>
        public static string LocalString(string key)
        {
            if (key == null)
                return string.Empty;

            // A null Lang or a missing key both yield an empty string, never null.
            return Lang?.GetString(key) ?? string.Empty;
        }

        public static string FormattedString(string key, object arg0)
        {
            // A missing key formats an empty string, so the arguments are silently dropped rather
            // than throwing.
            return string.Format(LocalString(key), arg0);
        }
        public static string FormattedString(string key, object arg0, object arg1)
        {
            return string.Format(LocalString(key), arg0, arg1);
        }
    }
}
