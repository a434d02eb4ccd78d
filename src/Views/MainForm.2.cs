/*
 * Runs the main workspace window: a grid of the user's tasks, a panel for adding tasks, and
 * buttons to edit, complete, delete and synchronize them through TaskController. Each local change
 * runs inside TryChange, and only on success does AfterChange rebuild the grid and start a
 * background sync. A sync also starts when the form is first shown, every 60 seconds while changes
 * are pending, when the network comes back, when the PC resumes from sleep, and on demand. Role
 * permissions come from HorizonController after the first sync and gate the editing controls. The
 * form never navigates by itself: it sets NextAction and closes, and the caller acts on it.
 */
using System.Drawing;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Views;

/// <summary>
/// Pantalla principal del workspace: tareas del usuario, con creación, edición,
/// completado, eliminación y sincronización con el servidor.
/// </summary>
public partial class MainForm : Form
{
    private readonly TaskController _controller;
    private readonly HorizonController _horizons;

    public MainForm(TaskController controller, HorizonController horizons)
    {
        InitializeComponent();

        _controller = controller;
        _horizons = horizons;

        // Replaces the designer's fixed title with one that names the current workspace.
        Text = $"Telbenor - {controller.Workspace.Name}";
        Icon = AppIcons.WindowIcon;

        btnCreate.Image = AppIcons.Get("add");
        btnEdit.Image = AppIcons.Get("edit");
        btnComplete.Image = AppIcons.Get("complete");
        btnDelete.Image = AppIcons.Get("delete");
        btnSync.Image = AppIcons.Get("sync");
        mnuSync.Image = AppIcons.Get("sync");
        mnuChangeWorkspace.Image = AppIcons.Get("switch");
        mnuLogout.Image = AppIcons.Get("logout");
        btnHorizons.Image = AppIcons.Get("horizon");
        mnuHorizons.Image = AppIcons.Get("horizon");

        // Lists every TaskPriority value and preselects Media, so cboPriority always has a
        // selection for the cast in btnCreate_Click.
        foreach (var priority in Enum.GetValues<TaskPriority>())
        {
            cboPriority.Items.Add(priority);
        }
        cboPriority.SelectedItem = TaskPriority.Media;

        // RefreshRoutes forces a route selection, which btnCreate_Click later casts without a null
        // check.
        RefreshRoutes();
        RefreshTasks();
    }

    /// <summary>Acción pendiente que el controlador debe ejecutar al cerrar esta pantalla.</summary>
    public NavigationAction NextAction { get; private set; }

    // ---------- Ciclo de vida ----------

    private async void MainForm_Shown(object? sender, EventArgs e)
    {
        // Both are static events, so they keep a reference to this form until MainForm_FormClosed
        // removes the handlers.
        NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        SystemEvents.PowerModeChanged += OnPowerModeChanged;
        tmrRetry.Start();
        // The first sync is awaited before permissions load, so the role is read after the local
        // data has been refreshed.
        await SyncAsync(manual: false);

        // Permissions depend on the workspace role; apply them once loaded.
        await _horizons.LoadPermissionsAsync();
        // The form can close during the awaits, for example when a session-expired prompt leads to
        // Close, so no controls are touched after disposal.
        if (!IsDisposed)
        {
            ApplyPermissions();
        }
    }

    private void MainForm_FormClosed(object? sender, FormClosedEventArgs e)
    {
        NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
        SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        tmrRetry.Stop();
    }

    // ---------- Alta ----------

    private void btnCreate_Click(object? sender, EventArgs e)
    {
        if (!RequireEditPermission())
        {
            return;
        }

        // A non-null result is a user-facing message. Focus returns to the title box so the user
        // can correct it.
        var error = TaskController.ValidateTask(txtTaskTitle.Text, txtTaskDescription.Text);
        if (error != null)
        {
            Toast.Warning(error);
            txtTaskTitle.Focus();
            return;
        }

        var priority = (TaskPriority)cboPriority.SelectedItem!;
        var route = (Route)cboRoute.SelectedItem!;

        // The lambda assigns the created task, and TryChange returns false on any exception, so
        // created is non-null when AfterChange runs.
        TaskItem? created = null;
        if (!TryChange(() => created = _controller.CreateTask(txtTaskTitle.Text, txtTaskDescription.Text,
                priority, route.ContainerId), "No se pudo guardar la tarea"))
        {
            return;
        }

        // The inputs are cleared only after a successful save, so a failed save keeps what the
        // user typed.
        txtTaskTitle.Clear();
        txtTaskDescription.Clear();
        cboPriority.SelectedItem = TaskPriority.Media;
        txtTaskTitle.Focus();

        AfterChange($"Tarea '{created!.Title}' creada");
    }

