/*
 * Reads and writes the program's database and template settings in the current user's registry. It
 * prefers the CalreTra key, falls back to the older SeedMan key, and writes defaults when neither
 * key has a database name. Each property getter reopens the key through GetRegistryKey, so it sees
 * the registry as it is at that moment. CheckSQLServerStatus records its outcome in ServerStatus.
 * GetTemplateFileName copies standard workbooks into the template folder, picks one and keeps it
 * in the static CurrentTemplateFileName, which SetTemplateFileName and the constructor also set.
 */
using Microsoft.Win32;
using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace DravaFen
{
	/// <summary>
	/// Wraps all the settings in the Registry, providing an interface and Defaults.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Set to "Remote" or "Running" by CheckSQLServerStatus, and left as it was when the check
		/// fails.
		/// </summary>
		public static string             ServerStatus = "";
		public static bool               LaunchExcel = true;
        public static bool               GenerateUniqueFileName = false;
        public static string             CurrentOutputFolder = "";
        public static int                ItemsInPackage = 0;
        /// <summary>
        /// Shared by GetTemplateFileName and SetTemplateFileName; whichever runs last decides its
        /// value.
        /// </summary>
        public static string             CurrentTemplateFileName = "";


        /// <summary>
        /// Reads try this key first and fall back to the SeedMan key; every write goes to this key.
        /// </summary>
        private const string CalreTraRegistrySubkey = @"Software\Syrato\CalreTra\Settings";
        private const string SeedManRegistrySubkey = @"Software\Syrato\SeedMan\Settings";

		public Settings()
		{
            CurrentTemplateFileName = "";
		}

		/// <summary>
		/// Overwrites all five values on each call, including any the user has already changed, and
		/// returns the writable key from CreateSubKey, or null if it could not be created.
		/// </summary>
		public static RegistryKey InitializeDefaultRegistry()
		{
			RegistryKey settings = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Settings.CalreTraRegistrySubkey);
			if (settings != null)
			{
				settings.SetValue("SQL Database", "CalreTra");
				settings.SetValue("SQL Login", "sa");
				settings.SetValue("SQL Password", "YOUR_SQL_PASSWORD");
				settings.SetValue("SQL Server", "sql-server.example");
                settings.SetValue("SQL Port", 1433);
            }
			return settings;
		}

		internal static RegistryKey GetRegistryKey()
		{
			return GetRegistryKey(false);
		}

		/// <summary>
		/// Opens the Registry Key for reading settings, and initializes the reg if needed
		/// </summary>
		internal static RegistryKey GetRegistryKey(bool writable)
		{
            // Opens CalreTra, then SeedMan; only when both are absent does it write the defaults
            // and reopen CalreTra with the requested access.
            RegistryKey settings = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Settings.CalreTraRegistrySubkey, writable);

            if (settings == null)
            {
                settings = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Settings.SeedManRegistrySubkey, writable);
                if (settings == null)
                {
                    InitializeDefaultRegistry();
                    settings = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Settings.CalreTraRegistrySubkey, writable);
                }
            }
            // Suppose SeedMan was opened but has no "SQL Database". The defaults are then written
            // to the CalreTra key, and that writable key is returned instead, whatever the
            // writable argument was.
            if (settings.GetValue("SQL Database") == null)
			{
                settings = InitializeDefaultRegistry();
			}

			return settings;
		}

		public static string ServerName
		{
			get
			{
				RegistryKey settings = GetRegistryKey();
                // GetRegistryKey only makes sure "SQL Database" exists. If "SQL Server" is
                // missing, GetValue returns null and ToString throws.
                return settings.GetValue("SQL Server").ToString();
			}
		}

		public static string DatabaseName
		{
			get
			{
				RegistryKey settings = GetRegistryKey();
                return settings.GetValue("SQL Database").ToString();
			}
		}

		public static string UserID
		{
			get
			{
				RegistryKey settings = GetRegistryKey();
                return settings.GetValue("SQL Login").ToString();
			}
		}

		public static string Password
		{
			get
			{
				RegistryKey settings = GetRegistryKey();
                return settings.GetValue("SQL Password").ToString();
            }
		}

        public static bool UseNewQuoteDialog
        {
            get
            {
                RegistryKey settings = GetRegistryKey();
                // A missing value gives -1 and so false, 0 gives false, and any positive number
                // gives true. The cast needs the value to be stored as a DWORD.
                int value = (int)settings.GetValue("Use New Quote Dialog", -1);
                if (value > 0)
                {
                    return true;
                }
                return false;
            }
        }



        public static string ConnectionString
        {
            get
            {
                RegistryKey settings = GetRegistryKey();

                string database = settings.GetValue("SQL Database").ToString();
                if (database == null || database.Length == 0)
                {
                    InitializeDefaultRegistry();
                    database = settings.GetValue("SQL Database").ToString();
                }
                
                string login = settings.GetValue("SQL Login").ToString();

                string password = settings.GetValue("SQL Password").ToString();
                string server = settings.GetValue("SQL Server").ToString();

                return
                    "server=" + server +
                    ";database=" + database +
                    ";uid=" + login +
                    ";pwd=" + password;
            }
        }

        public static bool CheckSQLServerStatus(string server)
        {
            if (server != "127.0.0.1")
            {
                ServerStatus = "Remote";
                return true;
            }

            ServiceController controller = new ServiceController("MSSQLSERVER");

            // Stopped is the starting value, so a missing service falls through to the message box
            // and false.
            ServiceControllerStatus status = ServiceControllerStatus.Stopped;
            try
            {
                status = controller.Status;
            }
            catch (InvalidOperationException)
            {
                // There is no such service on this machine, so it is reported as not running.
            }

            if (status == ServiceControllerStatus.Running)
            {
                ServerStatus = "Running";
                return true;
            }
            MessageBox.Show("The SQL Server MSSQLSERVER is not running. Please start it!", "Server Error", MessageBoxButtons.OK);
            return false;
        }

        public static string TemplateFolder
        {
            get
            {
                RegistryKey settings = GetRegistryKey();

                // The empty default turns a missing value into an empty string, which leads to the
                // fallback below.
                string folder = settings.GetValue("Template Folder", "").ToString();

                if (folder == null || folder.Length == 0 )
                {
                    // For example, a Documents folder of C:\Docs gives C:\Docs\CalreTra, which is
                    // then stored so that later reads return it directly.
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    folder += "\\CalreTra";

                    // Written to the CalreTra key even when the current settings were read from
                    // SeedMan.
                    RegistryKey writableSettings = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Settings.CalreTraRegistrySubkey);
                    if (writableSettings != null)
                    {
                        writableSettings.SetValue("Template Folder", folder);

                        return folder;
                    }
                }
                return folder;

            }
        }

        /// <summary>
        /// Returns false only if the CalreTra key cannot be created or opened. The value is stored
        /// as given, and the folder is not checked or created.
        /// </summary>
        public static bool SetTemplateFolder(string value)
        {
            RegistryKey writableSettings = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Settings.CalreTraRegistrySubkey);
            if (writableSettings != null)
            {
                writableSettings.SetValue("Template Folder", value);
                return true;
            }
            return false;
        }

        public static void SetTemplateFileName(string value)
        {
            CurrentTemplateFileName = value;
        }

        /// <summary>
        /// The TemplateType match is case-sensitive. "T168" is chosen only if its workbook exists;
        /// otherwise, "Individual" gives the individual path even if that file is missing, and
        /// anything else, including the empty default, gives the mixed path.
        /// </summary>
        public static string GetTemplateFileName(string TemplateType = "")
        {
            // Get the user-selected template folder
            string templateFolder = Settings.TemplateFolder;

            if (templateFolder.Length == 0)
            {
                return "";
            }

            // Creates the folder first, so the copies below have somewhere to land.
            if (!System.IO.Directory.Exists(templateFolder))
            {
                System.IO.Directory.CreateDirectory(templateFolder);
            }

                //  Make standard templates if they're not there
                string mixedTemplate = templateFolder + "\\MixedTag.xlsx";
                if (!System.IO.File.Exists(mixedTemplate))
                {
                    // The standard workbooks are looked up in the process's current directory, not
                    // the executable's folder. A template that is already present is never
                    // overwritten, so user edits are kept.
                    string standardTemplate = System.IO.Directory.GetCurrentDirectory() + "\\MixedTag.xlsx";
                    if (System.IO.File.Exists(standardTemplate))
                    {
                        System.IO.File.Copy(standardTemplate, mixedTemplate);
                    }
                }

                string individualTemplate = templateFolder + "\\IndividualTag.xlsx";
                if (!System.IO.File.Exists(individualTemplate))
                {
                    string standardTemplate = System.IO.Directory.GetCurrentDirectory() + "\\IndividualTag.xlsx";
                    if (System.IO.File.Exists(standardTemplate))
                    {
                        System.IO.File.Copy(standardTemplate, individualTemplate);
                    }
                }

                string t168Template = templateFolder + "\\T168Template.xlsx";
                if (!System.IO.File.Exists(t168Template))
                {
                    string standardTemplate = System.IO.Directory.GetCurrentDirectory() + "\\T168Template.xlsx";
                    if (System.IO.File.Exists(standardTemplate))
                    {
                        System.IO.File.Copy(standardTemplate, t168Template);
                    }
                }

            if (TemplateType.Contains("T168") && System.IO.File.Exists(t168Template))
            {
                CurrentTemplateFileName = t168Template;
                return CurrentTemplateFileName;
            }

            if (TemplateType.Contains("Individual"))
            {
                CurrentTemplateFileName = individualTemplate;
            }
            else
            {
                CurrentTemplateFileName = mixedTemplate;
            }
            return CurrentTemplateFileName;
        }

    }
}
