namespace HabitTrack.Desktop.Models;

/// <summary>
/// Progreso de un conjunto de tareas: completadas sobre total.
/// </summary>
public record TaskProgress(int Completed, int Total)
{
    /// <summary>
    /// Porcentaje entero redondeado al más próximo. Usa MidpointRounding.ToEven,
    /// el redondeo bancario de .NET (por defecto, salvo que se indique otro).
    /// </summary>
    public int Percent => Total == 0
        ? 0
        : (int)Math.Round(Completed * 100.0 / Total);

    /// <summary>
    /// Example: 1 of 8 is 12.5 and rounds to even, giving 12. 3 of 8 is 37.5 and gives 38. A zero
    /// total shows text instead of dividing by zero.
    /// </summary>
    public override string ToString() => Total == 0
        ? "Todavía no tiene tareas"
        : $"{Completed} de {Total} tareas completadas ({Percent}%)";
}
