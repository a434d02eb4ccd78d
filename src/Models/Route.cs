namespace HabitTrack.Desktop.Models;

/// <summary>
/// ContainerId is null for both sentinel entries, so they differ only by Name.
/// </summary>
public record Route(long? ContainerId, string Name)
{
    public static readonly Route None = new(null, "(Sin ruta)");
    public static readonly Route NoHorizon = new(null, "(Sin horizonte)");

    // Usado como texto del combo de edición.
    public override string ToString() => Name;
}
