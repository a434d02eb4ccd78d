/*
 * Starts the desktop app by installing process-wide error handlers and then cycling between the
 * login dialog, the workspace hub and the main window. A session restored by TryResumeSession
 * skips the login dialog once. After that, every Logout result clears the session and shows the
 * login dialog again. Closing the login dialog or any other exit action ends the process.
 * RunSession runs the inner hub-to-main-window loop and returns the action that ended it.
 */
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Services;
using HabitTrack.Desktop.Utils;
using HabitTrack.Desktop.Views;

namespace HabitTrack.Desktop;

internal static class Program
{
    [STAThread]
    static void Main()
    {
        // CatchException sends UI-thread exceptions to the ThreadException handler below instead
        // of the default crash dialog. It has to be set before any form is created.
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        Application.ThreadException += (_, e) => ReportUnexpectedError(e.Exception);
        AppDomain.CurrentDomain.UnhandledException += (_, e) => ReportUnexpectedError(e.ExceptionObject as Exception);
        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            // Errores async que se escaparon de un try/catch: se registran, no se muestran.
            Logger.Error("Error en tarea en segundo plano", e.Exception);
            e.SetObserved();
        };

        ApplicationConfiguration.Initialize();

        var api = new ApiClient();
        var authController = new AuthController(api);

        bool resumedSession = authController.TryResumeSession();
        while (true)
        {
            if (!resumedSession)
            {
                using var login = new LoginForm(authController);
                if (login.ShowDialog() != DialogResult.OK) break;
            }
            // Cleared here so that after a logout the next pass shows the login dialog instead of
            // reusing the resumed session.
            resumedSession = false;

            // Only Logout keeps the loop going. Every other action closes the app.
            if (RunSession(api, authController) != NavigationAction.Logout) return;
            authController.Logout();
        }
    }

    /// <summary>Abre el hub y, si hay un espacio, su gestor hasta que pida salir.</summary>
    private static NavigationAction RunSession(ApiClient api, AuthController authController)
    {
        while (true)
        {
            using var hub = new WorkspaceHubForm(authController);
            hub.ShowDialog();

            // Closing the hub without choosing a workspace ends the session with whatever action
            // the hub reported.
            if (hub.NextAction != NavigationAction.OpenWorkspace || hub.SelectedWorkspace == null)
                return hub.NextAction;

            authController.RememberWorkspace(hub.SelectedWorkspace);

            // With no current user the controller receives an empty id.
            var horizonController = new HorizonController(api, hub.SelectedWorkspace, authController.CurrentUser?.Id ?? "");
            var taskController = new TaskController(api, horizonController);
            using var main = new MainForm(taskController, horizonController);
            main.ShowDialog();

            // ChangeWorkspace goes back to the hub. Any other action is passed up to Main.
            if (main.NextAction != NavigationAction.ChangeWorkspace)
                return main.NextAction;
        }
    }

    private static void ReportUnexpectedError(Exception? ex)
    {
        Logger.Error("Error no controlado", ex);
        MessageBox.Show(
            $"Ocurrió un error inesperado. Si el problema continúa, reiniciá la aplicación.\n\nDetalle: {ex?.Message}",
            "Askel", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
}
