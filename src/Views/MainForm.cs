/*
 * Main task window for one workspace. It shows the locally stored tasks in a grid, narrowed by
 * search text and a status filter, and lets the user create, edit, complete or reopen, and delete
 * tasks through TaskController. A successful local change goes through TryChange and then
 * AfterChange, which reloads the grid and starts a background sync. Syncs run when the window is
 * shown, on a one-minute timer while changes are pending, when the network returns, after resume,
 * and on demand; each result reloads the combos and the grid and is reported in the status bar.
 * Closing after setting NextAction tells the caller whether to log out or change workspace.
 */
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Microsoft.Win32;
using System.Drawing;
using System.Net.NetworkInformation;

namespace HabitTrack.Desktop.Views;

/// <summary>
/// Vista principal de tareas. Recibe el controlador ya autenticado.
/// </summary>
public class MainForm : Form
{
    /// <summary>
    /// Source of task data, sync state and the CanEditTasks permission; every refresh and change
    /// goes through it, and its Workspace name titles the window.
    /// </summary>
    private readonly TaskController _controller;
    /// <summary>
    /// Used to load permissions after the first sync and handed to the horizons dialog.
    /// </summary>
    private readonly HorizonController _horizons;
    /// <summary>
    /// Set the first time the expired-session prompt appears, so later syncs that still report an
    /// expired session do not ask again.
    /// </summary>
    private bool _askedToLogInAgain;
    /// <summary>Fuente de la prioridad alta; una sola para todas las filas.</summary>
    private Font? _boldFont;

    /// <summary>Color de aviso (por ejemplo, "por vencer"); oscuro para ser legible sobre blanco.</summary>
    private static readonly Color WarningText = Color.FromArgb(0xA0, 0x48, 0x00);

    /// <summary>
    /// Designer-built controls: all are created in InitializeComponent, so they are declared with
    /// null! and must not be used before that call.
    /// </summary>
    private System.ComponentModel.IContainer components = null!;
    private MenuStrip menuStrip = null!;
    private ToolStripMenuItem mnuFile = null!;
    private ToolStripMenuItem mnuSync = null!;
    private ToolStripMenuItem mnuChangeWorkspace = null!;
    private ToolStripMenuItem mnuLogout = null!;
    private ToolStripSeparator mnuSeparator = null!;
    private ToolStripMenuItem mnuExit = null!;
    private ToolStripMenuItem mnuView = null!;
    private ToolStripMenuItem mnuHorizons = null!;
    private ToolStripMenuItem mnuHelp = null!;
    private ToolStripMenuItem mnuManual = null!;
    private ToolStripSeparator mnuHelpSeparator = null!;
    private ToolStripMenuItem mnuTerms = null!;
    private ToolStripMenuItem mnuPrivacy = null!;
    private GroupBox grpNewTask = null!;
    private Label lblTaskTitle = null!;
    private TextBox txtTaskTitle = null!;
    private Label lblTaskDescription = null!;
    private TextBox txtTaskDescription = null!;
    private Label lblPriority = null!;
    private ComboBox cboPriority = null!;
    private DateTimePicker dtpDueTime = null!;
    private Label lblAssignee = null!;
    private ComboBox cboAssignee = null!;
    private Label lblDueDate = null!;
    private DateTimePicker dtpDueDate = null!;
    private Label lblHorizon = null!;
    private ComboBox cboHorizon = null!;
    private Label lblRoute = null!;
    private ComboBox cboRoute = null!;
    private Button btnCreate = null!;
    private TextBox txtSearch = null!;
    private ComboBox cboFilter = null!;
    private DataGridView dgvTasks = null!;
    private DataGridViewTextBoxColumn colTitle = null!;
    private DataGridViewTextBoxColumn colDescription = null!;
    private DataGridViewTextBoxColumn colPriority = null!;
    private DataGridViewTextBoxColumn colRoute = null!;
    private DataGridViewTextBoxColumn colDueDate = null!;
    private DataGridViewTextBoxColumn colAssignee = null!;
    private DataGridViewTextBoxColumn colStatus = null!;
    private Button btnEdit = null!;
    private Button btnComplete = null!;
    private Button btnDelete = null!;
    private Button btnHorizons = null!;
    private Button btnSync = null!;
    private StatusStrip statusStrip = null!;
    private ToolStripStatusLabel lblStatus = null!;
    /// <summary>
    /// InitializeComponent sets its interval to 60000 ms (one minute); it is started on Shown and
    /// stopped on FormClosed.
    /// </summary>
    private System.Windows.Forms.Timer tmrRetry = null!;

    public MainForm(TaskController controller, HorizonController horizons)
    {
        // Must run first, since every control used below is null until it is created here.
        InitializeComponent();
        _controller = controller;
        _horizons = horizons;
        // Replaces the designer title with the workspace name.
        Text = "Askel - " + controller.Workspace.Name;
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

        // The combo holds the enum values themselves, so btnCreate_Click can cast SelectedItem
        // straight back to TaskPriority.
        foreach (TaskPriority priority in Enum.GetValues<TaskPriority>())
        {
            cboPriority.Items.Add(priority);
        }
        cboPriority.SelectedItem = TaskPriority.Media;

        foreach (TaskFilter filter in Enum.GetValues<TaskFilter>())
        {
            cboFilter.Items.Add(filter);
        }
        // Setting the selection raises SelectedIndexChanged, which is wired to Filter_Changed, so
        // the grid is already filled once before RefreshTasks below.
        cboFilter.SelectedItem = TaskFilter.Todas;

        // btnCreate_Click makes the same Show call with null and hasTime false to reset the
        // pickers after a save.
        DueDateInput.Bind(dtpDueDate, dtpDueTime);
        DueDateInput.Show(dtpDueDate, dtpDueTime, null, hasTime: false);

        // Combos and grid are first filled from local data; Shown refreshes them again after the
        // first sync.
        RefreshRoutes();
        RefreshTasks();
    }

