using System;
using System.Linq;
using System.Windows.Forms;

namespace DravaFen.Tests
{
    /// <summary>
    /// Starts DravaFen.exe's Main in an application domain of its own, so that its launch update
    /// check runs afresh, answers its message boxes with the given buttons and closes the Import /
    /// Export window when it opens. Returns the text of each dialog and window seen.
    /// </summary>
    public class Launch : MarshalByRefObject
    {
        public static string[] Run(params DialogResult[] answers)
        {
            AppDomain domain = AppDomain.CreateDomain("Launch", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                return ((Launch)domain.CreateInstanceAndUnwrap(typeof(Launch).Assembly.FullName, typeof(Launch).FullName)).Main(answers);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public string[] Main(DialogResult[] answers)
        {
            using (Dialogs dialogs = new Dialogs(answers.Select(Dialogs.Press).ToArray()))
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (ImportExportForm form in Application.OpenForms.OfType<ImportExportForm>().Where(f => f.Visible).ToList())
                    {
                        dialogs.Seen.Add(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                typeof(ImportExportForm).Assembly.EntryPoint.Invoke(null, null);
                return dialogs.Seen.ToArray();
            }
        }
    }
}
