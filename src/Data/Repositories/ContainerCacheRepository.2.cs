/*
 * Keeps one JSON snapshot of a workspace's container list in the settings table, under the key Key
 * builds from the workspace id. Save overwrites it with INSERT OR REPLACE and Load deserializes it
 * back. Both log and swallow any exception, so a read failure, a missing key and a stored JSON
 * null all yield an empty list.
 */
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Data.Repositories;

/// <summary>
/// Caché local de la estructura de contenedores de un área de trabajo, para
/// poder editar los catálogos y los formularios sin conexión.
/// </summary>
public class ContainerCacheRepository
{
    private readonly DatabaseConnection _db;

    public ContainerCacheRepository(DatabaseConnection? db = null)
    {
        _db = db ?? DatabaseConnection.Instance;
    }

    private static string Key(string workspaceId) => "containers:" + workspaceId;

    public void Save(string workspaceId, List<Container> containers)
    {
        try
        {
            _db.Execute(
                "INSERT OR REPLACE INTO settings (key, value) VALUES (@key, @value)",
                new { key = Key(workspaceId), value = JsonConvert.SerializeObject(containers) });
        }
        catch (Exception ex)
        {
            Logger.Error("Error al guardar rutas en caché", ex);
        }
    }

    public List<Container> Load(string workspaceId)
    {
        try
        {
            var json = _db.ExecuteScalar(
                "SELECT value FROM settings WHERE key = @key",
                new { key = Key(workspaceId) }) as string;

            // No row for the key gives null here, which falls through to the empty list.
            if (json != null)
            {
                return JsonConvert.DeserializeObject<List<Container>>(json)
                    ?? new List<Container>();
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Error al leer rutas de caché", ex);
        }

        return new List<Container>();
    }
}
