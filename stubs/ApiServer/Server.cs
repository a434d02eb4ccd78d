// Replacement of the task service's REST backend, for running and testing the desktop client on
// this machine. Written from the client's calls (src/Services/ApiClient.cs, Config.Endpoints and
// the models' JSON names); it keeps its state in memory and is lost when it stops.
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TimeZoneConverter;

namespace ApiServer;

public class Server
{
    // Same lifetime as the client's Config.AccessTokenLifetimeSeconds.
    public const int AccessTokenLifetimeSeconds = 900;

    private readonly HttpListener _listener = new();
    private readonly object _lock = new();
    private readonly List<Account> _accounts = new();
    private readonly List<Space> _spaces = new();
    private readonly List<Node> _containers = new();
    private readonly List<Item> _tasks = new();
    private readonly Dictionary<string, (long UserId, DateTime Expires)> _accessTokens = new();
    private readonly Dictionary<string, long> _refreshTokens = new();
    private long _nextId = 1;

    public Server(int port) => _listener.Prefixes.Add($"http://localhost:{port}/");

    public void Start()
    {
        _listener.Start();
        new Thread(() =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop() => _listener.Stop();

    // The backend's own web pages that the client links to (Config.WebPages).
    private static readonly Dictionary<string, string> Pages = new()
    {
        ["terminos"] = "Términos y condiciones",
        ["privacidad"] = "Política de privacidad",
    };

    private void Serve(HttpListenerContext context)
    {
        if (Pages.TryGetValue(context.Request.Url.AbsolutePath.Trim('/'), out var title))
        {
            Send(context, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(
                $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title></head>" +
                $"<body><h1>{title}</h1><p>{title} del servicio de tareas (página del reemplazo local del backend).</p></body></html>"));
            return;
        }
        Reply reply;
        try
        {
            var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            var auth = context.Request.Headers["Authorization"];
            lock (_lock)
                reply = Route(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/').Split('/'), json,
                    auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : null);
        }
        catch (JsonException)
        {
            reply = Fail(400, "Cuerpo JSON inválido");
        }
        Send(context, reply.Status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(
            new { success = reply.Status < 400, data = reply.Data, error = reply.Error })));
    }

    private static void Send(HttpListenerContext context, int status, string contentType, byte[] bytes)
    {
        try
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (ObjectDisposedException)
        {
            // The listener already answered this request itself (e.g. 411 for a body without length).
        }
    }

    private Reply Route(string method, string[] path, JObject body, string? token)
    {
        if (path.Length < 3 || path[0] != "api" || path[1] != "v1") return Fail(404, "Ruta desconocida");
        var route = $"{method} {string.Join("/", path.Skip(2).Select((p, i) => i == 1 && path[2] != "auth" ? "{id}" : p))}";

        switch (route)
        {
            case "POST auth/register": return Register(body);
            case "POST auth/token": return Login(body);
            case "POST auth/refresh": return Refresh(body);
        }

        if (token == null || !_accessTokens.TryGetValue(token, out var session) || session.Expires < DateTime.UtcNow)
            return Fail(401, "Sesión inválida o vencida");
        var user = _accounts.First(a => a.Id == session.UserId);
        var id = path.Length > 3 ? path[3] : "";

        switch (route)
        {
            case "GET workspaces":
                return Ok(_spaces.Where(s => s.Roles.ContainsKey(user.Id)).Select(s => s.ToJson()).ToList());
            case "POST workspaces": return CreateWorkspace(user, body);
            case "POST workspaces/{id}" when id == "join": return Join(user, body);
        }

        if (path[2] == "workspaces")
        {
            var space = _spaces.Find(s => s.PublicId == id);
            if (space == null) return Fail(404, "El workspace no existe");
            if (!space.Roles.TryGetValue(user.Id, out var role)) return Fail(403, "No sos miembro de este workspace");
            var canEdit = role is "owner" or "admin";
            switch (route)
            {
                case "GET workspaces/{id}/members":
                    return Ok(space.Roles.Select(r => new { id = r.Key, name = _accounts.First(a => a.Id == r.Key).Name, role = r.Value }).ToList());
                case "GET workspaces/{id}/containers": return Ok(_containers.FindAll(c => c.WorkspaceId == id));
                case "POST workspaces/{id}/containers/objectives": return canEdit ? CreateContainer(space, body, isHorizon: true) : Forbidden();
                case "POST workspaces/{id}/containers/projects": return canEdit ? CreateContainer(space, body, isHorizon: false) : Forbidden();
                case "GET workspaces/{id}/tasks": return Ok(_tasks.FindAll(t => t.WorkspaceId == id));
                case "POST workspaces/{id}/tasks": return canEdit ? CreateTask(space, body) : Forbidden();
            }
        }
        else if (path[2] == "tasks")
        {
            var task = _tasks.Find(t => t.Id.ToString() == id);
            if (task == null) return Fail(404, "La tarea no existe");
            var space = _spaces.First(s => s.PublicId == task.WorkspaceId);
            if (!space.Roles.TryGetValue(user.Id, out var role)) return Fail(403, "No sos miembro de este workspace");
            var canEdit = role is "owner" or "admin";
            switch (route)
            {
                case "PUT tasks/{id}": return canEdit ? UpdateTask(task, body) : Forbidden();
                case "PUT tasks/{id}/assignee":
                    if (!canEdit) return Forbidden();
                    task.AssigneeId = (long?)body["assignee_id"];
                    return Ok(task);
                case "POST tasks/{id}/complete":
                    if (task.Status == "completed") return Fail(409, "La tarea ya está completada");
                    task.Status = "completed";
                    task.CompletedAt = DateTime.UtcNow;
                    return Ok(task);
                case "DELETE tasks/{id}/complete":
                    if (task.Status != "completed") return Fail(409, "La tarea no está completada");
                    task.Status = "pending";
                    task.CompletedAt = null;
                    return Ok(task);
                case "DELETE tasks/{id}":
                    if (!canEdit) return Forbidden();
                    _tasks.Remove(task);
                    return Ok(null);
            }
        }
        return Fail(404, "Ruta desconocida");
    }

    private Reply Register(JObject body)
    {
        string name = ((string?)body["name"] ?? "").Trim(), email = ((string?)body["email"] ?? "").Trim();
        var password = (string?)body["password"] ?? "";
        if (name == "" || email == "" || password == "") return Fail(400, "Faltan datos de la cuenta");
        if (_accounts.Exists(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
            return Fail(400, "Ya existe una cuenta con ese correo");
        var account = new Account { Id = _nextId++, Email = email, Name = name, Password = password, CreatedAt = DateTime.UtcNow };
        account.VerificationDeadline = account.CreatedAt.AddDays(7);
        _accounts.Add(account);
        return new Reply(201, account, null);
    }

    private Reply Login(JObject body)
    {
        var email = ((string?)body["email"] ?? "").Trim();
        var account = _accounts.Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        if (account == null || account.Password != (string?)body["password"]) return Fail(401, "Correo o contraseña incorrectos");
        var refreshToken = Guid.NewGuid().ToString("N");
        _refreshTokens[refreshToken] = account.Id;
        return Ok(new { user = account, access_token = NewAccessToken(account.Id), refresh_token = refreshToken });
    }

    private Reply Refresh(JObject body)
    {
        if (!_refreshTokens.TryGetValue((string?)body["refreshToken"] ?? "", out var userId))
            return Fail(401, "Token de renovación inválido");
        return Ok(new { access_token = NewAccessToken(userId), access_token_expires_in = AccessTokenLifetimeSeconds });
    }

    private string NewAccessToken(long userId)
    {
        var token = Guid.NewGuid().ToString("N");
        _accessTokens[token] = (userId, DateTime.UtcNow.AddSeconds(AccessTokenLifetimeSeconds));
        return token;
    }

    private Reply CreateWorkspace(Account user, JObject body)
    {
        var name = ((string?)body["name"] ?? "").Trim();
        if (name == "") return Fail(400, "El workspace necesita un nombre");
        var space = new Space
        {
            PublicId = Guid.NewGuid().ToString("N").Substring(0, 12),
            Name = name,
            Type = (string?)body["kind"] == "team" ? "team" : "personal",
            CreatedAt = DateTime.UtcNow,
        };
        space.Roles[user.Id] = "owner";
        if (space.Type == "team")
        {
            space.InviteCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            Console.WriteLine($"Código de invitación de \"{space.Name}\": {space.InviteCode}");
        }
        _spaces.Add(space);
        return Ok(space.ToJson());
    }

    private Reply Join(Account user, JObject body)
    {
        var code = ((string?)body["code"] ?? "").Trim();
        var space = _spaces.Find(s => s.InviteCode != null && string.Equals(s.InviteCode, code, StringComparison.OrdinalIgnoreCase));
        if (space == null) return Fail(404, "El código de invitación no es válido");
        if (!space.Roles.ContainsKey(user.Id)) space.Roles[user.Id] = "member";
        return Ok(space.ToJson());
    }

    /// <summary>A horizon comes with its default bucket; a route may hang from a horizon.</summary>
    private Reply CreateContainer(Space space, JObject body, bool isHorizon)
    {
        var name = ((string?)body["name"] ?? "").Trim();
        if (name == "") return Fail(400, "Escribí un nombre");
        var parentHorizonId = isHorizon ? null : (long?)body["parentHorizonId"];
        if (parentHorizonId != null && !_containers.Exists(c => c.Id == parentHorizonId && c.WorkspaceId == space.PublicId && c.Type == "objective"))
            return Fail(404, "El horizonte no existe");
        var created = new Node { Id = _nextId++, WorkspaceId = space.PublicId, Name = name, Type = isHorizon ? "objective" : "project", ParentId = parentHorizonId };
        _containers.Add(created);
        if (isHorizon)
            _containers.Add(new Node { Id = _nextId++, WorkspaceId = space.PublicId, Name = name, Type = "project", ParentId = created.Id, IsDefaultBucket = true });
        return new Reply(201, created, null);
    }

    private Reply CreateTask(Space space, JObject body)
    {
        var title = ((string?)body["title"] ?? "").Trim();
        if (title == "") return Fail(400, "La tarea necesita un título");
        var containerId = (long?)body["container_id"];
        if (containerId != null && !_containers.Exists(c => c.Id == containerId && c.WorkspaceId == space.PublicId))
            return Fail(404, "El contenedor no existe");
        var task = new Item
        {
            Id = _nextId++, WorkspaceId = space.PublicId, ContainerId = containerId, Title = title,
            AssigneeId = (long?)body["assignee_id"], CreatedAt = DateTime.UtcNow,
        };
        var error = Apply(task, body);
        if (error != null) return Fail(400, error);
        _tasks.Add(task);
        return new Reply(201, task, null);
    }

    private Reply UpdateTask(Item task, JObject body)
    {
        var copy = (Item)task.Clone();
        var error = Apply(copy, body);
        if (error != null) return Fail(400, error);
        _tasks[_tasks.IndexOf(task)] = copy;
        return Ok(copy);
    }

    /// <summary>Copies the keys that were sent; null when they are valid, else the reason.</summary>
    private static string? Apply(Item task, JObject body)
    {
        if (body.ContainsKey("title"))
        {
            task.Title = ((string?)body["title"] ?? "").Trim();
            if (task.Title == "") return "La tarea necesita un título";
        }
        if (body.ContainsKey("description")) task.Description = (string?)body["description"];
        if (body.ContainsKey("priority"))
        {
            task.Priority = (string?)body["priority"] ?? "medium";
            if (!new[] { "low", "medium", "high", "urgent" }.Contains(task.Priority)) return "Prioridad desconocida";
        }
        if (!body.ContainsKey("due_date")) return null;

        // due_date is the local wall time; with due_timezone it also names an instant (due_at).
        task.DueDate = null;
        task.DueAt = null;
        var due = (string?)body["due_date"];
        if (due == null) return null;
        if (!DateTime.TryParse(due, CultureInfo.InvariantCulture, DateTimeStyles.None, out var local)) return "Fecha inválida";
        task.DueDate = local;
        var zone = (string?)body["due_timezone"];
        if (zone == null) return null;
        if (!TZConvert.TryGetTimeZoneInfo(zone, out var info)) return "Zona horaria desconocida";
        task.DueAt = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), info);
        return null;
    }

    private static Reply Ok(object? data) => new(200, data, null);
    private static Reply Fail(int status, string error) => new(status, null, error);
    private static Reply Forbidden() => Fail(403, "Solo el owner o un admin del workspace pueden hacer esto");

    private record Reply(int Status, object? Data, string? Error);

    private class Account
    {
        [JsonProperty("id")] public long Id { get; set; }
        [JsonProperty("email")] public string Email { get; set; } = "";
        [JsonProperty("name")] public string Name { get; set; } = "";
        [JsonIgnore] public string Password { get; set; } = "";
        [JsonProperty("email_verified")] public bool EmailVerified { get; set; }
        [JsonProperty("email_verification_deadline")] public DateTime? VerificationDeadline { get; set; }
        [JsonProperty("created_at")] public DateTime CreatedAt { get; set; }
    }

    private class Space
    {
        public string PublicId = "", Name = "", Type = "personal";
        public string? InviteCode;
        public DateTime CreatedAt;
        public readonly Dictionary<long, string> Roles = new();

        public object ToJson() => new
        {
            public_id = PublicId, name = Name, description = (string?)null, type = Type,
            created_at = CreatedAt, member_count = Roles.Count,
        };
    }

    private class Node
    {
        [JsonProperty("id")] public long Id { get; set; }
        [JsonIgnore] public string WorkspaceId { get; set; } = "";
        [JsonProperty("name")] public string Name { get; set; } = "";
        [JsonProperty("type")] public string Type { get; set; } = "project";
        [JsonProperty("parent_id")] public long? ParentId { get; set; }
        [JsonProperty("is_default_bucket")] public bool IsDefaultBucket { get; set; }
    }

    private class Item : ICloneable
    {
        [JsonProperty("id")] public long Id { get; set; }
        [JsonIgnore] public string WorkspaceId { get; set; } = "";
        [JsonProperty("container_id")] public long? ContainerId { get; set; }
        [JsonProperty("title")] public string Title { get; set; } = "";
        [JsonProperty("description")] public string? Description { get; set; }
        [JsonProperty("type")] public string Type { get; set; } = "task";
        [JsonProperty("status")] public string Status { get; set; } = "pending";
        [JsonProperty("priority")] public string Priority { get; set; } = "medium";
        [JsonProperty("due_date")] public DateTime? DueDate { get; set; }
        [JsonProperty("due_at")] public DateTime? DueAt { get; set; }
        [JsonProperty("assignee_id")] public long? AssigneeId { get; set; }
        [JsonProperty("recurrence_type")] public string? RecurrenceType { get; set; }
        [JsonProperty("completed_at")] public DateTime? CompletedAt { get; set; }
        [JsonProperty("created_at")] public DateTime CreatedAt { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
