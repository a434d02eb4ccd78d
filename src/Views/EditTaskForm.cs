/*
 * Shows a task's title, description, priority, assignee and due date in a modal dialog, and
 * exposes the edited values through read-only properties for the caller to read after the dialog
 * closes. The constructor fills the controls. Save closes the dialog with OK only when
 * TaskController accepts the title and description; Cancel closes it through the button's own
 * DialogResult. The due date keeps its stored value unless the user changes what the pickers show.
 */
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;

namespace HabitTrack.Desktop.Views
{
    public class EditTaskForm : Form
    {
        /// <summary>
        /// The task's stored due date, returned unchanged when the pickers still show their initial
        /// value.
        /// </summary>
        private readonly DateTime? _originalDueDate;
        /// <summary>
        /// What the pickers read back right after loading, so TaskDueDate can tell whether the user
        /// changed them.
        /// </summary>
        private readonly DateTime? _shownDueDate;

        private System.ComponentModel.IContainer? components;
        private Label lblTitle;
        private TextBox txtTitle;
        private Label lblDescription;
        private TextBox txtDescription;
        private Label lblPriority;
        private ComboBox cboPriority;
        private Label lblAssignee;
        private ComboBox cboAssignee;
        private Label lblDueTime;
        private DateTimePicker dtpDueTime;
        private Label lblDueDate;
        private DateTimePicker dtpDueDate;
        private Button btnSave;
        private Button btnCancel;

        public EditTaskForm(TaskItem task, List<Assignee> assignees)
        {
            InitializeComponent();
            Icon = AppIcons.WindowIcon;
            btnSave.Image = AppIcons.Get("save");
            btnCancel.Image = AppIcons.Get("cancel");

            foreach (TaskPriority priority in Enum.GetValues<TaskPriority>())
            {
                cboPriority.Items.Add(priority);
            }

            txtTitle.Text = task.Title;
            txtDescription.Text = task.Description;
            cboPriority.SelectedItem = task.Priority;
            DueDateInput.Bind(dtpDueDate, dtpDueTime);
            DueDateInput.Show(dtpDueDate, dtpDueTime, task.DueDate, task.HasDueTime);
            _originalDueDate = task.DueDate;
            // Read only after Show, so this captures the loaded state rather than the pickers'
            // defaults.
            _shownDueDate = DueDateInput.Read(dtpDueDate, dtpDueTime);

            // This adds to the caller's list itself, not to a copy.
            if (!assignees.Exists(a => a.Id == task.AssigneeId))
            {
                // When the task's assignee is not in the list, preserve it.
                assignees.Add(new Assignee(task.AssigneeId, "(Otro miembro)"));
            }

            foreach (Assignee assignee in assignees)
            {
                cboAssignee.Items.Add(assignee);
                if (assignee.Id == task.AssigneeId)
                {
                    cboAssignee.SelectedItem = assignee;
                }
            }
        }

        public string TaskTitle => txtTitle.Text;

        public string TaskDescription => txtDescription.Text;

        /// <summary>
        /// Unboxing throws if nothing is selected; the constructor selects the task's priority.
        /// </summary>
        public TaskPriority TaskPriority => (TaskPriority)cboPriority.SelectedItem!;

        public string? TaskAssigneeId => (cboAssignee.SelectedItem as Assignee)?.Id;

        public DateTime? TaskDueDate
        {
            get
            {
                DateTime? shown = DueDateInput.Read(dtpDueDate, dtpDueTime);
                // If the pickers read back the same value as when the form opened, the stored date
                // is returned as is; any other reading, including null, replaces it.
                return shown == _shownDueDate ? _originalDueDate : shown;
            }
        }

