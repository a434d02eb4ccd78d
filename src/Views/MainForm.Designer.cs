namespace HabitTrack.Desktop.Views;

partial class MainForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        menuStrip = new MenuStrip();
        mnuFile = new ToolStripMenuItem();
        mnuSync = new ToolStripMenuItem();
        mnuChangeWorkspace = new ToolStripMenuItem();
        mnuLogout = new ToolStripMenuItem();
        mnuSeparator = new ToolStripSeparator();
        mnuExit = new ToolStripMenuItem();
        mnuView = new ToolStripMenuItem();
        mnuHorizons = new ToolStripMenuItem();
        mnuHelp = new ToolStripMenuItem();
        mnuManual = new ToolStripMenuItem();
        mnuHelpSeparator = new ToolStripSeparator();
        mnuTerms = new ToolStripMenuItem();
        mnuPrivacy = new ToolStripMenuItem();
        grpNewTask = new GroupBox();
        lblTaskTitle = new Label();
        txtTaskTitle = new TextBox();
        lblTaskDescription = new Label();
        txtTaskDescription = new TextBox();
        lblPriority = new Label();
        cboPriority = new ComboBox();
        lblRoute = new Label();
        cboRoute = new ComboBox();
        btnCreate = new Button();
        dgvTasks = new DataGridView();
        colTitle = new DataGridViewTextBoxColumn();
        colDescription = new DataGridViewTextBoxColumn();
        colPriority = new DataGridViewTextBoxColumn();
        colRoute = new DataGridViewTextBoxColumn();
        colStatus = new DataGridViewTextBoxColumn();
        btnEdit = new Button();
        btnComplete = new Button();
        btnDelete = new Button();
        btnHorizons = new Button();
        btnSync = new Button();
        statusStrip = new StatusStrip();
        lblStatus = new ToolStripStatusLabel();
        tmrRetry = new System.Windows.Forms.Timer(components);
        menuStrip.SuspendLayout();
        grpNewTask.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgvTasks).BeginInit();
        statusStrip.SuspendLayout();
        SuspendLayout();
        //
        // menuStrip
        //
        menuStrip.Items.AddRange(new ToolStripItem[] { mnuFile, mnuView, mnuHelp });
        menuStrip.Location = new Point(0, 0);
        menuStrip.Name = "menuStrip";
        menuStrip.Size = new Size(900, 24);
        menuStrip.TabIndex = 7;
        //
        // mnuView
        //
        mnuView.DropDownItems.AddRange(new ToolStripItem[] { mnuHorizons });
        mnuView.Name = "mnuView";
        mnuView.Size = new Size(35, 20);
        mnuView.Text = "&Ver";
        //
        // mnuHorizons
        //
        mnuHorizons.Name = "mnuHorizons";
        mnuHorizons.ShortcutKeys = Keys.Control | Keys.H;
        mnuHorizons.Size = new Size(230, 22);
        mnuHorizons.Text = "&Horizontes y rutas";
        mnuHorizons.Click += btnHorizons_Click;
        //
        // mnuHelp
        //
        mnuHelp.DropDownItems.AddRange(new ToolStripItem[] { mnuManual, mnuHelpSeparator, mnuTerms, mnuPrivacy });
        mnuHelp.Name = "mnuHelp";
        mnuHelp.Size = new Size(53, 20);
        mnuHelp.Text = "Ay&uda";
        //
        // mnuManual
        //
        mnuManual.Name = "mnuManual";
        mnuManual.ShortcutKeys = Keys.F1;
        mnuManual.Size = new Size(210, 22);
        mnuManual.Text = "&Manual de usuario";
        mnuManual.Click += mnuManual_Click;
        //
        // mnuHelpSeparator
        //
        mnuHelpSeparator.Name = "mnuHelpSeparator";
        mnuHelpSeparator.Size = new Size(207, 6);
        //
        // mnuTerms
        //
        mnuTerms.Name = "mnuTerms";
        mnuTerms.Size = new Size(210, 22);
        mnuTerms.Text = "&Términos y condiciones";
        mnuTerms.Click += mnuTerms_Click;
        //
        // mnuPrivacy
        //
        mnuPrivacy.Name = "mnuPrivacy";
        mnuPrivacy.Size = new Size(210, 22);
        mnuPrivacy.Text = "&Política de privacidad";
        mnuPrivacy.Click += mnuPrivacy_Click;
        //
        // mnuFile
        //
        mnuFile.DropDownItems.AddRange(new ToolStripItem[] { mnuSync, mnuChangeWorkspace, mnuLogout, mnuSeparator, mnuExit });
        mnuFile.Name = "mnuFile";
        mnuFile.Size = new Size(60, 20);
        mnuFile.Text = "&Archivo";
        //
        // mnuSync
        //
        mnuSync.Name = "mnuSync";
        mnuSync.ShortcutKeys = Keys.F5;
        mnuSync.Size = new Size(200, 22);
        mnuSync.Text = "&Sincronizar";
        mnuSync.Click += btnSync_Click;
        //
        // mnuChangeWorkspace
        //
        mnuChangeWorkspace.Name = "mnuChangeWorkspace";
        mnuChangeWorkspace.Size = new Size(200, 22);
        mnuChangeWorkspace.Text = "&Cambiar workspace";
        mnuChangeWorkspace.Click += mnuChangeWorkspace_Click;
        //
        // mnuLogout
        //
        mnuLogout.Name = "mnuLogout";
        mnuLogout.Size = new Size(200, 22);
        mnuLogout.Text = "Cerrar s&esión";
        mnuLogout.Click += mnuLogout_Click;
        //
        // mnuSeparator
        //
        mnuSeparator.Name = "mnuSeparator";
        mnuSeparator.Size = new Size(197, 6);
        //
        // mnuExit
        //
        mnuExit.Name = "mnuExit";
        mnuExit.Size = new Size(200, 22);
        mnuExit.Text = "Sa&lir";
        mnuExit.Click += mnuExit_Click;
        //
        // grpNewTask
        //
        grpNewTask.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        grpNewTask.Controls.Add(lblTaskTitle);
        grpNewTask.Controls.Add(txtTaskTitle);
        grpNewTask.Controls.Add(lblTaskDescription);
        grpNewTask.Controls.Add(txtTaskDescription);
        grpNewTask.Controls.Add(lblPriority);
        grpNewTask.Controls.Add(cboPriority);
        grpNewTask.Controls.Add(lblRoute);
        grpNewTask.Controls.Add(cboRoute);
        grpNewTask.Controls.Add(btnCreate);
        grpNewTask.Location = new Point(12, 32);
        grpNewTask.Name = "grpNewTask";
        grpNewTask.Size = new Size(876, 112);
        grpNewTask.TabIndex = 0;
        grpNewTask.TabStop = false;
        grpNewTask.Text = "Nueva tarea";
        //
        // lblTaskTitle
        //
        lblTaskTitle.AutoSize = true;
        lblTaskTitle.Location = new Point(14, 28);
        lblTaskTitle.Name = "lblTaskTitle";
        lblTaskTitle.Size = new Size(40, 15);
        lblTaskTitle.TabIndex = 0;
        lblTaskTitle.Text = "&Título:";
        //
        // txtTaskTitle
        //
        txtTaskTitle.Location = new Point(100, 25);
        txtTaskTitle.MaxLength = 255;
        txtTaskTitle.Name = "txtTaskTitle";
        txtTaskTitle.PlaceholderText = "¿Qué hay que hacer?";
        txtTaskTitle.Size = new Size(330, 23);
        txtTaskTitle.TabIndex = 1;
        //
        // lblTaskDescription
        //
        lblTaskDescription.AutoSize = true;
        lblTaskDescription.Location = new Point(14, 59);
        lblTaskDescription.Name = "lblTaskDescription";
        lblTaskDescription.Size = new Size(72, 15);
        lblTaskDescription.TabIndex = 2;
        lblTaskDescription.Text = "&Descripción:";
        //
        // txtTaskDescription
        //
        txtTaskDescription.Location = new Point(100, 56);
        txtTaskDescription.MaxLength = 1000;
        txtTaskDescription.Multiline = true;
        txtTaskDescription.Name = "txtTaskDescription";
        txtTaskDescription.PlaceholderText = "Detalles (opcional)";
        txtTaskDescription.Size = new Size(330, 44);
        txtTaskDescription.TabIndex = 3;
        //
        // lblPriority
        //
        lblPriority.AutoSize = true;
        lblPriority.Location = new Point(450, 28);
        lblPriority.Name = "lblPriority";
        lblPriority.Size = new Size(58, 15);
        lblPriority.TabIndex = 4;
        lblPriority.Text = "&Prioridad:";
        //
        // cboPriority
        //
        cboPriority.DropDownStyle = ComboBoxStyle.DropDownList;
        cboPriority.FormattingEnabled = true;
        cboPriority.Location = new Point(520, 25);
        cboPriority.Name = "cboPriority";
        cboPriority.Size = new Size(170, 23);
        cboPriority.TabIndex = 5;
        //
        // lblRoute
        //
        lblRoute.AutoSize = true;
        lblRoute.Location = new Point(450, 59);
        lblRoute.Name = "lblRoute";
        lblRoute.Size = new Size(35, 15);
        lblRoute.TabIndex = 6;
        lblRoute.Text = "&Ruta:";
        //
        // cboRoute
        //
        cboRoute.DropDownStyle = ComboBoxStyle.DropDownList;
        cboRoute.DropDownWidth = 320;
        cboRoute.FormattingEnabled = true;
        cboRoute.Location = new Point(520, 56);
        cboRoute.Name = "cboRoute";
        cboRoute.Size = new Size(170, 23);
        cboRoute.TabIndex = 7;
        //
        // btnCreate
        //
        btnCreate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnCreate.ImageAlign = ContentAlignment.MiddleLeft;
        btnCreate.Location = new Point(710, 25);
        btnCreate.Name = "btnCreate";
        btnCreate.Size = new Size(150, 40);
        btnCreate.TabIndex = 8;
        btnCreate.Text = "A&gregar tarea";
        btnCreate.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnCreate.UseVisualStyleBackColor = true;
        btnCreate.Click += btnCreate_Click;
        //
        // dgvTasks
        //
        dgvTasks.AllowUserToAddRows = false;
        dgvTasks.AllowUserToDeleteRows = false;
        dgvTasks.AllowUserToResizeRows = false;
        dgvTasks.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        dgvTasks.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvTasks.BackgroundColor = SystemColors.Window;
        dgvTasks.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dgvTasks.Columns.AddRange(new DataGridViewColumn[] { colTitle, colDescription, colPriority, colRoute, colStatus });
        dgvTasks.Location = new Point(12, 154);
        dgvTasks.MultiSelect = false;
        dgvTasks.Name = "dgvTasks";
        dgvTasks.ReadOnly = true;
        dgvTasks.RowHeadersVisible = false;
        dgvTasks.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvTasks.Size = new Size(876, 404);
        dgvTasks.StandardTab = true;
        dgvTasks.TabIndex = 1;
        dgvTasks.CellDoubleClick += dgvTasks_CellDoubleClick;
        dgvTasks.KeyDown += dgvTasks_KeyDown;
        dgvTasks.SelectionChanged += dgvTasks_SelectionChanged;
        //
        // colTitle
        //
        colTitle.FillWeight = 140F;
        colTitle.HeaderText = "Título";
        colTitle.Name = "colTitle";
        colTitle.ReadOnly = true;
        //
        // colDescription
        //
        colDescription.FillWeight = 180F;
        colDescription.HeaderText = "Descripción";
        colDescription.Name = "colDescription";
        colDescription.ReadOnly = true;
        //
        // colPriority
        //
        colPriority.FillWeight = 60F;
        colPriority.HeaderText = "Prioridad";
        colPriority.Name = "colPriority";
        colPriority.ReadOnly = true;
        //
        // colRoute
        //
        colRoute.HeaderText = "Ruta";
        colRoute.Name = "colRoute";
        colRoute.ReadOnly = true;
        //
        // colStatus
        //
        colStatus.FillWeight = 70F;
        colStatus.HeaderText = "Estado";
        colStatus.Name = "colStatus";
        colStatus.ReadOnly = true;
        //
        // btnEdit
        //
        btnEdit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        btnEdit.ImageAlign = ContentAlignment.MiddleLeft;
        btnEdit.Location = new Point(12, 568);
        btnEdit.Name = "btnEdit";
        btnEdit.Size = new Size(110, 38);
        btnEdit.TabIndex = 2;
        btnEdit.Text = "&Editar";
        btnEdit.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnEdit.UseVisualStyleBackColor = true;
        btnEdit.Click += btnEdit_Click;
        //
        // btnComplete
        //
        btnComplete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        btnComplete.ImageAlign = ContentAlignment.MiddleLeft;
        btnComplete.Location = new Point(128, 568);
        btnComplete.Name = "btnComplete";
        btnComplete.Size = new Size(170, 38);
        btnComplete.TabIndex = 3;
        btnComplete.Text = "&Marcar completada";
        btnComplete.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnComplete.UseVisualStyleBackColor = true;
        btnComplete.Click += btnComplete_Click;
        //
        // btnDelete
        //
        btnDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        btnDelete.ImageAlign = ContentAlignment.MiddleLeft;
        btnDelete.Location = new Point(304, 568);
        btnDelete.Name = "btnDelete";
        btnDelete.Size = new Size(110, 38);
        btnDelete.TabIndex = 4;
        btnDelete.Text = "E&liminar";
        btnDelete.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnDelete.UseVisualStyleBackColor = true;
        btnDelete.Click += btnDelete_Click;
        //
        // btnHorizons
        //
        btnHorizons.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        btnHorizons.ImageAlign = ContentAlignment.MiddleLeft;
        btnHorizons.Location = new Point(420, 568);
        btnHorizons.Name = "btnHorizons";
        btnHorizons.Size = new Size(180, 38);
        btnHorizons.TabIndex = 5;
        btnHorizons.Text = "&Horizontes y rutas";
        btnHorizons.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnHorizons.UseVisualStyleBackColor = true;
        btnHorizons.Click += btnHorizons_Click;
        //
        // btnSync
        //
        btnSync.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnSync.ImageAlign = ContentAlignment.MiddleLeft;
        btnSync.Location = new Point(764, 568);
        btnSync.Name = "btnSync";
        btnSync.Size = new Size(124, 38);
        btnSync.TabIndex = 6;
        btnSync.Text = "Sincroni&zar";
        btnSync.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnSync.UseVisualStyleBackColor = true;
        btnSync.Click += btnSync_Click;
        //
        // statusStrip
        //
        statusStrip.Items.AddRange(new ToolStripItem[] { lblStatus });
        statusStrip.Location = new Point(0, 618);
        statusStrip.Name = "statusStrip";
        statusStrip.Size = new Size(900, 22);
        statusStrip.TabIndex = 8;
        //
        // lblStatus
        //
        lblStatus.Name = "lblStatus";
        lblStatus.Size = new Size(885, 17);
        lblStatus.Spring = true;
        lblStatus.Text = "Listo";
        lblStatus.TextAlign = ContentAlignment.MiddleLeft;
        //
        // tmrRetry
        //
        tmrRetry.Interval = 60000;
        tmrRetry.Tick += tmrRetry_Tick;
        //
        // MainForm
        //
        AcceptButton = btnCreate;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(900, 640);
        Controls.Add(statusStrip);
        Controls.Add(btnSync);
        Controls.Add(btnHorizons);
        Controls.Add(btnDelete);
        Controls.Add(btnComplete);
        Controls.Add(btnEdit);
        Controls.Add(dgvTasks);
        Controls.Add(grpNewTask);
        Controls.Add(menuStrip);
        MainMenuStrip = menuStrip;
        MinimumSize = new Size(760, 480);
        Name = "MainForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Telbenor - Tareas";
        FormClosed += MainForm_FormClosed;
        Shown += MainForm_Shown;
        menuStrip.ResumeLayout(false);
        menuStrip.PerformLayout();
        grpNewTask.ResumeLayout(false);
        grpNewTask.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)dgvTasks).EndInit();
        statusStrip.ResumeLayout(false);
        statusStrip.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private MenuStrip menuStrip;
    private ToolStripMenuItem mnuFile;
    private ToolStripMenuItem mnuSync;
    private ToolStripMenuItem mnuChangeWorkspace;
    private ToolStripMenuItem mnuLogout;
    private ToolStripSeparator mnuSeparator;
    private ToolStripMenuItem mnuExit;
    private ToolStripMenuItem mnuView;
    private ToolStripMenuItem mnuHorizons;
    private ToolStripMenuItem mnuHelp;
    private ToolStripMenuItem mnuManual;
    private ToolStripSeparator mnuHelpSeparator;
    private ToolStripMenuItem mnuTerms;
    private ToolStripMenuItem mnuPrivacy;
    private GroupBox grpNewTask;
    private Label lblTaskTitle;
    private TextBox txtTaskTitle;
    private Label lblTaskDescription;
    private TextBox txtTaskDescription;
    private Label lblPriority;
    private ComboBox cboPriority;
    private Label lblRoute;
    private ComboBox cboRoute;
    private Button btnCreate;
    private DataGridView dgvTasks;
    private DataGridViewTextBoxColumn colTitle;
    private DataGridViewTextBoxColumn colDescription;
    private DataGridViewTextBoxColumn colPriority;
    private DataGridViewTextBoxColumn colRoute;
    private DataGridViewTextBoxColumn colStatus;
    private Button btnEdit;
    private Button btnComplete;
    private Button btnDelete;
    private Button btnHorizons;
    private Button btnSync;
    private StatusStrip statusStrip;
    private ToolStripStatusLabel lblStatus;
    private System.Windows.Forms.Timer tmrRetry;
}
