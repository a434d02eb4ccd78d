namespace HabitTrack.Desktop.Models;

/// <summary>Filtros de la lista de tareas.</summary>
public enum TaskFilter
{
    /// <summary>
    /// Todas is the default branch of Filter and matches every task.
    /// </summary>
    Todas,
    /// <summary>No completadas: lo que queda pendiente (incluye atrasadas).</summary>
    Pendientes,
    Atrasadas,
    Completadas,
    Mías,
}
