namespace HabitTrack.Desktop.Views;

partial class WorkspaceForm
{
    private System.ComponentModel.IContainer? components = null;
    private System.Windows.Forms.Label lblName;
    private System.Windows.Forms.TextBox txtName;
    private System.Windows.Forms.CheckBox chkTeam;
    private System.Windows.Forms.Label lblMessage;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.Button btnCancel;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lblName = new Label();
        txtName = new TextBox();
        chkTeam = new CheckBox();
        lblMessage = new Label();
        btnSave = new Button();
        btnCancel = new Button();
        SuspendLayout();

        // lblName
        lblName.AutoSize = true;
        lblName.Location = new Point(20, 18);
        lblName.Name = "lblName";
        lblName.Size = new Size(54, 15);
        lblName.TabIndex = 0;
        lblName.Text = "&Nombre:";

        // txtName
        txtName.Location = new Point(20, 38);
        txtName.MaxLength = 255;
        txtName.Name = "txtName";
        txtName.Size = new Size(360, 23);
        txtName.TabIndex = 1;

        // chkTeam
        chkTeam.AutoSize = true;
        chkTeam.Location = new Point(20, 72);
        chkTeam.Name = "chkTeam";
        chkTeam.Size = new Size(220, 19);
        chkTeam.TabIndex = 2;
        chkTeam.Text = "De &equipo (con otras personas)";
        chkTeam.UseVisualStyleBackColor = true;

        // lblMessage
        lblMessage.ForeColor = Color.Firebrick;
        lblMessage.Location = new Point(20, 98);
        lblMessage.Name = "lblMessage";
        lblMessage.Size = new Size(360, 48);
        lblMessage.TabIndex = 3;

        // btnSave
        btnSave.ImageAlign = ContentAlignment.MiddleLeft;
        btnSave.Location = new Point(136, 152);
        btnSave.Name = "btnSave";
        btnSave.Size = new Size(120, 38);
        btnSave.TabIndex = 4;
        btnSave.Text = "&Crear";
        btnSave.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnSave.UseVisualStyleBackColor = true;
        btnSave.Click += btnSave_Click;

        // btnCancel
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.ImageAlign = ContentAlignment.MiddleLeft;
        btnCancel.Location = new Point(260, 152);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(120, 38);
        btnCancel.TabIndex = 5;
        btnCancel.Text = "Cancelar";
        btnCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnCancel.UseVisualStyleBackColor = true;

        // WorkspaceForm
        AcceptButton = btnSave;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnCancel;
        ClientSize = new Size(400, 208);
        Controls.Add(btnCancel);
        Controls.Add(btnSave);
        Controls.Add(lblMessage);
        Controls.Add(chkTeam);
        Controls.Add(txtName);
        Controls.Add(lblName);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "WorkspaceForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Nuevo workspace";
        ResumeLayout(false);
        PerformLayout();
    }
}
