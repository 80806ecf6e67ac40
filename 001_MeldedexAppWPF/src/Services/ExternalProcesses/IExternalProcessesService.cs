/*
 * Starts an operating system process from start info and returns it.
 */
using System.Diagnostics;

namespace Meldedex.App.WPF.Services.ExternalProcesses
{
    public interface IExternalProcessesService
    {
        Process Start(ProcessStartInfo startInfo);
    }
}
