// Stand-in for Microsoft SQL Server: listens on 127.0.0.1, speaks enough TDS 7.4 for the
// SqlClient of Mono and .NET (Tds.cs), and runs the T-SQL it receives on SQLite, one database
// file per Initial Catalog (Engine.cs). See README.
using System.Net;
using System.Net.Sockets;

namespace SqlServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 1433;
            string data = "sqlserver-data";
            string user = "sa";
            string password = "Passw0rd!";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    case "--user": user = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("Usage: SqlServer [--port 1433] [--data folder] [--user sa] [--password secret]");
                        return 2;
                }
            }
            Directory.CreateDirectory(data);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, data in {1}", ((IPEndPoint)listener.LocalEndpoint).Port, Path.GetFullPath(data));
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(() => new TdsConnection(client, data, user, password).Run());
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }
}
