/*
 * Local task model mirrored by the tasks table, with read-only properties derived for the UI.
 */
namespace HabitTrack.Desktop.Models;

public class TaskItem
{
    /// <summary>
    /// Numeric text for tasks taken from the server, which is what ExistsOnServer tests with
    /// long.TryParse.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    public string WorkspaceId { get; set; } = string.Empty;
    public long? ContainerId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public TaskPriority Priority { get; set; } = TaskPriority.Media;
    public bool Completed { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public DateTime? CompletedAt { get; set; }
    public DateTime? DueDate { get; set; }
    
    // Campos calculados para la UI
    public bool ExistsOnServer => long.TryParse(Id, out _);
    
    /// <summary>
    /// Both CanBeCompleted and CanBeDeleted are true only while the task is pending.
    /// </summary>
    public bool CanBeCompleted => !Completed;
    
    public bool CanBeDeleted => !Completed;
    
    public string StatusText => Completed ? "Completada" : "Pendiente";
}
