/*
 * Dialog whose OK button closes it with DialogResult.OK; callers read both public pickers.
 */
using System;
using System.Windows.Forms;

namespace DravaFen
{
    public partial class DateRangeForm : Form
    {
        public DateRangeForm()
        {
            InitializeComponent();
        }
    }
}
