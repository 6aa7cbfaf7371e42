/*
 * Entry point that runs the update check before any window opens, then starts the main
 * import/export form. A required update always ends the program after its message box. An optional
 * update shows its message and lets startup go on. Either kind offers a Yes/No prompt only when a
 * download link exists, and Yes opens that link through OpenDownload.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DravaFen
{
    static class Program
    {
        /// <summary>
        /// The update check runs first; a required update closes the program, and a declined
        /// optional one is not offered again for that version.
        /// </summary>
        [STAThread]
        static void Main()
        {
            UpdateChecker.LogLaunch();
            UpdateChecker.WaitForResult(5000);

            if (UpdateChecker.UpdateRequired)
            {
                if (!UpdateChecker.HasDownloadUrl)
                {
                    // With no link there is nothing to open, so only an OK box is shown.
                    MessageBox.Show(UpdateChecker.RequiredUpdateMessage, "Update Required", MessageBoxButtons.OK);
                }
                else if (MessageBox.Show(UpdateChecker.RequiredUpdateMessage, "Update Required", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    OpenDownload();
                }
                // Leaves Main before Application.Run, so the form never opens here whatever the
                // user answered.
                return;
            }

            if (UpdateChecker.UpdateOptional)
            {
                if (!UpdateChecker.HasDownloadUrl)
                {
                    MessageBox.Show(UpdateChecker.OptionalUpdateMessage, "Update Available", MessageBoxButtons.OK);
                }
                else if (MessageBox.Show(UpdateChecker.OptionalUpdateMessage, "Update Available", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    OpenDownload();
                }
                else
                {
                    UpdateChecker.DeclineCurrentVersion();
                }
            }

            Application.EnableVisualStyles();
            Application.Run(new ImportExportForm());
        }

        private static void OpenDownload()
        {
            // Any failure to launch the link is swallowed, so startup goes on after an optional
            // update and Main still ends after a required one.
            try
            {
                Process.Start(UpdateChecker.DownloadUrl);
            }
            catch
            {
            }
        }
    }
}
