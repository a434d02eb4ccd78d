using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Services
{
    /// <summary>Resultado de una sincronización para reportar en la UI.</summary>
    public class SyncResult
    {
        /// <summary>Cambios aceptados por el servidor.</summary>
        public int Sent { get; set; }

        /// <summary>Descripciones de los cambios que el servidor rechazó definitivamente.</summary>
        public List<string> Rejected { get; } = new();

        /// <summary>True si la sincronización se cortó y los cambios restantes siguen pendientes.</summary>
        public bool Interrupted { get; set; }

        /// <summary>Mensaje de error cuando se interrumpió para avisar al usuario.</summary>
        public string? Error { get; set; }
    }

    /// <summary>
    /// Sends one workspace's queue in order and stops at the first temporary failure, so later
    /// changes never get ahead of an earlier one that is still pending.
    /// </summary>
    public class SyncService
    {
        private readonly OfflineLogRepository _logRepository = new();
        private readonly TaskRepository _taskRepository = new();
        private readonly ApiClient _apiClient;

        public SyncService(ApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        /// <summary>
        /// Envía al servidor los cambios offline de tareas de un workspace.
        /// Los enviados se marcan como aprobados, los rechazos definitivos se informan
        /// al usuario y se detienen cuando el servidor falla temporalmente para no
        /// marcar como procesados cambios que en realidad no llegaron.
        /// </summary>
        public async Task<SyncResult> SyncAsync(string workspaceId)
        {
            var result = new SyncResult();

            try
            {
                Logger.Info($"Iniciando sincronización para workspace: {workspaceId}");

                foreach (var pending in _logRepository.GetPending(workspaceId))
                {
                    // Releer por si se descartó desde la pantalla de pendientes mientras se recorría la lista.
                    var log = _logRepository.GetById(pending.Id) ?? pending;
                    var result2 = await ApplyAsync(workspaceId, log);

                    // A 404 on delete or a 409 on complete counts as a success, so those entries
                    // leave the queue instead of being retried forever.
                    if (result2.IsSuccess || AlreadyApplied(log.Action, result2.StatusCode))
                    {
                        _logRepository.UpdateStatus(log.Id, "approved");
                        result.Sent++;
                    }
                    else if (result2.IsRetryable)
                    {
                        // Esta y el resto de la cola quedan pendientes para el próximo reintento.
                        result.Error = result2.Error ?? $"Error del servidor ({result2.StatusCode})";
                        result.Interrupted = true;
                        // Breaking here keeps the order: a create that failed for a temporary
                        // reason must not be followed by an update to the same task.
                        break;
                    }
                    else
                    {
                        var reason = result2.Error ?? $"Rechazado ({result2.StatusCode})";
                        // Rejected entries are final; they are not sent again on later runs.
                        _logRepository.UpdateStatus(log.Id, "rejected", reason);
                        result.Rejected.Add($"{DescribeAction(log.Action)}: {reason}");
                    }
                }

                Logger.Info($"Sincronización de {workspaceId}: {result.Sent} enviados, {result.Rejected.Count} rechazados, interrumpida={result.Interrupted}");
            }
            catch (Exception ex)
            {
                Logger.Error($"Error durante sincronización de {workspaceId}", ex);
                result.Error = "Error inesperado durante la sincronización";
                result.Interrupted = true;
            }

            return result;
        }

        private async Task<ApiResult> ApplyAsync(string workspaceId, OfflineLog log)
        {
            var taskId = log.EntityId ?? "";
            var data = string.IsNullOrEmpty(log.TaskData)
                ? new Dictionary<string, object?>()
                : JsonConvert.DeserializeObject<Dictionary<string, object?>>(log.TaskData)
                  ?? new Dictionary<string, object?>();

            // Una tarea que solo existe localmente no tiene id numérico en el servidor.
            if (log.Action != "create" && !long.TryParse(taskId, out _))
                return new ApiResult(422, "", "La tarea no existe en el servidor");

            switch (log.Action)
            {
                case "create":
                    var containerId = data.GetValueOrDefault("container_id");
                    var createResult = await _apiClient.CreateTaskAsync(workspaceId, new
                    {
                        title = data.GetValueOrDefault("title")?.ToString(),
                        description = data.GetValueOrDefault("description")?.ToString(),
                        priority = ToServerPriority(data.GetValueOrDefault("priority")?.ToString()),
                        container_id = containerId != null ? Convert.ToInt64(containerId) : (long?)null
                    });

                    if (createResult.IsSuccess)
                    {
                        var created = ApiClient.Unwrap<RemoteTask>(createResult.Body);
                        if (created != null)
                        {
                            // Later pending entries for the local GUID are pointed at the new
                            // numeric id, so in the same run they pass the TryParse check and
                            // reach the server.
                            _logRepository.UpdatePendingEntityId(taskId, created.Id.ToString());
                            // The local copy is deleted only when the created task can be read;
                            // otherwise the local row stays while the log is still marked
                            // approved.
                            _taskRepository.Delete(taskId);
                        }
                    }
                    return createResult;

                case "update":
                    return await _apiClient.UpdateTaskAsync(taskId, new
                    {
                        title = data.GetValueOrDefault("title")?.ToString(),
                        description = data.GetValueOrDefault("description")?.ToString(),
                        priority = ToServerPriority(data.GetValueOrDefault("priority")?.ToString())
                    });

                case "complete":
                    return await _apiClient.CompleteTaskAsync(taskId);

                case "delete":
                    return await _apiClient.DeleteTaskAsync(taskId);

                default:
                    return new ApiResult(422, "", $"Acción desconocida: {log.Action}");
            }
        }

        /// <summary>
        /// Decide si un rechazo del servidor significa que el cambio ya se aplicó en otro
        /// dispositivo (se descarta de la cola), en lugar de ser un error a reintentar.
        /// </summary>
        public static bool AlreadyApplied(string action, int statusCode) => action switch
        {
            // Borrar una tarea que ya no existe: el objetivo se cumplió.
            "delete" => statusCode == 404,
            // Completar una tarea que ya estaba completada.
            "complete" => statusCode == 409,
            _ => false
        };

        /// <summary>
        /// Priority is queued as the enum's ToString(), so only the names "Baja" and "Alta" map to
        /// a value; any other name, including an unknown one, is sent as "medium".
        /// </summary>
        private static string ToServerPriority(string? priority) => priority switch
        {
            "Baja" => "low",
            "Alta" => "high",
            _ => "medium"
        };

        private static string DescribeAction(string action) => action switch
        {
            "create" => "Crear",
            "update" => "Editar",
            "complete" => "Completar",
            "delete" => "Eliminar",
            _ => action
        };
    }
}
