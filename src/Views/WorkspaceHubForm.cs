/*
 * Lets a signed-in user pick a workspace, create or join one, or log out, and exposes the result
 * through SelectedWorkspace and NextAction. The list is first filled from the AuthController's
 * cached workspaces and then refreshed from the server once the form is shown. If the session has
 * expired at that point, the form closes with a logout. Opening sets DialogResult to OK, logout
 * only closes, and creating or joining reloads the list after a modal WorkspaceForm.
 */
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;

namespace HabitTrack.Desktop.Views
{
    public class WorkspaceHubForm : Form
    {
        private readonly AuthController _authController;

        private System.ComponentModel.IContainer? components;
        private PictureBox picLogo;
        private Label lblWelcome;
        private Label lblInstructions;
        private ListBox lstWorkspaces;
        private Label lblVerifyNotice;
        private Button btnOpen;
        private Button btnLogout;
        private Button btnNew;
        private Button btnJoin;

        public WorkspaceHubForm(AuthController authController)
        {
            InitializeComponent();
            _authController = authController;
            Icon = AppIcons.WindowIcon;
            picLogo.Image = AppIcons.Logo;
            btnOpen.Image = AppIcons.Get("select");
            btnLogout.Image = AppIcons.Get("logout");
            btnNew.Image = AppIcons.Get("add");
            btnJoin.Image = AppIcons.Get("register");
            lblWelcome.Text = $"Bienvenido/a, {authController.CurrentUser?.Name}";
            var notice = authController.CurrentUser?.VerificationNotice;
            lblVerifyNotice.Text = notice;
            lblVerifyNotice.Visible = notice != null;
            // With no notice, the list grows down to the hidden label's bottom. At design size
            // that is 284 + 40 - 84 = 240 pixels instead of 196.
            if (notice == null) lstWorkspaces.Height = lblVerifyNotice.Bottom - lstWorkspaces.Top;
            LoadWorkspaces();
        }

        public Workspace? SelectedWorkspace { get; private set; }
        public NavigationAction NextAction { get; private set; }

