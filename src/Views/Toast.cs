/*
 * Shows a brief colored pop-up in the bottom-right corner of the primary screen's working area.
 * Success, Warning and Error only pick a background color and call Show. Show builds a new
 * ToastForm, positions and displays it without taking focus, then starts a timer that closes it
 * after DurationMs. Each call opens its own window at the same spot, so toasts shown close
 * together overlap.
 */
namespace HabitTrack.Desktop.Views;

/// <summary>Notificación pop-up breve en la esquina inferior derecha.</summary>
public static class Toast
{
    private const int DurationMs = 3000;

    private static readonly Color SuccessColor = Color.FromArgb(46, 125, 50);
    private static readonly Color WarningColor = Color.FromArgb(160, 72, 0);
    private static readonly Color ErrorColor = Color.FromArgb(198, 40, 40);

    public static void Success(string message) => Show(message, SuccessColor);

    public static void Warning(string message) => Show(message, WarningColor);

    public static void Error(string message) => Show(message, ErrorColor);

    private static void Show(string message, Color background)
    {
        var toast = new ToastForm
        {
            Text = "Telbenor",
            Size = new Size(400, 100),
            FormBorderStyle = FormBorderStyle.FixedToolWindow,
            ShowInTaskbar = false,
            StartPosition = FormStartPosition.Manual,
            BackColor = background
        };
        // With no primary screen, a 1024x768 area is used, which puts the 400x100 toast at (614,
        // 658).
        var area = Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0, 0, 1024, 768);
        toast.Location = new Point(area.Right - toast.Width - 10, area.Bottom - toast.Height - 10);

        toast.Controls.Add(new Label
        {
            Text = message,
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(15),
            ForeColor = Color.White
        });

        // Show is non-modal and returns at once; only the timer ends the toast's life.
        toast.Show();

        // A Windows Forms timer ticks on the UI thread, so the toast can be closed from Tick.
        // Disposing the timer first makes the handler run just once.
        var timer = new System.Windows.Forms.Timer { Interval = DurationMs };
        timer.Tick += (_, _) =>
        {
            timer.Dispose();
            toast.Close();
        };
        timer.Start();
    }

    /// <summary>Ventana de notificación que no se activa ni toma el foco.</summary>
    private sealed class ToastForm : Form
    {
        private const int WsExTopmost = 0x00000008;
        private const int WsExNoActivate = 0x08000000;

        /// <summary>
        /// The toast appears without pulling focus from the window the user is typing in.
        /// </summary>
        protected override bool ShowWithoutActivation => true;

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                // The topmost and no-activate extended styles keep the toast above other windows
                // and stop a click from activating it.
                cp.ExStyle |= WsExTopmost | WsExNoActivate;
                return cp;
            }
        }
    }
}
