/*
 * Stores TaskItem rows in the tasks table keyed by Id. Save is an upsert, GetByWorkspace lists a
 * workspace's tasks with the most recently updated first, and Delete removes one task by Id.
 * MergeServerTasks reconciles a server download with local rows through Save, GetByWorkspace and
 * Delete. Dates are stored as round-trip text, with missing optional dates stored as "". Completed
 * is stored as 0/1 and Priority as the enum name, all reversed in MapTask.
 */
using System.Data;
using HabitTrack.Desktop.Models;

namespace HabitTrack.Desktop.Data.Repositories;

/// <summary>
/// Repositorio de tareas locales
/// </summary>
public class TaskRepository
{
    private readonly DatabaseConnection _db;

    public TaskRepository(DatabaseConnection? db = null)
    {
        _db = db ?? DatabaseConnection.Instance;
    }

    /// <summary>
    /// Guarda o actualiza una tarea local
    /// </summary>
    public void Save(TaskItem task)
    {
        // INSERT OR REPLACE rewrites the whole row from the object. A null ContainerId or
        // AssigneeId becomes SQL NULL, while a missing date or description becomes "".
        _db.Execute(@"
                INSERT OR REPLACE INTO tasks
                (Id, WorkspaceId, Title, Description, Priority, Completed, CreatedAt, UpdatedAt, DueDate, CompletedAt, ContainerId, AssigneeId)
                VALUES (@id, @workspaceId, @title, @description, @priority, @completed, @createdAt, @updatedAt, @dueDate, @completedAt, @containerId, @assigneeId)",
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
                containerId = task.ContainerId,
                assigneeId = task.AssigneeId
            });
    }

    /// <summary>
    /// Obtiene todas las tareas locales de un grupo
    /// </summary>
    public List<TaskItem> GetByWorkspace(string workspaceId)
    {
        // Sorts the round-trip text of UpdatedAt, newest first.
        return _db.Query(
            "SELECT * FROM tasks WHERE WorkspaceId = @workspaceId ORDER BY UpdatedAt DESC",
            MapTask,
            new { workspaceId });
    }

    /// <summary>
    /// Elimina una tarea local
    /// </summary>
    public void Delete(string taskId)
    {
        _db.Execute("DELETE FROM tasks WHERE Id = @id", new { id = taskId });
    }

    /// <summary>
    /// Reemplaza las tareas de un grupo con las descargadas del servidor.
    /// Las tareas locales aún no sincronizadas (Id que no existe en el servidor)
    /// y las que tienen sync pendiente se conservan.
    /// </summary>
    public void MergeServerTasks(string workspaceId, List<TaskItem> serverTasks, HashSet<string> protectedIds)
    {
        // Collects every server Id, protected ones included, so the deletion pass below never
        // removes a task the server still has.
        var serverIds = new HashSet<string>();

        foreach (var task in serverTasks)
        {
            serverIds.Add(task.Id);
            // Protected tasks keep their local version, so edits waiting to sync are not
            // overwritten by server data.
            if (protectedIds.Contains(task.Id)) continue;
            Save(task);
        }

        foreach (var local in GetByWorkspace(workspaceId))
        {
            // Only tasks with numeric Ids, which came from the server, are deleted, and only when
            // missing from the download and not protected. Example: local rows "12", "15" and
            // "local-a", server returns "12", nothing protected: "15" is deleted and "local-a" is
            // kept.
            if (local.ExistsOnServer && !serverIds.Contains(local.Id) && !protectedIds.Contains(local.Id))
                Delete(local.Id);
        }
    }

    /// <summary>
    /// An empty Description reads back as "", not null. An unknown Priority text falls back to
    /// Media.
    /// </summary>
    private static TaskItem MapTask(IDataRecord row) => new()
    {
        Id = row["Id"].ToString() ?? "",
        WorkspaceId = row["WorkspaceId"].ToString() ?? "",
        ContainerId = row["ContainerId"] is DBNull ? null : Convert.ToInt64(row["ContainerId"]),
        AssigneeId = row["AssigneeId"] as string,
        Title = row["Title"].ToString() ?? "",
        Description = row["Description"].ToString(),
        Priority = Enum.TryParse<TaskPriority>(row["Priority"].ToString(), out var priority)
            ? priority
            : TaskPriority.Media,
        Completed = Convert.ToInt32(row["Completed"]) == 1,
        CreatedAt = DateTime.Parse(row["CreatedAt"].ToString()!),
        UpdatedAt = DateTime.Parse(row["UpdatedAt"].ToString()!),
        DueDate = ParseOptionalDate(row["DueDate"]),
        CompletedAt = ParseOptionalDate(row["CompletedAt"])
    };

    /// <summary>
    /// Treats both NULL and "" as no date, matching how Save writes missing dates.
    /// </summary>
    private static DateTime? ParseOptionalDate(object value) =>
        (value as string) is { Length: > 0 } date ? DateTime.Parse(date) : null;
}
