/*
 * Keeps a workspace's task list offline-first: each create, update, reopen, complete or delete
 * saves to the local repository and then logs a pending change with the offline service. GetTasks
 * sorts the local tasks, and Filter narrows them by tab and by a search that ignores accents and
 * case. SyncAsync pushes pending changes through SyncService, pulls the server's tasks and merges
 * them without overwriting tasks that still have pending changes, then turns the result into a
 * SyncOutcome. Horizon, route and assignee lookups, and the workspace itself, come from the
 * HorizonController passed in.
 */
using System.Globalization;
using System.Text;
using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;

namespace HabitTrack.Desktop.Controllers;

/// <summary>Lista de tareas: alta, búsqueda, filtros, ordenado y borrado offline-first.</summary>
public class TaskController
{
    /// <summary>
    /// Limits are counted in UTF-8 bytes, not characters. Accented letters take two bytes, so text
    /// with accents reaches the limit with fewer characters.
    /// </summary>
    public const int MaxTitleBytes = 255;
    public const int MaxDescriptionBytes = 1000;

    private readonly ApiClient _api;
    private readonly SyncService _syncService;
    private readonly HorizonController _horizons;
    private readonly OfflineService _offlineService = new();
    private readonly TaskRepository _taskRepository = new(null);
    /// <summary>
    /// Set when SyncAsync is called while a sync is already running, so that the running loop does
    /// one more pass.
    /// </summary>
    private bool _syncAgain;

    public TaskController(ApiClient api, HorizonController horizons)
    {
        _api = api;
        _syncService = new SyncService(api);
        _horizons = horizons;
        Workspace = horizons.Workspace;
    }

    public Workspace Workspace { get; }

    public bool IsSyncing { get; private set; }

    public bool SessionExpired => _api.SessionExpired;

    /// <summary>
    /// Compared with != false so that only an explicit false blocks editing.
    /// </summary>
    public bool CanEditTasks => _horizons.CanEdit != false;

    // ----- Lista -----

    public List<TaskItem> GetTasks()
    {
        var tasks = _taskRepository.GetByWorkspace(Workspace.Id);
        // Sorts the list from the repository in place before it is returned.
        tasks.Sort(CompareForList);
        return tasks;
    }

    /// <summary>
    /// Activas primero, ordenadas por fecha (las que tienen fecha adelante y sin
    /// fecha al final, más prioritaria primero en empate) y después las completadas
    /// por cuándo se cerraron.
    /// </summary>
    private static int CompareForList(TaskItem a, TaskItem b)
    {
        // Returning 1 when a is completed puts it after b, so active tasks come before completed
        // ones.
        if (a.Completed != b.Completed)
            return a.Completed ? 1 : -1;

        if (!a.Completed)
        {
            // Among active tasks, one with no due date goes after one with a date.
            if (a.DueDate is null != (b.DueDate is null))
                return a.DueDate is null ? 1 : -1;

            // Earlier dates come first. Two undated tasks compare equal here.
            var byDate = Nullable.Compare(a.DueDate, b.DueDate);
            if (byDate != 0) return byDate;

            // Priority breaks ties only for dated tasks, and higher enum values come first. With
            // the same due date, a at Alta and b at Urgente gives b.Priority.CompareTo(a.Priority)
            // > 0, so b sorts first.
            if (a.DueDate is not null && a.Priority != b.Priority)
                return b.Priority.CompareTo(a.Priority);
        }
        else
        {
            // Completed tasks go by when they were closed, most recent first.
            var byCompletion = Nullable.Compare(b.CompletedAt, a.CompletedAt);
            if (byCompletion != 0) return byCompletion;
        }

        // Final tie-break, most recently updated first.
        return b.UpdatedAt.CompareTo(a.UpdatedAt);
    }

    /// <summary>Lista visible para el usuario: filtro por pestaña + búsqueda.</summary>
    public List<TaskItem> Filter(List<TaskItem> tasks, string search, TaskFilter filter)
    {
        // The search is normalized the same way as the task text. An empty search gives no words,
        // and TrueForAll on an empty array is true, so every task that passes the tab filter is
        // kept.
        var words = Normalize(search).Split(' ', StringSplitOptions.RemoveEmptyEntries);

        return tasks.FindAll(task =>
        {
            // Todas, and any value not listed below, lets every task through.
            var matchesFilter = filter switch
            {
                TaskFilter.Pendientes => !task.Completed,
                TaskFilter.Atrasadas => task.IsOverdue,
                TaskFilter.Completadas => task.Completed,
                TaskFilter.Mías => task.AssigneeId == _horizons.UserId,
                _ => true,
            };
            if (!matchesFilter) return false;

            // The route name is part of the searched text, so searching for a route's name finds
            // its tasks. Every word must appear as a substring somewhere.
            var text = Normalize($"{task.Title} {task.Description} {RouteName(task.ContainerId)}");
            return Array.TrueForAll(words, w => text.Contains(w));
        });
    }