    /// <summary>Acción que el programa debe ejecutar cuando este formulario se cierre.</summary>
    public NavigationAction NextAction { get; private set; }

    /// <summary>
    /// Subscriptions and the timer start only once the window is visible. Order matters: sync, load
    /// permissions, then apply them and reload assignees and tasks. The form can be closed during
    /// either await (for example on a workspace change), so IsDisposed is checked before touching
    /// controls.
    /// </summary>
    private async void MainForm_Shown(object? sender, EventArgs e)
    {
        NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        SystemEvents.PowerModeChanged += OnPowerModeChanged;
        tmrRetry.Start();
        await SyncAsync(manual: false);
        await _horizons.LoadPermissionsAsync();
        if (IsDisposed)
        {
            return;
        }
        ApplyPermissions();
        RefreshAssignees();
        RefreshTasks();
    }

    /// <summary>
    /// NetworkChange and SystemEvents are static events, so without unsubscribing they would keep
    /// the closed form referenced and keep calling into it.
    /// </summary>
    private void MainForm_FormClosed(object? sender, FormClosedEventArgs e)
    {
        NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
        SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        tmrRetry.Stop();
    }

    #region Tareas

    private void btnCreate_Click(object? sender, EventArgs e)
    {
        // Checks run in order: permission, then title and description, then route; a failed check
        // leaves the inputs as typed.
        if (!RequireEditPermission())
        {
            return;
        }
        string? problem = TaskController.ValidateTask(txtTaskTitle.Text, txtTaskDescription.Text);
        if (problem != null)
        {
            Toast.Warning(problem);
            txtTaskTitle.Focus();
            return;
        }
        // cboPriority is a DropDownList filled with every TaskPriority and given a selection in
        // the constructor, so the null-forgiving cast holds.
        TaskPriority priority = (TaskPriority)cboPriority.SelectedItem!;
        // cboRoute is empty when the chosen horizon has no routes, because FillCombo then has
        // nothing to select.
        if (cboRoute.SelectedItem is not Route route)
        {
            Toast.Warning("El horizonte no tiene rutas: creá una o elegí otro");
            cboHorizon.Focus();
            return;
        }
        // Captured by the lambda so the new task's title is available after TryChange returns
        // true.
        TaskItem? created = null;
        if (!TryChange(() => created = _controller.CreateTask(
                txtTaskTitle.Text,
                txtTaskDescription.Text,
                priority,
                route.ContainerId,
                DueDateInput.Read(dtpDueDate, dtpDueTime),
                (cboAssignee.SelectedItem as Assignee)?.Id), "No se pudo guardar la tarea"))
        {
            return;
        }
        // The inputs are reset only after a successful save; on failure TryChange has already
        // shown the error and the fields stay filled for another try.
        txtTaskTitle.Clear();
        txtTaskDescription.Clear();
        cboPriority.SelectedItem = TaskPriority.Media;
        DueDateInput.Show(dtpDueDate, dtpDueTime, null, hasTime: false);
        // Index 0 is the first entry from GetAssignees, the same default RefreshAssignees uses.
        cboAssignee.SelectedIndex = 0;
        txtTaskTitle.Focus();
        AfterChange($"Tarea '{created!.Title}' creada");
    }

    private void btnEdit_Click(object? sender, EventArgs e)
    {
        if (!RequireEditPermission())
        {
            return;
        }
        // RequireSelectedTask shows its own warning, so callers just return on null.
        TaskItem? task = RequireSelectedTask("editar");
        if (task == null)
        {
            return;
        }
        using EditTaskForm editForm = new(task, _controller.GetAssignees());
        // A cancelled dialog leaves the task untouched and skips the sync.
        if (editForm.ShowDialog(this) != DialogResult.OK)
        {
            return;
        }
        if (!TryChange(() => _controller.UpdateTask(task, editForm.TaskTitle, editForm.TaskDescription,
                editForm.TaskPriority, editForm.TaskDueDate, editForm.TaskAssigneeId),
                "No se pudo guardar la tarea"))
        {
            return;
        }
        AfterChange("Tarea actualizada");
    }

    /// <summary>
    /// Toggles the selected task: a completed task is reopened, any other is completed. There is no
    /// RequireEditPermission call here, which matches dgvTasks_SelectionChanged enabling this
    /// button for any selected task.
    /// </summary>
    private void btnComplete_Click(object? sender, EventArgs e)
    {
        TaskItem? task = RequireSelectedTask("completar");
        if (task == null)
        {
            return;
        }
        if (task.Completed)
        {
            if (TryChange(() => _controller.ReopenTask(task), "No se pudo reabrir la tarea"))
            {
                AfterChange("Tarea reabierta");
            }
            return;
        }
        if (TryChange(() => _controller.CompleteTask(task), "No se pudo completar la tarea"))
        {
            AfterChange("Tarea marcada como completada");
        }
    }

