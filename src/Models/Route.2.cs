namespace HabitTrack.Desktop.Models;

/// <summary>
/// Ruta de los paneles de navegación: el contenedor en el que se ubica la
/// vista y cómo etiquetarla.
/// </summary>
public record Route(long? ContainerId, string Name)
{
    /// <summary>
    /// Entry for views with no container. ToString shows its label in lists.
    /// </summary>
    public static readonly Route None = new(null, "(Sin ruta)");

    public override string ToString() => Name;
}