    /// <summary>
    /// FormD splits an accented letter into its base letter and a combining mark, and the loop
    /// drops the marks. For example, "Á" is lowercased to "á", decomposed to "a" plus U+0301, and
    /// kept as "a".
    /// </summary>
    private static string Normalize(string text)
    {
        // Sin tildes ni mayúsculas: "gimnasio" encuentra "Gimnasío".
        var decomposed = text.ToLowerInvariant().Normalize(NormalizationForm.FormD);
        var sb = new StringBuilder(decomposed.Length);
        foreach (var c in decomposed)
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                sb.Append(c);
        return sb.ToString();
    }

    public List<Assignee> GetAssignees() => _horizons.GetAssignees();

    public string AssigneeName(string? userId) => _horizons.AssigneeName(userId);

    /// <summary>Horizontes del workspace, para agrupar las rutas.</summary>
    public List<Route> GetHorizonOptions() => _horizons.GetHorizonOptions();

    /// <summary>Rutas donde puede caer una tarea.</summary>
    public List<Route> GetRoutes(long? horizonId) => _horizons.GetRouteOptions(horizonId);

    public string RouteName(long? containerId) => _horizons.RouteName(containerId);

    // ----- Validación -----

    /// <summary>Mensaje de error amigable, o null si todo está bien.</summary>
    public static string? ValidateTask(string title, string description)
    {
        // A blank title is rejected. Lengths are measured after trimming, the same way the create
        // and update methods store the text.
        if (string.IsNullOrWhiteSpace(title))
            return "Escribí un título para la tarea.";
        if (Encoding.UTF8.GetByteCount(title.Trim()) > MaxTitleBytes)
            return "El título es demasiado largo.";
        if (Encoding.UTF8.GetByteCount(description.Trim()) > MaxDescriptionBytes)
            return "La descripción es demasiado larga (hasta 1000 caracteres, un poco menos si tiene tildes).";
        return null;
    }

    // ----- CRUD offline-first -----

    public TaskItem CreateTask(string title, string description, TaskPriority priority, long? containerId, DateTime? dueDate = null, string? assigneeId = null)
    {
        var now = DateTime.Now;
        var task = new TaskItem
        {
            Id = Guid.NewGuid().ToString(),
            WorkspaceId = Workspace.Id,
            ContainerId = containerId,
            Title = title.Trim(),
            Description = description.Trim(),
            Priority = priority,
            DueDate = dueDate,
            AssigneeId = assigneeId,
            CreatedAt = now,
            UpdatedAt = now,
        };
        // The task is saved locally first, and only then logged as a pending creation.
        _taskRepository.Save(task);
        _offlineService.LogTaskCreation(Workspace.Id, task);
        return task;
    }

    public void UpdateTask(TaskItem task, string title, string description,
        TaskPriority priority, DateTime? dueDate, string? assigneeId)
    {
        // These comparisons must run before the fields are overwritten. dueChanged goes with the
        // update log, and a new assignee gets its own assignment log.
        var dueChanged = task.DueDate != dueDate;
        var assigneeChanged = task.AssigneeId != assigneeId;

        task.Title = title.Trim();
        task.Description = description.Trim();
        task.Priority = priority;
        task.DueDate = dueDate;
        task.AssigneeId = assigneeId;
        task.UpdatedAt = DateTime.Now;

        _taskRepository.Save(task);
        _offlineService.LogTaskUpdate(Workspace.Id, task, dueChanged);
        if (assigneeChanged)
            _offlineService.LogTaskAssignment(Workspace.Id, task);
    }

    /// <summary>Reabre una tarea completada (vuelve a la lista de pendientes). Offline-first.</summary>
    public bool ReopenTask(TaskItem task)
    {
        // An already active task is left untouched and false is returned, so the caller can tell
        // that nothing changed.
        if (!task.Completed) return false;
        task.Completed = false;
        task.CompletedAt = null;
        task.UpdatedAt = DateTime.Now;
        _taskRepository.Save(task);
        _offlineService.LogTaskReopening(Workspace.Id, task.Id);
        return true;
    }

    public bool CompleteTask(TaskItem task)
    {
        // Tasks that CanBeCompleted rejects are left unchanged and false is returned.
        if (!task.CanBeCompleted) return false;
        task.Completed = true;
        task.CompletedAt = DateTime.Now;
        task.UpdatedAt = DateTime.Now;
        _taskRepository.Save(task);
        _offlineService.LogTaskCompletion(Workspace.Id, task.Id);
        return true;
    }

