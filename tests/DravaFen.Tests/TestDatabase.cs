using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DravaFen.Tests
{
    /// <summary>
    /// Points the program's registry settings at a new, empty database on the SQL Server stand-in
    /// (which creates it from the schema at the first login), and seeds it.
    /// </summary>
    public static class TestDatabase
    {
        private static int count;

        public static void UseNew()
        {
            RegistryKey settings = Registry.CurrentUser.CreateSubKey(@"Software\Syrato\CalreTra\Settings");
            settings.SetValue("SQL Server", "127.0.0.1");
            settings.SetValue("SQL Database", "Test" + ++count);
            settings.SetValue("SQL Login", "sa");
            settings.SetValue("SQL Password", "standin");
        }

        public static void Execute(string sql)
        {
            using (SqlConnection connection = new SqlConnection(Settings.ConnectionString))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>A path in the temporary folder that no file has yet.</summary>
        public static string NewFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        public static CalreTraDataClassesDataContext Context()
        {
            return new CalreTraDataClassesDataContext(Settings.ConnectionString);
        }

        /// <summary>Clicks one of the Import / Export window's buttons, as a user would.</summary>
        public static void Click(ImportExportForm form, string button)
        {
            Control<Button>(form, button).PerformClick();
        }

        public static T Control<T>(ImportExportForm form, string name)
        {
            return (T)typeof(ImportExportForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