    // ---------- Edición / completado / borrado ----------

    private void btnEdit_Click(object? sender, EventArgs e)
    {
        if (!RequireEditPermission())
        {
            return;
        }

        var task = RequireSelectedTask("editar");
        if (task == null)
        {
            return;
        }

        // The using block disposes the dialog after its TaskTitle, TaskDescription and
        // TaskPriority values are read below.
        using var editForm = new EditTaskForm(task);
        if (editForm.ShowDialog(this) != DialogResult.OK)
        {
            return;
        }

        if (!TryChange(() => _controller.UpdateTask(task, editForm.TaskTitle, editForm.TaskDescription,
                editForm.TaskPriority), "No se pudo guardar la tarea"))
        {
            return;
        }

        AfterChange("Tarea actualizada");
    }

    private void btnComplete_Click(object? sender, EventArgs e)
    {
        // Completing a task does not call RequireEditPermission, unlike creating, editing and
        // deleting.
        var task = RequireSelectedTask("completar");
        if (task == null)
        {
            return;
        }

        var completed = false;
        if (!TryChange(() => completed = _controller.CompleteTask(task), "No se pudo completar la tarea"))
        {
            return;
        }

        // CompleteTask returns false without throwing for a task that is already completed. That
        // case gets a warning instead of a success message.
        if (!completed)
        {
            Toast.Warning("La tarea ya está completada y no se puede reabrir");
            return;
        }

        AfterChange("Tarea marcada como completada");
    }

