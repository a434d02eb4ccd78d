using System.Text;
using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;

namespace HabitTrack.Desktop.Controllers;

/// <summary>
/// Caso de uso principal del cliente: ver, crear y modificar tareas de un
/// workspace, guardando primero en la base local y registrando el cambio
/// para enviarlo al servidor, y sincronizando desde el servidor.
/// </summary>
public class TaskController
{
    /// <summary>
    /// Both limits count UTF-8 bytes: "ñ" uses 2, so a title of only ñ holds 127 characters.
    /// </summary>
    public const int MaxTitleBytes = 255;
    public const int MaxDescriptionBytes = 1000;

    private readonly ApiClient _api;
    private readonly SyncService _syncService;

    private readonly OfflineService _offlineService = new();
    private readonly TaskRepository _taskRepository = new();
    private readonly HorizonController _horizons;

    /// <summary>
    /// This is set when SyncAsync is called while a sync is already running, so the running cycle
    /// repeats instead of a second one starting in parallel.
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
    /// Si el usuario puede editar tareas. Solo es false cuando se sabe que
    /// no tiene permisos de edición.
    /// </summary>
    public bool CanEditTasks => _horizons.CanEdit != false;

    public List<TaskItem> GetTasks()
    {
        return _taskRepository.GetByWorkspace(Workspace.Id);
    }

    /// <summary>Opciones de ruta "Ninguna" + una por cada contenedor tipo project.</summary>
    public List<Route> GetRoutes()
    {
        return _horizons.GetRouteOptions();
    }

    /// <summary>Horizonte › Ruta (o solo el horizonte/ruta) de una tarea.</summary>
    public string RouteName(long? containerId)
    {
        return _horizons.RouteName(containerId);
    }

    /// <summary>
    /// Título y descripción se limitan en bytes UTF-8 (no en caracteres, por
    /// las tildes).
    /// </summary>
    public static string? ValidateTask(string title, string description)
    {
        if (string.IsNullOrWhiteSpace(title))
        {
            return "Escribí un título para la tarea.";
        }

        if (Encoding.UTF8.GetByteCount(title.Trim()) > MaxTitleBytes)
        {
            return "El título es demasiado largo.";
        }

        if (Encoding.UTF8.GetByteCount(description.Trim()) > MaxDescriptionBytes)
        {
            return "La descripción es demasiado larga (hasta 1000 caracteres, un poco menos si tiene tildes).";
        }

        return null;
    }

    /// <summary>
    /// Crea una tarea local primero (con un UUID como id) y la registra en
    /// el registro offline para que la sincronización la envíe luego.
    /// </summary>
    public TaskItem CreateTask(string title, string description, TaskPriority priority, long? containerId)
    {
        DateTime now = DateTime.Now;
        TaskItem task = new()
        {
            Id = Guid.NewGuid().ToString(),
            WorkspaceId = Workspace.Id,
            ContainerId = containerId,
            Title = title.Trim(),
            Description = description.Trim(),
            Priority = priority,
            CreatedAt = now,
            UpdatedAt = now,
        };

        // The local save comes before the log entry, so a pending change never points to a task
        // missing from the database.
        _taskRepository.Save(task);
        _offlineService.LogTaskCreation(Workspace.Id, task);
        return task;
    }

    public void UpdateTask(TaskItem task, string title, string description, TaskPriority priority)
    {
        task.Title = title.Trim();
        task.Description = description.Trim();
        task.Priority = priority;
        task.UpdatedAt = DateTime.Now;

        _taskRepository.Save(task);
        _offlineService.LogTaskUpdate(Workspace.Id, task);
    }

    public bool CompleteTask(TaskItem task)
    {
        if (!task.CanBeCompleted)
        {
            return false;
        }

        task.Completed = true;
        task.CompletedAt = DateTime.Now;
        // DateTime.Now is read twice, so CompletedAt and UpdatedAt can differ by a few ticks.
        task.UpdatedAt = DateTime.Now;
        _taskRepository.Save(task);
        _offlineService.LogTaskCompletion(Workspace.Id, task.Id);
        return true;
    }

    public bool DeleteTask(TaskItem task)
    {
        if (!task.CanBeDeleted)
        {
            return false;
        }

        // Deletion is logged by id only, because the local row is already gone.
        _taskRepository.Delete(task.Id);
        _offlineService.LogTaskDeletion(Workspace.Id, task.Id);
        return true;
    }

