using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DravaFen.Tests
{
    /// <summary>
    /// Answers the program's modal dialogs from the test, in the order given, on the test's own
    /// thread, and keeps the text of each dialog it answered.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        private readonly Queue<Action<Form>> answers;
        /// <summary>Answered dialogs still on screen; a dialog shown again is answered again.</summary>
        private readonly HashSet<Form> answered = new HashSet<Form>();
        private readonly Timer timer = new Timer { Interval = 100 };

        public Dialogs(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            timer.Tick += delegate { AnswerOpenDialog(); };
            timer.Start();
        }

        private void AnswerOpenDialog()
        {
            answered.RemoveWhere(f => !f.Visible);
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
            if (form == null)
                return;
            answered.Add(form);
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Seen.Add(text != null ? (string)text.GetValue(form) : form.Text);
            if (answers.Count > 0)
                answers.Dequeue()(form);
            else
                form.DialogResult = DialogResult.Cancel;
        }

        public static Action<Form> Press(DialogResult result)
        {
            return form => form.DialogResult = result;
        }

        /// <summary>A file dialog: types the path as the file name and presses Open or Save.</summary>
        public static Action<Form> File(string path)
        {
            return form =>
            {
                form.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                form.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
        }

        public static Action<Form> Dates(DateTime start, DateTime end)
        {
            return form =>
            {
                DateRangeForm dateRange = (DateRangeForm)form;
                dateRange.dateTimePickerStart.Value = start;
                dateRange.endDateTimePicker.Value = end;
                form.DialogResult = DialogResult.OK;
            };
        }

        public static Action<Form> Input(string value)
        {
            return form =>
            {
                form.Controls.OfType<TextBox>().First().Text = value;
                form.DialogResult = DialogResult.OK;
            };
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
