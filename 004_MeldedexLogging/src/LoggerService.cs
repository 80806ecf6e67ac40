/*
 * Provides a static Serilog-backed logger that writes to the console and to one timestamped file
 * per Initialize call. Initialize must run first: it creates the directory, prunes the oldest
 * *.log files and builds the shared logger. Until then every Log method throws through the Logger
 * getter. Each message is prefixed with the managed thread id and the calling type and method,
 * which FormatMsg finds by walking a fixed number of stack frames. Exceptions are logged field by
 * field, first the outer exception and then each inner one.
 */
using Serilog.Core;
using Serilog.Events;
using System.Diagnostics;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Serilog;
using System.Linq;

namespace Meldedex.Logging;

public static class LoggerService
{
    internal static Serilog.ILogger Logger 
    {
        get
        {
            if (_logger is null)
            {
                throw new InvalidOperationException("LoggerService must be initialized.");
            }
            return _logger;
        }
        // The internal setter replaces the logger directly, skipping the directory, pruning and
        // sink setup in Initialize.
        set 
        {
            _logger = value;
        }
    }

    private static Serilog.ILogger _logger;
    
    public static void Initialize(
        LogEventLevel minLogLevel, string? logFileDirectoryPath, int fileSizeLimit, int retainedFileCount)
    {
        if (logFileDirectoryPath == null)
        {
            throw new ArgumentNullException(nameof(logFileDirectoryPath));
        }
        
        if (!Directory.Exists(logFileDirectoryPath))
        {
            Directory.CreateDirectory(logFileDirectoryPath);
        }

        // Pruning runs before the new file exists, so it counts only files left by earlier runs.
        DeleteOldLogFiles(logFileDirectoryPath, retainedFileCount);

        // The yyyyMMdd-HHmmss prefix makes names sort by start time, but two initializations
        // within the same second produce the same file name.
        var datetimeString = $"{DateTime.Now:yyyyMMdd-HHmmss}";
        var logName = $"{datetimeString}-fenomflo.log";
        var logFilePath = Path.Combine(logFileDirectoryPath, logName);
        // MinimumLevel applies to the whole logger, so the console sink's Verbose restriction
        // still passes only minLogLevel and above.
        _logger = new LoggerConfiguration()
            .MinimumLevel.Is(minLogLevel)
            .WriteTo.Console(restrictedToMinimumLevel: LogEventLevel.Verbose, outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
            .WriteTo.File(logFilePath,
                restrictedToMinimumLevel: minLogLevel, 
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: fileSizeLimit,
                rollOnFileSizeLimit: false, shared: false,
                retainedFileCountLimit: retainedFileCount)
            .CreateLogger();

        LogInfo($"LoggerService initialized with min-level: {minLogLevel}, " +
            $"log path: {logFilePath}, file size limit: {fileSizeLimit}, " +
            $"retained file count: {retainedFileCount}.");
    }

    public static void LogDebug(string message) => Logger.Debug(FormatMsg(message));

    public static void LogInfo(string message) => Logger.Information(FormatMsg(message));

    public static void LogWarning(string message) => Logger.Warning(FormatMsg(message));

    public static void LogFatal(string message) => Logger.Fatal(FormatMsg(message));
    public static void LogError(string message) => Logger.Error(FormatMsg(message));

    /// <summary>
    /// Each field becomes its own Error event rather than one combined entry.
    /// </summary>
    public static void LogError(Exception ex)
    {
        LogException(ex);
        LogInnerExceptions(ex.InnerException);
    }

    private static void DeleteOldLogFiles(string logDirectory, int maxLogFiles)
    {
        try
        {
            var dirInfo = new DirectoryInfo(logDirectory);
            // Sorting newest first means Skip keeps the newest entries. For example, with 7 files
            // and maxLogFiles 5, the two oldest are deleted.
            var logFiles = dirInfo.GetFiles("*.log")
                .OrderByDescending(f => f.CreationTime)
                .ToList();

            // A zero limit deletes every file. A negative limit does the same, because Skip with a
            // negative count returns the whole list.
            if (logFiles.Count > maxLogFiles)
            {
                var filesToDelete = logFiles.Skip(maxLogFiles);
                foreach (var file in filesToDelete)
                {
                    file.Delete();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private static void LogException(Exception ex)
    {
        // Log the main exception
        Logger.Error(FormatMsg($"Error Message: {ex.Message}", 4));
        Logger.Error(FormatMsg($"Error Source: {ex.Source}", 4));
        Logger.Error(FormatMsg($"Error Stack Trace: {ex.StackTrace?.Trim()}", 4));

        if (ex.TargetSite != null)
        {
            Logger.Error(FormatMsg($"Error Method: {ex.TargetSite.Name}", 4));
        }

        // Log the exception data if any
        foreach (var key in ex.Data.Keys)
        {
            Logger.Error(FormatMsg($"Error Data: {key} = {ex.Data[key]}", 4));
        }
    }

    private static void LogInnerExceptions(Exception? innerEx)
    {
        // Loop through inner exceptions
        while (innerEx != null)
        {
            Logger.Error(FormatMsg($"Inner Exception Error Message: {innerEx.Message}", 4));
            Logger.Error(FormatMsg($"Inner Exception Error Source: {innerEx.Source}", 4));
            Logger.Error(FormatMsg($"Inner Exception Error Stack Trace: {innerEx.StackTrace?.Trim()}", 4));

            if (innerEx.TargetSite != null)
            {
                Logger.Error(FormatMsg($"Inner Exception Error Method: {innerEx.TargetSite.Name}", 4));
            }

            // Log the exception data if any
            foreach (var key in innerEx.Data.Keys)
            {
                Logger.Error(FormatMsg($"Inner Exception Data: {key} = {innerEx.Data[key]}", 4));
            }

            innerEx = innerEx.InnerException;
        }
    }

    private static string GetCaller(int frame)
    {
        // Frame 3 skips GetCaller, FormatMsg and the public Log method, so it names whoever called
        // LogInfo and the like. The exception helpers sit one frame deeper and pass 4.
        var stackFrame = new StackFrame(frame);
        var callerMethod = stackFrame.GetMethod();
        // If no method is found, the null-conditional parts concatenate as empty strings and the
        // caller reads as "::".
        return callerMethod?.DeclaringType?.Name + "::" + callerMethod?.Name;
    }

    private static string FormatMsg(string msg, int callerFrame = 3)
    {
        var threadId = Thread.CurrentThread.ManagedThreadId;
        var caller = GetCaller(callerFrame);
        // For example, a call from Program.Main on thread 1 with message "hello" gives "[Thread:1]
        // [Program::Main] hello".
        return string.Format("[Thread:{0}] [{1}] {2}", threadId, caller, msg);
    }
}
