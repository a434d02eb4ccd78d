/*
 * Each test drives the program's controllers against the in-memory backend that Backend starts
 * once. It checks both what the controllers report and, through Session.ServerTasksAsync, what the
 * server stored. Every test signs up fresh accounts with random emails, so accounts from earlier
 * tests never collide. Task changes are made locally first and reach the server only on SyncAsync,
 * which is why most checks against the server follow a sync.
 */
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;
using HabitTrack.Desktop.Utils;
using Xunit;

/// <summary>One test a job of shared/PLAN.md, through the controllers as Program joins them.</summary>
public class JobTests
{
    /// <summary>
    /// Backend.Start is empty, but touching Backend runs its static constructor once, before any
    /// test uses Config or the server. That constructor sets the temporary data folder, captures
    /// console output and starts listening.
    /// </summary>
    public JobTests() => Backend.Start();

    [Fact]
    public async Task LogInAndResumeTheSavedSession()
    {
        var email = Backend.NewEmail();
        Assert.True((await new ApiClient().RegisterAsync("Ana", email, Backend.Password)).IsSuccess);

        var auth = new AuthController(new ApiClient());
        // A blank email fails with the controller's own wording, so no request is needed to reject
        // it.
        Assert.False(await auth.LoginAsync(" ", Backend.Password));
        Assert.Equal("Ingresá tu correo y tu contraseña.", auth.ErrorMessage);
        Assert.False(await auth.LoginAsync(email, "Otra#2026"));
        Assert.Equal("Correo o contraseña incorrectos.", auth.ErrorMessage);
        // The leading space is accepted. The replacement server trims the email as well, so this
        // passes whether or not the client trims it.
        Assert.True(await auth.LoginAsync(" " + email, Backend.Password));
        Assert.Equal(email, auth.CurrentUser!.Email);

        // A new start resumes offline from the saved tokens and session.json.
        var resumed = new AuthController(new ApiClient());
        // A new controller with a new ApiClient signs in without calling LoginAsync, using only
        // what the earlier login saved to disk.
        Assert.True(resumed.TryResumeSession());
        Assert.Equal(auth.CurrentUser.Id, resumed.CurrentUser!.Id);

        resumed.Logout();
        // Logout must clear what TryResumeSession reads, or this fresh controller would resume
        // again.
        Assert.False(new AuthController(new ApiClient()).TryResumeSession());
    }

    [Fact]
    public async Task CreateAnAccount()
    {
        var email = Backend.NewEmail();
        var auth = new AuthController(new ApiClient());
        // The replacement server accepts any non-empty password, so this 5-character rejection
        // comes from the controller's check of at least 8 characters.
        Assert.False(await auth.RegisterAsync("Ana", email, "corta", "corta"));
        Assert.Equal("La contraseña debe tener al menos 8 caracteres.", auth.ErrorMessage);

        Assert.True(await auth.RegisterAsync("Ana", email, Backend.Password, Backend.Password));
        Assert.Equal("Ana", auth.CurrentUser!.Name);
        Assert.Contains(email, auth.CurrentUser.VerificationNotice);

        var again = new AuthController(new ApiClient());
        // The server's text for a duplicate email has no final period, so the message asserted
        // here is the controller's wording.
        Assert.False(await again.RegisterAsync("Otra", email, Backend.Password, Backend.Password));
        Assert.Equal("Ya existe una cuenta con ese correo.", again.ErrorMessage);
    }

    [Fact]
    public async Task ListCreateAndJoinWorkspaces()
    {
        var owner = await Backend.SignUpAsync();
        Assert.Empty(owner.Auth.Workspaces);
        // The server's message for a blank name differs, so this one comes from the controller
        // before any request.
        Assert.Equal("Escribí un nombre.", await owner.Auth.CreateWorkspaceAsync(" ", isTeam: true));
        Assert.Null(await owner.Auth.CreateWorkspaceAsync("Equipo", isTeam: true));
        var team = Assert.Single(owner.Auth.Workspaces);
        Assert.Equal("Equipo (Equipo)", team.ToString());
        // Creating a workspace also records it as the last one used.
        Assert.Equal(team.Id, owner.Auth.LastWorkspaceId);

        var member = await Backend.SignUpAsync("Beto");
        // This string is the server's error text word for word.
        Assert.Equal("El código de invitación no es válido", await member.Auth.JoinWorkspaceAsync("NOEXISTE"));
        // LastInviteCode scans the captured console for the newest printed code. That only finds
        // this workspace's code because tests run one at a time.
        Assert.Null(await member.Auth.JoinWorkspaceAsync(Backend.LastInviteCode()));
        Assert.Equal(team.Id, Assert.Single(member.Auth.Workspaces).Id);

        // The member's join does not reach the owner's list until it is fetched again. The server
        // counts members from its role table: owner plus member gives 2.
        Assert.True(await owner.Auth.RefreshWorkspacesAsync());
        Assert.Equal(2, Assert.Single(owner.Auth.Workspaces).MemberCount);
    }

