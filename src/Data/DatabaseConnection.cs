/*
 * Runs SQL against a local SQLite file, opening a new connection for each call and disposing it
 * when the call returns, so no connection is held between calls. The constructor creates the
 * database file's folder if needed and then builds the schema, so every instance is usable at
 * once. Instance lazily builds one shared object from Config.ConnectionString. Execute,
 * ExecuteScalar and Query all go through Open and CreateCommand, which binds the public properties
 * of an anonymous object as @Name parameters. The schema step only creates what is missing, so it
 * can run again and again against an existing file.
 */
using System.Data;
using System.Data.SQLite;
using System.IO;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Data;

/// <summary>
/// Administrador de conexión y consultas a la base de datos local
/// </summary>
public class DatabaseConnection
{
    /// <summary>
    /// Built on first access to Instance, so the first access also creates the folder and the
    /// schema.
    /// </summary>
    private static DatabaseConnection? _instance;

    private readonly string _connectionString;

    public static DatabaseConnection Instance => _instance ??= new DatabaseConnection(Config.ConnectionString);

    public DatabaseConnection(string connectionString)
    {
        _connectionString = connectionString;
        var builder = new SQLiteConnectionStringBuilder(connectionString);
        // For a bare file name such as "app.db" the directory is empty and no folder is created.
        var directory = Path.GetDirectoryName(builder.DataSource);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // Must run after _connectionString is set, because CreateSchema goes through Execute and
        // Open.
        CreateSchema();
    }

    /// <summary>
    /// Ejecuta un comando sin retorno (INSERT, UPDATE, DELETE, CREATE)
    /// </summary>
    public int Execute(string sql, object? parameters = null)
    {
        using var connection = Open();
        using var command = CreateCommand(connection, sql, parameters);
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Ejecuta una consulta que retorna un valor escalar
    /// </summary>
    public object? ExecuteScalar(string sql, object? parameters = null)
    {
        using var connection = Open();
        using var command = CreateCommand(connection, sql, parameters);
        var result = command.ExecuteScalar();
        // SQL NULL comes back as null, as does a query with no rows, so callers can test the
        // result with "is string".
        return result is DBNull ? null : result;
    }

    /// <summary>
    /// Ejecuta una consulta que retorna filas
    /// </summary>
    public List<T> Query<T>(string sql, Func<IDataRecord, T> map, object? parameters = null)
    {
        using var connection = Open();
        using var command = CreateCommand(connection, sql, parameters);
        using var reader = command.ExecuteReader();
        var result = new List<T>();
        while (reader.Read())
        {
            // map gets the reader itself, positioned on the current row, so it must copy values
            // out instead of keeping the record.
            result.Add(map(reader));
        }
        return result;
    }

    private SQLiteConnection Open()
    {
        var connection = new SQLiteConnection(_connectionString);
        connection.Open();
        return connection;
    }

    private static SQLiteCommand CreateCommand(SQLiteConnection connection, string sql, object? parameters)
    {
        var command = new SQLiteCommand(sql, connection);
        if (parameters != null)
        {
            foreach (var prop in parameters.GetType().GetProperties())
            {
                // Property names become parameter names: new { workspaceId } binds @workspaceId.
                // Null property values are sent as DBNull and are stored as SQL NULL.
                command.Parameters.AddWithValue("@" + prop.Name, prop.GetValue(parameters) ?? DBNull.Value);
            }
        }
        return command;
    }

    private void CreateSchema()
    {
        // Creación de tablas si no existen
        Execute(@"
                CREATE TABLE IF NOT EXISTS settings (
                    key TEXT PRIMARY KEY,
                    value TEXT
                );

                CREATE TABLE IF NOT EXISTS offline_logs (
                    id TEXT PRIMARY KEY,
                    workspace_id TEXT NOT NULL,
                    action TEXT NOT NULL,
                    entity_id TEXT,
                    task_data TEXT,
                    created_at_local TEXT NOT NULL,
                    sync_status TEXT DEFAULT 'pending',
                    synced_at TEXT,
                    error_message TEXT
                );

                CREATE TABLE IF NOT EXISTS tasks (
                    Id TEXT PRIMARY KEY,
                    WorkspaceId TEXT NOT NULL,
                    Title TEXT NOT NULL,
                    Description TEXT,
                    Priority TEXT DEFAULT 'Media',
                    Completed INTEGER DEFAULT 0,
                    CreatedAt TEXT NOT NULL,
                    UpdatedAt TEXT NOT NULL,
                    DueDate TEXT,
                    CompletedAt TEXT,
                    ContainerId INTEGER,
                    AssigneeId TEXT
                );");

        // Las columnas se agregaron después:
        // se las añade donde falten para no perder los datos existentes.
        AddTaskColumn("ContainerId", "INTEGER");
        // For a database just created by the statement above, both columns already exist and
        // nothing is altered.
        AddTaskColumn("AssigneeId", "TEXT");
    }

    private void AddTaskColumn(string name, string type)
    {
        var existing = Convert.ToInt64(ExecuteScalar(
            "SELECT COUNT(*) FROM pragma_table_info('tasks') WHERE name = @name",
            new { name }));
        if (existing == 0)
        {
            Execute($"ALTER TABLE tasks ADD COLUMN {name} {type}");
        }
    }
}
