/*
 * A form whose whole client area is a Crystal report viewer. Report.ViewReport sets its
 * ReportSource and shows it modally. When the viewer loads, its export choices are limited to the
 * report's own format.
 */
using CrystalDecisions.Shared;
using System;
using System.Drawing;
using System.Windows.Forms;
using CrystalDecisions.Windows.Forms;


namespace DravaFen
{
    public class ReportViewForm : Form
	{
		private System.ComponentModel.IContainer components = null;
		public CrystalReportViewer crystalReportViewer;

		public ReportViewForm()
		{
			InitializeComponent();
        }

        private void crystalReportViewer_Load(object sender, EventArgs e)
        {
            crystalReportViewer.AllowedExportFormats = (int)ViewerExportFormats.RptFormat;
        }


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code

        private void InitializeComponent()
		{
            this.crystalReportViewer = new CrystalReportViewer();
            this.SuspendLayout();
            // 
            // crystalReportViewer
            // 
            this.crystalReportViewer.ActiveViewIndex = -1;
            this.crystalReportViewer.BorderStyle = BorderStyle.FixedSingle;
            this.crystalReportViewer.Cursor = Cursors.Default;
            this.crystalReportViewer.Dock = DockStyle.Fill;
            this.crystalReportViewer.Location = new Point(0, 0);
            this.crystalReportViewer.Name = "crystalReportViewer";
            this.crystalReportViewer.ReuseParameterValuesOnRefresh = true;
            this.crystalReportViewer.ShowLogo = false;
            this.crystalReportViewer.Size = new Size(801, 531);
            this.crystalReportViewer.TabIndex = 0;
            this.crystalReportViewer.ToolPanelView = ToolPanelViewType.None;
            this.crystalReportViewer.Load += new EventHandler(this.crystalReportViewer_Load);
            // 
            // ReportViewForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(801, 531);
            this.Controls.Add(this.crystalReportViewer);
            this.Name = "ReportViewForm";
            this.Text = "ReportViewForm";
            this.ResumeLayout(false);

		}
		#endregion

	}
}
