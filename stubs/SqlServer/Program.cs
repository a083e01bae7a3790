// Stand-in for SQL Server, which is not on these machines: listens on 127.0.0.1 and serves the tables
// of a schema script in memory until it is stopped.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Started as: PORT SCHEMA_FILE.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: PORT SCHEMA_FILE");
                return 1;
            }
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Loads the schema and accepts connections on a background thread.
        /// </summary>
        public static TcpListener Start(int port, string schemaFile)
        {
            Database database = Database.FromSchema(File.ReadAllText(schemaFile));
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (SocketException)
                    {
                        return;
                    }
                    new Thread(new TdsSession(client, database).Run) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
