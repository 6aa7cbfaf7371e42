using System.Windows.Forms;

namespace DravaFen
{
    partial class ImportExportForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportExportForm));
            this.importInventoryButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.exportInventoryButton = new System.Windows.Forms.Button();
            this.exportOpenOrdersButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.checkDatabaseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // importInventoryButton
            // 
            this.importInventoryButton.Location = new System.Drawing.Point(12, 125);
            this.importInventoryButton.Name = "importInventoryButton";
            this.importInventoryButton.Size = new System.Drawing.Size(244, 23);
            this.importInventoryButton.TabIndex = 0;
            this.importInventoryButton.Text = "Import Inventory";
            this.importInventoryButton.UseVisualStyleBackColor = true;
            this.importInventoryButton.Click += new System.EventHandler(this.importInventoryButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(12, 165);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(244, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // exportInventoryButton
            // 
            this.exportInventoryButton.Location = new System.Drawing.Point(12, 67);
            this.exportInventoryButton.Name = "exportInventoryButton";
            this.exportInventoryButton.Size = new System.Drawing.Size(244, 23);
            this.exportInventoryButton.TabIndex = 2;
            this.exportInventoryButton.Text = "Export Inventory";
            this.exportInventoryButton.UseVisualStyleBackColor = true;
            this.exportInventoryButton.Click += new System.EventHandler(this.exportInventoryButton_Click);
            // 
            // exportOpenOrdersButton
            // 
            this.exportOpenOrdersButton.Location = new System.Drawing.Point(12, 96);
            this.exportOpenOrdersButton.Name = "exportOpenOrdersButton";
            this.exportOpenOrdersButton.Size = new System.Drawing.Size(244, 23);
            this.exportOpenOrdersButton.TabIndex = 3;
            this.exportOpenOrdersButton.Text = "Export Open Orders";
            this.exportOpenOrdersButton.UseVisualStyleBackColor = true;
            this.exportOpenOrdersButton.Click += new System.EventHandler(this.exportOpenOrdersButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(12, 37);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(133, 13);
            this.statusLabel.TabIndex = 4;
            this.statusLabel.Text = "                                          ";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(244, 22);
            this.progressBar1.TabIndex = 5;
            // 
            // checkDatabaseButton
            // 
            this.checkDatabaseButton.Location = new System.Drawing.Point(12, 40);
            this.checkDatabaseButton.Name = "checkDatabaseButton";
            this.checkDatabaseButton.Size = new System.Drawing.Size(244, 23);
            this.checkDatabaseButton.TabIndex = 6;
            this.checkDatabaseButton.Text = "Check Database";
            this.checkDatabaseButton.UseVisualStyleBackColor = true;
            this.checkDatabaseButton.Click += new System.EventHandler(this.checkDatabaseButton_Click);
            // 
            // ImportExportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(268, 200);
            this.Controls.Add(this.checkDatabaseButton);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.exportOpenOrdersButton);
            this.Controls.Add(this.exportInventoryButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.importInventoryButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ImportExportForm";
            this.Text = "Import / Export";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Button importInventoryButton;
        private Button closeButton;
        private Button exportInventoryButton;
        private Button exportOpenOrdersButton;
        private Label statusLabel;
        private ProgressBar progressBar1;
        private Button checkDatabaseButton;
    }
}
