/*
 * Records task changes as pending OfflineLog rows through OfflineLogRepository, one row per
 * action. The task fields are serialized to JSON so the sync step can replay them later. Create
 * and update carry a payload, while complete and delete carry only the task id.
 */
using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Services
{
    public class OfflineService
    {
        private readonly OfflineLogRepository _logRepository = new OfflineLogRepository();
        
        /// <summary>
        /// Only the create payload includes container_id. Priority is stored as the enum name, for
        /// example Media.
        /// </summary>
        public OfflineLog LogTaskCreation(string workspaceId, TaskItem task) =>
            Record(workspaceId, "create", task.Id, new
            {
                title = task.Title,
                description = task.Description,
                priority = task.Priority.ToString(),
                container_id = task.ContainerId
            });

        public OfflineLog LogTaskUpdate(string workspaceId, TaskItem task) =>
            Record(workspaceId, "update", task.Id, new
            {
                title = task.Title,
                description = task.Description,
                priority = task.Priority.ToString()
            });

        /// <summary>
        /// No payload is stored, so TaskData stays null and sync sends only the task id.
        /// </summary>
        public OfflineLog LogTaskCompletion(string workspaceId, string taskId) =>
            Record(workspaceId, "complete", taskId, null);

        public OfflineLog LogTaskDeletion(string workspaceId, string taskId) =>
            Record(workspaceId, "delete", taskId, null);

        /// <summary>
        /// Registra el cambio localmente como pendiente. La sincronización lo envía
        /// al servidor más tarde.
        /// </summary>
        private OfflineLog Record(string workspaceId, string action, string taskId, object? data)
        {
            // A fresh Id is set here, so the log's own id always differs from the task id kept in
            // EntityId.
            var log = new OfflineLog
            {
                Id = Guid.NewGuid().ToString(),
                WorkspaceId = workspaceId,
                Action = action,
                EntityId = taskId,
                TaskData = data == null ? null : JsonConvert.SerializeObject(data),
                CreatedAtLocal = DateTime.Now,
                SyncStatus = "pending"
            };

            // The row is saved before the info line is written. If Save throws, nothing is logged
            // and the exception reaches the caller.
            _logRepository.Save(log);
            Logger.Info("Cambio pendiente registrado: " + action + " " + taskId);
            return log;
        }

        public List<OfflineLog> GetPendingLogs(string workspaceId) =>
            _logRepository.GetPending(workspaceId);
    }
}
