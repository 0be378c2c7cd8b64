/*
 * Appends timestamped error entries to error.log in a TorreNo folder under the user's local
 * application data; each entry is the message followed by the exception's full text. The folder is
 * created first, and any failure while writing is swallowed.
 */
namespace TorreNo
{
    using System;
    using System.IO;

    public static class UpdateLogger
    {
        public static string LogFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorreNo", "error.log");

        public static void LogError(string message, Exception exception)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath)!);
                File.AppendAllText(LogFilePath, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}{Environment.NewLine}{exception}{Environment.NewLine}");
            }
            catch
            {
                // Logging must never take the program down.
            }
        }
    }
}
