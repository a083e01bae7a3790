using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Starts the stand-ins once per test run, on the loopback ports that App.config names.
    /// </summary>
    internal static class StandIns
    {
        internal const int SqlServerPort = 14339;

        private static readonly Lazy<bool> sqlServer = new Lazy<bool>(() =>
        {
            SqlServerStandIn.Program.Start(SqlServerPort, Path.Combine(AppContext.BaseDirectory, "Config.sql"));
            return true;
        });

        internal static void StartSqlServer()
        {
            _ = sqlServer.Value;
        }
    }
}
