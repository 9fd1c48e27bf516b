// Entry point of the stand-in of the figures server and replacement of the data gateway (map_sql_ex.php) on MariaDB.
// Usage: Server <port> <dataFolder> <connectionString>
namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[0], out int port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: Server <port> <dataFolder> <connectionString>");
                return 2;
            }
            // The app strips ":8080" from some URLs, so such a port would be mangled.
            if (args[0].Contains("8080"))
            {
                Console.Error.WriteLine("refused: the port must not contain \"8080\" (the app strips \":8080\" from URLs)");
                return 2;
            }

            var server = new HttpServer(port, args[1], args[2]);
            server.Start();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Dispose();
            Console.WriteLine("Server listening on http://127.0.0.1:" + port + "/ (data folder " + Path.GetFullPath(args[1]) + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
