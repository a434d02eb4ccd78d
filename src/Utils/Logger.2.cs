/*
 * Appends timestamped INFO and ERROR lines to a log file under the data directory's logs folder,
 * with one file per local date.
 */
namespace HabitTrack.Desktop.Utils
{
    public static class Logger
    {
        public static void Info(string message) => Write("INFO", message);
        /// <summary>
        /// The exception's text, including its stack trace, goes on the lines after the message.
        /// </summary>
        public static void Error(string message, Exception? ex = null) =>
            Write("ERROR", ex != null ? $"{message}\n{ex}" : message);

        private static void Write(string level, string message)
        {
            var line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] [{level}] {message}";
            try
            {
                var dir = Path.Combine(Config.DataDirectory, "logs");
                Directory.CreateDirectory(dir);
                // The folder is created if needed on every write. The file name uses the local
                // date, so writing after midnight starts a new file.
                File.AppendAllText(Path.Combine(dir, $"app-{DateTime.Now:yyyy-MM-dd}.log"), line + Environment.NewLine);
            }
            catch { /* el log nunca debe tumbar la app */ }
        }
    }
}
