// Stand-in for Microsoft SQL Server: a small server that speaks TDS on 127.0.0.1 and hands every
// statement on to MariaDB, which it starts itself on a data folder of its own.
//   SqlServer [--port 1433] [--data FOLDER] [--schema CalreTra.sql]
// The port may also come from SQLSERVER_PORT. A login that names a database that does not exist
// yet creates it and runs the schema script in it. Every statement received, and what it was
// handed on as, is written to standard output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using MySqlConnector;

namespace SqlServer
{
    public static class Program
    {
        private static Process mariaDb;
        private static PosixSignalRegistration[] signals;
        private static string socket;
        private static string schemaFile;
        private static readonly object DatabaseLock = new object();

        public static void Main(string[] args)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                ["--port"] = Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433",
                ["--data"] = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SqlServerStandIn"),
                ["--schema"] = "",
            };
            for (int i = 0; i + 1 < args.Length; i += 2)
                settings[args[i]] = args[i + 1];
            schemaFile = settings["--schema"];

            StartMariaDb(Path.GetFullPath(settings["--data"]));
            AppDomain.CurrentDomain.ProcessExit += delegate { StopMariaDb(); };
            signals = new[] { PosixSignal.SIGTERM, PosixSignal.SIGINT }.Select(signal => PosixSignalRegistration.Create(signal, context => StopMariaDb())).ToArray();

            // Binds only to the loopback address, so unlike SQL Server this accepts no connections
            // from other machines.
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(settings["--port"]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + settings["--port"]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
            }
        }

        private static void StartMariaDb(string data)
        {
            socket = Path.Combine(data, "mariadb.sock");
            string common = "--no-defaults --datadir=" + data + " --user=" + Environment.UserName + " --lower-case-table-names=1";
            if (!Directory.Exists(Path.Combine(data, "mysql")))
            {
                Directory.CreateDirectory(data);
                Process install = Process.Start(new ProcessStartInfo("mariadb-install-db", common + " --skip-test-db --auth-root-authentication-method=normal") { RedirectStandardOutput = true });
                install.StandardOutput.ReadToEnd();
                install.WaitForExit();
            }
            mariaDb = Process.Start(new ProcessStartInfo("/usr/sbin/mariadbd", common + " --socket=" + socket + " --pid-file=" + Path.Combine(data, "mariadb.pid")
                + " --skip-networking --skip-grant-tables --sql-mode=MSSQL --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci --log-error=" + Path.Combine(data, "mariadb.err")));
            for (int tries = 0; ; tries++)
            {
                try
                {
                    using (MySqlConnection connection = Connect(""))
                        return;
                }
                catch (MySqlException) when (tries < 300 && !mariaDb.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private static void StopMariaDb()
        {
            if (mariaDb != null && !mariaDb.HasExited)
            {
                mariaDb.Kill();
                mariaDb.WaitForExit();
            }
        }

        /// <summary>
        /// Opens a MariaDB connection to the database, creating it from the schema script when it
        /// does not exist yet.
        /// </summary>
        public static MySqlConnection Connect(string database)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                Server = socket,
                ConnectionProtocol = MySqlConnectionProtocol.UnixSocket,
                UserID = "root",
                AllowUserVariables = true,
                Pooling = false,
            };
            MySqlConnection connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();
            if (database.Length == 0)
                return connection;

            lock (DatabaseLock)
            {
                MySqlCommand exists = new MySqlCommand("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @name", connection);
                exists.Parameters.AddWithValue("@name", database);
                bool created = Convert.ToInt32(exists.ExecuteScalar()) == 0;
                // SQL Server would refuse a login that names a missing database. Here the database
                // is made instead, and the lock stops two sessions from both seeing it as missing.
                if (created)
                    new MySqlCommand("CREATE DATABASE `" + database.Replace("`", "``") + "`", connection).ExecuteNonQuery();
                connection.ChangeDatabase(database);
                if (created && schemaFile.Length > 0)
                {
                    Console.WriteLine("Creating database " + database + " from " + schemaFile);
                    foreach (string statement in TSql.Translate(File.ReadAllText(schemaFile)))
                        new MySqlCommand(statement, connection).ExecuteNonQuery();
                }
            }
            return connection;
        }
    }
}
