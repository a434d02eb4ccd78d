namespace HabitTrack.Desktop;

/// <summary>
/// Start-up settings of a Windows Forms program, as the SDK generates them for .NET 6 and later.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
