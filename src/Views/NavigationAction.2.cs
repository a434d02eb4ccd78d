namespace HabitTrack.Desktop.Views;

/// <summary>
/// Lo que eligió el usuario en el menú principal.
/// </summary>
public enum NavigationAction { Exit, OpenWorkspace, ChangeWorkspace, Logout }
