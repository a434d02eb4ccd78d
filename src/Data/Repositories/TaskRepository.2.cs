/*
 * Caches tasks in the local tasks table. Save upserts a whole row by Id, GetByWorkspace returns a
 * workspace's tasks latest update first, and MergeServerTasks reconciles the cache with a server
 * list through Save and Delete while leaving protected ids alone. Booleans are stored as 1 or 0,
 * dates as round-trip "O" text, and absent optional values as empty text, which MapTask and
 * ParseOptionalDate turn back into typed values.
 */
using HabitTrack.Desktop.Models;
using System.Data;

namespace HabitTrack.Desktop.Data.Repositories;

public class TaskRepository
{
    private readonly DatabaseConnection _db;

    public TaskRepository(DatabaseConnection? db = null)
    {
        _db = db ?? DatabaseConnection.Instance;
    }

    public void Save(TaskItem task)
    {
        // INSERT OR REPLACE swaps in the complete row, so every column is rewritten from the given
        // task.
        _db.Execute(@"
                INSERT OR REPLACE INTO tasks
                (Id, WorkspaceId, Title, Description, Priority, Completed, CreatedAt, UpdatedAt, DueDate, CompletedAt, ContainerId)
                VALUES (@id, @workspaceId, @title, @description, @priority, @completed, @createdAt, @updatedAt, @dueDate, @completedAt, @containerId)",
            new
            {
                id = task.Id,
                workspaceId = task.WorkspaceId,
                title = task.Title,
                description = task.Description ?? "",
                priority = task.Priority.ToString(),
                completed = task.Completed ? 1 : 0,
                createdAt = task.CreatedAt.ToString("O"),
                updatedAt = task.UpdatedAt.ToString("O"),
                dueDate = task.DueDate?.ToString("O") ?? "",
                completedAt = task.CompletedAt?.ToString("O") ?? "",
                containerId = task.ContainerId
            });
    }

    public List<TaskItem> GetByWorkspace(string workspaceId)
    {
        return _db.Query(
            "SELECT * FROM tasks WHERE WorkspaceId = @workspaceId ORDER BY UpdatedAt DESC",
            row => MapTask(row),
            new { workspaceId });
    }

    public void Delete(string taskId)
    {
        _db.Execute(
            "DELETE FROM tasks WHERE Id = @id",
            new { id = taskId });
    }

    /// <summary>
    /// Refleja en local el estado del servidor para un área de trabajo: los
    /// elementos que ya no existen en remoto se eliminan, y los protegidos
    /// (operaciones pendientes de sincronizar) se respetan.
    /// </summary>
    public void MergeServerTasks(
        string workspaceId,
        List<TaskItem> serverTasks,
        HashSet<string> protectedIds)
    {
        var serverIds = new HashSet<string>();
        foreach (var task in serverTasks)
        {
            serverIds.Add(task.Id);
            // A protected task keeps its local row even when the server sends a version of it.
            if (!protectedIds.Contains(task.Id))
            {
                Save(task);
            }
        }

        // Runs after the saves, so the local list already holds the server's rows.
        foreach (var local in GetByWorkspace(workspaceId))
        {
            // Only ids that parse as numbers count as server tasks; e.g. server ids {5, 7}, local
            // {5, 6, a non-numeric id}, nothing protected: 5 and 7 are saved, 6 is deleted and the
            // non-numeric one stays.
            if (local.ExistsOnServer && !serverIds.Contains(local.Id) && !protectedIds.Contains(local.Id))
            {
                Delete(local.Id);
            }
        }
    }

    /// <summary>
    /// Priority text that is no TaskPriority name falls back to Media; a NULL ContainerId becomes
    /// null.
    /// </summary>
    private static TaskItem MapTask(IDataRecord row)
    {
        return new TaskItem
        {
            Id = row["Id"].ToString() ?? "",
            WorkspaceId = row["WorkspaceId"].ToString() ?? "",
            ContainerId = row["ContainerId"] is DBNull ? null : Convert.ToInt64(row["ContainerId"]),
            Title = row["Title"].ToString() ?? "",
            Description = row["Description"].ToString(),
            Priority = Enum.TryParse<TaskPriority>(row["Priority"].ToString(), out var p) 
                ? p 
                : TaskPriority.Media,
            Completed = Convert.ToInt32(row["Completed"]) == 1,
            CreatedAt = DateTime.Parse(row["CreatedAt"].ToString()!),
            UpdatedAt = DateTime.Parse(row["UpdatedAt"].ToString()!),
            DueDate = ParseOptionalDate(row["DueDate"]),
            CompletedAt = ParseOptionalDate(row["CompletedAt"])
        };
    }

    private static DateTime? ParseOptionalDate(object value)
    {
        var str = value as string;
        // NULL (DBNull, which is not a string) and empty text both map to null.
        return string.IsNullOrEmpty(str) ? null : DateTime.Parse(str);
    }
}
