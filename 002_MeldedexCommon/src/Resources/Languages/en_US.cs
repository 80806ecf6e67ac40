namespace Meldedex.Common.Resources.Languages
{
    /// <summary>
    /// The English (en-US) language resources, read by LangMgr through a ResourceManager named after this class.
    /// </summary>
    public class en_US
    {
    }
}
