// Starts the backend replacement (Server.cs) until the process is stopped.
namespace ApiServer;

internal static class Program
{
    private static void Main(string[] args)
    {
        var port = args.Length > 0 ? int.Parse(args[0]) : 8001;
        new Server(port).Start();
        Console.WriteLine($"Servidor de reemplazo escuchando en http://localhost:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }
}
