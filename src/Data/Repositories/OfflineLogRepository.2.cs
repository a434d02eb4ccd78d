/*
 * Stores operations queued while offline in offline_logs and tracks their sync outcome. Save
 * inserts a row, GetPending reads a workspace's pending rows oldest first, UpdateStatus records a
 * result, and UpdatePendingEntityId rewrites the entity id in rows still pending; MapLog turns
 * each row back into an OfflineLog. Dates are written as round-trip "O" text and read back with
 * DateTime.Parse.
 */
using HabitTrack.Desktop.Models;
using System.Data;

namespace HabitTrack.Desktop.Data.Repositories;

public class OfflineLogRepository
{
    private readonly DatabaseConnection _db;

    public OfflineLogRepository(DatabaseConnection? db = null)
    {
        _db = db ?? DatabaseConnection.Instance;
    }

    public void Save(OfflineLog log)
    {
        // A plain INSERT: saving a log whose Id already exists violates the primary key and
        // throws. Null EntityId and TaskData are written as empty text.
        _db.Execute(@"
                INSERT INTO offline_logs
                (id, workspace_id, action, entity_id, task_data, created_at_local, sync_status)
                VALUES (@id, @workspaceId, @action, @entityId, @taskData, @createdAt, @status)",
            new
            {
                id = log.Id,
                workspaceId = log.WorkspaceId,
                action = log.Action,
                entityId = log.EntityId ?? "",
                taskData = log.TaskData ?? "",
                createdAt = log.CreatedAtLocal.ToString("O"),
                status = log.SyncStatus
            });
    }

    public List<OfflineLog> GetPending(string workspaceId)
    {
        // The sort compares the stored "O" text, which matches time order for timestamps written
        // with the same DateTimeKind.
        return _db.Query(
            @"
                SELECT * FROM offline_logs
                WHERE workspace_id = @workspaceId AND sync_status = 'pending'
                ORDER BY created_at_local ASC",
            row => MapLog(row),
            new { workspaceId });
    }

    public OfflineLog? GetById(string logId)
    {
        var logs = _db.Query(
            "SELECT * FROM offline_logs WHERE id = @id",
            row => MapLog(row),
            new { id = logId });
        return logs.FirstOrDefault();
    }

    public void UpdateStatus(string logId, string status, string? errorMessage = null)
    {
        // synced_at is stamped with the current UTC time on every status change, error statuses
        // included; a null message is stored as empty text.
        _db.Execute(
            @"
                UPDATE offline_logs
                SET sync_status = @status, synced_at = @syncedAt, error_message = @error
                WHERE id = @id",
            new
            {
                status,
                syncedAt = DateTime.UtcNow.ToString("O"),
                error = errorMessage ?? "",
                id = logId
            });
    }

    public void UpdatePendingEntityId(string oldEntityId, string newEntityId)
    {
        // Only pending rows change: with one pending and one synced row for entity A, replacing A
        // by B touches just the pending row.
        _db.Execute(
            @"
                UPDATE offline_logs SET entity_id = @newId
                WHERE entity_id = @oldId AND sync_status = 'pending'",
            new { newId = newEntityId, oldId = oldEntityId });
    }

    private static OfflineLog MapLog(IDataRecord row)
    {
        return new OfflineLog
        {
            Id = row["id"].ToString() ?? "",
            WorkspaceId = row["workspace_id"].ToString() ?? "",
            Action = row["action"].ToString() ?? "",
            EntityId = row["entity_id"] as string,
            TaskData = row["task_data"] as string,
            CreatedAtLocal = DateTime.Parse(row["created_at_local"].ToString()!),
            SyncStatus = row["sync_status"].ToString() ?? "pending",
            SyncedAt = string.IsNullOrEmpty(row["synced_at"] as string) 
                ? null 
                : DateTime.Parse(row["synced_at"].ToString()!),
            ErrorMessage = row["error_message"] as string
        };
    }
}
