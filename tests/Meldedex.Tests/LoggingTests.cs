/*
 * Tests LoggerService's static logger by using reflection to clear the private _logger, which
 * mimics an uninitialized service. The finally block restores the logger afterwards, because other
 * tests share it.
 */
using Meldedex.Logging;
using Serilog.Events;

namespace Meldedex.Tests;

public class LoggingTests
{
    [Fact]
    public void LoggerService_ThrowsBeforeInitializeAndKeepsRetainedFiles()
    {
        var field = typeof(LoggerService).GetField("_logger", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;
        var previous = field.GetValue(null);
        field.SetValue(null, null);
        var folder = Directory.CreateTempSubdirectory("meldedex-logs").FullName;
        try
        {
            Assert.Throws<InvalidOperationException>(() => LoggerService.LogInfo("too early"));

            // The five old logs get creation times from five days ago down to one day ago.
            for (var i = 0; i < 5; i++)
            {
                var old = Path.Combine(folder, $"old{i}.log");
                File.WriteAllText(old, "old");
                File.SetCreationTime(old, DateTime.Now.AddDays(-5 + i));
            }

            // With the last argument 2, the run leaves three .log files: the new one ending in
            // "-fenomflo.log" plus two of the old ones.
            LoggerService.Initialize(LogEventLevel.Information, folder, 100000, 2);
            LoggerService.LogInfo("hello");

            var logs = Directory.GetFiles(folder, "*.log");
            Assert.Equal(3, logs.Length);
            Assert.Contains(logs, f => f.EndsWith("-fenomflo.log"));
        }
        finally
        {
            field.SetValue(null, previous);
            Directory.Delete(folder, true);
        }
    }
}
