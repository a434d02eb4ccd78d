/*
 * Persists the access and refresh tokens in one file encrypted with Windows DPAPI under the
 * current user scope. SaveTokens joins both tokens and an assumed expiry into a pipe-separated
 * string, encrypts it and overwrites the file. LoadTokens reverses this and returns null when the
 * file is absent, has the wrong shape or cannot be decrypted. ClearTokens deletes the file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Services;

// Guarda los tokens cifrados con DPAPI (la clave es de este usuario de Windows).
public static class TokenStorage
{
    private static string StorageFile => Path.Combine(Config.DataDirectory, "tokens.dat");

    public static void SaveTokens(string accessToken, string refreshToken)
    {
        // Vencimiento asumido del access token: 15 minutos.
        var expiry = DateTime.UtcNow.AddSeconds(Config.AccessTokenLifetimeSeconds);
        // The expiry uses the round-trip "O" format so DateTime.Parse can read it back on load.
        var payload = $"{accessToken}|{refreshToken}|{expiry:O}";
        var protectedBytes = ProtectedData.Protect(
            Encoding.UTF8.GetBytes(payload), null, DataProtectionScope.CurrentUser);

        Directory.CreateDirectory(Config.DataDirectory);
        File.WriteAllBytes(StorageFile, protectedBytes);
    }

    public static TokenPair? LoadTokens()
    {
        try
        {
            if (!File.Exists(StorageFile)) return null;

            var bytes = ProtectedData.Unprotect(File.ReadAllBytes(StorageFile), null, DataProtectionScope.CurrentUser);
            var parts = Encoding.UTF8.GetString(bytes).Split('|');
            // Loading expects exactly three pipe-separated parts. Any other count, such as a token
            // that itself contains a pipe, yields null rather than a partial pair.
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
            Logger.Error("Error al cargar tokens", ex);
            return null;
        }
    }

    public static void ClearTokens()
    {
        try
        {
            File.Delete(StorageFile);
        }
        catch (Exception ex)
        {
            Logger.Error("Error al eliminar tokens", ex);
        }
    }

    public class TokenPair
    {
        public string AccessToken { get; set; } = string.Empty;
        public string RefreshToken { get; set; } = string.Empty;
        public DateTime AccessTokenExpiry { get; set; }
    }
}
