/*
 * Selects and caches one ResourceManager of localized strings for the whole application. The first
 * read of Lang or CurrentCultureName builds it from the thread's current culture, and
 * ChangeLanguage replaces it on request. Both paths use a culture only if a matching resource
 * class exists, falling back to the assembly's neutral resources language, and only ChangeLanguage
 * raises LanguageChanged.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Meldedex.Common.Helpers
{
	public class LangMgr
	{
		public static event EventHandler LanguageChanged;

		/// <summary>
		/// Stays null until the first read of Lang or CurrentCultureName; ChangeLanguage overwrites
		/// it.
		/// </summary>
		private static ResourceManager	_lang;

		/// <summary>
		/// An empty value marks the culture as not yet resolved.
		/// </summary>
		private static string			_currentCultureName = String.Empty;

		public static ResourceManager Lang
		{
			get
			{
				if ( _lang == null )
				{
					_lang = GetResourceManagerForCurrentCulture();
				}
				return _lang;
			}
		}         

		public static string CurrentCultureName
		{
			get
			{
				// Building the resource manager also sets the culture name. It also replaces the
				// cached manager.
				if ( _currentCultureName == String.Empty )
				{
					_lang = GetResourceManagerForCurrentCulture();
				}
				return LangMgr._currentCultureName;
			}
			set
			{
				_currentCultureName = value;
			}
		}

		private static ResourceManager GetResourceManagerForCurrentCulture()
		{
			// Reads the field, not the property: the invariant culture's name is empty, and reading
			// the property while it is empty would build the manager again.
			_currentCultureName = CultureInfo.CurrentCulture.Name;
			if ( !CheckCultureFileExists( _currentCultureName ) )
			{
				_currentCultureName = GetDefaultCultureInfoName();
			}

			// For example, "de-DE" becomes the base name
			// Meldedex.Common.Resources.Languages.de_DE.
			string resourceFileName    = $"Meldedex.Common.Resources.Languages.{_currentCultureName.Replace( "-", "_" )}";
			return new ResourceManager( resourceFileName, typeof(Resources.Languages.en_US).Assembly );
		}

		private static string GetDefaultCultureInfoName()
		{
			Assembly assembly                  = Assembly.GetExecutingAssembly();

			var attributes                     = assembly.GetCustomAttributes( typeof(NeutralResourcesLanguageAttribute), false );
			// The executing assembly must declare a NeutralResourcesLanguageAttribute, whose
			// culture name is the fallback.
			NeutralResourcesLanguageAttribute neutralLanguage  = (NeutralResourcesLanguageAttribute) attributes[0];

			return neutralLanguage.CultureName;
		}

		private static bool CheckCultureFileExists( string cultureName )
		{
			string resourceClassName = cultureName.Replace( "-", "_" );
			string culture = $"Meldedex.Common.Resources.Languages.{resourceClassName}";
			// The lookup ignores case and returns null instead of throwing; an unqualified name
			// searches only the calling assembly and the core library.
			Type type = Type.GetType( culture, false, true );
			return type != null;
		}

		public static void ChangeLanguage( string cultureName )
		{
			// Reading CurrentCultureName may first build the default manager; an unchanged name
			// skips the rebuild and the event.
			if ( !Equals( CurrentCultureName, cultureName ) )
			{
				CurrentCultureName = cultureName;
				if ( !CheckCultureFileExists( CurrentCultureName ) )
				{
					CurrentCultureName = GetDefaultCultureInfoName();
				}

				string resourceFileName = $"Meldedex.Common.Resources.Languages.{CurrentCultureName.Replace( "-", "_" )}";
				_lang = new ResourceManager( resourceFileName, typeof(Resources.Languages.en_US).Assembly );

				// The event is static, so the sender is null.
				LanguageChanged?.Invoke( null, EventArgs.Empty );
			}
		}
	}
}
