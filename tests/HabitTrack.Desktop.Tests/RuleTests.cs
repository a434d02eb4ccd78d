/*
 * Runs the desktop app's pure rules against fixed inputs: registration and task validation, sync
 * status handling and priority mapping, server-to-local task mapping, due-date logic, the offline
 * change log and the SQLite task repository. Tests that write to storage each use their own
 * workspace id, such as w-dates or w-merge, so their queries only see their own rows. The last
 * test builds an old-style tasks table by hand to check that the repository still reads it.
 */
using System.Data.SQLite;
using HabitTrack.Desktop.Controllers;
using HabitTrack.Desktop.Data;
using HabitTrack.Desktop.Data.Repositories;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so Backend.Start runs before each one,
    /// including the tests that open storage.
    /// </summary>
    public RuleTests() => Backend.Start();

    [Fact]
    public void RegistrationRules()
    {
        const string ok = "Prueba#2026";
        // A null result means valid; the address padded with spaces still passes.
        Assert.Null(AuthController.ValidateRegistration("Ana", " ana@example.com ", ok, ok));
        Assert.Equal("Ingresá tu nombre.", AuthController.ValidateRegistration(" ", "ana@example.com", ok, ok));
        Assert.Equal("El correo electrónico no es válido.", AuthController.ValidateRegistration("Ana", "ana.example.com", ok, ok));
        // A display-name form is rejected even though it contains a valid address.
        Assert.Equal("El correo electrónico no es válido.", AuthController.ValidateRegistration("Ana", "Ana <ana@example.com>", ok, ok));
        // This password has uppercase letters, digits and a symbol, and its only lowercase letter
        // is ñ; it still fails the mixed-case rule, so ñ is not counted as lowercase.
        Assert.Equal("La contraseña debe tener mayúsculas, minúsculas y números.", AuthController.ValidateRegistration("Ana", "ana@example.com", "ÁRBOL#2026ñ", "ÁRBOL#2026ñ"));
        Assert.Equal("La contraseña debe tener al menos un símbolo, por ejemplo ! @ # $ % * - _ . ?", AuthController.ValidateRegistration("Ana", "ana@example.com", "Prueba2026", "Prueba2026"));
        // A single extra character in the confirmation is enough to trigger the mismatch message.
        Assert.Equal("Las contraseñas no coinciden.", AuthController.ValidateRegistration("Ana", "ana@example.com", ok, ok + "x"));
    }

    [Fact]
    public void TaskLimitsCountUtf8Bytes()
    {
        Assert.Equal("Escribí un título para la tarea.", TaskController.ValidateTask("  ", ""));
        // 255 ASCII characters are 255 UTF-8 bytes and 1000 are 1000 bytes, so both fields sit
        // exactly at their limits.
        Assert.Null(TaskController.ValidateTask(new string('a', 255), new string('a', 1000)));
        // é takes 2 UTF-8 bytes, so 128 of them make 256 bytes, one over the title limit, although
        // there are only 128 characters.
        Assert.Equal("El título es demasiado largo.", TaskController.ValidateTask(new string('é', 128), ""));
        // 501 é characters make 1002 bytes, which is over the 1000-byte description limit.
        Assert.StartsWith("La descripción es demasiado larga", TaskController.ValidateTask("ok", new string('é', 501)));
    }

    [Fact]
    public void SyncTreatsAnAlreadyAppliedChangeAsSentAndTranslatesPriorities()
    {
        // Only delete with 404 and complete or reopen with 409 count as already applied; the same
        // codes with other actions do not.
        Assert.True(SyncService.AlreadyApplied("delete", 404));
        Assert.True(SyncService.AlreadyApplied("complete", 409));
        Assert.True(SyncService.AlreadyApplied("reopen", 409));
        Assert.False(SyncService.AlreadyApplied("update", 404));
        Assert.False(SyncService.AlreadyApplied("delete", 409));

        // A null priority maps to medium, the same default used for unknown values elsewhere.
        Assert.Equal(new[] { "low", "medium", "high", "urgent", "medium" },
            new[] { "Baja", "Media", "Alta", "Urgente", null }.Select(SyncService.ToServerPriority));

        // The input has no due_date entry, and the body does not add one.
        var body = SyncService.UpdateBody(new Dictionary<string, object?> { ["title"] = "T", ["priority"] = "Alta" });
        Assert.Equal("high", body["priority"]);
        Assert.False(body.ContainsKey("due_date"));
    }

    [Fact]
    public void RemoteTasksMapToLocalOnesAndOnlyPlainTasksAreListed()
    {
        var dueAt = new DateTime(2026, 3, 5, 17, 30, 0, DateTimeKind.Utc);
        var remote = new RemoteTask { Id = 42, Title = "T", Priority = "urgent", Status = "completed", DueAt = dueAt, DueDate = new DateTime(2026, 3, 5), AssigneeId = 7 };
        var local = remote.ToLocal("w1");
        Assert.Equal(("42", "w1", TaskPriority.Urgente, true, "7"), (local.Id, local.WorkspaceId, local.Priority, local.Completed, local.AssigneeId));
        // DueAt is UTC and takes precedence over DueDate; it is stored in local time.
        Assert.Equal(dueAt.ToLocalTime(), local.DueDate);
        Assert.Equal(TaskPriority.Media, new RemoteTask { Priority = "rara" }.ToLocal("w1").Priority);
        // Without DueAt, DueDate is copied unchanged.
        Assert.Equal(new DateTime(2026, 3, 5), new RemoteTask { DueDate = new DateTime(2026, 3, 5) }.ToLocal("w1").DueDate);

        Assert.True(remote.ShowsInTaskList);
        // A recurrence of none still counts as a plain task; any other recurrence, archived status
        // or habit type is excluded.
        Assert.True(new RemoteTask { RecurrenceType = "none" }.ShowsInTaskList);
        Assert.False(new RemoteTask { RecurrenceType = "daily" }.ShowsInTaskList);
        Assert.False(new RemoteTask { Status = "archived" }.ShowsInTaskList);
        Assert.False(new RemoteTask { Type = "habit" }.ShowsInTaskList);
    }

    [Fact]
    public void DueDatesWithAndWithoutTime()
    {
        var now = new DateTime(2026, 3, 5, 12, 0, 0);
        var wholeDay = new TaskItem { DueDate = new DateTime(2026, 3, 5) };
        var withTime = new TaskItem { DueDate = new DateTime(2026, 3, 5, 11, 0, 0) };
        Assert.False(wholeDay.HasDueTime);
        // Both midnight and 23:59 are read as whole-day dates with no time.
        Assert.False(new TaskItem { DueDate = new DateTime(2026, 3, 5, 23, 59, 0) }.HasDueTime);
        Assert.True(withTime.HasDueTime);
        // A whole-day task is not overdue on its own day at noon, only from the next day.
        Assert.False(wholeDay.IsOverdueAt(now));
        Assert.True(wholeDay.IsOverdueAt(now.AddDays(1)));
        Assert.True(withTime.IsOverdueAt(now));
        Assert.False(new TaskItem { DueDate = withTime.DueDate, Completed = true }.IsOverdueAt(now));
        Assert.Equal("05/03/2026 11:00", withTime.DueDateText);

        // IsDueSoon uses the real clock: tomorrow is due soon, but the day after tomorrow and
        // yesterday are not.
        Assert.True(new TaskItem { DueDate = DateTime.Today.AddDays(1) }.IsDueSoon);
        Assert.False(new TaskItem { DueDate = DateTime.Today.AddDays(2) }.IsDueSoon);
        Assert.False(new TaskItem { DueDate = DateTime.Today.AddDays(-1) }.IsDueSoon);
    }

    [Fact]
    public void OfflineChangesCarryServerDatesAndTimezone()
    {
        var offline = new OfflineService();
        var task = new TaskItem { Id = "t1", Title = "T", Priority = TaskPriority.Alta, DueDate = new DateTime(2026, 3, 5) };
        // A whole-day date is written as 23:59:00 with a null timezone, and the priority keeps its
        // local label Alta.
        var created = JObject.Parse(offline.LogTaskCreation("w-dates", task).TaskData!);
        Assert.Equal(("2026-03-05 23:59:00", null, "Alta"), ((string?)created["due_date"], (string?)created["due_timezone"], (string?)created["priority"]));
        // assignee_id is written even though the task has no assignee.
        Assert.True(created.ContainsKey("assignee_id"));

        task.DueDate = new DateTime(2026, 3, 5, 14, 30, 45);
        var updated = JObject.Parse(offline.LogTaskUpdate("w-dates", task, dueDateChanged: true).TaskData!);
        // Seconds are dropped, and because the date has a time, the local timezone id is added.
        Assert.Equal("2026-03-05 14:30:00", (string?)updated["due_date"]);
        Assert.Equal(TimeZoneInfo.Local.Id, (string?)updated["due_timezone"]);
        // Without dueDateChanged, the update omits due_date altogether.
        Assert.False(JObject.Parse(offline.LogTaskUpdate("w-dates", task).TaskData!).ContainsKey("due_date"));

        // Pending logs come back in the order they were written.
        Assert.Equal(new[] { "create", "update", "update" }, offline.GetPendingLogs("w-dates").Select(l => l.Action));
    }

    [Fact]
    public void MergingServerTasksKeepsPendingAndLocalOnlyTasks()
    {
        var repository = new TaskRepository();
        TaskItem Task(string id, string title) => new() { Id = id, WorkspaceId = "w-merge", Title = title, CreatedAt = DateTime.Now, UpdatedAt = DateTime.Now };
        repository.Save(Task("1", "editada offline"));
        repository.Save(Task("2", "borrada en el servidor"));
        repository.Save(Task("3", "vieja"));
        repository.Save(Task(Guid.NewGuid().ToString(), "solo local"));

        // Task 1 is pending, so its offline title survives. Task 2 is missing from the server list
        // and is removed. Task 3 is overwritten, task 4 is added, and the task with a GUID id is
        // kept as local-only.
        repository.MergeServerTasks("w-merge", new List<TaskItem> { Task("1", "del servidor"), Task("3", "nueva"), Task("4", "otra") }, new HashSet<string> { "1" });

        // The titles are sorted so the check does not depend on the order the rows are stored in.
        Assert.Equal(new[] { "editada offline", "nueva", "otra", "solo local" },
            repository.GetByWorkspace("w-merge").Select(t => t.Title).OrderBy(t => t));
    }

    [Fact]
    public void AnOlderDatabaseGetsTheMissingTaskColumns()
    {
        var file = Path.Combine(Config.DataDirectory, "old.db");
        var connectionString = $"Data Source={file};Version=3;";
        using (var connection = new SQLiteConnection(connectionString))
        {
            connection.Open();
            // This table has no ContainerId or AssigneeId columns.
            new SQLiteCommand("CREATE TABLE tasks (Id TEXT PRIMARY KEY, WorkspaceId TEXT NOT NULL, Title TEXT NOT NULL, Description TEXT, " +
                "Priority TEXT DEFAULT 'Media', Completed INTEGER DEFAULT 0, CreatedAt TEXT NOT NULL, UpdatedAt TEXT NOT NULL, DueDate TEXT, CompletedAt TEXT); " +
                "INSERT INTO tasks (Id, WorkspaceId, Title, CreatedAt, UpdatedAt) VALUES ('9', 'w', 'antigua', '2026-01-01', '2026-01-01');", connection).ExecuteNonQuery();
        }

        // The read still succeeds through the repository, and the old row returns null for both
        // newer columns.
        var task = new TaskRepository(new DatabaseConnection(connectionString)).GetByWorkspace("w").Single();
        Assert.Equal(("antigua", null, null), (task.Title, task.ContainerId, task.AssigneeId));
    }
}
