using System.Windows.Forms;
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;

namespace HabitTrack.Desktop.Views;

/// <summary>Acciones que el hub devuelve a la ventana principal.</summary>
public enum NavigationAction
{
    /// <summary>
    /// Returned to the main window, which acts on it; the order carries no meaning of its own.
    /// </summary>
    Exit,
    OpenWorkspace,
    ChangeWorkspace,
    Logout,
}
