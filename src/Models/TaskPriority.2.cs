/*
 * Defines the three priority levels a task can have, lowest to highest.
 */
namespace HabitTrack.Desktop.Models;

/// <summary>
/// Declaration order gives Baja the value 0, Media 1 and Alta 2.
/// </summary>
public enum TaskPriority { Baja, Media, Alta }
