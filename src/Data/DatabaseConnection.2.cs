/*
 * Wraps a local SQLite file: Execute, ExecuteScalar and Query each open their own connection,
 * build a command, run it and dispose both before returning, so no connection or transaction spans
 * two calls. Parameters are read from the public properties of an anonymous object. Constructing
 * an instance creates the data directory and then the schema, so the tables exist before any
 * repository query runs. Instance builds one shared object from Config.ConnectionString on first
 * read.
 */
using HabitTrack.Desktop.Utils;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace HabitTrack.Desktop.Data;

/// <summary>
/// Conexión y esquema de la base de datos local SQLite. Guarda el caché de
/// rutas, tareas, la configuración y la cola de operaciones offline.
/// </summary>
public class DatabaseConnection
{
    private static DatabaseConnection? _instance;
    private readonly string _connectionString;

    public static DatabaseConnection Instance =>
        _instance ??= new DatabaseConnection(Config.ConnectionString);

    public DatabaseConnection(string connectionString)
    {
        _connectionString = connectionString;

        // Crear directorio de datos si no existe
        var dataDir = Path.GetDirectoryName(
            new SQLiteConnectionStringBuilder(connectionString).DataSource);
        // GetDirectoryName gives an empty string for a bare file name such as app.db, which sits
        // in the working directory and needs no folder.
        if (!string.IsNullOrEmpty(dataDir))
        {
            Directory.CreateDirectory(dataDir);
        }

        // Crear tablas si no existen
        CreateSchema();
    }

    public int Execute(string sql, object? parameters = null)
    {
        using var connection = Open();
        using var command = CreateCommand(connection, sql, parameters);
        return command.ExecuteNonQuery();
    }

    public object? ExecuteScalar(string sql, object? parameters = null)
    {
        using var connection = Open();
        using var command = CreateCommand(connection, sql, parameters);
        var result = command.ExecuteScalar();
        // A NULL column arrives as DBNull and becomes null, so callers can test with as string; a
        // query returning no rows also yields null.
        return result is DBNull ? null : result;
    }

    public List<T> Query<T>(
        string sql,
        Func<IDataRecord, T> map,
        object? parameters = null)
    {
        using var connection = Open();
        using var command = CreateCommand(connection, sql, parameters);
        using var reader = command.ExecuteReader();
        
        var results = new List<T>();
        while (reader.Read())
        {
            // The reader stands on the current row only during this call, so map must copy values
            // out rather than keep the record.
            results.Add(map(reader));
        }
        return results;
    }

    private SQLiteConnection Open()
    {
        var connection = new SQLiteConnection(_connectionString);
        connection.Open();
        return connection;
    }

    private static SQLiteCommand CreateCommand(
        SQLiteConnection connection,
        string sql,
        object? parameters)
    {
        var command = new SQLiteCommand(sql, connection);
        
        if (parameters != null)
        {
            // Convertir objeto anónimo a parámetros
            foreach (var prop in parameters.GetType().GetProperties())
            {
                command.Parameters.AddWithValue(
                    $"@{prop.Name}",
                    prop.GetValue(parameters) ?? DBNull.Value);
            }
        }
        
        return command;
    }

    private void CreateSchema()
    {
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
                ContainerId INTEGER
            );");

        // Bases de datos anteriores a la jerarquía de contenedores
        var columnExists = Convert.ToInt64(ExecuteScalar(
            "SELECT COUNT(*) FROM pragma_table_info('tasks') WHERE name = 'ContainerId'")) > 0;
        if (!columnExists)
        {
            Execute("ALTER TABLE tasks ADD COLUMN ContainerId INTEGER");
        }
    }
}
