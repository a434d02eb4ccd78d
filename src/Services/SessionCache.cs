using System.Collections.Generic;
using System.IO;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Services;

// Guarda quién está logueado y en qué workspaces, para poder abrir la app
// aunque no haya internet en ese momento.
// El JSON de la sesión no contiene secretos: los tokens viven en TokenStorage.
public static class SessionCache
{
    /// <summary>
    /// Only user, workspaces and last workspace are stored here, never tokens.
    /// </summary>
    public class Snapshot
    {
        public User User { get; set; } = new();
        public List<Workspace> Workspaces { get; set; } = [];
        public string? LastWorkspaceId { get; set; }
    }

    private static string StorageFile => Path.Combine(Config.DataDirectory, "session.json");

    public static void Save(Snapshot snapshot)
    {
        // Failing to write the cache is logged and ignored; the app keeps running and simply has
        // no offline session next time.
        try
        {
            Directory.CreateDirectory(Config.DataDirectory);
            File.WriteAllText(StorageFile, JsonConvert.SerializeObject(snapshot));
        }
        catch (System.Exception ex)
        {
            Logger.Error("Error al guardar la sesión", ex);
        }
    }

    public static Snapshot? Load()
    {
        try
        {
            if (!File.Exists(StorageFile)) return null;
            // Invalid or empty JSON yields null, same as a missing file, so callers treat it as no
            // session.
            return JsonConvert.DeserializeObject<Snapshot>(File.ReadAllText(StorageFile));
        }
        catch (System.Exception ex)
        {
            Logger.Error("Error al leer la sesión guardada", ex);
            return null;
        }
    }

    public static void Clear()
    {
        try
        {
            // Deleting a missing file does not throw, so Clear can run even when nothing was
            // saved.
            File.Delete(StorageFile);
        }
        catch (System.Exception ex)
        {
            Logger.Error("Error al eliminar la sesión guardada", ex);
        }
    }
}