    [Fact]
    public async Task TaskListIsSortedSearchedAndFiltered()
    {
        var session = await Backend.OwnerWithWorkspaceAsync();
        var tasks = session.Tasks;
        var today = DateTime.Today;
        var later = tasks.CreateTask("Sin fecha", "", TaskPriority.Urgente, null);
        var low = tasks.CreateTask("Baja mañana", "", TaskPriority.Baja, null, today.AddDays(1));
        var high = tasks.CreateTask("Alta mañana", "ir al Gimnasío", TaskPriority.Alta, null, today.AddDays(1));
        var overdue = tasks.CreateTask("Atrasada", "", TaskPriority.Media, null, today.AddDays(-2), session.Auth.CurrentUser!.Id);
        var done = tasks.CreateTask("Hecha", "", TaskPriority.Media, null, today.AddDays(-5));
        tasks.CompleteTask(done);

        var list = tasks.GetTasks();
        // The expected order shows the sort rules. Pending tasks come before completed ones, so
        // done (due −5 days) is last. Earlier due dates come first: overdue (−2) precedes the +1
        // day pair. On the same date, higher priority wins: high precedes low. Undated tasks
        // follow dated ones even when urgent: later comes after low.
        Assert.Equal(new[] { overdue.Id, high.Id, low.Id, later.Id, done.Id }, list.Select(t => t.Id));

        // The search ignores case and accents: "gimnasio" finds "Gimnasío" in the description, and
        // "ALTA" matches the title "Alta mañana".
        Assert.Equal(high.Id, Assert.Single(tasks.Filter(list, "gimnasio ALTA", TaskFilter.Todas)).Id);
        Assert.Equal(4, tasks.Filter(list, "", TaskFilter.Pendientes).Count);
        // The completed task is also past due (−5 days) but is left out, so "Atrasadas" counts
        // only pending tasks.
        Assert.Equal(overdue.Id, Assert.Single(tasks.Filter(list, "", TaskFilter.Atrasadas)).Id);
        Assert.Equal(done.Id, Assert.Single(tasks.Filter(list, "", TaskFilter.Completadas)).Id);
        // Only overdue was created with the current user as assignee.
        Assert.Equal(overdue.Id, Assert.Single(tasks.Filter(list, "", TaskFilter.Mías)).Id);
    }

    [Fact]
    public async Task CreateATaskAndSyncIt()
    {
        var session = await Backend.OwnerWithWorkspaceAsync();
        Assert.Null(await session.Horizons.CreateHorizonAsync("Salud"));
        var horizon = session.Horizons.GetHorizons().Single();
        // The first route option of a horizon is "(Directo en el horizonte)", as HorizonsAndRoutes
        // asserts.
        var route = session.Tasks.GetRoutes(horizon.Id).First();
        var due = DateTime.Today.AddDays(3).AddHours(14).AddMinutes(30);

        var local = session.Tasks.CreateTask(" Correr ", "5 km", TaskPriority.Alta, route.ContainerId, due, session.Auth.CurrentUser!.Id);
        // The task exists only locally and counts as one queued change until the sync.
        Assert.False(local.ExistsOnServer);
        Assert.Equal(1, session.Tasks.PendingChangesCount());

        var outcome = await session.Tasks.SyncAsync();
        Assert.Equal("Guardado en el servidor", outcome!.Message);
        Assert.Equal(0, session.Tasks.PendingChangesCount());

        var synced = Assert.Single(session.Tasks.GetTasks());
        Assert.True(synced.ExistsOnServer);
        // The title comes back trimmed, and the due time of 14:30 survives the round trip, not
        // just the date.
        Assert.Equal(("Correr", TaskPriority.Alta, due, route.ContainerId), (synced.Title, synced.Priority, synced.DueDate, synced.ContainerId));
        var remote = Assert.Single(await session.ServerTasksAsync());
        // AssigneeId is compared as text because the client's user Id is a string.
        Assert.Equal(("high", session.Auth.CurrentUser.Id), (remote.Priority, remote.AssigneeId.ToString()));
        // A sync with nothing queued reports this message instead of a save.
        Assert.Equal("Todo al día", (await session.Tasks.SyncAsync())!.Message);
    }

