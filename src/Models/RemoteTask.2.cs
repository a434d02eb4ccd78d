/*
 * Holds server JSON for a task and for a token refresh; ToLocal converts a RemoteTask into the
 * client's TaskItem for a given workspace.
 */
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

/// <summary>
/// Tarea tal como la devuelve el servidor: los campos siguen la convención
/// de nombres del backend, no la del cliente.
/// </summary>
public class RemoteTask
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("container_id")]
    public long? ContainerId { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; } = string.Empty;

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; } = "task";

    [JsonProperty("status")]
    public string Status { get; set; } = "pending";

    [JsonProperty("priority")]
    public string Priority { get; set; } = "medium";

    [JsonProperty("due_date")]
    public DateTime? DueDate { get; set; }

    [JsonProperty("completed_at")]
    public DateTime? CompletedAt { get; set; }

    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// True only for items of type task whose status is not archived.
    /// </summary>
    [JsonIgnore]
    public bool ShowsInTaskList => Type == "task" && Status != "archived";

    /// <summary>
    /// The numeric Id becomes text, so the result counts as ExistsOnServer. Priority low maps to
    /// Baja, high or urgent to Alta, anything else to Media; only status completed sets Completed.
    /// With no update time on the server record, UpdatedAt copies CreatedAt.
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
            "high" or "urgent" => TaskPriority.Alta,
            _ => TaskPriority.Media
        },
        Completed = Status == "completed",
        CreatedAt = CreatedAt,
        UpdatedAt = CreatedAt,
        DueDate = DueDate,
        CompletedAt = CompletedAt
    };
}

public class RefreshResponse
{
    [JsonProperty("access_token_expires_in")]
    public int ExpiresIn { get; set; }

    [JsonProperty("access_token")]
    public string AccessToken { get; set; } = string.Empty;
}
