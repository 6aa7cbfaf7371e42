using System;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;

namespace PriceList
{
    public class Settings
    {
        #region Connection

        public static string ServerStatus = "";

        public static string ConnectionString
        {
            get
            {
                // ServerStatus is set only on success, so the service check runs on each call
                // until it once reports Running or finds no local service. After that the service
                // is never checked again.
                if (ServerStatus.Length == 0 && CheckSQLServerStatus() == false)
                    return null;
                else
                {
                    Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Syrato\\CalreTra\\Settings");
                    // Newer CalreTra settings take priority. The SeedMan key is read only when the
                    // CalreTra key is absent.
                    if (regkey == null)
                    {
                        //try the earlier versions
                        regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Syrato\\SeedMan\\Settings");
                        if (regkey == null)
                        {
                            MessageBox.Show("Could not find Database configuration information; use CalreTra Admin to set up", "Confirm", MessageBoxButtons.OK);
                            return null;
                        }
                    }
                    // A missing value makes GetValue return null, so ToString throws here rather
                    // than returning null.
                    string sqlDatabase = regkey.GetValue("SQL Database").ToString();
                    string sqlLogin = regkey.GetValue("SQL Login").ToString();
                    string sqlPassword = regkey.GetValue("SQL Password").ToString();
                    string sqlServer = regkey.GetValue("SQL Server").ToString();
                    // Values are joined without quoting, so a ';' in any setting changes how the
                    // string parses.
                    return "server=" + sqlServer + ";database=" + sqlDatabase + ";uid=" + sqlLogin + ";pwd=" + sqlPassword;
                }
            }
        }

        public static bool CheckSQLServerStatus()
        {
            ServiceController sc = new ServiceController("MSSQLSERVER");
            // The status is read again each time Status is used.
            try
            {
                sc.Status.ToString();
            }
            catch (InvalidOperationException)
            {
                // No local default instance: the server is on another machine or is a named
                // instance, and the connection itself shows whether it is reachable.
                ServerStatus = "Remote";
                return true;
            }
            if (sc.Status == ServiceControllerStatus.Running)
            {
                ServerStatus = "Running";
                return true;
            }
            else
            {
                MessageBox.Show("The SQL Server MSSQLSERVER is not running. Please start it!", "Server Error", MessageBoxButtons.OK);
                return false;
            }

        }
        #endregion
    }
}
