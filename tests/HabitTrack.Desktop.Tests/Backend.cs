using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;
using HabitTrack.Desktop.Utils;
using Xunit;

// The tests share one data folder, one database and one backend, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the backend replacement on the port of App.config and points the program's data folder at
/// a temporary one; every test calls it before it touches the program.
/// </summary>
internal static class Backend
{
    public const string Password = "Prueba#2026";
    private static readonly StringWriter ServerOutput = new();
    public static readonly ApiServer.Server Server = new(8765);

    static Backend()
    {
        Config.DataDirectory = Path.Combine(Path.GetTempPath(), "habittrack-tests-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(ServerOutput);
        Server.Start();
    }

    public static void Start() { }

    /// <summary>The invite code that the server printed for the last team workspace.</summary>
    public static string LastInviteCode() =>
        ServerOutput.ToString().Split('\n').Last(l => l.StartsWith("Código de invitación")).Split(' ').Last().Trim();

    public static string NewEmail() => $"u{Guid.NewGuid():N}@example.com";

    /// <summary>Signs up a new account, which also logs it in, as RegisterForm does.</summary>
    public static async Task<Session> SignUpAsync(string name = "Ana")
    {
        var session = new Session();
        Assert.True(await session.Auth.RegisterAsync(name, NewEmail(), Password, Password), session.Auth.ErrorMessage);
        return session;
    }

    /// <summary>A new account with a new workspace open, as the hub and MainForm_Shown leave it.</summary>
    public static async Task<Session> OwnerWithWorkspaceAsync(bool team = false)
    {
        var session = await SignUpAsync();
        Assert.Null(await session.Auth.CreateWorkspaceAsync("Casa", team));
        await session.OpenAsync(session.Auth.Workspaces.Single(w => w.Id == session.Auth.LastWorkspaceId));
        return session;
    }
}

/// <summary>One signed-in user, joined the way Program.RunSession joins the controllers.</summary>
internal sealed class Session
{
    public readonly ApiClient Api = new();
    public readonly AuthController Auth;
    public HorizonController Horizons = null!;
    public TaskController Tasks = null!;

    public Session()
    {
        Backend.Start();
        Auth = new AuthController(Api);
    }

    public async Task OpenAsync(Workspace workspace)
    {
        Auth.RememberWorkspace(workspace);
        Horizons = new HorizonController(Api, workspace, Auth.CurrentUser?.Id ?? "");
        Tasks = new TaskController(Api, Horizons);
        await Tasks.SyncAsync();
        await Horizons.LoadPermissionsAsync();
    }

    public async Task<List<RemoteTask>> ServerTasksAsync() => (await Api.GetTasksAsync(Tasks.Workspace.Id))!;
}