    [Fact]
    public async Task EditATask()
    {
        var session = await Backend.OwnerWithWorkspaceAsync();
        session.Tasks.CreateTask("Leer", "", TaskPriority.Media, null, DateTime.Today.AddDays(2));
        await session.Tasks.SyncAsync();
        var task = session.Tasks.GetTasks().Single();
        // The workspace has one member, so the only assignee entry with a non-null Id is the
        // owner.
        var me = session.Tasks.GetAssignees().Single(a => a.Id != null);

        // No due date is passed, so the date of Today+2 set at creation is cleared, and the server
        // shows null.
        session.Tasks.UpdateTask(task, "Leer un libro", "capítulo 3", TaskPriority.Urgente, null, me.Id);
        Assert.Equal("Guardado en el servidor", (await session.Tasks.SyncAsync())!.Message);

        var remote = Assert.Single(await session.ServerTasksAsync());
        Assert.Equal(("Leer un libro", "capítulo 3", "urgent"), (remote.Title, remote.Description, remote.Priority));
        Assert.Null(remote.DueDate);
        Assert.Equal(me.Id, remote.AssigneeId.ToString());
        Assert.Equal("Ana", session.Tasks.AssigneeName(session.Tasks.GetTasks().Single().AssigneeId));
    }

    [Fact]
    public async Task CompleteAndReopenATask()
    {
        var session = await Backend.OwnerWithWorkspaceAsync();
        session.Tasks.CreateTask("Pagar", "", TaskPriority.Media, null);
        await session.Tasks.SyncAsync();
        var task = session.Tasks.GetTasks().Single();

        Assert.True(session.Tasks.CompleteTask(task));
        // Completing an already completed task returns false.
        Assert.False(session.Tasks.CompleteTask(task));
        await session.Tasks.SyncAsync();
        Assert.Equal("completed", Assert.Single(await session.ServerTasksAsync()).Status);
        Assert.True(session.Tasks.GetTasks().Single().Completed);

        Assert.True(session.Tasks.ReopenTask(task));
        Assert.Equal("Guardado en el servidor", (await session.Tasks.SyncAsync())!.Message);
        Assert.Equal("pending", Assert.Single(await session.ServerTasksAsync()).Status);
        Assert.False(session.Tasks.GetTasks().Single().Completed);
    }

    [Fact]
    public async Task DeleteATask()
    {
        var session = await Backend.OwnerWithWorkspaceAsync();
        session.Tasks.CreateTask("Borrar", "", TaskPriority.Media, null);
        await session.Tasks.SyncAsync();
        var task = session.Tasks.GetTasks().Single();
        session.Tasks.CompleteTask(task);
        // A completed task cannot be deleted until it is reopened.
        Assert.False(session.Tasks.DeleteTask(task));

        session.Tasks.ReopenTask(task);
        Assert.True(session.Tasks.DeleteTask(task));
        // The delete applies locally at once. The server still holds the task until the sync.
        Assert.Empty(session.Tasks.GetTasks());
        Assert.Equal("Guardado en el servidor", (await session.Tasks.SyncAsync())!.Message);
        Assert.Empty(await session.ServerTasksAsync());
    }

    [Fact]
    public async Task SyncQueuesChangesOfflineAndSendsThemWhenTheServerIsBack()
    {
        var session = await Backend.OwnerWithWorkspaceAsync();
        // Stopping the listener makes every request fail. The finally block restarts it so later
        // tests still have a server even if an assertion here throws.
        Backend.Server.Stop();
        try
        {
            var task = session.Tasks.CreateTask("Sin red", "", TaskPriority.Media, null);
            session.Tasks.CompleteTask(task);
            var outcome = await session.Tasks.SyncAsync();
            Assert.Equal(SyncState.Offline, outcome!.State);
            // Creating and completing the same task count as two separate queued changes.
            Assert.Equal("Sin conexión con el servidor: 2 cambio(s) pendiente(s), se enviarán al reconectar", outcome.Message);
            Assert.Equal("Sin red", session.Tasks.GetTasks().Single().Title);
        }
        finally
        {
            Backend.Server.Start();
        }
        // After the restart, both queued changes are sent in order, so the task is created and
        // then completed on the server.
        Assert.Equal("Guardado en el servidor", (await session.Tasks.SyncAsync())!.Message);
        Assert.Equal("completed", Assert.Single(await session.ServerTasksAsync()).Status);
    }

    [Fact]
    public async Task SyncRenewsTheAccessTokenOnceAndReportsAnExpiredSession()
    {
        var session = await Backend.OwnerWithWorkspaceAsync();
        // The server never issued this access token, so the first request gets 401. The sync
        // renews the token once with the saved refresh token and then succeeds.
        session.Api.SetAccessToken("vencido");
        session.Tasks.CreateTask("Renovada", "", TaskPriority.Media, null);
        Assert.Equal("Guardado en el servidor", (await session.Tasks.SyncAsync())!.Message);

        // Neither token is known to the server any more: the session has expired.
        TokenStorage.SaveTokens("vencido", "revocado");
        session.Api.SetAccessToken("vencido");
        session.Tasks.CreateTask("Pendiente", "", TaskPriority.Media, null);
        var outcome = await session.Tasks.SyncAsync();
        Assert.Equal(SyncState.SessionExpired, outcome!.State);
        Assert.Equal("La sesión venció: volvé a iniciar sesión para enviar 1 cambio(s) pendiente(s)", outcome.Message);
        Assert.True(session.Tasks.SessionExpired);
    }

