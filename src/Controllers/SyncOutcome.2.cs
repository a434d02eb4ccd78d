using HabitTrack.Desktop.Services;

namespace HabitTrack.Desktop.Controllers;

/// <summary>
/// Lectura del ciclo de sincronización para que la pantalla pueda mostrar el
/// estado de la conexión.
/// </summary>
public enum SyncState
{
    /// <summary>Todo lo pendiente fue confirmado por el servidor.</summary>
    UpToDate,
    /// <summary>No se pudo alcanzar el servidor; los cambios quedan pendientes.</summary>
    Offline,
    /// <summary>El servidor recibió la cola pero marcó items como descartados.</summary>
    SomeRejected,
    /// <summary>La sesión venció; hay que volver a iniciar sesión.</summary>
    SessionExpired,
}

/// <summary>
/// The result of one sync cycle as shown to the screen; Rejected stays empty unless the server
/// discarded items.
/// </summary>
public class SyncOutcome
{
    public SyncState State { get; init; }
    /// <summary>Texto corto para la etiqueta de estado del workspace.</summary>
    public string Message { get; init; } = "";
    /// <summary>Descripción del fallo técnico cuando hubo uno.</summary>
    public string? Error { get; init; }
    /// <summary>
    /// Rejected items from every pass of a repeated sync are gathered here.
    /// </summary>
    public List<string> Rejected { get; init; } = [];
}