    public bool DeleteTask(TaskItem task)
    {
        // The local row is removed first, and then the deletion is logged by id so it can be sent
        // later.
        if (!task.CanBeDeleted) return false;
        _taskRepository.Delete(task.Id);
        _offlineService.LogTaskDeletion(Workspace.Id, task.Id);
        return true;
    }

    public int PendingChangesCount() => _offlineService.GetPendingLogs(Workspace.Id).Count;

    // ----- Sincronización -----

    /// <summary>
    /// Dos syncs no pueden correr juntos: con el mismo cambio pendiente
    /// se mandaría más de una vez.
    /// </summary>
    public async Task<SyncOutcome?> SyncAsync()
    {
        // A second caller gets null instead of an outcome.
        if (IsSyncing)
        {
            _syncAgain = true; // el sync en curso repite en cuanto termine
            return null;
        }

        IsSyncing = true;
        try
        {
            var sent = 0;
            var rejected = new List<string>();
            SyncResult result;
            bool reachedServer;

            // Each pass pushes pending changes and then pulls from the server. The loop repeats
            // while a call arrives during a pass. Sent counts and rejections add up across passes,
            // but the outcome uses only the last pass's result.
            do
            {
                _syncAgain = false;
                result = await _syncService.SyncAsync(Workspace.Id);
                sent += result.Sent;
                rejected.AddRange(result.Rejected);
                reachedServer = await PullFromServerAsync();
            } while (_syncAgain);

            return BuildOutcome(result, reachedServer, sent, rejected);
        }
        finally
        {
            // Reset in finally so that an exception does not leave syncing blocked forever.
            IsSyncing = false;
        }
    }

    /// <summary>
    /// Returns false only when the server's tasks could not be fetched, which BuildOutcome reports
    /// as Offline.
    /// </summary>
    private async Task<bool> PullFromServerAsync()
    {
        // Los horizontes y rutas se traen primero.
        await _horizons.RefreshAsync();

        var serverTasks = await _api.GetTasksAsync(Workspace.Id);
        if (serverTasks is null) return false; // sin conexión: no se pisa nada

        // Las tareas con cambios pendientes se respetan: el cambio local gana.
        var hasPendingChange = new HashSet<string>();
        // Logs without an EntityId are skipped. Every task id that has one is protected from being
        // overwritten.
        foreach (var log in _offlineService.GetPendingLogs(Workspace.Id))
            if (!string.IsNullOrEmpty(log.EntityId))
                hasPendingChange.Add(log.EntityId);

        // Only server tasks where ShowsInTaskList is true are converted with ToLocal and merged.
        var mine = serverTasks
            .FindAll(t => t.ShowsInTaskList)
            .ConvertAll(t => t.ToLocal(Workspace.Id));
        _taskRepository.MergeServerTasks(Workspace.Id, mine, hasPendingChange);
        return true;
    }

    private SyncOutcome BuildOutcome(SyncResult result, bool reachedServer, int sent, List<string> rejected)
    {
        // The checks run in order and the first match wins. An expired session is reported as
        // SessionExpired even if some changes were also rejected.
        if (_api.SessionExpired)
        {
            var pendingCount = PendingChangesCount();
            return new SyncOutcome
            {
                State = SyncState.SessionExpired,
                Rejected = rejected,
                Message = pendingCount > 0
                    ? $"La sesión venció: volvé a iniciar sesión para enviar {pendingCount} cambio(s) pendiente(s)"
                    : "La sesión venció: volvé a iniciar sesión",
            };
        }

        // Either the last push was interrupted or the pull got nothing back. The pending count
        // shows how much is still waiting to be sent.
        if (result.Interrupted || !reachedServer)
        {
            var pendingCount = PendingChangesCount();
            return new SyncOutcome
            {
                State = SyncState.Offline,
                Error = result.Error ?? "sin conexión con el servidor",
                Rejected = rejected,
                Message = pendingCount > 0
                    ? $"Sin conexión con el servidor: {pendingCount} cambio(s) pendiente(s), se enviarán al reconectar"
                    : "Sin conexión con el servidor: mostrando tareas locales",
            };
        }

        if (rejected.Count > 0)
        {
            return new SyncOutcome
            {
                State = SyncState.SomeRejected,
                Rejected = rejected,
                Message = $"{sent} cambio(s) enviado(s), {rejected.Count} rechazado(s)",
            };
        }

        // "Guardado" is shown when any pass sent at least one change.
        return new SyncOutcome
        {
            State = SyncState.UpToDate,
            Message = sent > 0 ? "Guardado en el servidor" : "Todo al día",
        };
    }
}

/// <summary>
/// Each value matches one branch of BuildOutcome.
/// </summary>
public enum SyncState { UpToDate, Offline, SomeRejected, SessionExpired }
