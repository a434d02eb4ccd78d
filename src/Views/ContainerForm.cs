/*
 * A modal dialog that creates either a horizon or a route through HorizonController; the isHorizon
 * flag picks which one at construction. For a route it fills a combo with a no-horizon entry
 * followed by the controller's horizons, and preselects horizonId when one matches. For a horizon
 * it hides the combo and closes up the space it leaves. Saving checks the name first, locks the
 * inputs while the async create runs, and shows any error text returned. The dialog closes with OK
 * only when the create succeeds.
 */
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Models;

namespace HabitTrack.Desktop.Views;

public class ContainerForm : Form
{
    private readonly HorizonController _controller;
    private readonly bool _isHorizon;

    private System.ComponentModel.IContainer? components = null;
    private Label lblName;
    private TextBox txtName;
    private Label lblHorizon;
    private ComboBox cboHorizon;
    private Label lblHint;
    private Label lblMessage;
    private Button btnSave;
    private Button btnCancel;

    public ContainerForm(HorizonController controller, bool isHorizon, long? horizonId = null)
    {
        InitializeComponent();

        _controller = controller;
        _isHorizon = isHorizon;

        Icon = AppIcons.WindowIcon;
        btnSave.Image = AppIcons.Get(isHorizon ? "horizon" : "route");
        btnCancel.Image = AppIcons.Get("cancel");

        if (isHorizon)
        {
            Text = "Nuevo horizonte";
            lblHint.Text = "Un horizonte agrupa rutas y muestra cuánto avanzaste en ellas.";
            lblHorizon.Visible = cboHorizon.Visible = false;

            // El hueco del combo se cierra subiendo los controles de abajo y
            // achicando el cuadro en la misma medida.
            int shift = lblHint.Top - lblHorizon.Top;
            // With the designer positions, shift is 124 − 72 = 52. The hint moves up to 72, the
            // buttons to 146, and the form loses 52 pixels of height.
            foreach (Control c in new Control[] { lblHint, lblMessage, btnSave, btnCancel })
                c.Top -= shift;
            Height -= shift;
            // Returning here skips the route-only combo setup.
            return;
        }

        Text = "Nueva ruta";
        lblHint.Text = "Las tareas se guardan en rutas. Si la ruta está en un horizonte, su avance cuenta para el horizonte.";

        // (Sin horizonte) como primera opción — Id nulo.
        cboHorizon.Items.Add(new HorizonOption(null, "(Sin horizonte)"));
        foreach (Container h in controller.GetHorizons())
        {
            var option = new HorizonOption(h.Id, h.Name);
            cboHorizon.Items.Add(option);
            if (h.Id == horizonId) cboHorizon.SelectedItem = option;
        }
        // A null horizonId, or one that matches no horizon, leaves nothing selected, so the
        // no-horizon entry is selected instead.
        if (cboHorizon.SelectedIndex < 0) cboHorizon.SelectedIndex = 0;
    }

    private async void btnSave_Click(object? sender, EventArgs e)
    {
        // A non-null result is the message to show. Nothing is sent to the server in that case.
        string? validation = HorizonController.ValidateName(txtName.Text);
        if (validation != null)
        {
            lblMessage.Text = validation;
            txtName.Focus();
            return;
        }

        SetBusy(true);
        lblMessage.Text = "";
        // For routes the constructor has already set a selection, so the cast reads either a
        // horizon Id or null for no horizon.
        string? error = _isHorizon
            ? await _controller.CreateHorizonAsync(txtName.Text)
            : await _controller.CreateRouteAsync(txtName.Text, ((HorizonOption)cboHorizon.SelectedItem!).Id);

        // The dialog may have been closed while the request was in flight. Touching its controls
        // after that would hit disposed objects.
        if (IsDisposed) return;
        SetBusy(false);

        if (error != null)
        {
            lblMessage.Text = error;
            return;
        }
        // Setting DialogResult closes the modal dialog and reports success to the caller.
        DialogResult = DialogResult.OK;
    }

