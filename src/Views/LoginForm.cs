/*
 * Collects an email and password, hands them to AuthController.LoginAsync, and then either shows
 * the controller's ErrorMessage under the fields or closes with OK. Account creation runs
 * RegisterForm as a nested modal dialog over this one.
 */
using HabitTrack.Desktop.Controllers;

namespace HabitTrack.Desktop.Views;

/// <summary>
/// Inicio de sesión; se cierra con OK cuando hay sesión (por ingreso o por una cuenta nueva).
/// Cerrarlo de otro modo termina el programa.
/// </summary>
public class LoginForm : Form
{
    private readonly AuthController _authController;

    private System.ComponentModel.IContainer? components = null;
    private PictureBox picLogo;
    private Label lblTitle;
    private Label lblEmail;
    private TextBox txtEmail;
    private Label lblPassword;
    private TextBox txtPassword;
    private Label lblMessage;
    private Button btnLogin;
    private Button btnRegister;

    public LoginForm(AuthController authController)
    {
        InitializeComponent();
        _authController = authController;
        Icon = AppIcons.WindowIcon;
        picLogo.Image = AppIcons.Logo;
        btnLogin.Image = AppIcons.Get("login");
        btnRegister.Image = AppIcons.Get("register");
    }

    private async void btnLogin_Click(object? sender, EventArgs e)
    {
        // Disabling the inputs stops a second click, or Enter (which AcceptButton maps to this
        // button), from starting another login while this one is awaited.
        SetBusy(true);
        lblMessage.Text = "";
        bool ok = await _authController.LoginAsync(txtEmail.Text, txtPassword.Text);
        // The form may have been closed and disposed during the await, and touching its controls
        // then would throw.
        if (IsDisposed) return;
        SetBusy(false);

        if (!ok)
        {
            lblMessage.Text = _authController.ErrorMessage;
            txtPassword.Focus();
            return;
        }
        DialogResult = DialogResult.OK;
    }

    private void btnRegister_Click(object? sender, EventArgs e)
    {
        // ShowDialog does not dispose the form when it closes, so the using statement does.
        using var form = new RegisterForm(_authController);
        // RegisterForm closes with OK only once the new account is signed in.
        if (form.ShowDialog(this) == DialogResult.OK) DialogResult = DialogResult.OK;
    }

    private void SetBusy(bool busy)
    {
        txtEmail.Enabled = txtPassword.Enabled = btnLogin.Enabled = btnRegister.Enabled = !busy;
        UseWaitCursor = busy;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        picLogo = new PictureBox();
        lblTitle = new Label();
        lblEmail = new Label();
        txtEmail = new TextBox();
        lblPassword = new Label();
        txtPassword = new TextBox();
        lblMessage = new Label();
        btnLogin = new Button();
        btnRegister = new Button();
        ((System.ComponentModel.ISupportInitialize)picLogo).BeginInit();
        SuspendLayout();
        // picLogo
        picLogo.Location = new Point(24, 20);
        picLogo.Name = "picLogo";
        picLogo.Size = new Size(48, 48);
        picLogo.SizeMode = PictureBoxSizeMode.Zoom;
        picLogo.TabIndex = 0;
        picLogo.TabStop = false;
        // lblTitle
        lblTitle.AutoSize = true;
        lblTitle.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
        lblTitle.Location = new Point(84, 30);
        lblTitle.Name = "lblTitle";
        lblTitle.Size = new Size(134, 25);
        lblTitle.TabIndex = 1;
        lblTitle.Text = "Iniciar sesión";
        // lblEmail
        lblEmail.AutoSize = true;
        lblEmail.Location = new Point(24, 88);
        lblEmail.Name = "lblEmail";
        lblEmail.Size = new Size(108, 15);
        lblEmail.TabIndex = 2;
        lblEmail.Text = "Correo &electrónico:";
        // txtEmail
        txtEmail.Location = new Point(24, 108);
        txtEmail.MaxLength = 255;
        txtEmail.Name = "txtEmail";
        txtEmail.Size = new Size(332, 23);
        txtEmail.TabIndex = 3;
        // lblPassword
        lblPassword.AutoSize = true;
        lblPassword.Location = new Point(24, 142);
        lblPassword.Name = "lblPassword";
        lblPassword.Size = new Size(70, 15);
        lblPassword.TabIndex = 4;
        lblPassword.Text = "&Contraseña:";
        // txtPassword
        txtPassword.Location = new Point(24, 162);
        txtPassword.Name = "txtPassword";
        txtPassword.Size = new Size(332, 23);
        txtPassword.TabIndex = 5;
        txtPassword.UseSystemPasswordChar = true;
        // lblMessage
        lblMessage.ForeColor = Color.Firebrick;
        lblMessage.Location = new Point(24, 194);
        lblMessage.Name = "lblMessage";
        lblMessage.Size = new Size(332, 34);
        lblMessage.TabIndex = 6;
        // btnLogin
        btnLogin.ImageAlign = ContentAlignment.MiddleLeft;
        btnLogin.Location = new Point(24, 236);
        btnLogin.Name = "btnLogin";
        btnLogin.Size = new Size(160, 38);
        btnLogin.TabIndex = 7;
        btnLogin.Text = "&Ingresar";
        btnLogin.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnLogin.UseVisualStyleBackColor = true;
        btnLogin.Click += btnLogin_Click;
        // btnRegister
        btnRegister.ImageAlign = ContentAlignment.MiddleLeft;
        btnRegister.Location = new Point(196, 236);
        btnRegister.Name = "btnRegister";
        btnRegister.Size = new Size(160, 38);
        btnRegister.TabIndex = 8;
        btnRegister.Text = "C&rear cuenta";
        btnRegister.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnRegister.UseVisualStyleBackColor = true;
        btnRegister.Click += btnRegister_Click;
        // LoginForm
        AcceptButton = btnLogin;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(380, 294);
        Controls.Add(btnRegister);
        Controls.Add(btnLogin);
        Controls.Add(lblMessage);
        Controls.Add(txtPassword);
        Controls.Add(lblPassword);
        Controls.Add(txtEmail);
        Controls.Add(lblEmail);
        Controls.Add(lblTitle);
        Controls.Add(picLogo);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "LoginForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Telbenor - Iniciar sesión";
        ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
