/*
 * Reads logging settings once, in the static constructor, from a subkey of HKEY_LOCAL_MACHINE. It
 * stores the minimum level, the log folder, the file size limit and the retained file count in
 * read-only fields. Each value falls back to its own default when it is absent, of the wrong type
 * or cannot be read.
 */
using Microsoft.Win32;
using Serilog.Events;
using System;
using System.IO;

namespace Meldedex.App.WPF.Utils
{
    public static class LogSettingsUtility
    {
        private const string RegistryKeyPath = @"Software\RENRILIO Diagnostics\Meldedex Flo";
        private const string RegistryValueNameLogLevel = "LogLevel";
        private const string RegistryValueNameLogFilePath = "LogFilePath";
        private const string RegistryValueNameFileSizeLimit = "FileSizeLimit";
        private const string RegistryValueNameRetainedFileCount = "RetainedFileCount";

        public static readonly LogEventLevel LogLevel;
        public static readonly string LogFilePath;
        public static readonly int FileSizeLimit;
        public static readonly int RetainedFileCount;

        static LogSettingsUtility()
        {
            // Get values from the registry or use defaults
            LogLevel = GetRegistryValue(RegistryValueNameLogLevel, LogEventLevel.Information);
            LogFilePath = GetRegistryValue(RegistryValueNameLogFilePath, GetDefaultLogFilePath());
            // A registry DWORD is returned as an int, so it matches T = int directly. A value
            // stored as a string does not match and falls back to the default.
            FileSizeLimit = GetRegistryValue(RegistryValueNameFileSizeLimit, 10000000); // 10MB default
            RetainedFileCount = GetRegistryValue(RegistryValueNameRetainedFileCount, 30); // 30 files default
        }

        private static T GetRegistryValue<T>(string valueName, T defaultValue)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
                {
                    if (key != null)
                    {
                        object value = key.GetValue(valueName);
                        // A value already of type T is returned as it is. For an enum T, a string
                        // such as "warning" is parsed without regard to case.
                        if (value != null && value is T typedValue)
                        {
                            return typedValue;
                        }
                        else if (typeof(T).IsEnum && Enum.TryParse(typeof(T), value?.ToString(), true, out object result))
                        {
                            return (T)result;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when the key is missing, when the value fails both checks, or when opening
            // or reading throws, because every exception is caught and ignored.
            return defaultValue;
        }

        private static string GetDefaultLogFilePath()
        {
            // The default folder is Logs, nested two folders deep under the machine-wide common
            // application data folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RENRILIO Diagnostics", "Meldedex Flo", "Logs");
        }
    }
}
