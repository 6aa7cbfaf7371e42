/*
 * Checks how the two settings classes build a database connection string from registry values and
 * from the SQL Server service state. The tests share the current user's registry and the process
 * environment. OnlySeedManSettings therefore clears the whole subtree both keys live under and
 * then writes only the older key, or nothing. WithServerStopped restores the port variable it
 * changes. Each scripted OK answers one warning box, whose text is then checked in Seen.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DravaFen.Tests
{
    public class SettingsTests
    {
        private const string CalreTraKey = @"Software\Syrato\CalreTra\Settings";
        private const string SeedManKey = @"Software\Syrato\SeedMan\Settings";

        /// <summary>
        /// Deleting the parent removes the newer key too, so afterwards at most the older key
        /// exists. The false argument means no error when the tree is already gone.
        /// </summary>
        private static void OnlySeedManSettings(bool seedMan)
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Syrato", false);
            if (seedMan)
            {
                RegistryKey settings = Registry.CurrentUser.CreateSubKey(SeedManKey);
                settings.SetValue("SQL Server", "127.0.0.1");
                settings.SetValue("SQL Database", "SeedMan");
                settings.SetValue("SQL Login", "old");
                settings.SetValue("SQL Password", "oldpwd");
            }
        }

        /// <summary>Runs the call with the SQL Server stand-in seen as stopped (nothing on the port).</summary>
        private static T WithServerStopped<T>(Func<T> call)
        {
            Environment.SetEnvironmentVariable("SQLSERVER_PORT", "1");
            try
            {
                return call();
            }
            finally
            {
                // Cleared in finally, so a failing call cannot leave later tests seeing a stopped
                // server.
                Environment.SetEnvironmentVariable("SQLSERVER_PORT", null);
            }
        }

        [Fact]
        public void PriceListConnectionStringChecksTheServiceThenReadsTheNewerOrOlderKey()
        {
            TestDatabase.UseNew();
            // ServerStatus is cleared first so the test can see that a failed check leaves it
            // empty and a passing one sets it.
            PriceList.Settings.ServerStatus = "";
            using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK), Dialogs.Press(DialogResult.OK)))
            {
                // With the service seen as stopped, a warning is shown and null is returned
                // instead of a string.
                Assert.Null(WithServerStopped(() => PriceList.Settings.ConnectionString));
                Assert.Equal("The SQL Server MSSQLSERVER is not running. Please start it!", dialogs.Seen[0]);
                Assert.Equal("", PriceList.Settings.ServerStatus);

                // With the service up, PriceList gives the same string as the main Settings class.
                Assert.Equal(Settings.ConnectionString, PriceList.Settings.ConnectionString);
                Assert.Equal("Running", PriceList.Settings.ServerStatus);

                OnlySeedManSettings(true);
                // Only the older key exists, and its four values become server, database, uid and
                // pwd.
                Assert.Equal("server=127.0.0.1;database=SeedMan;uid=old;pwd=oldpwd", PriceList.Settings.ConnectionString);

                OnlySeedManSettings(false);
                // With no key at all, PriceList returns null and warns. Settings instead writes
                // defaults, as the last test shows.
                Assert.Null(PriceList.Settings.ConnectionString);
                Assert.Equal("Could not find Database configuration information; use CalreTra Admin to set up", dialogs.Seen[1]);
            }
        }

        [Fact]
        public void CheckSqlServerStatusIsRemoteForAnotherServerAndAsksTheServiceForThisOne()
        {
            // A server other than this machine is marked Remote and counts as up without the
            // service being asked.
            Assert.True(Settings.CheckSQLServerStatus("sql-server.example"));
            Assert.Equal("Remote", Settings.ServerStatus);

            Assert.True(Settings.CheckSQLServerStatus("127.0.0.1"));
            Assert.Equal("Running", Settings.ServerStatus);

            using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
            {
                // For this machine, a stopped service gives false and exactly one warning.
                Assert.False(WithServerStopped(() => Settings.CheckSQLServerStatus("127.0.0.1")));
                Assert.Equal(new[] { "The SQL Server MSSQLSERVER is not running. Please start it!" }, dialogs.Seen);
            }
        }

        [Fact]
        public void ConnectionStringWritesTheDefaultsOrReadsTheOlderKey()
        {
            // With no keys, Settings writes a default set under the newer key, including SQL Port
            // stored as the integer 1433, and builds the string from it.
            OnlySeedManSettings(false);
            Assert.Equal("server=sql-server.example;database=CalreTra;uid=sa;pwd=YOUR_SQL_PASSWORD", Settings.ConnectionString);
            Assert.Equal(1433, Registry.CurrentUser.OpenSubKey(CalreTraKey).GetValue("SQL Port"));

            // When the older key exists it is read instead, and the newer key is not created.
            OnlySeedManSettings(true);
            Assert.Equal("server=127.0.0.1;database=SeedMan;uid=old;pwd=oldpwd", Settings.ConnectionString);
            Assert.Null(Registry.CurrentUser.OpenSubKey(CalreTraKey));
        }
    }
}
