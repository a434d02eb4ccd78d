using System.Drawing;

namespace HabitTrack.Desktop.Views;

public static class AppIcons
{
    private static readonly System.Reflection.Assembly Assembly = typeof(AppIcons).Assembly;

    /// <summary>
    /// Cached images are shared by every caller and never disposed, so callers must not dispose
    /// them.
    /// </summary>
    private static readonly Dictionary<string, Image> Cache = new();

    /// <summary>Ícono de la ventana, cargado una sola vez desde el recurso embebido.</summary>
    public static Icon WindowIcon { get; } = new(Assembly.GetManifestResourceStream("app.ico")!);

    /// <summary>Logo en 48x48 generado a partir del ícono de la ventana.</summary>
    public static Image Logo { get; } = new Icon(WindowIcon, 48, 48).ToBitmap();

    /// <summary>
    /// Ícono PNG embebido para botones. Queda cacheado durante la sesión.
    /// </summary>
    public static Image Get(string name)
    {
        if (!Cache.TryGetValue(name, out var image))
        {
            // The stream stays open because GDI+ needs it for the image's lifetime.
            image = Image.FromStream(Assembly.GetManifestResourceStream($"Icons.{name}.png")!);
            Cache[name] = image;
        }
        return image;
    }
}
