using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CommerceFulfillment.DataAccess;
using CommerceFulfillment.Entity;

namespace Tests
{
    /// <summary>
    /// Starts the stand-ins once per test run, on the loopback ports that App.config names.
    /// </summary>
    internal static class StandIns
    {
        internal const int SqlServerPort = 14339;
        internal const string SolutionId = "solution-tests";
        internal const string SecurityToken = "token-tests";

        private static readonly Lazy<int> provider = new Lazy<int>(() =>
        {
            int port = FreePort();
            TalbelorApiStandIn.Program.Start(port, SolutionId, SecurityToken);
            return port;
        });

        private static readonly Lazy<bool> sqlServer = new Lazy<bool>(() =>
        {
            SqlServerStandIn.Program.Start(SqlServerPort, Path.Combine(AppContext.BaseDirectory, "Config.sql"));
            return true;
        });

        internal static void StartSqlServer()
        {
            _ = sqlServer.Value;
        }

        // Takes connections into its backlog and never answers them.
        private static readonly Lazy<TcpListener> silent = new Lazy<TcpListener>(() =>
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return listener;
        });

        /// <summary>
        /// Stores a new brand with the tests' credentials (or the given token) whose endpoint is the
        /// provider stand-in, or, with listening false, a loopback port where nothing listens.
        /// </summary>
        internal static string StoreBrand(bool listening, string securityToken = SecurityToken)
        {
            return StoreBrand(listening ? provider.Value : FreePort(), securityToken);
        }

        /// <summary>
        /// Stores a new brand whose endpoint accepts the connection and never answers.
        /// </summary>
        internal static string StoreSilentBrand()
        {
            return StoreBrand(((IPEndPoint)silent.Value.LocalEndpoint).Port);
        }

        private static string StoreBrand(int port, string securityToken = SecurityToken)
        {
            StartSqlServer();
            Brand brand = new Brand { Name = "Brand-" + Guid.NewGuid(), APIKey = SolutionId, SecurityToken = securityToken, EndpointUrl = "http://127.0.0.1:" + port + "/", ServiceImplementationName = "Talbelor" };
            return new SqlStoredProcedureDataAccess<Brand>().Insert(brand).Name;
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
