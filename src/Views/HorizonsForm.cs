/*
 * Shows a workspace's horizons and routes as a tree, with a completion percentage on each node,
 * and fills the right side with the tasks and progress of the selected node. ReloadTree rebuilds
 * everything from local data: it rereads tasks from TaskController, asks HorizonController for
 * horizons, routes and progress, and restores the previous selection. When the form is shown, and
 * on each refresh click, RefreshFromServerAsync reloads containers and permissions from the server
 * and then calls ReloadTree. The create buttons are enabled only when no permission check is
 * running and CanEdit is true, and a completed creation sets ContainersChanged.
 */
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using System.Windows.Forms;

namespace HabitTrack.Desktop.Views;

/// <summary>
/// Árbol de horizontes y rutas con el progreso y las tareas de cada uno.
/// </summary>
public class HorizonsForm : Form
{
    /// <summary>
    /// Indexes into imgNodes, matching the order in which the constructor adds the three images.
    /// </summary>
    private const int HorizonImage = 0;
    private const int RouteImage = 1;
    private const int UnroutedImage = 2;

    private readonly HorizonController _horizons;
    private readonly TaskController _tasks;
    /// <summary>
    /// Snapshot of local tasks, replaced on each ReloadTree; tree percentages and the details pane
    /// are computed from it, not from a fresh read.
    /// </summary>
    private List<TaskItem> _taskList = new();
    private System.ComponentModel.IContainer? components;

    private TreeView tvContainers = null!;
    private ImageList imgNodes = null!;
    private Label lblTitle = null!;
    private Label lblKind = null!;
    private ProgressBar prgProgress = null!;
    private Label lblProgress = null!;
    private ListView lvTasks = null!;
    private ColumnHeader colTask = null!;
    private ColumnHeader colPriority = null!;
    private ColumnHeader colStatus = null!;
    private Button btnNewHorizon = null!;
    private Button btnNewRoute = null!;
    private Label lblPermission = null!;
    private Button btnRefresh = null!;
    private Button btnClose = null!;

    /// <summary>Se encarga de los horizontes y rutas que quedan cargados.</summary>
    public HorizonsForm(HorizonController horizons, TaskController tasks)
    {
        InitializeComponent();
        _horizons = horizons;
        _tasks = tasks;

        Text = "Horizontes y rutas - " + horizons.Workspace.Name;
        Icon = AppIcons.WindowIcon;
        imgNodes.Images.Add(AppIcons.Get("horizon"));
        imgNodes.Images.Add(AppIcons.Get("route"));
        imgNodes.Images.Add(AppIcons.Get("unrouted"));
        btnNewHorizon.Image = AppIcons.Get("horizon");
        btnNewRoute.Image = AppIcons.Get("route");
        btnRefresh.Image = AppIcons.Get("sync");
        btnClose.Image = AppIcons.Get("cancel");

        // The tree appears at once from local data, while permissions show as being checked until
        // the refresh started by Shown finishes.
        ReloadTree();
        UpdatePermissionUi(checking: true);
    }

    /// <summary>True si se creó algún horizonte o ruta mientras estuvo abierto.</summary>
    public bool ContainersChanged { get; private set; }

    /// <summary>
    /// Exceptions from the server calls are caught inside RefreshFromServerAsync, so this async
    /// void handler does not rethrow them.
    /// </summary>
    private async void HorizonsForm_Shown(object? sender, EventArgs e) => await RefreshFromServerAsync();

    private async void btnRefresh_Click(object? sender, EventArgs e) => await RefreshFromServerAsync();

