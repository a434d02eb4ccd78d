/*
 * Records task changes made offline as pending log entries so they can be sent to the server
 * later. Each public Log method builds a small payload for its action and passes it to Record.
 * Record serializes the payload to JSON, stamps the entry with a new GUID, the workspace and the
 * local time, saves it through the repository with status pending, and returns it. GetPendingLogs
 * reads those entries back for one workspace. ServerDate and ServerTimezone shape the due date for
 * create and update payloads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Services;

public class OfflineService
{
    private readonly OfflineLogRepository _logRepository = new();

    // Hora real en la que se hizo el cambio (DateTime.Now, sin redondear a HH:00).
    public OfflineLog LogTaskCreation(string workspaceId, TaskItem task)
    {
        return Record(workspaceId, "create", task.Id, new
        {
            title = task.Title,
            description = task.Description,
            priority = task.Priority.ToString(),
            due_date = ServerDate(task),
            due_timezone = ServerTimezone(task),
            assignee_id = task.AssigneeId,
            container_id = task.ContainerId
        });
    }

    public OfflineLog LogTaskUpdate(string workspaceId, TaskItem task, bool dueDateChanged = false)
    {
        // La fecha solo se envía si realmente cambió, para no tocarla cuando el usuario
        // no la modificó.
        var data = new Dictionary<string, object?>
        {
            ["title"] = task.Title,
            ["description"] = task.Description,
            ["priority"] = task.Priority.ToString()
        };

        // Without dueDateChanged the payload has no due_date or due_timezone keys at all, so the
        // update never carries a date.
        if (dueDateChanged)
        {
            data["due_date"] = ServerDate(task);
            data["due_timezone"] = ServerTimezone(task);
        }

        return Record(workspaceId, "update", task.Id, data);
    }

    // Payload alineado al contrato del servidor: el assignee va siempre, aunque sea null.
    public OfflineLog LogTaskAssignment(string workspaceId, TaskItem task)
    {
        return Record(workspaceId, "assign", task.Id, new { assignee_id = task.AssigneeId });
    }

    public OfflineLog LogTaskReopening(string workspaceId, string taskId)
        => Record(workspaceId, "reopen", taskId);

    // El complete del servidor no acepta cuerpo: el action solo registra la solicitud.
    public OfflineLog LogTaskCompletion(string workspaceId, string taskId)
        => Record(workspaceId, "complete", taskId);

    public OfflineLog LogTaskDeletion(string workspaceId, string taskId)
        => Record(workspaceId, "delete", taskId);

    public List<OfflineLog> GetPendingLogs(string workspaceId) => _logRepository.GetPending(workspaceId);

    // Formato requerido por el servidor en tareas create/update.
    private static string? ServerDate(TaskItem task)
    {
        if (task.DueDate is not { } date) return null;
        // A timed due date keeps its hours and minutes with seconds forced to 00. A date-only task
        // is sent as 23:59:00 of that day.
        return date.ToString(task.HasDueTime ? "yyyy-MM-dd HH:mm:00" : "yyyy-MM-dd 23:59:00",
            CultureInfo.InvariantCulture);
    }

    private static string? ServerTimezone(TaskItem task)
    {
        // Only timed due dates carry a zone. An IANA local id is used as is, and a Windows id is
        // converted. The result is null when no IANA equivalent exists.
        if (!task.HasDueTime) return null;
        var zone = TimeZoneInfo.Local;
        if (zone.HasIanaId) return zone.Id;
        return TimeZoneInfo.TryConvertWindowsIdToIanaId(zone.Id, out var iana) ? iana : null;
    }

    private OfflineLog Record(string workspaceId, string action, string taskId, object? data = null)
    {
        // TaskData stays null for reopen, complete and delete, which pass no payload.
        var log = new OfflineLog
        {
            Id = System.Guid.NewGuid().ToString(),
            WorkspaceId = workspaceId,
            Action = action,
            EntityId = taskId,
            TaskData = data == null ? null : JsonConvert.SerializeObject(data),
            CreatedAtLocal = System.DateTime.Now,
            SyncStatus = "pending"
        };

        _logRepository.Save(log);
        Logger.Info("Cambio pendiente registrado: " + action + " " + taskId);
        return log;
    }
}