    private void btnDelete_Click(object? sender, EventArgs e)
    {
        if (!RequireEditPermission())
        {
            return;
        }

        var task = RequireSelectedTask("eliminar");
        if (task == null)
        {
            return;
        }

        // Checked before the confirmation, so the user is never asked to confirm a delete that
        // would be refused.
        if (!task.CanBeDeleted)
        {
            Toast.Warning("Una tarea completada no se puede eliminar");
            return;
        }

        // Button2 ("No") is the default, so pressing Enter at the prompt does not delete the task.
        var confirm = MessageBox.Show(this, $"¿Eliminar la tarea '{task.Title}'?", "Eliminar tarea",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        if (confirm != DialogResult.Yes)
        {
            return;
        }

        if (!TryChange(() => _controller.DeleteTask(task), "No se pudo eliminar la tarea"))
        {
            return;
        }

        AfterChange("Tarea eliminada");
    }

    // ---------- Selección y atajos ----------

    private void dgvTasks_SelectionChanged(object? sender, EventArgs e)
    {
        // RefreshTasks stores the TaskItem in each row's Tag. A null current row disables every
        // action button.
        TaskItem? task = dgvTasks.CurrentRow?.Tag as TaskItem;
        btnEdit.Enabled = task != null && _controller.CanEditTasks;
        btnComplete.Enabled = task?.CanBeCompleted == true;
        btnDelete.Enabled = task?.CanBeDeleted == true && _controller.CanEditTasks;
    }

    private void dgvTasks_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
    {
        // Double-clicking a column header gives RowIndex -1 and is ignored.
        if (e.RowIndex >= 0)
        {
            btnEdit_Click(sender, e);
        }
    }

    private void dgvTasks_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Delete)
        {
            e.Handled = true;
            btnDelete_Click(sender, e);
        }
        else if (e.KeyCode == Keys.Enter)
        {
            // SuppressKeyPress stops the grid from also moving to the next row when Enter opens
            // the editor.
            e.SuppressKeyPress = true;
            btnEdit_Click(sender, e);
        }
    }

    // ---------- Helpers ----------

    private static bool TryChange(Action change, string errorMessage)
    {
        // Any exception is logged and shown as an error toast. The caller gets false and returns
        // without refreshing or syncing.
        try
        {
            change();
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(errorMessage, ex);
            Toast.Error(errorMessage);
            return false;
        }
    }

    /// <summary>Refresca la lista y dispara una sincronización de los cambios.</summary>
    private void AfterChange(string message)
    {
        RefreshTasks();
        Toast.Success(message);
        // The sync is not awaited, so the click handler returns at once.
        _ = SyncAsync(manual: false);
    }

    private bool RequireEditPermission()
    {
        if (_controller.CanEditTasks)
        {
            return true;
        }

        Toast.Warning("Solo el owner o un admin del workspace pueden crear, editar o eliminar tareas");
        return false;
    }

    /// <summary>Enables or disables task editing according to the workspace role permissions.</summary>
    private void ApplyPermissions()
    {
        grpNewTask.Enabled = _controller.CanEditTasks;
        grpNewTask.Text = _controller.CanEditTasks ? "Nueva tarea" : "Nueva tarea (solo owner o admin)";
        // Reruns the selection logic so the row buttons match the newly loaded permissions.
        dgvTasks_SelectionChanged(this, EventArgs.Empty);
    }

    private TaskItem? RequireSelectedTask(string action)
    {
        if (dgvTasks.CurrentRow?.Tag is TaskItem task)
        {
            return task;
        }

        Toast.Warning($"Seleccioná una tarea para {action}");
        return null;
    }

    private void RefreshTasks()
    {
        List<TaskItem> tasks;
        try
        {
            // If the local read fails, the grid keeps its previous rows and only the status bar
            // reports the error.
            tasks = _controller.GetTasks();
        }
        catch (Exception ex)
        {
            Logger.Error("Error al leer las tareas locales", ex);
            SetStatus("No se pudieron leer las tareas guardadas en la PC", Color.Firebrick);
            return;
        }

        // The selected task's Id is saved before the rows are rebuilt. The cursor is restored only
        // if a task with the same Id is still listed.
        var selectedId = (dgvTasks.CurrentRow?.Tag as TaskItem)?.Id;

        dgvTasks.Rows.Clear();
        foreach (var task in tasks)
        {
            var rowIndex = dgvTasks.Rows.Add(task.Title, task.Description, task.Priority,
                _controller.RouteName(task.ContainerId), task.StatusText);
            var row = dgvTasks.Rows[rowIndex];
            row.Tag = task;

            if (task.Completed)
            {
                // Completed tasks stay in the list but are drawn in gray.
                row.DefaultCellStyle.ForeColor = SystemColors.GrayText;
            }

            if (task.Id == selectedId)
            {
                dgvTasks.CurrentCell = row.Cells[0];
            }
        }

        // Called explicitly so the button states match the rebuilt rows, including when the list
        // is empty.
        dgvTasks_SelectionChanged(this, EventArgs.Empty);
    }

    private void RefreshRoutes()
    {
        // The selected route is kept by ContainerId across rebuilds. If it is gone, the first
        // route is chosen.
        var selectedId = (cboRoute.SelectedItem as Route)?.ContainerId;

        cboRoute.Items.Clear();
        foreach (var route in _controller.GetRoutes())
        {
            cboRoute.Items.Add(route);
            if (route.ContainerId == selectedId)
            {
                cboRoute.SelectedItem = route;
            }
        }

        if (cboRoute.SelectedIndex < 0)
        {
            cboRoute.SelectedIndex = 0;
        }
    }

    private void SetStatus(string text, Color color)
    {
        lblStatus.Text = text;
        lblStatus.ForeColor = color;
    }

    // ---------- Sincronización ----------

    private async void btnSync_Click(object? sender, EventArgs e)
    {
        await SyncAsync(manual: true);
    }

    /// <summary>Reintento automático cada 60 s cuando hay cambios pendientes.</summary>
    private async void tmrRetry_Tick(object? sender, EventArgs e)
    {
        // The 60 000 ms timer skips a tick while a sync is running, after the session has expired,
        // or when no changes are pending.
        if (!_controller.IsSyncing && !_controller.SessionExpired && _controller.PendingChangesCount() > 0)
        {
            await SyncAsync(manual: false);
        }
    }

    private void OnNetworkAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
    {
        // BeginInvoke runs the sync on the UI thread and requires a window handle, so events that
        // arrive before the handle exists are ignored.
        if (e.IsAvailable && IsHandleCreated)
        {
            BeginInvoke(() => _ = SyncAsync(manual: false));
        }
    }

    private void OnPowerModeChanged(object? sender, PowerModeChangedEventArgs e)
    {
        // Only resuming from sleep starts a sync. Suspend and other power-mode events are ignored.
        if (e.Mode == PowerModes.Resume && IsHandleCreated)
        {
            BeginInvoke(() => _ = SyncAsync(manual: false));
        }
    }

    private async Task SyncAsync(bool manual)
    {
        // Both sync entry points are disabled while this call runs.
        btnSync.Enabled = mnuSync.Enabled = false;
        SetStatus("Sincronizando...", Color.RoyalBlue);

        try
        {
            var outcome = await _controller.SyncAsync();
            // A null outcome, or a form closed during the await, returns without refreshing the
            // grid. The finally block still runs.
            if (IsDisposed || outcome == null)
            {
                return;
            }

            // Routes are rebuilt before tasks because each task row shows its route name through
            // RouteName.
            RefreshRoutes();
            RefreshTasks();
            ShowSyncOutcome(outcome, manual);
        }
        catch (Exception ex)
        {
            Logger.Error("Error durante la sincronización", ex);
            if (IsDisposed)
            {
                return;
            }

            SetStatus("Error en la sincronización", Color.Firebrick);
            // Automatic syncs report failures only in the status bar. Only a manual sync also
            // shows a toast.
            if (manual)
            {
                Toast.Error("No se pudo sincronizar");
            }
        }
        finally
        {
            if (!IsDisposed)
            {
                // Re-enabled only if the controller reports no sync in progress, so overlapping
                // syncs keep both entry points disabled.
                btnSync.Enabled = mnuSync.Enabled = !_controller.IsSyncing;
            }
        }
    }

    private void ShowSyncOutcome(SyncOutcome outcome, bool manual)
    {
        // UpToDate shows green, SessionExpired red, and every other state orange.
        SetStatus(outcome.Message, outcome.State switch
        {
            SyncState.UpToDate => Color.ForestGreen,
            SyncState.SessionExpired => Color.Firebrick,
            _ => Color.DarkOrange
        });

        // Rejected changes are shown on every sync, manual or automatic.
        if (outcome.Rejected.Count > 0)
        {
            MessageBox.Show(this,
                "El servidor rechazó algunos cambios:\n\n" + string.Join("\n", outcome.Rejected),
                "Sincronización", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        // An expired session prompts the user even during automatic syncs. Other notices appear
        // only for manual syncs.
        if (outcome.State == SyncState.SessionExpired)
        {
            AskToLogInAgain();
        }
        else if (manual)
        {
            // Solo se muestran los avisos de la sincronización manual.
            if (outcome.State == SyncState.Offline)
            {
                Toast.Error("No se pudo sincronizar: " + outcome.Error);
            }
            else if (outcome.State == SyncState.UpToDate)
            {
                Toast.Success("Cambios sincronizados");
            }
        }
    }

    private void AskToLogInAgain()
    {
        // The prompt appears at most once per form instance, even if the user answered No.
        if (_askedToLogInAgain)
        {
            return;
        }

        _askedToLogInAgain = true;

        var answer = MessageBox.Show(this,
            "Tu sesión venció. ¿Querés volver a iniciar sesión ahora?\n\n" +
            "Los cambios que hiciste quedan guardados en la PC y se envían cuando vuelvas a entrar a este workspace.",
            "Sesión vencida", MessageBoxButtons.YesNo, MessageBoxIcon.Information);

        if (answer != DialogResult.Yes)
        {
            return;
        }

        // Logout is recorded before Close so the caller sees it when the form closes.
        NextAction = NavigationAction.Logout;
        Close();
    }

    /// <summary>
    /// Set by AskToLogInAgain and never cleared, so it blocks repeated session prompts.
    /// </summary>
    private bool _askedToLogInAgain;

    // ---------- Menú ----------

    private void btnHorizons_Click(object? sender, EventArgs e)
    {
        // The dialog is modal. After it closes, the refresh below also picks up any permission
        // changes.
        using (var form = new HorizonsForm(_horizons, _controller))
        {
            form.ShowDialog(this);
        }

        // Horizon or route changes affect this screen: refresh both.
        ApplyPermissions();
        RefreshRoutes();
        RefreshTasks();
    }

    private void mnuChangeWorkspace_Click(object? sender, EventArgs e)
    {
        // The caller reads NextAction after the form closes and performs the workspace switch.
        NextAction = NavigationAction.ChangeWorkspace;
        Close();
    }

    private void mnuLogout_Click(object? sender, EventArgs e)
    {
        var message = "¿Querés cerrar la sesión?";
        // The pending-change count is added to the confirmation text only when it is above zero.
        var pending = _controller.PendingChangesCount();
        if (pending > 0)
        {
            message += $"\n\nHay {pending} cambio(s) sin enviar al servidor. " +
                       "Se enviarán la próxima vez que abras este workspace.";
        }

        var answer = MessageBox.Show(this, message, "Cerrar sesión",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (answer != DialogResult.Yes)
        {
            return;
        }

        NextAction = NavigationAction.Logout;
        Close();
    }

    private void mnuExit_Click(object? sender, EventArgs e)
    {
        // NextAction keeps whatever value it already has, which is its default unless another
        // action set it.
        Close();
    }

    private void mnuManual_Click(object? sender, EventArgs e)
    {
        WebLinks.OpenManual();
    }

    private void mnuTerms_Click(object? sender, EventArgs e)
    {
        WebLinks.Open(Config.WebPages.Terms);
    }

    private void mnuPrivacy_Click(object? sender, EventArgs e)
    {
        WebLinks.Open(Config.WebPages.Privacy);
    }
}
