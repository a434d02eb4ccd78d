/*
 * Describes a task as the server returns it and turns it into the local TaskItem. Newtonsoft fills
 * the properties from snake_case JSON keys. ShowsInTaskList decides which remote tasks belong in
 * the plain task list. ToLocal converts one task into a local item tagged with the workspace it
 * came from.
 */
using System;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

// Tarea tal como la entrega el servidor (API_CONTRACT.md).
// Propiedades en snake_case para que Newtonsoft las mapee directo desde el JSON.
public class RemoteTask
{
    [JsonProperty("id")] public long Id { get; set; }
    [JsonProperty("title")] public string Title { get; set; } = string.Empty;
    [JsonProperty("description")] public string? Description { get; set; }
    [JsonProperty("type")] public string Type { get; set; } = "task";
    [JsonProperty("status")] public string Status { get; set; } = "pending";
    [JsonProperty("priority")] public string Priority { get; set; } = "medium";
    [JsonProperty("container_id")] public long? ContainerId { get; set; }
    [JsonProperty("due_date")] public DateTime? DueDate { get; set; }
    [JsonProperty("due_at")] public DateTime? DueAt { get; set; }
    [JsonProperty("assignee_id")] public long? AssigneeId { get; set; }
    [JsonProperty("recurrence_type")] public string? RecurrenceType { get; set; }
    [JsonProperty("completed_at")] public DateTime? CompletedAt { get; set; }
    [JsonProperty("created_at")] public DateTime CreatedAt { get; set; }

    // Solo tareas de tipo "task" que no estén archivadas ni sean recurrentes.
    // Las completadas sí se incluyen.
    [JsonIgnore]
    public bool ShowsInTaskList =>
        Type == "task" && Status != "archived"
        && RecurrenceType is null or "none";

    /// <summary>
    /// The numeric server id becomes the local string id. Any priority other than low, high or
    /// urgent, including null, falls back to Media. DueAt, when present, wins over DueDate and is
    /// converted to local time; otherwise DueDate is kept as received. UpdatedAt is copied from
    /// CreatedAt, and Completed is true only for status "completed".
    /// </summary>
    public TaskItem ToLocal(string workspaceId) => new()
    {
        Id = Id.ToString(),
        WorkspaceId = workspaceId,
        ContainerId = ContainerId,
        Title = Title,
        Description = Description,
        Priority = Priority switch
        {
            "low" => TaskPriority.Baja,
            "high" => TaskPriority.Alta,
            "urgent" => TaskPriority.Urgente,
            _ => TaskPriority.Media
        },
        DueDate = DueAt?.ToLocalTime() ?? DueDate,
        AssigneeId = AssigneeId?.ToString(),
        Completed = Status == "completed",
        CreatedAt = CreatedAt,
        UpdatedAt = CreatedAt,
        CompletedAt = CompletedAt
    };
}