    private void btnDelete_Click(object? sender, EventArgs e)
    {
        if (!RequireEditPermission())
        {
            return;
        }
        TaskItem? task = RequireSelectedTask("eliminar");
        if (task == null)
        {
            return;
        }
        // dgvTasks_SelectionChanged also disables the button when CanBeDeleted is false; this
        // check covers the Delete key path.
        if (!task.CanBeDeleted)
        {
            Toast.Warning("Para eliminar una tarea completada, primero reabrila");
            return;
        }
        // Button2 (No) is the default, so pressing Enter on the dialog does not delete.
        if (MessageBox.Show(this, $"¿Eliminar la tarea '{task.Title}'?", "Eliminar tarea",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
        {
            return;
        }
        if (!TryChange(() => _controller.DeleteTask(task), "No se pudo eliminar la tarea"))
        {
            return;
        }
        AfterChange("Tarea eliminada");
    }

    /// <summary>
    /// Wired to both SelectionChanged and CurrentCellChanged, and also called directly after
    /// refreshes and permission changes, so the buttons always follow the current row. Edit and
    /// Delete also need CanEditTasks; the &amp; in the texts marks the Alt mnemonic.
    /// </summary>
    private void dgvTasks_SelectionChanged(object? sender, EventArgs e)
    {
        TaskItem? task = dgvTasks.CurrentRow?.Tag as TaskItem;
        btnEdit.Enabled = task != null && _controller.CanEditTasks;
        btnComplete.Enabled = task != null;
        btnComplete.Text = task?.Completed == true ? "Rea&brir tarea" : "&Marcar completada";
        btnDelete.Enabled = task?.CanBeDeleted == true && _controller.CanEditTasks;
    }

    /// <summary>
    /// Shared by txtSearch.TextChanged and cboFilter.SelectedIndexChanged, so each keystroke
    /// re-reads and redraws the whole grid.
    /// </summary>
    private void Filter_Changed(object? sender, EventArgs e)
    {
        RefreshTasks();
    }

    /// <summary>
    /// Runs before the focused control sees the key; returning true marks it handled. Ctrl+F jumps
    /// to the search box, and Enter in the search box moves to the grid instead of reaching
    /// AcceptButton (btnCreate).
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (keyData == (Keys.Control | Keys.F))
        {
            txtSearch.Focus();
            txtSearch.SelectAll();
            return true;
        }
        if (keyData == Keys.Enter && txtSearch.Focused)
        {
            dgvTasks.Focus();
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    private void dgvTasks_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
    {
        // RowIndex is -1 for a header double-click, which must not open the editor.
        if (e.RowIndex >= 0)
        {
            btnEdit_Click(sender, e);
        }
    }

    private void dgvTasks_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Delete)
        {
            // Handled stops the grid's own Delete processing; for Enter, SuppressKeyPress keeps
            // the grid from moving the current row down before btnEdit_Click reads it.
            e.Handled = true;
            btnDelete_Click(sender, e);
        }
        else if (e.KeyCode == Keys.Enter)
        {
            e.SuppressKeyPress = true;
            btnEdit_Click(sender, e);
        }
    }

    /// <summary>Ejecuta un cambio local; si falla, lo registra en la bitácora y avisa.</summary>
    private static bool TryChange(Action change, string errorMessage)
    {
        // Any exception is caught, logged with the given message and shown as an error toast;
        // returning false makes callers skip AfterChange.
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

    /// <summary>Recarga la lista, avisa del resultado y empuja el cambio al servidor.</summary>
    private void AfterChange(string message)
    {
        // The sync is fire-and-forget; SyncAsync reports its own errors through its try/catch.
        RefreshTasks();
        Toast.Success(message);
        _ = SyncAsync(manual: false);
    }

    private bool RequireEditPermission()
    {
        if (_controller.CanEditTasks)
        {
            return true;
        }
        // Shared guard for create, edit and delete: shows the reason and returns false.
        Toast.Warning("Solo el owner o un admin del workspace pueden crear, editar o eliminar tareas");
        return false;
    }

    private void ApplyPermissions()
    {
        // Disabling the group disables every input inside it, including btnCreate.
        grpNewTask.Enabled = _controller.CanEditTasks;
        grpNewTask.Text = _controller.CanEditTasks ? "Nueva tarea" : "Nueva tarea (solo owner o admin)";
        // Re-evaluates Edit and Delete, which also depend on CanEditTasks.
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

    /// <summary>Vuelve a leer y mostrar las tareas locales aplicando el filtro; conserva la selección si la tarea sigue visible.</summary>
    private void RefreshTasks()
    {
        // If reading fails, the grid keeps its previous rows and only the status bar reports the
        // error.
        List<TaskItem> filtered;
        string? selectedId;
        try
        {
            // Falls back to Todas while cboFilter has no selection, as during the constructor
            // before it is filled.
            TaskFilter filter = cboFilter.SelectedItem is TaskFilter selected ? selected : TaskFilter.Todas;
            filtered = _controller.Filter(_controller.GetTasks(), txtSearch.Text, filter);
        }
        catch (Exception ex)
        {
            Logger.Error("Error al leer las tareas locales", ex);
            SetStatus("No se pudieron leer las tareas guardadas en la PC", Color.Firebrick);
            return;
        }
        // Captured before Clear, which loses the current row; it is used to restore the selection
        // if that task is still in the filtered list.
        selectedId = (dgvTasks.CurrentRow?.Tag as TaskItem)?.Id;
        dgvTasks.Rows.Clear();
        foreach (TaskItem task in filtered)
        {
            // Values must follow the column order set in InitializeComponent: title, description,
            // priority, route, due date, assignee, status.
            int index = dgvTasks.Rows.Add(task.Title, task.Description, task.Priority,
                _controller.RouteName(task.ContainerId), task.DueDateText, _controller.AssigneeName(task.AssigneeId), task.StatusText);
            DataGridViewRow row = dgvTasks.Rows[index];
            // Handlers read the task from CurrentRow.Tag, not from cell text.
            row.Tag = task;
            // Colour order: completed rows grey, otherwise overdue rows red, otherwise a due-soon
            // task colours only its due-date cell. A task both completed and overdue shows grey.
            if (task.Completed)
            {
                row.DefaultCellStyle.ForeColor = SystemColors.GrayText;
            }
            else if (task.IsOverdue)
            {
                row.DefaultCellStyle.ForeColor = Color.Firebrick;
            }
            else if (task.IsDueSoon)
            {
                row.Cells[colDueDate.Index].Style.ForeColor = WarningText;
            }
            // Relies on enum order: Alta and any later values get bold, but only while the task is
            // open.
            if (task.Priority >= TaskPriority.Alta && !task.Completed)
            {
                // One bold font is created on first use and shared by every such cell; Dispose
                // releases it.
                row.Cells[colPriority.Index].Style.Font = _boldFont ??= new Font(dgvTasks.Font, FontStyle.Bold);
            }
            if (task.Id == selectedId)
            {
                dgvTasks.CurrentCell = row.Cells[0];
            }
        }
        // Called explicitly so the buttons match the restored, or missing, selection even if no
        // selection event fired.
        dgvTasks_SelectionChanged(this, EventArgs.Empty);
    }

    #endregion

    #region Combos y estado

    private void RefreshRoutes()
    {
        // The horizon choice is kept by ContainerId across reloads; routes are then rebuilt for
        // it, then assignees.
        long? horizonId = (cboHorizon.SelectedItem as Route)?.ContainerId;
        FillCombo(cboHorizon, _controller.GetHorizonOptions(), horizonId);
        FillRouteCombo();
        RefreshAssignees();
    }

    /// <summary>Recarga los responsables conservando el seleccionado; si ya no está, elige el primero.</summary>
    private void RefreshAssignees()
    {
        // Matching by Id keeps the selection even when GetAssignees returns new Assignee
        // instances.
        string? selectedId = (cboAssignee.SelectedItem as Assignee)?.Id;
        cboAssignee.Items.Clear();
        foreach (Assignee assignee in _controller.GetAssignees())
        {
            cboAssignee.Items.Add(assignee);
            if (assignee.Id == selectedId)
            {
                cboAssignee.SelectedItem = assignee;
            }
        }
        if (cboAssignee.SelectedIndex < 0)
        {
            cboAssignee.SelectedIndex = 0;
        }
    }

    private void FillRouteCombo()
    {
        // Routes depend on the horizon in cboHorizon, so this must run after that combo is filled;
        // the route selection is kept by ContainerId when it is still offered.
        long? horizonId = (cboHorizon.SelectedItem as Route)?.ContainerId;
        FillCombo(cboRoute, _controller.GetRoutes(horizonId), (cboRoute.SelectedItem as Route)?.ContainerId);
    }

    private void cboHorizon_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Refilling cboHorizon in RefreshRoutes can also raise this event, so the routes may be
        // rebuilt twice; both calls produce the same list.
        FillRouteCombo();
    }

    /// <summary>Carga items ContainerId nullable, conservando el seleccionado; item por defecto: el primero.</summary>
    private static void FillCombo(ComboBox combo, List<Route> options, long? selectedId)
    {
        // BeginUpdate and EndUpdate hold off redraws while the items are replaced.
        combo.BeginUpdate();
        combo.Items.Clear();
        foreach (Route option in options)
        {
            combo.Items.Add(option);
            // Example: selectedId 7 selects the option whose ContainerId is 7, and null matches an
            // option with a null ContainerId. With no match the first item is chosen; with no
            // options the combo stays empty.
            if (option.ContainerId == selectedId)
            {
                combo.SelectedItem = option;
            }
        }
        if (combo.SelectedIndex < 0 && combo.Items.Count > 0)
        {
            combo.SelectedIndex = 0;
        }
        combo.EndUpdate();
    }

    private void SetStatus(string text, Color color)
    {
        lblStatus.Text = text;
        lblStatus.ForeColor = color;
    }

    private async void btnSync_Click(object? sender, EventArgs e)
    {
        // Shared by the button and the F5 menu item; manual true enables result toasts.
        await SyncAsync(manual: true);
    }

    /// <summary>Reintenta al servidor cada tanto; solo si hay pendientes, nada en curso y la sesión sigue vigente.</summary>
    private async void tmrRetry_Tick(object? sender, EventArgs e)
    {
        // Skips while a sync is running, once the session has expired, or when nothing is pending,
        // so an idle window makes no server call each minute.
        if (!_controller.IsSyncing && !_controller.SessionExpired && _controller.PendingChangesCount() > 0)
        {
            await SyncAsync(manual: false);
        }
    }

    private void OnNetworkAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
    {
        // NetworkAvailabilityChanged is raised on a background thread, so BeginInvoke queues the
        // sync onto the UI thread; IsHandleCreated guards BeginInvoke, which needs a window
        // handle.
        if (e.IsAvailable && IsHandleCreated)
        {
            BeginInvoke(new Action(async () => await SyncAsync(manual: false)));
        }
    }

    private void OnPowerModeChanged(object? sender, PowerModeChangedEventArgs e)
    {
        // Same queued sync, triggered when the system resumes from suspend.
        if (e.Mode == PowerModes.Resume && IsHandleCreated)
        {
            BeginInvoke(new Action(async () => await SyncAsync(manual: false)));
        }
    }

    private async Task SyncAsync(bool manual)
    {
        // Both sync entry points are disabled during the run. Afterwards they are re-enabled only
        // if the controller reports no sync still in progress, since automatic triggers can
        // overlap.
        btnSync.Enabled = mnuSync.Enabled = false;
        SetStatus("Sincronizando...", Color.MediumBlue);
        try
        {
            SyncOutcome outcome = await _controller.SyncAsync();
            // Both cases return without touching controls; the finally block still runs.
            if (IsDisposed || outcome == null)
            {
                return; // el formulario se cerró (se cambió de workspace) mientras sincronizaba
            }
            // A sync can change routes, assignees and tasks, so the combos and grid are reloaded
            // before the outcome is shown.
            RefreshRoutes();
            RefreshTasks();
            ShowSyncOutcome(outcome, manual);
        }
        catch (Exception ex)
        {
            Logger.Error("Error durante la sincronización", ex);
            // Once the form is disposed, only the log entry is kept.
            if (IsDisposed)
            {
                return;
            }
            SetStatus("Error en la sincronización", Color.Firebrick);
            if (manual)
            {
                Toast.Error("No se pudo sincronizar");
            }
        }
        finally
        {
            if (!IsDisposed)
            {
                btnSync.Enabled = mnuSync.Enabled = !_controller.IsSyncing;
            }
        }
    }

    private void ShowSyncOutcome(SyncOutcome outcome, bool manual)
    {
        // Example: UpToDate gives dark green, SessionExpired red, and any other state, such as
        // Offline, WarningText.
        Color color = outcome.State switch
        {
            SyncState.UpToDate => Color.DarkGreen,
            SyncState.SessionExpired => Color.Firebrick,
            _ => WarningText
        };
        SetStatus(outcome.Message, color);
        // Rejected changes are listed whether the sync was manual or automatic.
        if (outcome.Rejected.Count > 0)
        {
            MessageBox.Show(this, "El servidor rechazó algunos cambios:\n\n" + string.Join("\n", outcome.Rejected),
                "Sincronización", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        // Checked before the manual test, so an automatic sync also triggers the prompt; returning
        // here skips the success and offline toasts.
        if (outcome.State == SyncState.SessionExpired)
        {
            AskToLogInAgain();
            return;
        }
        if (!manual)
        {
            return; // los avisos automáticos quedan en la barra de estado
        }
        if (outcome.State == SyncState.Offline)
        {
            Toast.Error("No se pudo sincronizar: " + outcome.Error);
        }
        else if (outcome.State == SyncState.UpToDate)
        {
            Toast.Success("Cambios sincronizados");
        }
    }

    /// <summary>Pregunta —una sola vez— si querés volver a iniciar sesión ahora que se venció.</summary>
    private void AskToLogInAgain()
    {
        if (_askedToLogInAgain)
        {
            return;
        }
        // Set before the dialog opens, so a sync that finishes while it is showing cannot open a
        // second one.
        _askedToLogInAgain = true;
        if (MessageBox.Show(this,
                "Tu sesión venció. ¿Querés volver a iniciar sesión ahora?\n\nLos cambios que hiciste quedan guardados en la PC y se envían cuando vuelvas a entrar a este workspace.",
                "Sesión vencida",
                MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
        {
            return;
        }
        // NextAction is set before Close so the caller can read it after the form has closed.
        NextAction = NavigationAction.Logout;
        Close();
    }

    #endregion

    #region Menú

    private void btnHorizons_Click(object? sender, EventArgs e)
    {
        // Also opened by the Ctrl+H menu item. After the modal dialog closes, permissions, horizon
        // and route combos, and the grid are reloaded, since the dialog works with the same
        // controllers.
        using (HorizonsForm form = new(_horizons, _controller))
        {
            form.ShowDialog(this);
        }
        ApplyPermissions();
        RefreshRoutes();
        RefreshTasks();
    }

    private void mnuChangeWorkspace_Click(object? sender, EventArgs e)
    {
        // Closes without a prompt; unlike logout, pending changes are not mentioned.
        NextAction = NavigationAction.ChangeWorkspace;
        Close();
    }

    private void mnuLogout_Click(object? sender, EventArgs e)
    {
        string question = "¿Querés cerrar la sesión?";
        // Example: with 3 pending changes, the question gains a line saying 3 changes are unsent.
        int pending = _controller.PendingChangesCount();
        if (pending > 0)
        {
            question += $"\n\nHay {pending} cambio(s) sin enviar al servidor. Se enviarán la próxima vez que abras este workspace.";
        }
        if (MessageBox.Show(this, question, "Cerrar sesión", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }
        NextAction = NavigationAction.Logout;
        Close();
    }

    private void mnuExit_Click(object? sender, EventArgs e)
    {
        // Leaves NextAction at its default value.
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

    #endregion

    #region Diseño

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
            // _boldFont is not in components, so it is disposed here by hand alongside them.
            _boldFont?.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Código generado por el Diseñador de Windows Forms

    /// <summary>
    /// Método necesario para admitir el Diseñador. No se puede modificar
    /// el contenido de este método con el editor de código.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSync = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChangeWorkspace = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLogout = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHorizons = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuManual = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTerms = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPrivacy = new System.Windows.Forms.ToolStripMenuItem();
            this.grpNewTask = new System.Windows.Forms.GroupBox();
            this.lblTaskTitle = new System.Windows.Forms.Label();
            this.txtTaskTitle = new System.Windows.Forms.TextBox();
            this.lblTaskDescription = new System.Windows.Forms.Label();
            this.txtTaskDescription = new System.Windows.Forms.TextBox();
            this.lblPriority = new System.Windows.Forms.Label();
            this.cboPriority = new System.Windows.Forms.ComboBox();
            this.lblHorizon = new System.Windows.Forms.Label();
            this.cboHorizon = new System.Windows.Forms.ComboBox();
            this.lblAssignee = new System.Windows.Forms.Label();
            this.cboAssignee = new System.Windows.Forms.ComboBox();
            this.dtpDueTime = new System.Windows.Forms.DateTimePicker();
            this.lblDueDate = new System.Windows.Forms.Label();
            this.dtpDueDate = new System.Windows.Forms.DateTimePicker();
            this.lblRoute = new System.Windows.Forms.Label();
            this.cboRoute = new System.Windows.Forms.ComboBox();
            this.btnCreate = new System.Windows.Forms.Button();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.cboFilter = new System.Windows.Forms.ComboBox();
            this.dgvTasks = new System.Windows.Forms.DataGridView();
            this.colTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPriority = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colRoute = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDueDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAssignee = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnComplete = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnHorizons = new System.Windows.Forms.Button();
            this.btnSync = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tmrRetry = new System.Windows.Forms.Timer(this.components);
            this.menuStrip.SuspendLayout();
            this.grpNewTask.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTasks)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuView,
            this.mnuHelp});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(900, 24);
            this.menuStrip.TabIndex = 7;
            // 
            // mnuView
            // 
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHorizons});
            this.mnuView.Name = "mnuView";
            this.mnuView.Size = new System.Drawing.Size(35, 20);
            this.mnuView.Text = "&Ver";
            // 
            // mnuHorizons
            // 
            this.mnuHorizons.Name = "mnuHorizons";
            this.mnuHorizons.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H)));
            this.mnuHorizons.Size = new System.Drawing.Size(230, 22);
            this.mnuHorizons.Text = "&Horizontes y rutas";
            this.mnuHorizons.Click += new System.EventHandler(this.btnHorizons_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuManual,
            this.mnuHelpSeparator,
            this.mnuTerms,
            this.mnuPrivacy});
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(53, 20);
            this.mnuHelp.Text = "Ay&uda";
            // 
            // mnuManual
            // 
            this.mnuManual.Name = "mnuManual";
            this.mnuManual.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.mnuManual.Size = new System.Drawing.Size(210, 22);
            this.mnuManual.Text = "&Manual de usuario";
            this.mnuManual.Click += new System.EventHandler(this.mnuManual_Click);
            // 
            // mnuHelpSeparator
            // 
            this.mnuHelpSeparator.Name = "mnuHelpSeparator";
            this.mnuHelpSeparator.Size = new System.Drawing.Size(207, 6);
            // 
            // mnuTerms
            // 
            this.mnuTerms.Name = "mnuTerms";
            this.mnuTerms.Size = new System.Drawing.Size(210, 22);
            this.mnuTerms.Text = "&Términos y condiciones";
            this.mnuTerms.Click += new System.EventHandler(this.mnuTerms_Click);
            // 
            // mnuPrivacy
            // 
            this.mnuPrivacy.Name = "mnuPrivacy";
            this.mnuPrivacy.Size = new System.Drawing.Size(210, 22);
            this.mnuPrivacy.Text = "&Política de privacidad";
            this.mnuPrivacy.Click += new System.EventHandler(this.mnuPrivacy_Click);
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSync,
            this.mnuChangeWorkspace,
            this.mnuLogout,
            this.mnuSeparator,
            this.mnuExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Size = new System.Drawing.Size(60, 20);
            this.mnuFile.Text = "&Archivo";
            // 
            // mnuSync
            // 
            this.mnuSync.Name = "mnuSync";
            this.mnuSync.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.mnuSync.Size = new System.Drawing.Size(200, 22);
            this.mnuSync.Text = "&Sincronizar";
            this.mnuSync.Click += new System.EventHandler(this.btnSync_Click);
            // 
            // mnuChangeWorkspace
            // 
            this.mnuChangeWorkspace.Name = "mnuChangeWorkspace";
            this.mnuChangeWorkspace.Size = new System.Drawing.Size(200, 22);
            this.mnuChangeWorkspace.Text = "&Cambiar workspace";
            this.mnuChangeWorkspace.Click += new System.EventHandler(this.mnuChangeWorkspace_Click);
            // 
            // mnuLogout
            // 
            this.mnuLogout.Name = "mnuLogout";
            this.mnuLogout.Size = new System.Drawing.Size(200, 22);
            this.mnuLogout.Text = "Cerrar s&esión";
            this.mnuLogout.Click += new System.EventHandler(this.mnuLogout_Click);
            // 
            // mnuSeparator
            // 
            this.mnuSeparator.Name = "mnuSeparator";
            this.mnuSeparator.Size = new System.Drawing.Size(197, 6);
            // 
            // mnuExit
            // 
            this.mnuExit.Name = "mnuExit";
            this.mnuExit.Size = new System.Drawing.Size(200, 22);
            this.mnuExit.Text = "Sa&lir";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // grpNewTask
            // 
            this.grpNewTask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpNewTask.Controls.Add(this.lblTaskTitle);
            this.grpNewTask.Controls.Add(this.txtTaskTitle);
            this.grpNewTask.Controls.Add(this.lblTaskDescription);
            this.grpNewTask.Controls.Add(this.txtTaskDescription);
            this.grpNewTask.Controls.Add(this.lblPriority);
            this.grpNewTask.Controls.Add(this.cboPriority);
            this.grpNewTask.Controls.Add(this.lblHorizon);
            this.grpNewTask.Controls.Add(this.cboHorizon);
            this.grpNewTask.Controls.Add(this.lblRoute);
            this.grpNewTask.Controls.Add(this.cboRoute);
            this.grpNewTask.Controls.Add(this.lblDueDate);
            this.grpNewTask.Controls.Add(this.dtpDueDate);
            this.grpNewTask.Controls.Add(this.dtpDueTime);
            this.grpNewTask.Controls.Add(this.lblAssignee);
            this.grpNewTask.Controls.Add(this.cboAssignee);
            this.grpNewTask.Controls.Add(this.btnCreate);
            this.grpNewTask.Location = new System.Drawing.Point(12, 32);
            this.grpNewTask.Name = "grpNewTask";
            this.grpNewTask.Size = new System.Drawing.Size(876, 154);
            this.grpNewTask.TabIndex = 0;
            this.grpNewTask.TabStop = false;
            this.grpNewTask.Text = "Nueva tarea";
            // 
            // lblTaskTitle
            // 
            this.lblTaskTitle.AutoSize = true;
            this.lblTaskTitle.Location = new System.Drawing.Point(14, 28);
            this.lblTaskTitle.Name = "lblTaskTitle";
            this.lblTaskTitle.Size = new System.Drawing.Size(40, 15);
            this.lblTaskTitle.TabIndex = 0;
            this.lblTaskTitle.Text = "&Título:";
            // 
            // txtTaskTitle
            // 
            this.txtTaskTitle.Location = new System.Drawing.Point(100, 25);
            this.txtTaskTitle.MaxLength = 255;
            this.txtTaskTitle.Name = "txtTaskTitle";
            this.txtTaskTitle.Size = new System.Drawing.Size(330, 23);
            this.txtTaskTitle.TabIndex = 1;
            // 
            // lblTaskDescription
            // 
            this.lblTaskDescription.AutoSize = true;
            this.lblTaskDescription.Location = new System.Drawing.Point(14, 59);
            this.lblTaskDescription.Name = "lblTaskDescription";
            this.lblTaskDescription.Size = new System.Drawing.Size(72, 15);
            this.lblTaskDescription.TabIndex = 2;
            this.lblTaskDescription.Text = "&Descripción:";
            // 
            // txtTaskDescription
            // 
            this.txtTaskDescription.Location = new System.Drawing.Point(100, 56);
            this.txtTaskDescription.MaxLength = 1000;
            this.txtTaskDescription.Multiline = true;
            this.txtTaskDescription.Name = "txtTaskDescription";
            this.txtTaskDescription.Size = new System.Drawing.Size(330, 44);
            this.txtTaskDescription.TabIndex = 3;
            // 
            // lblPriority
            // 
            this.lblPriority.AutoSize = true;
            this.lblPriority.Location = new System.Drawing.Point(440, 28);
            this.lblPriority.Name = "lblPriority";
            this.lblPriority.Size = new System.Drawing.Size(58, 15);
            this.lblPriority.TabIndex = 4;
            this.lblPriority.Text = "&Prioridad:";
            // 
            // cboPriority
            // 
            this.cboPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPriority.FormattingEnabled = true;
            this.cboPriority.Location = new System.Drawing.Point(520, 25);
            this.cboPriority.Name = "cboPriority";
            this.cboPriority.Size = new System.Drawing.Size(170, 23);
            this.cboPriority.TabIndex = 5;
            // 
            // lblHorizon
            // 
            this.lblHorizon.AutoSize = true;
            this.lblHorizon.Location = new System.Drawing.Point(440, 59);
            this.lblHorizon.Name = "lblHorizon";
            this.lblHorizon.Size = new System.Drawing.Size(64, 15);
            this.lblHorizon.TabIndex = 6;
            this.lblHorizon.Text = "&Horizonte:";
            // 
            // cboHorizon
            // 
            this.cboHorizon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboHorizon.DropDownWidth = 320;
            this.cboHorizon.FormattingEnabled = true;
            this.cboHorizon.Location = new System.Drawing.Point(520, 56);
            this.cboHorizon.Name = "cboHorizon";
            this.cboHorizon.Size = new System.Drawing.Size(170, 23);
            this.cboHorizon.TabIndex = 7;
            this.cboHorizon.SelectedIndexChanged += new System.EventHandler(this.cboHorizon_SelectedIndexChanged);
            // 
            // lblAssignee
            // 
            this.lblAssignee.AutoSize = true;
            this.lblAssignee.Location = new System.Drawing.Point(440, 121);
            this.lblAssignee.Name = "lblAssignee";
            this.lblAssignee.Size = new System.Drawing.Size(75, 15);
            this.lblAssignee.TabIndex = 13;
            this.lblAssignee.Text = "Respo&nsable:";
            // 
            // cboAssignee
            // 
            this.cboAssignee.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAssignee.FormattingEnabled = true;
            this.cboAssignee.Location = new System.Drawing.Point(520, 118);
            this.cboAssignee.Name = "cboAssignee";
            this.cboAssignee.Size = new System.Drawing.Size(170, 23);
            this.cboAssignee.TabIndex = 14;
            // 
            // lblRoute
            // 
            this.lblRoute.AutoSize = true;
            this.lblRoute.Location = new System.Drawing.Point(440, 90);
            this.lblRoute.Name = "lblRoute";
            this.lblRoute.Size = new System.Drawing.Size(35, 15);
            this.lblRoute.TabIndex = 8;
            this.lblRoute.Text = "&Ruta:";
            // 
            // cboRoute
            // 
            this.cboRoute.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRoute.DropDownWidth = 320;
            this.cboRoute.FormattingEnabled = true;
            this.cboRoute.Location = new System.Drawing.Point(520, 87);
            this.cboRoute.Name = "cboRoute";
            this.cboRoute.Size = new System.Drawing.Size(170, 23);
            this.cboRoute.TabIndex = 9;
            // 
            // lblDueDate
            // 
            this.lblDueDate.AutoSize = true;
            this.lblDueDate.Location = new System.Drawing.Point(14, 121);
            this.lblDueDate.Name = "lblDueDate";
            this.lblDueDate.Size = new System.Drawing.Size(39, 15);
            this.lblDueDate.TabIndex = 10;
            this.lblDueDate.Text = "&Vence:";
            // 
            // dtpDueDate
            // 
            this.dtpDueDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDueDate.Location = new System.Drawing.Point(100, 118);
            this.dtpDueDate.Name = "dtpDueDate";
            this.dtpDueDate.ShowCheckBox = true;
            this.dtpDueDate.Checked = false;
            this.dtpDueDate.Size = new System.Drawing.Size(170, 23);
            this.dtpDueDate.TabIndex = 11;
            // 
            // dtpDueTime
            // 
            this.dtpDueTime.CustomFormat = "HH:mm \'h\'";
            this.dtpDueTime.Enabled = false;
            this.dtpDueTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDueTime.Location = new System.Drawing.Point(280, 118);
            this.dtpDueTime.Name = "dtpDueTime";
            this.dtpDueTime.ShowCheckBox = true;
            this.dtpDueTime.ShowUpDown = true;
            this.dtpDueTime.Size = new System.Drawing.Size(110, 23);
            this.dtpDueTime.TabIndex = 12;
            // 
            // btnCreate
            // 
            this.btnCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCreate.Location = new System.Drawing.Point(710, 25);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(150, 40);
            this.btnCreate.TabIndex = 15;
            this.btnCreate.Text = "A&gregar tarea";
            this.btnCreate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // txtSearch
            // 
            this.txtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearch.Location = new System.Drawing.Point(12, 196);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(696, 23);
            this.txtSearch.TabIndex = 1;
            this.txtSearch.TextChanged += new System.EventHandler(this.Filter_Changed);
            // 
            // cboFilter
            // 
            this.cboFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFilter.Location = new System.Drawing.Point(718, 196);
            this.cboFilter.Name = "cboFilter";
            this.cboFilter.Size = new System.Drawing.Size(170, 23);
            this.cboFilter.TabIndex = 2;
            this.cboFilter.SelectedIndexChanged += new System.EventHandler(this.Filter_Changed);
            // 
            // dgvTasks
            // 
            this.dgvTasks.AllowUserToAddRows = false;
            this.dgvTasks.AllowUserToDeleteRows = false;
            this.dgvTasks.AllowUserToResizeRows = false;
            this.dgvTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvTasks.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvTasks.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvTasks.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTasks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colTitle,
            this.colDescription,
            this.colPriority,
            this.colRoute,
            this.colDueDate,
            this.colAssignee,
            this.colStatus});
            this.dgvTasks.Location = new System.Drawing.Point(12, 226);
            this.dgvTasks.MultiSelect = false;
            this.dgvTasks.Name = "dgvTasks";
            this.dgvTasks.ReadOnly = true;
            this.dgvTasks.RowHeadersVisible = false;
            this.dgvTasks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTasks.Size = new System.Drawing.Size(876, 332);
            this.dgvTasks.StandardTab = true;
            this.dgvTasks.TabIndex = 3;
            this.dgvTasks.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvTasks_CellDoubleClick);
            this.dgvTasks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvTasks_KeyDown);
            this.dgvTasks.CurrentCellChanged += new System.EventHandler(this.dgvTasks_SelectionChanged);
            this.dgvTasks.SelectionChanged += new System.EventHandler(this.dgvTasks_SelectionChanged);
            // 
            // colTitle
            // 
            this.colTitle.FillWeight = 140F;
            this.colTitle.HeaderText = "Título";
            this.colTitle.Name = "colTitle";
            this.colTitle.ReadOnly = true;
            // 
            // colDescription
            // 
            this.colDescription.FillWeight = 130F;
            this.colDescription.HeaderText = "Descripción";
            this.colDescription.Name = "colDescription";
            this.colDescription.ReadOnly = true;
            // 
            // colPriority
            // 
            this.colPriority.FillWeight = 60F;
            this.colPriority.HeaderText = "Prioridad";
            this.colPriority.Name = "colPriority";
            this.colPriority.ReadOnly = true;
            // 
            // colRoute
            // 
            this.colRoute.HeaderText = "Ruta";
            this.colRoute.Name = "colRoute";
            this.colRoute.ReadOnly = true;
            // 
            // colDueDate
            // 
            this.colDueDate.FillWeight = 90F;
            this.colDueDate.HeaderText = "Vence";
            this.colDueDate.Name = "colDueDate";
            this.colDueDate.ReadOnly = true;
            // 
            // colAssignee
            // 
            this.colAssignee.FillWeight = 75F;
            this.colAssignee.HeaderText = "Responsable";
            this.colAssignee.Name = "colAssignee";
            this.colAssignee.ReadOnly = true;
            // 
            // colStatus
            // 
            this.colStatus.FillWeight = 70F;
            this.colStatus.HeaderText = "Estado";
            this.colStatus.Name = "colStatus";
            this.colStatus.ReadOnly = true;
            // 
            // btnEdit
            // 
            this.btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEdit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnEdit.Location = new System.Drawing.Point(12, 568);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(110, 38);
            this.btnEdit.TabIndex = 4;
            this.btnEdit.Text = "&Editar";
            this.btnEdit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnComplete
            // 
            this.btnComplete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnComplete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnComplete.Location = new System.Drawing.Point(128, 568);
            this.btnComplete.Name = "btnComplete";
            this.btnComplete.Size = new System.Drawing.Size(170, 38);
            this.btnComplete.TabIndex = 5;
            this.btnComplete.Text = "&Marcar completada";
            this.btnComplete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnComplete.UseVisualStyleBackColor = true;
            this.btnComplete.Click += new System.EventHandler(this.btnComplete_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDelete.Location = new System.Drawing.Point(304, 568);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(110, 38);
            this.btnDelete.TabIndex = 6;
            this.btnDelete.Text = "E&liminar";
            this.btnDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnHorizons
            // 
            this.btnHorizons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnHorizons.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnHorizons.Location = new System.Drawing.Point(420, 568);
            this.btnHorizons.Name = "btnHorizons";
            this.btnHorizons.Size = new System.Drawing.Size(180, 38);
            this.btnHorizons.TabIndex = 7;
            this.btnHorizons.Text = "&Horizontes y rutas";
            this.btnHorizons.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnHorizons.UseVisualStyleBackColor = true;
            this.btnHorizons.Click += new System.EventHandler(this.btnHorizons_Click);
            // 
            // btnSync
            // 
            this.btnSync.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSync.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSync.Location = new System.Drawing.Point(764, 568);
            this.btnSync.Name = "btnSync";
            this.btnSync.Size = new System.Drawing.Size(124, 38);
            this.btnSync.TabIndex = 8;
            this.btnSync.Text = "Sincroni&zar";
            this.btnSync.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSync.UseVisualStyleBackColor = true;
            this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
            this.statusStrip.Location = new System.Drawing.Point(0, 618);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(900, 22);
            this.statusStrip.TabIndex = 9;
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(885, 17);
            this.lblStatus.Spring = true;
            this.lblStatus.Text = "Listo";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tmrRetry
            // 
            this.tmrRetry.Interval = 60000;
            this.tmrRetry.Tick += new System.EventHandler(this.tmrRetry_Tick);
            // 
            // MainForm
            // 
            this.AcceptButton = this.btnCreate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 640);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.btnSync);
            this.Controls.Add(this.btnHorizons);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnComplete);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.txtSearch);
            this.Controls.Add(this.cboFilter);
            this.Controls.Add(this.dgvTasks);
            this.Controls.Add(this.grpNewTask);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.MinimumSize = new System.Drawing.Size(916, 560);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Askel - Tareas";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.grpNewTask.ResumeLayout(false);
            this.grpNewTask.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTasks)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

    }

    #endregion

    #endregion
}
