/*
 * Priority levels from lowest to highest; CompareForList sorts higher values first.
 */
namespace HabitTrack.Desktop.Models;

public enum TaskPriority
{
    Baja,
    Media,
    Alta,
    Urgente
}
