using System.Diagnostics;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Views;

/// <summary>Apertura de links que abren la web en el navegador predeterminado.</summary>
public static class WebLinks
{
    public static void OpenManual()
    {
        // Checking first gives a specific message instead of the generic browser failure from
        // Open.
        if (!File.Exists(Config.ManualPath))
        {
            Logger.Error($"No se encontró el manual en {Config.ManualPath}");
            Toast.Error($"No se encontró el manual de usuario. Reinstalá la aplicación.");
            return;
        }
        Open(Config.ManualPath);
    }

    /// <summary>Abre una URL en el navegador predeterminado del sistema.</summary>
    public static void Open(string url)
    {
        try
        {
            // On Windows UseShellExecute opens a URL or document with its associated program rather
            // than launch it as an executable; Mono on Unix does not, so there xdg-open gets it.
            Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                ? new ProcessStartInfo("xdg-open", $"\"{url}\"") { UseShellExecute = false }
                : new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            // The address is shown so the user can open it by hand.
            Logger.Error($"No se pudo abrir {url}", ex);
            Toast.Error($"No se pudo abrir el navegador. La dirección es {url}");
        }
    }

    /// <summary>Convierte en link un texto de una etiqueta, abriendo la URL asociada.</summary>
    public static void Attach(LinkLabel label, params (string Text, string Url)[] links)
    {
        label.Links.Clear();
        foreach (var (text, url) in links)
        {
            // Only the first ordinal match becomes a link; a phrase missing from the label text is
            // silently left unlinked, so label wording must keep these phrases.
            int index = label.Text.IndexOf(text, StringComparison.Ordinal);
            if (index >= 0)
                label.Links.Add(index, text.Length, url);
        }
        label.LinkClicked += (_, e) =>
        {
            // The URL travels as LinkData.
            if (e.Link?.LinkData is string url)
                Open(url);
        };
    }
}
