using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Controllers;

/// <summary>
/// Horizontes y rutas de un workspace: árbol de contenedores traído del
/// servidor, creación y progreso por horizonte. Los horizontes son
/// contenedores tipo horizon y las rutas son contenedores tipo project.
/// La creación requiere el servidor; la lista cae a la caché de
/// contenedores si falla la red, y el progreso se calcula desde las tareas
/// en memoria.
/// </summary>
public class HorizonController
{
    private readonly ApiClient _api;
    private readonly string _userId;
    private List<Container> _containers;
    private readonly ContainerCacheRepository _cache = new();

    public HorizonController(ApiClient api, Workspace workspace, string userId)
    {
        _api = api;
        _userId = userId;
        Workspace = workspace;
        // Caché primero: el menú muestra algo de inmediato y el refresco
        // desde el servidor corrige si hizo falta.
        _containers = _cache.Load(workspace.Id);
    }

    public Workspace Workspace { get; }

    /// <summary>True/false si se pudo leer la membresía del usuario, null si no.</summary>
    public bool? CanEdit { get; private set; }

    public bool SessionExpired => _api.SessionExpired;

    /// <summary>Los horizontes (contenedores tipo horizon), en el orden del árbol.</summary>
    public List<Container> GetHorizons()
        => _containers.FindAll(c => c.IsHorizon);

    /// <summary>Las rutas de un horizonte; null = las que no cuelgan de ninguno.</summary>
    public List<Container> GetRoutes(long? horizonId)
        => _containers.FindAll(c => c.IsProject
            && c.ParentId == horizonId && !c.IsDefaultBucket);

    /// <summary>
    /// Opciones de ruta para el formulario de tarea: "Ninguna" más una por
    /// cada contenedor tipo project, con su ruta ya resuelta.
    /// </summary>
    public List<Route> GetRouteOptions()
    {
        List<Route> options = [Route.None];
        foreach (Container project in _containers.FindAll(c => c.IsProject))
        {
            options.Add(new Route(project.Id, RouteName(project.Id)));
        }

        return options;
    }

    /// <summary>Horizonte › Ruta para un contenedor tipo project; "" si es null.</summary>
    public string RouteName(long? containerId)
    {
        if (containerId == null)
        {
            return "";
        }

        Container? project = _containers.Find(c => c.Id == containerId);
        if (project == null)
        {
            return "";
        }

        // A project whose parent is missing from the tree falls back to its own name.
        Container? horizon = project.ParentId == null
            ? null
            : _containers.Find(c => c.Id == project.ParentId);
        if (horizon == null)
        {
            return project.Name;
        }

        // The default bucket takes its horizon's name, so a task in it reads as just "Horizon"
        // instead of "Horizon › Bucket".
        return project.IsDefaultBucket ? horizon.Name : $"{horizon.Name} › {project.Name}";
    }

    /// <summary>
    /// Tareas de un contenedor: para una ruta, las suyas; para un horizonte,
    /// las de todas sus rutas; null devuelve las tareas sin contenedor.
    /// </summary>
    public List<TaskItem> TasksIn(Container? container, List<TaskItem> tasks)
    {
        if (container == null)
        {
            return tasks.FindAll(t => t.ContainerId == null);
        }

        if (container.IsProject)
        {
            return tasks.FindAll(t => t.ContainerId == container.Id);
        }

        // Only direct children are collected, so deeper nesting under a horizon adds no tasks to
        // its total.
        HashSet<long> routeIds = [];
        foreach (Container child in _containers.FindAll(c => c.ParentId == container.Id))
        {
            routeIds.Add(child.Id);
        }

        return tasks.FindAll(t => t.ContainerId != null && routeIds.Contains(t.ContainerId.Value));
    }

    /// <summary>Completadas/total de un contenedor según las tareas en memoria.</summary>
    public TaskProgress ProgressOf(Container? container, List<TaskItem> tasks)
    {
        List<TaskItem> scoped = TasksIn(container, tasks);
        // An empty scope gives 0 of 0; callers dividing for a percentage must handle a zero total.
        return new TaskProgress(scoped.FindAll(t => t.Completed).Count, scoped.Count);
    }

    /// <summary>Mensaje de error, o null si el nombre sirve.</summary>
    public static string? ValidateName(string name)
        => string.IsNullOrWhiteSpace(name) ? "Escribí un nombre."
            : (name.Trim().Length > 255
                ? "El nombre puede tener hasta 255 caracteres."
                : null);

    /// <summary>
    /// Trae el árbol de contenedores del servidor y lo guarda en la caché.
    /// False si no hubo conexión o el servidor falló (queda lo de la caché).
    /// </summary>
    public async Task<bool> RefreshAsync()
    {
        List<Container>? remote = await _api.GetContainersAsync(Workspace.Id);
        if (remote == null)
        {
            return false;
        }

        _containers = remote;
        _cache.Save(Workspace.Id, remote);
        return true;
    }

    /// <summary>
    /// Lee la membresía del usuario en el workspace y fija CanEdit.
    /// </summary>
    public async Task LoadPermissionsAsync()
    {
        List<WorkspaceMember>? members = await _api.GetMembersAsync(Workspace.Id);
        if (members == null)
        {
            return; // sin conexión: se mantiene el valor anterior
        }

        WorkspaceMember? me = members.Find(m => m.Id == _userId);
        // If the user is not in the member list, CanEdit becomes false instead of staying unknown.
        CanEdit = me?.CanEdit ?? false;
    }

    public Task<string?> CreateHorizonAsync(string name)
        => CreateAsync(name, () => _api.CreateHorizonAsync(Workspace.Id, name.Trim()), "horizonte");

    public Task<string?> CreateRouteAsync(string name, long? horizonId)
        => CreateAsync(name, () => _api.CreateRouteAsync(Workspace.Id, name.Trim(), horizonId), "ruta");

    /// <summary>
    /// Mensaje de error para el usuario, o null si se creó. Tras crear trae
    /// la lista del servidor: si eso falla, el elemento devuelto por el
    /// servidor se agrega al árbol en memoria y a la caché.
    /// </summary>
    private async Task<string?> CreateAsync(string name, Func<Task<ApiResult>> send, string kind)
    {
        string? validation = ValidateName(name);
        if (validation != null)
        {
            return validation;
        }

        ApiResult result = await send();
        if (!result.IsSuccess)
        {
            if (_api.SessionExpired)
            {
                return "La sesión venció: volvé a iniciar sesión.";
            }

            return result.StatusCode switch
            {
                0 => "Se necesita conexión a internet para crear horizontes y rutas.",
                403 => "Solo el owner o un admin del workspace pueden crear horizontes y rutas.",
                _ => result.Error ?? $"El servidor rechazó el pedido ({result.StatusCode}).",
            };
        }

        Logger.Info($"Creado en {Workspace.Id}: {kind} \"{name.Trim()}\"");
        // The refreshed tree is preferred; the created item is added locally only when the refresh
        // fails, so it is never duplicated.
        if (!await RefreshAsync())
        {
            Container? created = ApiClient.Unwrap<Container>(result.Body);
            if (created != null)
            {
                _containers.Add(created);
                _cache.Save(Workspace.Id, _containers);
            }
        }

        return null;
    }
}
