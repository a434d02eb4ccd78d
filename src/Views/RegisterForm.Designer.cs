namespace HabitTrack.Desktop.Views;

partial class RegisterForm
{
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label lblTitle;
    private System.Windows.Forms.Label lblName;
    private System.Windows.Forms.TextBox txtName;
    private System.Windows.Forms.Label lblEmail;
    private System.Windows.Forms.TextBox txtEmail;
    private System.Windows.Forms.Label lblPassword;
    private System.Windows.Forms.TextBox txtPassword;
    private System.Windows.Forms.Label lblPasswordHint;
    private System.Windows.Forms.Label lblConfirm;
    private System.Windows.Forms.TextBox txtConfirm;
    private System.Windows.Forms.Label lblMessage;
    private System.Windows.Forms.LinkLabel lnkLegal;
    private System.Windows.Forms.Button btnRegister;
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
        lblTitle = new Label();
        lblName = new Label();
        txtName = new TextBox();
        lblEmail = new Label();
        txtEmail = new TextBox();
        lblPassword = new Label();
        txtPassword = new TextBox();
        lblPasswordHint = new Label();
        lblConfirm = new Label();
        txtConfirm = new TextBox();
        lblMessage = new Label();
        btnRegister = new Button();
        btnCancel = new Button();
        lnkLegal = new LinkLabel();
        SuspendLayout();

        // lblTitle
        lblTitle.AutoSize = true;
        lblTitle.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
        lblTitle.Location = new Point(22, 18);
        lblTitle.Name = "lblTitle";
        lblTitle.Size = new Size(134, 25);
        lblTitle.TabIndex = 0;
        lblTitle.Text = "Crear cuenta";

        // lblName
        lblName.AutoSize = true;
        lblName.Location = new Point(24, 60);
        lblName.Name = "lblName";
        lblName.Size = new Size(54, 15);
        lblName.TabIndex = 1;
        lblName.Text = "&Nombre:";

        // txtName
        txtName.Location = new Point(24, 80);
        txtName.MaxLength = 100;
        txtName.Name = "txtName";
        txtName.Size = new Size(332, 23);
        txtName.TabIndex = 2;

        // lblEmail
        lblEmail.AutoSize = true;
        lblEmail.Location = new Point(24, 114);
        lblEmail.Name = "lblEmail";
        lblEmail.Size = new Size(108, 15);
        lblEmail.TabIndex = 3;
        lblEmail.Text = "Correo &electrónico:";

        // txtEmail
        txtEmail.Location = new Point(24, 134);
        txtEmail.MaxLength = 255;
        txtEmail.Name = "txtEmail";
        txtEmail.Size = new Size(332, 23);
        txtEmail.TabIndex = 4;

        // lblPassword
        lblPassword.AutoSize = true;
        lblPassword.Location = new Point(24, 168);
        lblPassword.Name = "lblPassword";
        lblPassword.Size = new Size(70, 15);
        lblPassword.TabIndex = 5;
        lblPassword.Text = "&Contraseña:";

        // txtPassword
        txtPassword.Location = new Point(24, 188);
        txtPassword.Name = "txtPassword";
        txtPassword.Size = new Size(332, 23);
        txtPassword.TabIndex = 6;
        txtPassword.UseSystemPasswordChar = true;

        // lblPasswordHint
        lblPasswordHint.ForeColor = SystemColors.GrayText;
        lblPasswordHint.Location = new Point(24, 214);
        lblPasswordHint.Name = "lblPasswordHint";
        lblPasswordHint.Size = new Size(332, 32);
        lblPasswordHint.TabIndex = 7;
        lblPasswordHint.Text = "Mínimo 8 caracteres, con mayúsculas, minúsculas, números y algún símbolo (! @ # $ % * - _ . ?).";

        // lblConfirm
        lblConfirm.AutoSize = true;
        lblConfirm.Location = new Point(24, 250);
        lblConfirm.Name = "lblConfirm";
        lblConfirm.Size = new Size(124, 15);
        lblConfirm.TabIndex = 8;
        lblConfirm.Text = "Con&firmar contraseña:";

        // txtConfirm
        txtConfirm.Location = new Point(24, 270);
        txtConfirm.Name = "txtConfirm";
        txtConfirm.Size = new Size(332, 23);
        txtConfirm.TabIndex = 9;
        txtConfirm.UseSystemPasswordChar = true;

        // lblMessage
        lblMessage.ForeColor = Color.Firebrick;
        lblMessage.Location = new Point(24, 300);
        lblMessage.Name = "lblMessage";
        lblMessage.Size = new Size(332, 34);
        lblMessage.TabIndex = 10;

        // lnkLegal
        lnkLegal.Location = new Point(24, 336);
        lnkLegal.Name = "lnkLegal";
        lnkLegal.Size = new Size(332, 32);
        lnkLegal.TabIndex = 11;
        lnkLegal.Text = "Al crear tu cuenta aceptás los Términos y condiciones y la Política de privacidad.";

        // btnRegister
        btnRegister.ImageAlign = ContentAlignment.MiddleLeft;
        btnRegister.Location = new Point(24, 376);
        btnRegister.Name = "btnRegister";
        btnRegister.Size = new Size(160, 38);
        btnRegister.TabIndex = 12;
        btnRegister.Text = "C&rear cuenta";
        btnRegister.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnRegister.UseVisualStyleBackColor = true;
        btnRegister.Click += btnRegister_Click;

        // btnCancel
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.ImageAlign = ContentAlignment.MiddleLeft;
        btnCancel.Location = new Point(196, 376);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(160, 38);
        btnCancel.TabIndex = 13;
        btnCancel.Text = "Cancelar";
        btnCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnCancel.UseVisualStyleBackColor = true;

        // RegisterForm
        AcceptButton = btnRegister;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnCancel;
        ClientSize = new Size(380, 434);
        Controls.Add(btnCancel);
        Controls.Add(btnRegister);
        Controls.Add(lnkLegal);
        Controls.Add(lblMessage);
        Controls.Add(txtConfirm);
        Controls.Add(lblConfirm);
        Controls.Add(lblPasswordHint);
        Controls.Add(txtPassword);
        Controls.Add(lblPassword);
        Controls.Add(txtEmail);
        Controls.Add(lblEmail);
        Controls.Add(txtName);
        Controls.Add(lblName);
        Controls.Add(lblTitle);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "RegisterForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Telbenor - Crear cuenta";
        ResumeLayout(false);
        PerformLayout();
    }
}
