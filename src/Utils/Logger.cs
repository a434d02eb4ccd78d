/*
 * Appends timestamped lines to a log file per day under the app's data folder. Any error while
 * writing is swallowed, so logging does not throw into the caller.
 */
using System;
using System.IO;

namespace HabitTrack.Desktop.Utils
{
    public static class Logger
    {
        public static void Info(string message) => Write("INFO", message);

        /// <summary>
        /// The exception's full text, stack trace included, follows the message on the next lines.
        /// </summary>
        public static void Error(string message, Exception? ex = null)
            => Write("ERROR", ex != null ? $"{message}\n{ex}" : message);

        private static void Write(string level, string message)
        {
            // un archivo por día
            var line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] [{level}] {message}";
            try
            {
                // The folder is created on each write if it is missing. The file name follows the
                // local date, so a new file starts after midnight.
                var folder = Path.Combine(Config.DataDirectory, "logs");
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, $"app-{DateTime.Now:yyyy-MM-dd}.log"), line + Environment.NewLine);
            }
            catch { }
        }
    }
}