    private void SetBusy(bool busy)
    {
        // Cancel is locked as well, so its button cannot end the dialog in the middle of a
        // request.
        btnSave.Enabled = btnCancel.Enabled = txtName.Enabled = cboHorizon.Enabled = !busy;
        UseWaitCursor = busy;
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
        lblName = new Label();
        txtName = new TextBox();
        lblHorizon = new Label();
        cboHorizon = new ComboBox();
        lblHint = new Label();
        lblMessage = new Label();
        btnSave = new Button();
        btnCancel = new Button();
        SuspendLayout();
        //
        // lblName
        //
        lblName.AutoSize = true;
        lblName.Location = new Point(20, 18);
        lblName.Name = "lblName";
        lblName.Size = new Size(54, 15);
        lblName.TabIndex = 0;
        lblName.Text = "&Nombre:";
        //
        // txtName
        //
        txtName.Location = new Point(20, 38);
        txtName.MaxLength = 255;
        txtName.Name = "txtName";
        txtName.Size = new Size(360, 23);
        txtName.TabIndex = 1;
        //
        // lblHorizon
        //
        lblHorizon.AutoSize = true;
        lblHorizon.Location = new Point(20, 72);
        lblHorizon.Name = "lblHorizon";
        lblHorizon.Size = new Size(64, 15);
        lblHorizon.TabIndex = 2;
        lblHorizon.Text = "&Horizonte:";
        //
        // cboHorizon
        //
        cboHorizon.DropDownStyle = ComboBoxStyle.DropDownList;
        cboHorizon.FormattingEnabled = true;
        cboHorizon.Location = new Point(20, 92);
        cboHorizon.Name = "cboHorizon";
        cboHorizon.Size = new Size(360, 23);
        cboHorizon.TabIndex = 3;
        //
        // lblHint
        //
        lblHint.ForeColor = SystemColors.GrayText;
        lblHint.Location = new Point(20, 124);
        lblHint.Name = "lblHint";
        lblHint.Size = new Size(360, 34);
        lblHint.TabIndex = 4;
        //
        // lblMessage
        //
        lblMessage.ForeColor = Color.Firebrick;
        lblMessage.Location = new Point(20, 160);
        lblMessage.Name = "lblMessage";
        lblMessage.Size = new Size(360, 32);
        lblMessage.TabIndex = 5;
        //
        // btnSave
        //
        btnSave.ImageAlign = ContentAlignment.MiddleLeft;
        btnSave.Location = new Point(140, 198);
        btnSave.Name = "btnSave";
        btnSave.Size = new Size(116, 38);
        btnSave.TabIndex = 6;
        btnSave.Text = "&Crear";
        btnSave.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnSave.UseVisualStyleBackColor = true;
        btnSave.Click += btnSave_Click;
        //
        // btnCancel
        //
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.ImageAlign = ContentAlignment.MiddleLeft;
        btnCancel.Location = new Point(264, 198);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(116, 38);
        btnCancel.TabIndex = 7;
        btnCancel.Text = "Cancelar";
        btnCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnCancel.UseVisualStyleBackColor = true;
        //
        // ContainerForm
        //
        AcceptButton = btnSave;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnCancel;
        ClientSize = new Size(400, 252);
        Controls.Add(btnCancel);
        Controls.Add(btnSave);
        Controls.Add(lblMessage);
        Controls.Add(lblHint);
        Controls.Add(cboHorizon);
        Controls.Add(lblHorizon);
        Controls.Add(txtName);
        Controls.Add(lblName);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ContainerForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Nueva ruta";
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// The combo displays each item's ToString, so this shows Name. A null Id stands for the
    /// no-horizon choice.
    /// </summary>
    private sealed record HorizonOption(long? Id, string Name)
    {
        public override string ToString() => Name;
    }
}