    public int PendingChangesCount()
    {
        return _offlineService.GetPendingLogs(Workspace.Id).Count;
    }

    /// <summary>
    /// Ciclo completo: envía los cambios pendientes y luego refresca desde el
    /// servidor. Traduce el resultado técnico a un mensaje y un estado que la
    /// pantalla usa para mostrar conexión o sesión vencida en lugar de un
    /// error técnico. Si ya hay una sincronización en curso, deja marcado que
    /// hay que repetir para que la que está corriendo vuelva a hacer el ciclo
    /// al terminar, y devuelve null.
    /// </summary>
    public async Task<SyncOutcome?> SyncAsync()
    {
        // A concurrent call returns null right away; its request is served by the running cycle
        // looping once more.
        if (IsSyncing)
        {
            _syncAgain = true;
            return null;
        }

        IsSyncing = true;
        try
        {
            int sent = 0;
            List<string> rejected = [];
            SyncResult result;
            bool pulled;
            do
            {
                // The flag is cleared before each pass, so a request that arrives during the pass
                // causes exactly one more loop.
                _syncAgain = false;
                result = await _syncService.SyncAsync(Workspace.Id);
                sent += result.Sent;
                rejected.AddRange(result.Rejected);
                pulled = await PullFromServerAsync();
            }
            while (_syncAgain);
            // Only the last pass's result decides whether the state is offline, while the sent
            // count and rejections add up over all passes.
            return BuildOutcome(result, pulled, sent, rejected);
        }
        finally
        {
            IsSyncing = false;
        }
    }

    /// <summary>
    /// Refresca los contenedores y trae las tareas del servidor para
    /// mezclarlas con las locales. False si no se pudo alcanzar el servidor
    /// (se conserva lo local).
    /// </summary>
    private async Task<bool> PullFromServerAsync()
    {
        // A failed container refresh is ignored here; only the task fetch decides whether the
        // server was reached.
        await _horizons.RefreshAsync();
        List<RemoteTask>? remote = await _api.GetTasksAsync(Workspace.Id);
        if (remote == null)
        {
            return false;
        }

        // Si este cliente todavía tiene cambios no confirmados sobre una
        // tarea, esa versión gana y el merge salta sus ids para no pisarla
        // con el snapshot del servidor.
        HashSet<string> withPendingWork = [];
        foreach (OfflineLog log in _offlineService.GetPendingLogs(Workspace.Id))
        {
            if (!string.IsNullOrEmpty(log.EntityId))
            {
                withPendingWork.Add(log.EntityId);
            }
        }

        // Remote tasks hidden from the task list are dropped before the merge.
        List<TaskItem> visibleRemote = remote.FindAll(t => t.ShowsInTaskList)
            .ConvertAll(t => t.ToLocal(Workspace.Id));
        _taskRepository.MergeServerTasks(Workspace.Id, visibleRemote, withPendingWork);
        return true;
    }

    private SyncOutcome BuildOutcome(SyncResult result, bool reachedServer, int sent,
        List<string> rejected)
    {
        // An expired session takes priority over offline and rejection states, because nothing can
        // be sent until the user signs in again.
        if (_api.SessionExpired)
        {
            int pending = PendingChangesCount();
            return new SyncOutcome
            {
                State = SyncState.SessionExpired,
                Rejected = rejected,
                Message = pending > 0
                    ? $"La sesión venció: volvé a iniciar sesión para enviar {pending} cambio(s) pendiente(s)"
                    : "La sesión venció: volvé a iniciar sesión",
            };
        }

        // An interrupted push counts as offline even if the pull afterwards succeeded.
        if (result.Interrupted || !reachedServer)
        {
            int pending = PendingChangesCount();
            return new SyncOutcome
            {
                State = SyncState.Offline,
                Error = result.Error ?? "sin conexión con el servidor",
                Rejected = rejected,
                Message = pending > 0
                    ? $"Sin conexión con el servidor: {pending} cambio(s) pendiente(s), se enviarán al reconectar"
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

        return new SyncOutcome
        {
            State = SyncState.UpToDate,
            Message = sent > 0 ? "Guardado en el servidor" : "Todo al día",
        };
    }
}
