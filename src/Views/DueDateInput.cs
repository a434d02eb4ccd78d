using System;
using System.Windows.Forms;

namespace HabitTrack.Desktop.Views;

/// <summary>
/// One input for an optional due date with an optional time of day.
///
/// The date may be cleared (no deadline). The clock may be cleared too, in which case
/// only the date is kept.
/// </summary>
public static class DueDateInput
{
    /// <summary>
    /// Keeps the time picker enabled only while the date picker is checked.
    /// </summary>
    public static void Bind(DateTimePicker date, DateTimePicker time)
    {
        date.ValueChanged += (_, _) => time.Enabled = date.Checked;
        // Mono raises no ValueChanged when only the box is ticked, by mouse or by the space bar.
        date.MouseUp += (_, _) => time.Enabled = date.Checked;
        date.KeyUp += (_, _) => time.Enabled = date.Checked;
    }

    /// <summary>
    /// Fills both pickers from a saved deadline. A null due leaves the date unchecked on today;
    /// hasTime must only be true when due is non-null, since the time of day is read from it.
    /// </summary>
    public static void Show(DateTimePicker date, DateTimePicker time, DateTime? due, bool hasTime = false)
    {
        date.Value = due?.Date ?? DateTime.Today;
        date.Checked = due is not null;

        // Without a saved time the clock starts at 18:00.
        time.Value = DateTime.Today.Add(hasTime ? due!.Value.TimeOfDay : new TimeSpan(18, 0, 0));
        time.Checked = hasTime;
        time.Enabled = due is not null;
    }

    public static DateTime? Read(DateTimePicker date, DateTimePicker time)
    {
        if (!date.Checked)
            return null;
        if (!time.Checked)
            return date.Value.Date;
        // Seconds and smaller units are dropped, so 14:30:45 is kept as 14:30.
        return date.Value.Date.AddHours(time.Value.Hour).AddMinutes(time.Value.Minute);
    }
}
