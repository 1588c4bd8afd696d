using System;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Tests
{
    /// <summary>The running stand-in (stubs/oracle-db/start): sessions for the jobs and rows for the tests.</summary>
    internal static class Db
    {
        internal static readonly string ConnectionString = Environment.GetEnvironmentVariable("ENTERPRISE_ORACLE")
            ?? "User Id=enterprise;Password=enterprise;Data Source=127.0.0.1:15210/enterprise";

        /// <summary>A caller's session: a new open connection, firm 1, head-office user.</summary>
        internal static Ldcommon.ldclasslibrary Session()
        {
            var connection = new OracleConnection(ConnectionString);
            connection.Open();
            return new Ldcommon.ldclasslibrary
            {
                gcConn = connection, gcFirmnumber = "1", gcFinancialyear = "2026", gnFinancialyear = 2026,
                gcUserid = "tester", gcBranchid = "00000000001", gcBranchcode = "HO"
            };
        }

        /// <summary>Runs each statement on a connection of its own.</summary>
        internal static void Exec(params string[] statements)
        {
            using var connection = new OracleConnection(ConnectionString);
            connection.Open();
            foreach (string sql in statements)
                new OracleCommand(sql, connection).ExecuteNonQuery();
        }

        internal static object Scalar(string sql)
        {
            using var connection = new OracleConnection(ConnectionString);
            connection.Open();
            return new OracleCommand(sql, connection).ExecuteScalar();
        }

        /// <summary>A new empty folder for a test's files.</summary>
        internal static string Folder()
        {
            string path = Path.Combine(Path.GetTempPath(), "enterprise-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