        /// <summary>
        /// This is an async void handler. After the await the form may already be disposed, or the
        /// user may already have opened a workspace, so both are checked before the form is
        /// touched.
        /// </summary>
        private async void WorkspaceHubForm_Shown(object sender, EventArgs e)
        {
            var refreshed = await _authController.RefreshWorkspacesAsync();
            if (IsDisposed || NextAction == NavigationAction.OpenWorkspace) return;

            if (_authController.SessionExpired)
            {
                MessageBox.Show(this, "Tu sesión venció: volvé a iniciar sesión.", "Sesión vencida",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                NextAction = NavigationAction.Logout;
                Close();
            }
            else if (refreshed)
            {
                // The reload keeps the current selection, because LoadWorkspaces reads it before
                // clearing the items.
                LoadWorkspaces();
            }
        }

        private void btnNew_Click(object sender, EventArgs e) => AddWorkspace(false, "Workspace creado");

        private void btnJoin_Click(object sender, EventArgs e) => AddWorkspace(true, "Te uniste al workspace");

        private void AddWorkspace(bool isJoin, string message)
        {
            using var form = new WorkspaceForm(_authController, isJoin);
            if (form.ShowDialog(this) != DialogResult.OK) return;
            // Clearing the selection makes LoadWorkspaces fall back to LastWorkspaceId, and then
            // to the first item.
            lstWorkspaces.SelectedIndex = -1;
            LoadWorkspaces();
            Toast.Success(message);
        }

        /// <summary>
        /// The selected id is read before the list is cleared, because Clear drops the selection.
        /// Ids are compared so the matching object from the new list is the one selected.
        /// </summary>
        private void LoadWorkspaces()
        {
            // recordado por el servidor o el elegido: lo ya seleccionado conserva su lugar
            var selectedId = (lstWorkspaces.SelectedItem as Workspace)?.Id
                             ?? _authController.LastWorkspaceId;

            lstWorkspaces.Items.Clear();
            foreach (var workspace in _authController.Workspaces)
            {
                lstWorkspaces.Items.Add(workspace);
                if (workspace.Id == selectedId) lstWorkspaces.SelectedItem = workspace;
            }

            var hasWorkspaces = lstWorkspaces.Items.Count > 0;
            if (hasWorkspaces && lstWorkspaces.SelectedIndex < 0)
                lstWorkspaces.SelectedIndex = 0; // queda lista para elegir con solo Enter

            lblInstructions.Text = hasWorkspaces
                ? "Elegí un &workspace para continuar:"
                : "No se encontraron workspaces para esta cuenta.";
            // With no items, SelectedIndex stays -1 and the Open button, which is also the form's
            // Enter button, is disabled.
            btnOpen.Enabled = hasWorkspaces;
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (lstWorkspaces.SelectedItem is not Workspace workspace)
            {
                Toast.Warning("Elegí un workspace de la lista");
                return;
            }

            SelectedWorkspace = workspace;
            NextAction = NavigationAction.OpenWorkspace;
            // Setting DialogResult closes a modally shown form. Logout calls Close instead, so the
            // two outcomes differ in both DialogResult and NextAction.
            DialogResult = DialogResult.OK;
        }

        private void btnLogout_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("¿Querés cerrar la sesión?", "Cerrar sesión",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            NextAction = NavigationAction.Logout;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The &amp; in a text makes an Alt shortcut. The instructions label's shortcut moves focus
        /// to the next control in tab order, which is the list.
        /// </summary>
        private void InitializeComponent()
        {
            picLogo = new PictureBox();
            lblWelcome = new Label();
            lblInstructions = new Label();
            lstWorkspaces = new ListBox();
            lblVerifyNotice = new Label();
            btnOpen = new Button();
            btnLogout = new Button();
            btnNew = new Button();
            btnJoin = new Button();
            ((System.ComponentModel.ISupportInitialize)picLogo).BeginInit();
            SuspendLayout();
            // picLogo
            picLogo.Location = new Point(24, 20);
            picLogo.Name = "picLogo";
            picLogo.Size = new Size(48, 48);
            picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            picLogo.TabIndex = 0;
            picLogo.TabStop = false;
            // lblWelcome
            lblWelcome.AutoSize = true;
            lblWelcome.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            lblWelcome.Location = new Point(84, 20);
            lblWelcome.Name = "lblWelcome";
            lblWelcome.Size = new Size(108, 21);
            lblWelcome.TabIndex = 1;
            lblWelcome.Text = "Bienvenido/a";
            // lblInstructions
            lblInstructions.AutoSize = true;
            lblInstructions.ForeColor = SystemColors.GrayText;
            lblInstructions.Location = new Point(86, 48);
            lblInstructions.Name = "lblInstructions";
            lblInstructions.Size = new Size(213, 15);
            lblInstructions.TabIndex = 2;
            lblInstructions.Text = "Elegí un &workspace para continuar:";
            // lstWorkspaces
            lstWorkspaces.Font = new Font("Segoe UI", 10F);
            lstWorkspaces.FormattingEnabled = true;
            lstWorkspaces.IntegralHeight = false;
            lstWorkspaces.ItemHeight = 17;
            lstWorkspaces.Location = new Point(24, 84);
            lstWorkspaces.Name = "lstWorkspaces";
            lstWorkspaces.Size = new Size(412, 196);
            lstWorkspaces.TabIndex = 3;
            lstWorkspaces.DoubleClick += btnOpen_Click;
            // lblVerifyNotice
            lblVerifyNotice.ForeColor = Color.FromArgb(160, 72, 0);
            lblVerifyNotice.Location = new Point(24, 284);
            lblVerifyNotice.Name = "lblVerifyNotice";
            lblVerifyNotice.Size = new Size(412, 40);
            lblVerifyNotice.TabIndex = 8;
            lblVerifyNotice.Visible = false;
            // btnOpen
            btnOpen.ImageAlign = ContentAlignment.MiddleLeft;
            btnOpen.Location = new Point(24, 330);
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new Size(200, 40);
            btnOpen.TabIndex = 4;
            btnOpen.Text = "&Abrir workspace";
            btnOpen.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnOpen.UseVisualStyleBackColor = true;
            btnOpen.Click += btnOpen_Click;
            // btnLogout
            btnLogout.ImageAlign = ContentAlignment.MiddleLeft;
            btnLogout.Location = new Point(236, 330);
            btnLogout.Name = "btnLogout";
            btnLogout.Size = new Size(200, 40);
            btnLogout.TabIndex = 5;
            btnLogout.Text = "Cerrar &sesión";
            btnLogout.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnLogout.UseVisualStyleBackColor = true;
            btnLogout.Click += btnLogout_Click;
            // btnNew
            btnNew.ImageAlign = ContentAlignment.MiddleLeft;
            btnNew.Location = new Point(24, 376);
            btnNew.Name = "btnNew";
            btnNew.Size = new Size(200, 40);
            btnNew.TabIndex = 6;
            btnNew.Text = "&Nuevo workspace";
            btnNew.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnNew.UseVisualStyleBackColor = true;
            btnNew.Click += btnNew_Click;
            // btnJoin
            btnJoin.ImageAlign = ContentAlignment.MiddleLeft;
            btnJoin.Location = new Point(236, 376);
            btnJoin.Name = "btnJoin";
            btnJoin.Size = new Size(200, 40);
            btnJoin.TabIndex = 7;
            btnJoin.Text = "&Unirme con un código";
            btnJoin.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnJoin.UseVisualStyleBackColor = true;
            btnJoin.Click += btnJoin_Click;
            // WorkspaceHubForm
            AcceptButton = btnOpen;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(460, 436);
            Controls.Add(btnJoin);
            Controls.Add(btnNew);
            Controls.Add(btnLogout);
            Controls.Add(btnOpen);
            Controls.Add(lblVerifyNotice);
            Controls.Add(lstWorkspaces);
            Controls.Add(lblInstructions);
            Controls.Add(lblWelcome);
            Controls.Add(picLogo);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WorkspaceHubForm";
            Shown += WorkspaceHubForm_Shown;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Telbenor - Elegir workspace";
            ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
