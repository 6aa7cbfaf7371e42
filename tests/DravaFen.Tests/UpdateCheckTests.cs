/*
 * Checks what the program does at launch after asking an update service for its latest version.
 * WithUpdateService starts that service as a separate dotnet process with the given options,
 * points the update-check URL setting at it, and runs the check. It always kills the process
 * afterwards. Launch.Run returns the texts of the boxes and windows shown, in order, answering
 * with the given button. The Import / Export window's title in that list means the program went on
 * to open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DravaFen.Tests
{
    public class UpdateCheckTests
    {
        /// <summary>
        /// The title of the main window; when it appears in the seen texts, the program started
        /// normally.
        /// </summary>
        private const string Window = "Import / Export";

        /// <summary>Sets (or, given null, deletes) a registry setting and writes it out at once.</summary>
        private static void SetSetting(string name, object value)
        {
            // CreateSubKey opens the settings key or makes it if absent. The false argument means
            // deleting an absent value is no error.
            using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(@"Software\Syrato\CalreTra\Settings"))
            {
                if (value == null)
                    settings.DeleteValue(name, false);
                else
                    settings.SetValue(name, value);
                settings.Flush();
            }
        }

        /// <summary>
        /// Runs the check with the update service stand-in started with these settings, and the
        /// program pointed at it.
        /// </summary>
        private static void WithUpdateService(string arguments, Action check)
        {
            string service = Path.GetFullPath("../../../../../stubs/UpdateService/bin/Debug/net10.0/UpdateService.dll");
            Process process = Process.Start(new ProcessStartInfo("dotnet", service + " --port 8766 " + arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            try
            {
                // Blocks until the service writes its first output line, so the check does not run
                // before the service has started.
                process.StandardOutput.ReadLine();
                SetSetting("Update Check Url", "http://127.0.0.1:8766/");
                check();
            }
            finally
            {
                // Killed and awaited in finally so the port is free for the next call, which uses
                // the same one.
                process.Kill();
                process.WaitForExit();
            }
        }

        [Fact]
        public void RequiredUpdateShowsTheMessageAndClosesTheProgram()
        {
            WithUpdateService("--latest 2.0.0 --mandatory --download-url http://127.0.0.1:8766/setup", () =>
            {
                // A mandatory update with a download link asks whether to download. Answering No
                // still ends the program, so the window never opens and only this message is seen.
                string[] seen = Launch.Run(DialogResult.No);
                Assert.Single(seen);
                Assert.StartsWith("CalreTra must be updated before you can continue.", seen[0]);
                Assert.Contains("Version 2.0.0 is required.", seen[0]);
                Assert.Contains("Would you like to download the update now?", seen[0]);
            });
            WithUpdateService("--latest 2.0.0 --mandatory", () =>
            {
                // Without a download link, the message tells the user to contact support and says
                // the program will close; the window does not open.
                string[] seen = Launch.Run(DialogResult.OK);
                Assert.Single(seen);
                Assert.EndsWith("Please contact support@vendor.example to update." + Environment.NewLine + Environment.NewLine + "CalreTra will now close.", seen[0]);
            });
        }

        [Fact]
        public void DeclinedOptionalUpdateIsNotOfferedAgainUntilAnotherVersion()
        {
            // Cleared first so a version declined in an earlier run cannot suppress the offer.
            SetSetting("Update Declined Version", null);
            WithUpdateService("--latest 2.0.0 --download-url http://127.0.0.1:8766/setup", () =>
            {
                // Declining the optional update still opens the window.
                string[] seen = Launch.Run(DialogResult.No);
                Assert.StartsWith("A new version of CalreTra is available.", seen[0]);
                Assert.Equal(Window, seen[1]);
                // With the declined version remembered, a second run is not offered the same
                // version, so only the window title is seen.
                Assert.Equal(new[] { Window }, Launch.Run());
            });
            WithUpdateService("--latest 2.1.0 --download-url http://127.0.0.1:8766/setup", () =>
            {
                // A later latest version than the declined one is offered again, giving the
                // message plus the window.
                Assert.Equal(2, Launch.Run(DialogResult.No).Length);
            });
        }

        [Fact]
        public void NoUpdateDisabledCheckOrUnreachableServiceOpensTheWindowAtOnce()
        {
            WithUpdateService("", () =>
            {
                // No latest version is given, so no message appears.
                Assert.Equal(new[] { Window }, Launch.Run());
            });
            WithUpdateService("--latest 2.0.0 --mandatory", () =>
            {
                // The disable setting skips the check even for a mandatory update. It is removed
                // again so later runs check as usual.
                SetSetting("Disable Update Check", 1);
                Assert.Equal(new[] { Window }, Launch.Run());
                SetSetting("Disable Update Check", null);
            });
            // The service has been stopped, but the URL setting still points at it. An unreachable
            // service gives no message and the window opens.
            Assert.Equal(new[] { Window }, Launch.Run());
        }
    }
}
