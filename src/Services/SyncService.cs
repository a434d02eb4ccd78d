using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Services;

// Resultado de sincronizar un workspace: cuántos cambios se enviaron, cuáles se
// rechazaron y si la sincronización se interrumpió por falta de conexión.
public class SyncResult
{
    /// <summary>
    /// Counts only changes marked approved, including those the server already reflected.
    /// </summary>
    public int Sent { get; set; }
    /// <summary>
    /// Holds readable "action: message" lines for the user, not log ids.
    /// </summary>
    public List<string> Rejected { get; } = [];
    public bool Interrupted { get; set; }
    public string? Error { get; set; }
}

/// <summary>
/// Replays pending offline logs against the server one at a time, stopping at the first retryable
/// failure.
/// </summary>
public class SyncService
{
    // Los cambios pendientes guardan las fechas como texto local; leerlas como texto
    // evita que Newtonsoft las convierta a DateTime y las altere.
    private static readonly JsonSerializerSettings KeepDatesAsText = new()
    {
        DateParseHandling = DateParseHandling.None
    };

    private readonly ApiClient _apiClient;
    private readonly OfflineLogRepository _logRepository = new();
    private readonly TaskRepository _taskRepository = new();

    public SyncService(ApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// Envía al servidor, en orden, los cambios pendientes de un workspace.
    /// Cada cambio se marca: aprobado si se aplicó (o ya estaba aplicado), rechazado si
    /// el servidor respondió con un error definitivo, y se queda pendiente si no hay conexión.
    /// La primera interrupción detiene la sincronización; la siguiente la reintenta.
    /// </summary>
    public async Task<SyncResult> SyncAsync(string workspaceId)
    {
        var result = new SyncResult();

        try
        {
            Logger.Info("Iniciando sincronización para workspace: " + workspaceId);

            // The list is read once; logs added during the pass wait for the next sync.
            var pending = _logRepository.GetPending(workspaceId);
            foreach (var snapshot in pending)
            {
                // Releer el cambio: un create anterior de esta pasada pudo actualizar su id de tarea.
                var log = _logRepository.GetById(snapshot.Id) ?? snapshot;

                // Requests are awaited one by one because later logs may depend on ids produced by
                // an earlier create.
                var apiResult = await ApplyAsync(workspaceId, log);

                // A 404 on delete or 409 on complete/reopen counts as success so those logs don't
                // stay rejected forever.
                if (apiResult.IsSuccess || AlreadyApplied(log.Action, apiResult.StatusCode))
                {
                    _logRepository.UpdateStatus(log.Id, "approved");
                    result.Sent++;
                }
                else if (apiResult.IsRetryable)
                {
                    // Sin conexión, sesión caída, rate limit o error del servidor:
                    // cortar y reintentar después.
                    result.Error = apiResult.Error ?? $"Error del servidor ({apiResult.StatusCode})";
                    // Breaking leaves this log and all later ones pending, preserving their order
                    // for the retry.
                    result.Interrupted = true;
                    break;
                }
                else
                {
                    // Respuesta definitiva del servidor. No insistir: marcar rechazado y seguir.
                    var message = apiResult.Error ?? $"Rechazado ({apiResult.StatusCode})";
                    // A rejected log is not retried, but later changes to the same task are still
                    // attempted.
                    _logRepository.UpdateStatus(log.Id, "rejected", message);
                    result.Rejected.Add(DescribeAction(log.Action) + ": " + message);
                }
            }

            Logger.Info($"Sincronización de {workspaceId}: {result.Sent} enviados, {result.Rejected.Count} rechazados, interrumpida={result.Interrupted}");
        }
        catch (Exception ex)
        {
            // An exception also marks the result interrupted, so the caller treats it like a lost
            // connection.
            Logger.Error("Error durante sincronización de " + workspaceId, ex);
            result.Error = "Error inesperado durante la sincronización";
            result.Interrupted = true;
        }

        return result;
    }

    /// <summary>
    /// Aplica un cambio pendiente contra el servidor, según su action.
    /// </summary>
    private async Task<ApiResult> ApplyAsync(string workspaceId, OfflineLog log)
    {
        // A missing EntityId becomes "" and then fails the numeric id check below for any action
        // except create.
        var taskId = log.EntityId ?? "";
        var data = string.IsNullOrEmpty(log.TaskData)
            ? new Dictionary<string, object?>()
            : JsonConvert.DeserializeObject<Dictionary<string, object?>>(log.TaskData, KeepDatesAsText)
              ?? new Dictionary<string, object?>();

        // Salvo al crear, la tarea tiene que tener ya un id del servidor.
        if (log.Action != "create" && !long.TryParse(taskId, out _))
            return new ApiResult(422, "", "La tarea no existe en el servidor");

        switch (log.Action)
        {
            case "create":
            {
                // JSON numbers deserialize as Int64 boxes, so Convert.ToInt64 handles both them
                // and numeric strings.
                var containerId = data.GetValueOrDefault("container_id");
                var result = await _apiClient.CreateTaskAsync(workspaceId, new
                {
                    title = data.GetValueOrDefault("title")?.ToString(),
                    description = data.GetValueOrDefault("description")?.ToString(),
                    priority = ToServerPriority(data.GetValueOrDefault("priority")?.ToString()),
                    due_date = data.GetValueOrDefault("due_date")?.ToString(),
                    due_timezone = data.GetValueOrDefault("due_timezone")?.ToString(),
                    assignee_id = data.GetValueOrDefault("assignee_id")?.ToString(),
                    container_id = containerId == null ? (long?)null : Convert.ToInt64(containerId)
                });

                // Con el id real del servidor, actualizar los cambios pendientes de esta tarea
                // (así se envían con su id definitivo) y borrar la copia local con el id provisorio.
                if (result.IsSuccess && ApiClient.Unwrap<RemoteTask>(result.Body) is { } created)
                {
                    // Later pending logs for the same task are rewritten to the server id, which
                    // is why the loop rereads each log by id.
                    _logRepository.UpdatePendingEntityId(taskId, created.Id.ToString());
                    // The local copy under the temporary id is removed so it does not appear twice
                    // once the server copy is loaded.
                    _taskRepository.Delete(taskId);
                }

                return result;
            }

            case "update":
                return await _apiClient.UpdateTaskAsync(taskId, UpdateBody(data));

            case "assign":
                return await _apiClient.AssignTaskAsync(taskId, new
                {
                    assignee_id = data.GetValueOrDefault("assignee_id")?.ToString()
                });

            case "reopen":
                return await _apiClient.ReopenTaskAsync(taskId);

            case "complete":
                return await _apiClient.CompleteTaskAsync(taskId);

            case "delete":
                return await _apiClient.DeleteTaskAsync(taskId);

            default:
                // Unknown actions get 422 so they are rejected instead of blocking the queue.
                return new ApiResult(422, "", "Acción desconocida: " + log.Action);
        }
    }

    /// <summary>
    /// Cuerpo de update: la prioridad va traducida al servidor. La fecha y la timezone
    /// se envían solo si el cambio las incluye.
    /// </summary>
    public static Dictionary<string, object?> UpdateBody(Dictionary<string, object?> data)
    {
        // Copying the data keeps due_date and due_timezone only when the original log had them.
        return new Dictionary<string, object?>(data)
        {
            ["priority"] = ToServerPriority(data.GetValueOrDefault("priority")?.ToString())
        };
    }

    /// <summary>
    /// Si el intento falló pero el estado del servidor ya refleja el cambio
    /// (p. ej. borré/reabrí estando offline y me conecté después), se da por hecho.
    /// </summary>
    public static bool AlreadyApplied(string action, int statusCode)
    {
        return action switch
        {
            "delete" => statusCode is 404,
            "complete" => statusCode is 409,
            "reopen" => statusCode is 409,
            _ => false
        };
    }

    // Prioridad tal como la guarda el servidor.
    public static string ToServerPriority(string? priority) => priority switch
    {
        "Baja" => "low",
        "Alta" => "high",
        "Urgente" => "urgent",
        _ => "medium"
    };

    /// <summary>
    /// Spanish labels for the rejection messages; unknown actions fall back to their raw name.
    /// </summary>
    private static string DescribeAction(string action) => action switch
    {
        "create" => "Crear",
        "update" => "Editar",
        "complete" => "Completar",
        "reopen" => "Reabrir",
        "assign" => "Asignar",
        "delete" => "Eliminar",
        _ => action
    };
}