    [Fact]
    public async Task MembersMayCompleteButNotCreateAndRefusedChangesAreListed()
    {
        var owner = await Backend.OwnerWithWorkspaceAsync(team: true);
        owner.Tasks.CreateTask("Del owner", "", TaskPriority.Media, null);
        await owner.Tasks.SyncAsync();
        Assert.True(owner.Horizons.CanEdit);

        var member = await Backend.SignUpAsync("Beto");
        Assert.Null(await member.Auth.JoinWorkspaceAsync(Backend.LastInviteCode()));
        await member.OpenAsync(member.Auth.Workspaces.Single());
        Assert.False(member.Horizons.CanEdit);
        Assert.False(member.Tasks.CanEditTasks);
        // This text differs from the server's 403 message, so the controller refuses before any
        // request is made.
        Assert.Equal("Solo el owner o un admin del workspace pueden crear horizontes y rutas.",
            await member.Horizons.CreateHorizonAsync("Mío"));

        // Completing is allowed for members. The server's complete route checks membership, not
        // role.
        member.Tasks.CompleteTask(member.Tasks.GetTasks().Single());
        // The controller still queues a create for a member. The server answers it with 403, and
        // it lands in Rejected.
        member.Tasks.CreateTask("Del miembro", "", TaskPriority.Media, null);
        var outcome = await member.Tasks.SyncAsync();
        Assert.Equal(SyncState.SomeRejected, outcome!.State);
        Assert.Equal("1 cambio(s) enviado(s), 1 rechazado(s)", outcome.Message);
        Assert.StartsWith("Crear: ", Assert.Single(outcome.Rejected));
        Assert.Equal("completed", Assert.Single(await owner.ServerTasksAsync()).Status);
    }

    [Fact]
    public async Task HorizonsAndRoutes()
    {
        var session = await Backend.OwnerWithWorkspaceAsync();
        var horizons = session.Horizons;
        Assert.Equal("Escribí un nombre.", await horizons.CreateHorizonAsync("  "));
        Assert.Null(await horizons.CreateHorizonAsync("Salud"));
        var horizon = horizons.GetHorizons().Single();
        Assert.Null(await horizons.CreateRouteAsync("Correr", horizon.Id));
        Assert.Null(await horizons.CreateRouteAsync("Suelta", null));

        var options = session.Tasks.GetRoutes(horizon.Id);
        // The horizon's options are the direct entry followed by its routes; "Suelta" belongs to
        // no horizon and does not appear here.
        Assert.Equal(new[] { "(Directo en el horizonte)", "Correr" }, options.Select(o => o.Name));
        Assert.Equal(new[] { "(Sin ruta)", "Suelta" }, session.Tasks.GetRoutes(null).Select(o => o.Name));
        Assert.Equal(new[] { "(Sin horizonte)", "Salud" }, session.Tasks.GetHorizonOptions().Select(o => o.Name));
        Assert.Equal("Salud", session.Tasks.RouteName(options[0].ContainerId));
        // RouteName joins the horizon and route names with "›".
        Assert.Equal("Salud › Correr", session.Tasks.RouteName(options[1].ContainerId));

        session.Tasks.CreateTask("A", "", TaskPriority.Media, options[0].ContainerId);
        var done = session.Tasks.CreateTask("B", "", TaskPriority.Media, options[1].ContainerId);
        session.Tasks.CreateTask("C", "", TaskPriority.Media, null);
        session.Tasks.CompleteTask(done);
        var tasks = session.Tasks.GetTasks();
        // A goes directly into the horizon and B goes through its route, so both count. C has no
        // horizon and is left out. Completing B gives 1 of 2, which is 50%.
        Assert.Equal("1 de 2 tareas completadas (50%)", horizons.ProgressOf(horizon, tasks).ToString());
        // Passing null to TasksIn selects the tasks outside every horizon: C alone.
        Assert.Equal("C", Assert.Single(horizons.TasksIn(null, tasks)).Title);
    }

    /// <summary>
    /// The manual must be copied to the program's output folder for Config.ManualPath to find it.
    /// </summary>
    [Fact]
    public void TheManualShipsBesideTheProgram() => Assert.True(File.Exists(Config.ManualPath));
}
