/*
 * Collects a name, email, password and confirmation and passes all four unchanged to the auth
 * controller's RegisterAsync. While that call is awaited, the buttons are disabled and a gray
 * progress line is shown. On success, a welcome box names the new user and adds any verification
 * notice, then the dialog closes with OK. On failure, the controller's ErrorMessage replaces the
 * progress line in red, and the form stays open for another try.
 */
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Views;

/// <summary>Formulario de alta de nuevas cuentas.</summary>
public partial class RegisterForm : Form
{
    private readonly AuthController _authController;

    public RegisterForm(AuthController authController)
    {
        InitializeComponent();
        _authController = authController;

        // Ícono y botones
        this.Icon = AppIcons.WindowIcon;
        btnRegister.Image = AppIcons.Get("register");
        btnCancel.Image = AppIcons.Get("cancel");

        // Links a las páginas legales
        WebLinks.Attach(lnkLegal, ("Términos y condiciones", Config.WebPages.Terms),
                                  ("Política de privacidad", Config.WebPages.Privacy));
    }

    /// <summary>
    /// Disabling both buttons before the await stops a second click or Cancel from firing while
    /// registration is still pending.
    /// </summary>
    private async void btnRegister_Click(object? sender, EventArgs e)
    {
        SetBusy(true);
        ShowMessage("Creando la cuenta...", isError: false);

        // The form does no checks of its own on the fields before this call.
        bool ok = await _authController.RegisterAsync(txtName.Text, txtEmail.Text, txtPassword.Text, txtConfirm.Text);

        SetBusy(false);

        if (ok)
        {
            string message = $"¡Bienvenido/a, {_authController.CurrentUser?.Name}! Tu cuenta fue creada.";
            string? notice = _authController.CurrentUser?.VerificationNotice;
            // A null notice leaves the message as the welcome line alone.
            if (notice is not null)
                message += "\n\n" + notice;
            MessageBox.Show(this, message, "Cuenta creada", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Setting DialogResult on a modal form closes it and hands OK back to the ShowDialog
            // caller.
            DialogResult = DialogResult.OK;
        }
        else
        {
            ShowMessage(_authController.ErrorMessage, isError: true);
        }
    }

    private void SetBusy(bool busy)
    {
        btnRegister.Enabled = !busy;
        btnCancel.Enabled = !busy;
        UseWaitCursor = busy;
    }

    private void ShowMessage(string? text, bool isError)
    {
        // The same label serves as a gray progress line and a red error line.
        lblMessage.ForeColor = isError ? Color.Firebrick : SystemColors.GrayText;
        lblMessage.Text = text;
    }
}
