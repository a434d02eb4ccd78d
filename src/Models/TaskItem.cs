namespace HabitTrack.Desktop.Models;

/// <summary>
/// Representa una tarea local creada offline
/// </summary>
public class TaskItem
{
    /// <summary>
    /// Offline-created tasks use a "local-..." Id; once synced the Id is numeric, which is what
    /// ExistsOnServer tests.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    public string WorkspaceId { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public TaskPriority Priority { get; set; } = TaskPriority.Media;
    public bool Completed { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public DateTime? DueDate { get; set; }
    public DateTime? CompletedAt { get; set; }
    public long? ContainerId { get; set; }
    public string? AssigneeId { get; set; }

    /// <summary>
    /// True si la tarea vino del servidor (su Id es numérico). Las tareas
    /// creadas offline tienen Id con formato "local-...".
    /// </summary>
    public bool ExistsOnServer => long.TryParse(Id, out _);

    /// <summary>
    /// Only pending tasks can be completed or deleted; a completed task offers neither action.
    /// </summary>
    public bool CanBeCompleted => !Completed;

    public bool CanBeDeleted => !Completed;

    /// <summary>
    /// True si la fecha de vencimiento trae una hora (no es el día entero).
    /// </summary>
    public bool HasDueTime => DueDate is { } due && !IsWithoutTime(due);

    /// <summary>
    /// Evaluated against the current clock on every read, so the value can change while the task
    /// sits unchanged.
    /// </summary>
    public bool IsOverdue => IsOverdueAt(DateTime.Now);

    /// <summary>
    /// Due today or tomorrow but not yet overdue. A task overdue by the hour today counts as
    /// overdue, not due soon.
    /// </summary>
    public bool IsDueSoon => !Completed && DueDate.HasValue && !IsOverdue &&
                             DueDate.Value.Date <= DateTime.Today.AddDays(1);

    /// <summary>
    /// Pendiente con vencimiento pasado. Con una fecha sin hora
    /// vale el día de vencimiento entero; con hora, el instante exacto.
    /// </summary>
    public bool IsOverdueAt(DateTime now) =>
        !Completed && DueDate is { } due &&
        (HasDueTime ? now > due : due.Date < now.Date);

    /// <summary>
    /// Fecha de vencimiento como texto; con hora si la tarea la trae.
    /// </summary>
    public string DueDateText => DueDate?.ToString(HasDueTime ? "dd/MM/yyyy HH:mm" : "dd/MM/yyyy") ?? "";

    /// <summary>
    /// 00:00 and 23:59 both mean "whole day". So a due time really set to midnight or 23:59 is
    /// treated as date-only and shown without an hour.
    /// </summary>
    private static bool IsWithoutTime(DateTime due) =>
        (due.Hour == 0 && due.Minute == 0) || (due.Hour == 23 && due.Minute == 59);

    public string StatusText
    {
        get
        {
            // Completed wins over overdue, so a finished task is never shown as late.
            if (Completed) return "Completada";
            if (IsOverdue) return "Atrasada";
            return "Pendiente";
        }
    }
}

/// <summary>
/// Progreso de tareas completadas sobre el total
/// </summary>
public record TaskProgress(
    int Completed,
    int Total)
{
    /// <summary>
    /// Porcentaje redondeado
    /// </summary>
    public int Percent => Total == 0
        ? 0
        : (int)Math.Round(Completed * 100.0 / Total);

    /// <summary>
    /// With no tasks the text avoids "0 de 0 (0%)". Example: 2 of 3 gives "2 de 3 tareas
    /// completadas (67%)".
    /// </summary>
    public override string ToString() => Total == 0
        ? "Todavía no tiene tareas"
        : $"{Completed} de {Total} tareas completadas ({Percent}%)";
}
