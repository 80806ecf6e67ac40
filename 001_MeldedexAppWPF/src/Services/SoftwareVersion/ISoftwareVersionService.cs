namespace Meldedex.App.WPF.Services.SoftwareVersion
{
    public interface ISoftwareVersionService
    {
        /// <summary>
        /// Get's a release's version number using the format of
        /// the string created using the pipline file.
        /// </summary>
        /// <returns>String</returns>
        public string GetSoftwareVersion();
    }
}
