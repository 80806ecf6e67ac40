/*
 * Provides one lazily created shared instance that hands the given ProcessStartInfo to
 * Process.Start, returning the started Process or null when no new process was started.
 */
using System.Diagnostics;

namespace Meldedex.App.WPF.Services.ExternalProcesses
{
    public class ExternalProcessesService : IExternalProcessesService
    {
        private static IExternalProcessesService _instance;

        private ExternalProcessesService() { }

        public static IExternalProcessesService Instance
        {
            get
            {
                _instance ??= new ExternalProcessesService();
                return _instance;
            }
        }

        public Process? Start(ProcessStartInfo startInfo)
        {
            return Process.Start(startInfo);
        }
    }
}