    private async Task RefreshFromServerAsync()
    {
        // The disabled button also serves as the "refresh running" flag that
        // tvContainers_AfterSelect reads.
        btnRefresh.Enabled = false;
        UpdatePermissionUi(checking: true);
        try
        {
            // Both requests run concurrently; if either one throws, the error is only logged and
            // the tree is rebuilt from whatever is stored locally.
            await Task.WhenAll(_horizons.RefreshAsync(), _horizons.LoadPermissionsAsync());
        }
        catch (Exception ex)
        {
            // Offline o error transitorio: se queda lo que hay local.
            Logger.Error("Error al actualizar horizontes y rutas", ex);
        }
        // The form can be closed during the await, and its controls must not be touched after
        // disposal.
        if (IsDisposed) return;
        btnRefresh.Enabled = true;
        ReloadTree();
        UpdatePermissionUi(checking: false);
    }

    /// <summary>Arma el árbol: horizontes con sus rutas, y dos grupos sueltos.</summary>
    private void ReloadTree()
    {
        try { _taskList = _tasks.GetTasks(); }
        catch (Exception ex)
        {
            Logger.Error("Error al leer las tareas locales", ex);
            _taskList = new();
        }

        // Captured before Clear, because clearing the nodes drops the current selection.
        var selected = tvContainers.SelectedNode?.Tag as NodeInfo;

        tvContainers.BeginUpdate();
        tvContainers.Nodes.Clear();

        var horizons = _horizons.GetHorizons();
        foreach (var horizon in horizons)
        {
            var hNode = AddNode(tvContainers.Nodes, new NodeInfo(NodeKind.Horizon, horizon), horizon.Name, HorizonImage);
            var routes = _horizons.GetRoutes(horizon.Id);
            foreach (var route in routes)
                AddNode(hNode.Nodes, new NodeInfo(NodeKind.Route, route), route.Name, RouteImage);
            hNode.Expand();
        }

        // Rutas que no cuelgan de ningún horizonte.
        var loose = _horizons.GetRoutes(null);
        // The group node is added only when at least one route has no horizon.
        if (loose.Count > 0)
        {
            var looseNode = AddNode(tvContainers.Nodes, new NodeInfo(NodeKind.FreeRoutes, null), "Rutas sin horizonte", RouteImage);
            foreach (var route in loose)
                AddNode(looseNode.Nodes, new NodeInfo(NodeKind.Route, route), route.Name, RouteImage);
            looseNode.Expand();
        }

        // This node is always added, so Nodes[0] below exists even when there are no horizons.
        AddNode(tvContainers.Nodes, new NodeInfo(NodeKind.Unrouted, null), "Tareas sin ruta", UnroutedImage);

        tvContainers.EndUpdate();

        // Setting SelectedNode raises AfterSelect, which fills the details pane; a previous
        // selection that no longer exists falls back to the first node.
        tvContainers.SelectedNode = FindNode(tvContainers.Nodes, selected) ?? tvContainers.Nodes[0];
    }

    private TreeNode AddNode(TreeNodeCollection nodes, NodeInfo info, string name, int image)
    {
        // FreeRoutes has no container, so it shows no percentage in the tree; ShowDetails computes
        // its progress by combining the tasks of its routes.
        var progress = info.Kind == NodeKind.FreeRoutes ? null : ProgressOf(info);
        // A percentage is appended only when the node has tasks, e.g. Total 0 shows just the name,
        // while 2 of 4 shows "name  ·  50%" when Percent is 50.
        var text = progress is { Total: > 0 } ? $"{name}  ·  {progress.Percent}%" : name;
        var node = new TreeNode(text, image, image) { Tag = info };
        nodes.Add(node);
        return node;
    }

    private static TreeNode? FindNode(TreeNodeCollection nodes, NodeInfo? wanted)
    {
        if (wanted == null) return null;
        foreach (TreeNode node in nodes)
        {
            // Matches on kind plus container id, searching depth-first; for FreeRoutes and
            // Unrouted both ids are null, so kind alone decides.
            if (node.Tag is NodeInfo info && info.Kind == wanted.Kind && info.Container?.Id == wanted.Container?.Id)
                return node;
            var hit = FindNode(node.Nodes, wanted);
            if (hit != null) return hit;
        }
        return null;
    }

