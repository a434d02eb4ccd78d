/*
 * One dialog either creates a workspace or joins one by invitation code, fixed by isJoin at
 * construction. Join mode relabels the title, field and button and hides the team checkbox. Save
 * awaits the matching controller call. A null result means success and closes the dialog with OK.
 * Any string is an error shown under the field.
 */
using HabitTrack.Desktop.Controllers;

namespace HabitTrack.Desktop.Views;

/// <summary>Creación o unión a un workspace (espacio de trabajo).</summary>
public partial class WorkspaceForm : Form
{
    private readonly AuthController _controller;
    private readonly bool _isJoin;

    public WorkspaceForm(AuthController controller, bool isJoin)
    {
        InitializeComponent();
        _controller = controller;
        _isJoin = isJoin;

        // Ícono y botones
        this.Icon = AppIcons.WindowIcon;
        btnSave.Image = AppIcons.Get(isJoin ? "register" : "add");
        btnCancel.Image = AppIcons.Get("cancel");

        if (isJoin)
        {
            Text = "Unirme con un código";
            lblName.Text = "&Código de invitación:";
            btnSave.Text = "&Unirme";
            chkTeam.Visible = false;
        }
    }

    private async void btnSave_Click(object? sender, EventArgs e)
    {
        SetBusy(true);
        lblMessage.Text = "";

        string? error = _isJoin
            ? await _controller.JoinWorkspaceAsync(txtName.Text)
            : await _controller.CreateWorkspaceAsync(txtName.Text, chkTeam.Checked);
        // If the form was disposed during the await, touching its controls would throw, so the
        // handler stops here.
        if (IsDisposed)
            return;
        SetBusy(false);

        if (error is not null)
        {
            lblMessage.Text = error;
            // Focus goes back to the field so the name or code can be corrected right away.
            txtName.Focus();
            return;
        }
        DialogResult = DialogResult.OK;
    }

    private void SetBusy(bool busy)
    {
        txtName.Enabled = chkTeam.Enabled = !busy;
        btnCancel.Enabled = btnSave.Enabled = !busy;
        UseWaitCursor = busy;
    }
}
