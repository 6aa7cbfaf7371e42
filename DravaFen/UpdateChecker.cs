/*
 * Reports each launch to an update service and reads back whether a newer version exists.
 * LogLaunch starts a background thread that posts host name, application version, OS version and
 * database server as JSON, then copies the reply into the public static result fields. A
 * manual-reset event signals when that work has ended, or when the check is disabled or the thread
 * cannot start. Callers use WaitForResult to block for a bounded time, then read UpdateRequired or
 * UpdateOptional and the message properties. DeclineCurrentVersion stores the latest version in
 * the registry so UpdateOptional stops offering it. Until the event is set, the result fields
 * still hold their defaults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Microsoft.Win32;

namespace DravaFen
{
    public static class UpdateChecker
    {
        /// <summary>
        /// Used when the registry has no "Update Check Url" value, or only a blank one.
        /// </summary>
        private const string DefaultUpdateCheckUrl = "https://desktop-api.vendor.example/v1/desktop/launch";
        /// <summary>
        /// A request that takes longer throws inside the ping thread, which swallows the error and
        /// leaves the result fields at their defaults.
        /// </summary>
        private const int TimeoutSeconds = 5;
        private const string SupportEmail = "support@vendor.example";
        /// <summary>
        /// Starts unset. Being manual-reset, once set it stays set, so every later WaitForResult
        /// returns true at once.
        /// </summary>
        private static readonly ManualResetEvent Concluded = new ManualResetEvent(false);
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(TimeoutSeconds) };

        public static string UpdateCheckUrl
        {
            get
            {
                // A whitespace-only registry value trims to an empty string and also falls back.
                // For example, " " becomes "", which yields the default URL.
                object configured = Settings.GetRegistryKey().GetValue("Update Check Url", DefaultUpdateCheckUrl);
                string value = configured == null ? "" : configured.ToString().Trim();
                return value.Length > 0 ? value : DefaultUpdateCheckUrl;
            }
        }

        public static bool Disabled
        {
            get
            {
                try
                {
                    // A missing value reads as 0, which means enabled. "1" converts to 1 and
                    // disables the check. A non-numeric string such as "yes" throws and counts as
                    // enabled.
                    return Convert.ToInt32(Settings.GetRegistryKey().GetValue("Disable Update Check", 0)) > 0;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The result fields are written only by ApplyResponse on the ping thread. A failed
        /// request, a non-success status or a reply that is not a JSON object leaves them at these
        /// defaults.
        /// </summary>
        public static bool UpdateAvailable = false;

        public static string LatestVersion = "";

        public static string DownloadUrl = "";

        public static bool Mandatory = false;

        public static string Message = "";

        public static string ApplicationVersion
        {
            get
            {
                try
                {
                    FileVersionInfo version = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName);
                    return string.Format("{0}.{1}.{2}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart);
                }
                catch
                {
                    return "";
                }
            }
        }

        public static string OperatingSystemVersion
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                    {
                        // Without the registry key, the runtime's own version string is used
                        // instead.
                        if (key == null)
                            return Environment.OSVersion.VersionString;

                        string productName = Convert.ToString(key.GetValue("ProductName", ""));
                        string displayVersion = Convert.ToString(key.GetValue("DisplayVersion", ""));
                        string currentBuild = Convert.ToString(key.GetValue("CurrentBuild", ""));

                        // Product "P", display version "D" and build "B" give "P D (B)". Trim
                        // removes the leading space when the product name is empty.
                        string version = productName;
                        if (displayVersion.Length > 0)
                            version += " " + displayVersion;
                        if (currentBuild.Length > 0)
                            version += " (" + currentBuild + ")";

                        return version.Trim();
                    }
                }
                catch
                {
                    return "";
                }
            }
        }

        public static void LogLaunch()
        {
            try
            {
                // Setting the event here stops WaitForResult from waiting out its whole timeout
                // when no request will be sent.
                if (Disabled)
                {
                    Concluded.Set();
                    return;
                }

                Thread pingThread = new Thread(RunLaunchPing);
                // A background thread cannot keep the process alive if the application exits while
                // the request is still pending.
                pingThread.IsBackground = true;
                pingThread.Name = "CalreTra launch ping";
                pingThread.Start();
            }
            catch
            {
                Concluded.Set();
            }
        }

        public static bool WaitForResult(int millisecondsTimeout)
        {
            try
            {
                // True means the check has concluded, so the result fields are settled. False
                // means the timeout ran out and the fields may still change.
                return Concluded.WaitOne(millisecondsTimeout);
            }
            catch
            {
                return false;
            }
        }

        public static bool UpdateRequired
        {
            get { return UpdateAvailable && Mandatory; }
        }

        public static bool UpdateOptional
        {
            get
            {
                // Only optional updates respect a declined version, compared case-insensitively. A
                // mandatory update is reported by UpdateRequired whatever was declined.
                return UpdateAvailable && !Mandatory
                    && !string.Equals(DeclinedVersion, LatestVersion, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static string SupportContact
        {
            get { return SupportEmail; }
        }

        public static bool HasDownloadUrl
        {
            get { return DownloadUrl.Length > 0; }
        }

        public static string DeclinedVersion
        {
            get
            {
                try
                {
                    object value = Settings.GetRegistryKey().GetValue("Update Declined Version", "");
                    return value == null ? "" : value.ToString().Trim();
                }
                catch
                {
                    return "";
                }
            }
        }

        public static void DeclineCurrentVersion()
        {
            try
            {
                // With no version from the reply, there is nothing to record.
                if (LatestVersion.Length == 0)
                    return;
                // Write errors are swallowed. If the value is not stored, the optional prompt
                // simply appears again on the next launch.
                using (RegistryKey key = Settings.GetRegistryKey(true))
                {
                    if (key != null)
                        key.SetValue("Update Declined Version", LatestVersion);
                }
            }
            catch { }
        }

        public static string RequiredUpdateMessage
        {
            get
            {
                return BuildMessage(true);
            }
        }

        public static string OptionalUpdateMessage
        {
            get
            {
                return BuildMessage(false);
            }
        }

        /// <summary>
        /// Builds blocks separated by blank lines: a headline, a current-versus-latest line when
        /// both versions are known, the server's message if any, then either a download question or
        /// a contact instruction. The required variant adds a closing notice.
        /// </summary>
        private static string BuildMessage(bool required)
        {
            StringBuilder builder = new StringBuilder();
            if (required)
                builder.AppendLine("CalreTra must be updated before you can continue.");
            else
                builder.AppendLine("A new version of CalreTra is available.");
            builder.AppendLine();

            string currentVersion = ApplicationVersion;
            if (currentVersion.Length > 0 && LatestVersion.Length > 0)
            {
                builder.AppendLine(string.Format(
                    required ? "This computer is running version {0}. Version {1} is required." : "This computer is running version {0}. Version {1} is available.",
                    currentVersion,
                    LatestVersion));
                builder.AppendLine();
            }

            if (Message.Length > 0)
            {
                builder.AppendLine(Message);
                builder.AppendLine();
            }

            if (HasDownloadUrl)
            {
                builder.AppendLine("Would you like to download the update now?");
                builder.AppendLine();
                builder.Append(required
                    ? string.Format("CalreTra will close either way. For help, contact {0}.", SupportEmail)
                    : string.Format("If you choose No, you will not be asked again until the next release. For help, contact {0}.", SupportEmail));
            }
            else
            {
                builder.Append(string.Format("Please contact {0} to update.", SupportEmail));
                if (required)
                {
                    // The first call ends the contact line and the second leaves a blank line
                    // before the notice.
                    builder.AppendLine();
                    builder.AppendLine();
                    builder.Append("CalreTra will now close.");
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Thread entry point. The finally block sets the event on success and on every exception,
        /// so waiters are released either way.
        /// </summary>
        private static void RunLaunchPing()
        {
            try
            {
                SendLaunchPing();
            }
            catch
            {
                // Never let offline, non-web, timeout, or permission issues affect launch.
            }
            finally
            {
                Concluded.Set();
            }
        }

        private static void EnableModernTls()
        {
            try
            {
                // The OR adds TLS 1.2 to the enabled protocols without removing any already set.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            catch { }
        }

        private static void SendLaunchPing()
        {
            EnableModernTls();

            Dictionary<string, string> payload = new Dictionary<string, string>();
            payload["hostname"] = Dns.GetHostName();
            payload["app_version"] = ApplicationVersion;
            payload["os_version"] = OperatingSystemVersion;
            payload["db_server"] = Settings.ServerName;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            using (StringContent content = new StringContent(serializer.Serialize(payload), Encoding.UTF8, "application/json"))
            using (HttpResponseMessage response = Client.PostAsync(UpdateCheckUrl, content).Result)
            {
                if (!response.IsSuccessStatusCode)
                    return;

                ApplyResponse(response.Content.ReadAsStringAsync().Result);
            }
        }

        private static void ApplyResponse(string json)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // A JSON object deserializes to this dictionary type. An array or scalar becomes null
            // through the cast and is ignored, while malformed JSON throws and is swallowed
            // upstream.
            Dictionary<string, object> values = serializer.DeserializeObject(json) as Dictionary<string, object>;
            if (values == null)
                return;

            // Every field is overwritten, so a key missing from the reply resets it to "" or
            // false.
            LatestVersion = ReadString(values, "latest_version");
            DownloadUrl = ReadString(values, "download_url");
            Message = ReadString(values, "message");
            UpdateAvailable = ReadBool(values, "update_available");
            Mandatory = ReadBool(values, "mandatory");
        }

        private static string ReadString(Dictionary<string, object> values, string key)
        {
            object value;
            if (!values.TryGetValue(key, out value) || value == null)
                return "";
            // Non-string JSON values are rendered through ToString, so a number 2 becomes "2".
            return value.ToString();
        }

        private static bool ReadBool(Dictionary<string, object> values, string key)
        {
            object value;
            if (!values.TryGetValue(key, out value) || value == null)
                return false;
            // Accepts a JSON boolean or a string that bool.TryParse understands, such as "true" or
            // "True". A number such as 1 fails TryParse and gives false.
            if (value is bool)
                return (bool)value;
            bool parsed;
            return bool.TryParse(value.ToString(), out parsed) && parsed;
        }
    }
}