    private TaskProgress ProgressOf(NodeInfo info) => _horizons.ProgressOf(info.Container, _taskList);

    private void tvContainers_AfterSelect(object? sender, TreeViewEventArgs e)
    {
        if (e.Node?.Tag is NodeInfo info)
            ShowDetails(info);
        // The refresh button is off only while the server refresh runs, so the stale permission
        // is not shown meanwhile.
        UpdatePermissionUi(checking: !btnRefresh.Enabled);
    }

    private void ShowDetails(NodeInfo info)
    {
        List<TaskItem> tasks;
        TaskProgress progress;

        switch (info.Kind)
        {
            case NodeKind.Horizon:
                var routes = _horizons.GetRoutes(info.Container!.Id);
                lblTitle.Text = info.Container.Name;
                lblKind.Text = $"Horizonte · {routes.Count} ruta(s)";
                tasks = _horizons.TasksIn(info.Container, _taskList);
                progress = ProgressOf(info);
                break;
            case NodeKind.Route:
                // The parent horizon is looked up by ParentId; when none matches, the route is
                // labelled as having no horizon.
                var parent = _horizons.GetHorizons().Find(h => h.Id == info.Container!.ParentId);
                lblTitle.Text = info.Container!.Name;
                lblKind.Text = parent != null ? $"Ruta del horizonte «{parent.Name}»" : "Ruta sin horizonte";
                tasks = _horizons.TasksIn(info.Container, _taskList);
                progress = ProgressOf(info);
                break;
            case NodeKind.FreeRoutes:
                tasks = new List<TaskItem>();
                foreach (var route in _horizons.GetRoutes(null))
                    tasks.AddRange(_horizons.TasksIn(route, _taskList));
                lblTitle.Text = "Rutas sin horizonte";
                lblKind.Text = "Rutas que no pertenecen a ningún horizonte";
                // Progress is counted over the combined list, e.g. 3 completed out of 4 tasks
                // across all loose routes gives TaskProgress(3, 4).
                progress = new TaskProgress(tasks.FindAll(t => t.Completed).Count, tasks.Count);
                break;
            default: // NodeKind.Unrouted
                lblTitle.Text = "Tareas sin ruta";
                lblKind.Text = "Tareas que no están en ninguna ruta";
                tasks = _horizons.TasksIn(null, _taskList);
                progress = ProgressOf(info);
                break;
        }

        // The ProgressBar keeps its default 0–100 range, and Percent is used directly as its
        // value.
        prgProgress.Value = progress.Percent;
        lblProgress.Text = progress.ToString();

        lvTasks.BeginUpdate();
        lvTasks.Items.Clear();
        foreach (var task in tasks)
        {
            var item = new ListViewItem(new[] { task.Title, task.Priority.ToString(), task.StatusText });
            if (task.Completed) item.ForeColor = SystemColors.GrayText;
            lvTasks.Items.Add(item);
        }
        lvTasks.EndUpdate();
    }

    private void UpdatePermissionUi(bool checking)
    {
        // CanEdit is a nullable bool: true allows creating, false means no permission, and null
        // falls through to the offline message below.
        bool canEdit = !checking && _horizons.CanEdit == true;
        btnNewHorizon.Enabled = btnNewRoute.Enabled = canEdit;
        // The checks are ordered: a running check comes first, then an expired session, then the
        // value of CanEdit.
        lblPermission.Text = checking ? "Consultando permisos..."
            : _horizons.SessionExpired ? "La sesión venció: volvé a iniciar sesión para crear horizontes y rutas."
            : _horizons.CanEdit == true ? ""
            : _horizons.CanEdit == false ? "Solo el owner o un admin del workspace pueden crear horizontes y rutas."
            : "Sin conexión: por ahora no se pueden crear horizontes ni rutas.";
    }

    private void btnNewHorizon_Click(object? sender, EventArgs e) => Create(isHorizon: true, horizonId: null);

