/*
 * Stores the access and refresh tokens in one file under the data directory, encrypted with
 * Windows data protection for the current user. ApiClient writes the file after login or refresh
 * and reads it back to renew an expired session. The contents are one line holding the access
 * token, refresh token and expiry, separated by pipes.
 */
using System.Security.Cryptography;
using System.Text;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Services
{
    public static class TokenStorage
    {
        /// <summary>
        /// The path is built on each use, so changing Config.DataDirectory affects the next save,
        /// load or clear.
        /// </summary>
        private static string StorageFile => Path.Combine(Config.DataDirectory, "tokens.dat");

        public class TokenPair
        {
            public string AccessToken { get; set; } = string.Empty;
            public string RefreshToken { get; set; } = string.Empty;
            public DateTime AccessTokenExpiry { get; set; }
        }

        public static void SaveTokens(string accessToken, string refreshToken)
        {
            // The expiry is the fixed lifetime from Config, counted from the moment of saving, in
            // UTC.
            var pair = new
            {
                accessToken,
                refreshToken,
                // El access token dura 15 minutos.
                expiry = DateTime.UtcNow.AddSeconds(Config.AccessTokenLifetimeSeconds)
            };

            // The round-trip format O keeps the expiry parseable. LoadTokens splits on '|', so it
            // expects exactly three parts.
            var plain = Encoding.UTF8.GetBytes($"{pair.accessToken}|{pair.refreshToken}|{pair.expiry:O}");
            Directory.CreateDirectory(Config.DataDirectory);
            // With no extra entropy and CurrentUser scope, only the same Windows user account can
            // decrypt the file.
            File.WriteAllBytes(StorageFile, ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser));
        }

        public static TokenPair? LoadTokens()
        {
            try
            {
                if (!File.Exists(StorageFile)) return null;

                var decrypted = ProtectedData.Unprotect(File.ReadAllBytes(StorageFile), null, DataProtectionScope.CurrentUser);
                var parts = Encoding.UTF8.GetString(decrypted).Split('|');
                // Any count of parts other than three is treated as having no tokens.
                if (parts.Length != 3) return null;

                return new TokenPair
                {
                    AccessToken = parts[0],
                    RefreshToken = parts[1],
                    AccessTokenExpiry = DateTime.Parse(parts[2])
                };
            }
            catch (Exception ex)
            {
                // A file that cannot be read, decrypted or parsed is logged and reported as having
                // no tokens.
                Logger.Error("Error al cargar tokens", ex);
                return null;
            }
        }

        public static void ClearTokens()
        {
            try
            {
                // Any failure to delete is logged and swallowed, so clearing never throws to the
                // caller.
                File.Delete(StorageFile);
            }
            catch (Exception ex)
            {
                Logger.Error("Error al eliminar tokens", ex);
            }
        }
    }
}