        private void btnSave_Click(object? sender, EventArgs e)
        {
            string? error = TaskController.ValidateTask(txtTitle.Text, txtDescription.Text);
            // A validation error leaves DialogResult unset, so the dialog stays open for the user
            // to correct the input.
            if (error != null)
            {
                MessageBox.Show(error, "Editar tarea", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTitle.Focus();
                return;
            }

            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblTitle = new Label();
            txtTitle = new TextBox();
            lblDescription = new Label();
            txtDescription = new TextBox();
            lblPriority = new Label();
            cboPriority = new ComboBox();
            lblAssignee = new Label();
            cboAssignee = new ComboBox();
            lblDueTime = new Label();
            dtpDueTime = new DateTimePicker();
            lblDueDate = new Label();
            dtpDueDate = new DateTimePicker();
            btnSave = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Location = new Point(20, 18);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(40, 15);
            lblTitle.TabIndex = 0;
            lblTitle.Text = "&Título:";
            // 
            // txtTitle
            // 
            txtTitle.Location = new Point(20, 38);
            txtTitle.MaxLength = 255;
            txtTitle.Name = "txtTitle";
            txtTitle.Size = new Size(420, 23);
            txtTitle.TabIndex = 1;
            // 
            // lblDescription
            // 
            lblDescription.AutoSize = true;
            lblDescription.Location = new Point(20, 72);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(72, 15);
            lblDescription.TabIndex = 2;
            lblDescription.Text = "&Descripción:";
            // 
            // txtDescription
            // 
            txtDescription.Location = new Point(20, 92);
            txtDescription.MaxLength = 1000;
            txtDescription.Multiline = true;
            txtDescription.Name = "txtDescription";
            txtDescription.ScrollBars = ScrollBars.Vertical;
            txtDescription.Size = new Size(420, 90);
            txtDescription.TabIndex = 3;
            // 
            // lblPriority
            // 
            lblPriority.AutoSize = true;
            lblPriority.Location = new Point(20, 194);
            lblPriority.Name = "lblPriority";
            lblPriority.Size = new Size(58, 15);
            lblPriority.TabIndex = 4;
            lblPriority.Text = "&Prioridad:";
            // 
            // cboPriority
            // 
            cboPriority.DropDownStyle = ComboBoxStyle.DropDownList;
            cboPriority.FormattingEnabled = true;
            cboPriority.Location = new Point(20, 214);
            cboPriority.Name = "cboPriority";
            cboPriority.Size = new Size(200, 23);
            cboPriority.TabIndex = 5;
            // 
            // lblDueDate
            // 
            lblDueDate.AutoSize = true;
            lblDueDate.Location = new Point(240, 194);
            lblDueDate.Name = "lblDueDate";
            lblDueDate.Size = new Size(39, 15);
            lblDueDate.TabIndex = 6;
            lblDueDate.Text = "&Vence:";
            // 
            // dtpDueDate
            // 
            dtpDueDate.Format = DateTimePickerFormat.Short;
            dtpDueDate.Location = new Point(240, 214);
            dtpDueDate.Name = "dtpDueDate";
            dtpDueDate.ShowCheckBox = true;
            dtpDueDate.Size = new Size(200, 23);
            dtpDueDate.TabIndex = 7;
            // 
            // lblAssignee
            // 
            lblAssignee.AutoSize = true;
            lblAssignee.Location = new Point(20, 250);
            lblAssignee.Name = "lblAssignee";
            lblAssignee.Size = new Size(75, 15);
            lblAssignee.TabIndex = 8;
            lblAssignee.Text = "&Responsable:";
            // 
            // cboAssignee
            // 
            cboAssignee.DropDownStyle = ComboBoxStyle.DropDownList;
            cboAssignee.FormattingEnabled = true;
            cboAssignee.Location = new Point(20, 270);
            cboAssignee.Name = "cboAssignee";
            cboAssignee.Size = new Size(200, 23);
            cboAssignee.TabIndex = 9;
            // 
            // lblDueTime
            // 
            lblDueTime.AutoSize = true;
            lblDueTime.Location = new Point(240, 250);
            lblDueTime.Name = "lblDueTime";
            lblDueTime.Size = new Size(36, 15);
            lblDueTime.TabIndex = 10;
            lblDueTime.Text = "&Hora:";
            // 
            // dtpDueTime
            // 
            dtpDueTime.CustomFormat = "HH:mm 'h'";
            dtpDueTime.Format = DateTimePickerFormat.Custom;
            dtpDueTime.Location = new Point(240, 270);
            dtpDueTime.Name = "dtpDueTime";
            dtpDueTime.ShowCheckBox = true;
            dtpDueTime.ShowUpDown = true;
            dtpDueTime.Size = new Size(200, 23);
            dtpDueTime.TabIndex = 11;
            // 
            // btnSave
            // 
            btnSave.ImageAlign = ContentAlignment.MiddleLeft;
            btnSave.Location = new Point(196, 318);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(120, 38);
            btnSave.TabIndex = 12;
            btnSave.Text = "&Guardar";
            btnSave.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.ImageAlign = ContentAlignment.MiddleLeft;
            btnCancel.Location = new Point(320, 318);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(120, 38);
            btnCancel.TabIndex = 13;
            btnCancel.Text = "Cancelar";
            btnCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // EditTaskForm
            // 
            AcceptButton = btnSave;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(460, 374);
            Controls.Add(btnCancel);
            Controls.Add(btnSave);
            Controls.Add(cboPriority);
            Controls.Add(lblDueDate);
            Controls.Add(dtpDueDate);
            Controls.Add(lblAssignee);
            Controls.Add(cboAssignee);
            Controls.Add(lblDueTime);
            Controls.Add(dtpDueTime);
            Controls.Add(lblPriority);
            Controls.Add(txtDescription);
            Controls.Add(lblDescription);
            Controls.Add(txtTitle);
            Controls.Add(lblTitle);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EditTaskForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Editar tarea";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
