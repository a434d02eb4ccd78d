using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Controllers
{
    /// <summary>
    /// Loads and organises the containers of one workspace. Tasks belong to routes. The
    /// tasks of a horizon are the tasks of the routes under it.
    /// </summary>
    public class HorizonController
    {
        private readonly ApiClient _api;
        private readonly string _userId;
        /// <summary>
        /// The cache repository is built with null and used to restore the structure and members
        /// before the first refresh.
        /// </summary>
        private readonly ContainerCacheRepository _cache = new ContainerCacheRepository(null);
        private List<Container> _containers;
        private List<WorkspaceMember> _members;

        /// <summary>Restores the last saved copy of the structure.</summary>
        public HorizonController(ApiClient api, Workspace workspace, string userId)
        {
            _api = api;
            _userId = userId;
            Workspace = workspace;
            // The structure restored from the local copy can be shown offline until RefreshAsync
            // replaces it.
            _containers = _cache.Load(workspace.Id);
            _members = _cache.LoadMembers(workspace.Id);
        }

        public Workspace Workspace { get; }

        /// <summary>
        /// Whether the user may create and move horizons, routes and tasks. It stays null until
        /// <see cref="LoadPermissionsAsync"/> learns the role, which keeps fields disabled.
        /// The server still enforces permissions.
        /// </summary>
        public bool? CanEdit { get; private set; }

        public string UserId => _userId;

        /// <summary>The people a task can be assigned to, starting with the no-assignee option.</summary>
        public List<Assignee> GetAssignees()
        {
            // Assignee.None is always first, so index 0 of a selector bound to this list means
            // "unassigned".
            var assignees = new List<Assignee> { Assignee.None };
            assignees.AddRange(_members.ConvertAll(m => new Assignee(m.Id, m.Name)));
            return assignees;
        }

        public string AssigneeName(string? userId)
        {
            if (userId == null) return "";
            // An assignee who is not among the loaded members, for example someone who left, still
            // gets a placeholder name instead of an empty string.
            return _members.Find(m => m.Id == userId)?.Name ?? "(Otro miembro)";
        }

        /// <summary>Whether a failed call ended a saved session (see <see cref="ApiClient"/>).</summary>
        public bool SessionExpired => _api.SessionExpired;

        public List<Container> GetHorizons() => _containers.FindAll(c => c.IsHorizon);

        /// <summary>Routes directly under a horizon, or outside any horizon when horizonId is null.</summary>
        public List<Container> GetRoutes(long? horizonId) => _containers.FindAll(
            c => c.IsProject && c.ParentId == horizonId && !c.IsDefaultBucket);

        /// <summary>Options for the "move to horizon" selector, plus the no-horizon option.</summary>
        public List<Route> GetHorizonOptions()
        {
            var options = new List<Route> { Route.NoHorizon };
            foreach (Container horizon in GetHorizons())
                options.Add(new Route(horizon.Id, horizon.Name));
            return options;
        }

        /// <summary>
        /// Options for the "move to route" selector for a horizon: its forwarding bucket, if it
        /// has one, then its routes. With no horizon, the options are the no-route option and
        /// the standalone routes.
        /// </summary>
        public List<Route> GetRouteOptions(long? horizonId)
        {
            var options = new List<Route>();
            if (horizonId == null)
            {
                options.Add(Route.None);
            }
            else
            {
                // Only a horizon can have a bucket; at top level the no-route option takes its
                // place.
                Container? bucket = _containers.Find(c => c.ParentId == horizonId && c.IsDefaultBucket);
                if (bucket != null) options.Add(new Route(bucket.Id, "(Directo en el horizonte)"));
            }
            foreach (Container route in GetRoutes(horizonId))
                options.Add(new Route(route.Id, route.Name));
            return options;
        }

        /// <summary>Human-readable position for a task: "Ruta" or "Horizonte › Ruta".</summary>
        public string RouteName(long? containerId)
        {
            Container? project = containerId == null ? null : _containers.Find(c => c.Id == containerId.Value);
            if (project == null) return "";
            Container? horizon = project.ParentId == null ? null : _containers.Find(c => c.Id == project.ParentId.Value);
            if (horizon == null) return project.Name;
            // A task in a horizon's default bucket is shown under the horizon name alone, because
            // the bucket has no route name of its own.
            return project.IsDefaultBucket ? horizon.Name : horizon.Name + " › " + project.Name;
        }

        /// <summary>
        /// Tasks of a container. For a route, these are its own tasks. For a horizon, they are
        /// the tasks of all the containers under it. For null, they are the tasks that are not
        /// in any container.
        /// </summary>
        public List<TaskItem> TasksIn(Container? container, List<TaskItem> tasks)
        {
            if (container == null) return tasks.FindAll(t => t.ContainerId == null);
            if (container.IsProject) return tasks.FindAll(t => t.ContainerId == container.Id);

            var routeIds = new HashSet<long>();
            // Only direct children are collected, including the default bucket; tasks of routes
            // nested more deeply are not counted.
            foreach (Container route in _containers.FindAll(c => c.ParentId == container.Id))
                routeIds.Add(route.Id);
            return tasks.FindAll(t => t.ContainerId != null && routeIds.Contains(t.ContainerId.Value));
        }

        /// <summary>Completed tasks out of all tasks of a container. Tasks in its routes count towards it.</summary>
        public TaskProgress ProgressOf(Container container, List<TaskItem> tasks)
        {
            List<TaskItem> scoped = TasksIn(container, tasks);
            // For example, 3 completed out of 5 gives TaskProgress(3, 5); an empty container gives
            // (0, 0).
            return new TaskProgress(scoped.FindAll(t => t.Completed).Count, scoped.Count);
        }

        /// <summary>Checks all of a name's rules. Returns an error message, or null when the name is valid.</summary>
        public static string? ValidateName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return "Escribí un nombre.";
            // The length is measured after trimming, matching the trimmed name that is sent to the
            // server.
            if (name.Trim().Length > Container.MaxNameLength) return $"El nombre puede tener hasta {Container.MaxNameLength} caracteres.";
            return null;
        }

        /// <summary>
        /// Reloads the structure from the backend and rewrites the local copy.
        /// Returns false when the server could not be reached.
        /// </summary>
        public async Task<bool> RefreshAsync()
        {
            List<Container>? containers = await _api.GetContainersAsync(Workspace.Id);
            if (containers == null) return false;

            _containers = containers;
            _cache.Save(Workspace.Id, containers);
            return true;
        }

        /// <summary>Loads the workspace members and works out whether this user can edit.</summary>
        public async Task LoadPermissionsAsync()
        {
            List<WorkspaceMember>? members = await _api.GetMembersAsync(Workspace.Id);
            // When the members call fails, CanEdit stays as it was, so it can remain null and keep
            // editing disabled.
            if (members == null) return;

            _members = members;
            _cache.SaveMembers(Workspace.Id, members);
            WorkspaceMember? me = members.Find(m => m.Id == _userId);
            // A user missing from the member list gets false, not null, so editing is denied once
            // the list is known.
            CanEdit = me?.CanEdit ?? false;
        }

        public Task<string?> CreateHorizonAsync(string name) =>
            CreateAsync(name, () => _api.CreateHorizonAsync(Workspace.Id, name.Trim()), "horizonte");

        public Task<string?> CreateRouteAsync(string name, long? horizonId) =>
            CreateAsync(name, () => _api.CreateRouteAsync(Workspace.Id, name.Trim(), horizonId), "ruta");

        private async Task<string?> CreateAsync(string name, Func<Task<ApiResult>> send, string kind)
        {
            string? error = ValidateName(name);
            if (error != null) return error;

            ApiResult result = await send();
            if (!result.IsSuccess)
            {
                if (_api.SessionExpired) return "La sesión venció: volvé a iniciar sesión.";
                return result.StatusCode switch
                {
                    0 => "Se necesita conexión a internet para crear horizontes y rutas.",
                    403 => "Solo el owner o un admin del workspace pueden crear horizontes y rutas.",
                    _ => result.Error ?? $"El servidor rechazó el pedido ({result.StatusCode}).",
                };
            }

            Logger.Info($"Creado en {Workspace.Id}: {kind} \"{name.Trim()}\"");

            // The fallback only applies when the reload fails; a successful reload already
            // contains the new container.
            if (!await RefreshAsync())
            {
                // The refresh failed, so add the container that the server just returned.
                Container? created = ApiClient.Unwrap<Container>(result.Body);
                if (created != null)
                {
                    _containers.Add(created);
                    // The fallback list is saved too, so the new container is still there after a
                    // restart even without a later refresh.
                    _cache.Save(Workspace.Id, _containers);
                }
            }
            return null;
        }
    }
}
