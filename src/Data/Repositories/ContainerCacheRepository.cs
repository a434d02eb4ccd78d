/*
 * Caches lists of containers and workspace members as JSON text in the settings key/value table.
 * Each workspace has one row per kind, keyed "containers:{id}" or "members:{id}". Saving replaces
 * the whole row. Loading returns an empty list when the row is missing, the JSON is null or
 * reading fails. Errors are logged, not thrown, so callers always get a list.
 */
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Data.Repositories;

/// <summary>
/// Caché local de contenedores y de miembros por grupo, para que el
/// selector de contenedor y el de asignable tengan datos sin red.
/// </summary>
public class ContainerCacheRepository
{
    private readonly DatabaseConnection _db;

    public ContainerCacheRepository(DatabaseConnection? db = null)
    {
        _db = db ?? DatabaseConnection.Instance;
    }

    public void Save(string workspaceId, List<Container> containers) =>
        SaveList($"containers:{workspaceId}", containers);

    public List<Container> Load(string workspaceId) =>
        LoadList<Container>($"containers:{workspaceId}");

    public void SaveMembers(string workspaceId, List<WorkspaceMember> members) =>
        SaveList($"members:{workspaceId}", members);

    public List<WorkspaceMember> LoadMembers(string workspaceId) =>
        LoadList<WorkspaceMember>($"members:{workspaceId}");

    private void SaveList<T>(string key, List<T> list)
    {
        try
        {
            // INSERT OR REPLACE on the key column overwrites the previous snapshot, so the stored
            // list is always the last one saved.
            _db.Execute(
                "INSERT OR REPLACE INTO settings (key, value) VALUES (@key, @value)",
                new { key, value = JsonConvert.SerializeObject(list) });
        }
        catch (Exception ex)
        {
            Logger.Error($"Error al guardar {key} en caché", ex);
        }
    }

    private List<T> LoadList<T>(string key)
    {
        try
        {
            // A missing row yields null and fails the "is string" test. Stored JSON "null"
            // deserializes to null and becomes an empty list.
            if (_db.ExecuteScalar("SELECT value FROM settings WHERE key = @key", new { key }) is string json)
                return JsonConvert.DeserializeObject<List<T>>(json) ?? [];
        }
        catch (Exception ex)
        {
            Logger.Error($"Error al leer {key} de caché", ex);
        }
        return [];
    }
}