    private void btnNewRoute_Click(object? sender, EventArgs e)
    {
        var info = tvContainers.SelectedNode?.Tag as NodeInfo;
        // A new route goes under the selected horizon or under the selected route's horizon; any
        // other selection, or none, passes null for the horizon.
        long? horizonId = info?.Kind switch
        {
            NodeKind.Horizon => info.Container!.Id,
            NodeKind.Route => info.Container!.ParentId,
            _ => null
        };
        Create(isHorizon: false, horizonId);
    }

    private void Create(bool isHorizon, long? horizonId)
    {
        using var form = new ContainerForm(_horizons, isHorizon, horizonId);
        // If the dialog is cancelled, the tree is not rebuilt and ContainersChanged keeps its
        // value.
        if (form.ShowDialog(this) != DialogResult.OK) return;
        ContainersChanged = true;
        ReloadTree();
        Toast.Success(isHorizon ? "Horizonte creado" : "Ruta creada");
    }

    protected override void Dispose(bool disposing)
    {
        // components owns imgNodes, so disposing it also releases the node images.
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        tvContainers = new TreeView();
        imgNodes = new ImageList(components);
        lblTitle = new Label();
        lblKind = new Label();
        prgProgress = new ProgressBar();
        lblProgress = new Label();
        lvTasks = new ListView();
        colTask = new ColumnHeader();
        colPriority = new ColumnHeader();
        colStatus = new ColumnHeader();
        btnNewHorizon = new Button();
        btnNewRoute = new Button();
        lblPermission = new Label();
        btnRefresh = new Button();
        btnClose = new Button();
        SuspendLayout();

        // tvContainers
        tvContainers.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom;
        tvContainers.HideSelection = false;
        tvContainers.ImageIndex = 0;
        tvContainers.ImageList = imgNodes;
        tvContainers.ItemHeight = 24;
        tvContainers.Location = new Point(12, 12);
        tvContainers.Name = "tvContainers";
        tvContainers.SelectedImageIndex = 0;
        tvContainers.Size = new Size(300, 460);
        tvContainers.TabIndex = 0;
        tvContainers.AfterSelect += tvContainers_AfterSelect;

        // imgNodes
        imgNodes.ColorDepth = ColorDepth.Depth32Bit;
        imgNodes.ImageSize = new Size(20, 20);
        imgNodes.TransparentColor = Color.Transparent;

        // lblTitle
        lblTitle.AutoSize = true;
        lblTitle.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
        lblTitle.Location = new Point(326, 10);
        lblTitle.Name = "lblTitle";
        lblTitle.Size = new Size(197, 25);
        lblTitle.TabIndex = 6;
        lblTitle.Text = "Horizontes y rutas";

        // lblKind
        lblKind.AutoSize = true;
        lblKind.ForeColor = SystemColors.GrayText;
        lblKind.Location = new Point(330, 44);
        lblKind.Name = "lblKind";
        lblKind.Size = new Size(0, 15);
        lblKind.TabIndex = 7;

        // prgProgress
        prgProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        prgProgress.Location = new Point(330, 70);
        prgProgress.Name = "prgProgress";
        prgProgress.Size = new Size(518, 20);
        prgProgress.TabIndex = 8;

        // lblProgress
        lblProgress.AutoSize = true;
        lblProgress.Location = new Point(330, 96);
        lblProgress.Name = "lblProgress";
        lblProgress.Size = new Size(0, 15);
        lblProgress.TabIndex = 9;

        // lvTasks
        lvTasks.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
        lvTasks.Columns.AddRange(new ColumnHeader[] { colTask, colPriority, colStatus });
        lvTasks.FullRowSelect = true;
        lvTasks.Location = new Point(330, 122);
        lvTasks.MultiSelect = false;
        lvTasks.Name = "lvTasks";
        lvTasks.Size = new Size(518, 350);
        lvTasks.TabIndex = 1;
        lvTasks.UseCompatibleStateImageBehavior = false;
        lvTasks.View = View.Details;

        // colTask / colPriority / colStatus
        colTask.Text = "Tarea";
        colTask.Width = 300;
        colPriority.Text = "Prioridad";
        colPriority.Width = 90;
        colStatus.Text = "Estado";
        colStatus.Width = 100;

        // btnNewHorizon
        btnNewHorizon.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        btnNewHorizon.ImageAlign = ContentAlignment.MiddleLeft;
        btnNewHorizon.Location = new Point(12, 484);
        btnNewHorizon.Name = "btnNewHorizon";
        btnNewHorizon.Size = new Size(147, 40);
        btnNewHorizon.TabIndex = 2;
        btnNewHorizon.Text = "Nuevo &horizonte";
        btnNewHorizon.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnNewHorizon.UseVisualStyleBackColor = true;
        btnNewHorizon.Click += btnNewHorizon_Click;

        // btnNewRoute
        btnNewRoute.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        btnNewRoute.ImageAlign = ContentAlignment.MiddleLeft;
        btnNewRoute.Location = new Point(165, 484);
        btnNewRoute.Name = "btnNewRoute";
        btnNewRoute.Size = new Size(147, 40);
        btnNewRoute.TabIndex = 3;
        btnNewRoute.Text = "Nueva &ruta";
        btnNewRoute.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnNewRoute.UseVisualStyleBackColor = true;
        btnNewRoute.Click += btnNewRoute_Click;

        // lblPermission
        lblPermission.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        lblPermission.ForeColor = SystemColors.GrayText;
        lblPermission.Location = new Point(330, 486);
        lblPermission.Name = "lblPermission";
        lblPermission.Size = new Size(290, 36);
        lblPermission.TabIndex = 10;
        lblPermission.TextAlign = ContentAlignment.MiddleLeft;

        // btnRefresh
        btnRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnRefresh.ImageAlign = ContentAlignment.MiddleLeft;
        btnRefresh.Location = new Point(632, 484);
        btnRefresh.Name = "btnRefresh";
        btnRefresh.Size = new Size(110, 40);
        btnRefresh.TabIndex = 4;
        btnRefresh.Text = "&Actualizar";
        btnRefresh.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnRefresh.UseVisualStyleBackColor = true;
        btnRefresh.Click += btnRefresh_Click;

        // btnClose
        btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnClose.DialogResult = DialogResult.Cancel;
        btnClose.ImageAlign = ContentAlignment.MiddleLeft;
        btnClose.Location = new Point(748, 484);
        btnClose.Name = "btnClose";
        btnClose.Size = new Size(100, 40);
        btnClose.TabIndex = 5;
        btnClose.Text = "Cerrar";
        btnClose.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnClose.UseVisualStyleBackColor = true;

        // HorizonsForm
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnClose;
        ClientSize = new Size(860, 536);
        Controls.Add(btnClose);
        Controls.Add(btnRefresh);
        Controls.Add(lblPermission);
        Controls.Add(btnNewRoute);
        Controls.Add(btnNewHorizon);
        Controls.Add(lvTasks);
        Controls.Add(lblProgress);
        Controls.Add(prgProgress);
        Controls.Add(lblKind);
        Controls.Add(lblTitle);
        Controls.Add(tvContainers);
        MinimumSize = new Size(760, 420);
        MinimizeBox = false;
        Name = "HorizonsForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Horizontes y rutas";
        Shown += HorizonsForm_Shown;
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Stored in each TreeNode.Tag to decide how that node is shown and matched.
    /// </summary>
    private enum NodeKind { Horizon, Route, FreeRoutes, Unrouted }
    /// <summary>
    /// Container is null for the FreeRoutes and Unrouted group nodes.
    /// </summary>
    private sealed record NodeInfo(NodeKind Kind, Container? Container);
}
