/*
 * Gives out one lazily created instance that reports the file version resource of the executing
 * assembly.
 */
namespace Meldedex.App.WPF.Services.SoftwareVersion;

using System.Diagnostics;
using System.Reflection;

public class SoftwareVersionService : ISoftwareVersionService
{
    private static SoftwareVersionService? _instance;

    private SoftwareVersionService()
    {
    }

    public static ISoftwareVersionService Instance
    {
        get
        {
            // The instance is created on first access. No lock is taken, so simultaneous first
            // calls could each construct one.
            _instance ??= new SoftwareVersionService();

            return _instance;
        }
    }

    /// <summary>
    /// Returns the Software Version associated with this Assembly
    /// </summary>
    /// <returns></returns>
    public string GetSoftwareVersion()
    {
        var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        // The null-forgiving operator assumes the assembly has a file version resource.
        return versionInfo.FileVersion!;
    }
}
