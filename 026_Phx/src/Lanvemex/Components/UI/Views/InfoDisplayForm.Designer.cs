namespace Phx.Components.UI.Views
{
    partial class InfoDisplayForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.graphPanel = new System.Windows.Forms.Panel();
            this.infoDisplayText = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.numericUpDownNumMatrices = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumMatrices)).BeginInit();
            this.SuspendLayout();
            // 
            // graphPanel
            // 
            this.graphPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.graphPanel.Location = new System.Drawing.Point(8, 77);
            this.graphPanel.Name = "graphPanel";
            this.graphPanel.Size = new System.Drawing.Size(323, 301);
            this.graphPanel.TabIndex = 0;
            this.graphPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.GraphPanel_Paint);
            // 
            // infoDisplayText
            // 
            this.infoDisplayText.Location = new System.Drawing.Point(10, 11);
            this.infoDisplayText.Multiline = true;
            this.infoDisplayText.Name = "infoDisplayText";
            this.infoDisplayText.ReadOnly = true;
            this.infoDisplayText.Size = new System.Drawing.Size(321, 61);
            this.infoDisplayText.TabIndex = 13;
            this.infoDisplayText.Text = "\r\n\r\n\r\n";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(22, 48);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(106, 23);
            this.button1.TabIndex = 14;
            this.button1.Text = "TestYarnAreas";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.Button1_Click);
            // 
            // numericUpDownNumMatrices
            // 
            this.numericUpDownNumMatrices.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownNumMatrices.Location = new System.Drawing.Point(157, 48);
            this.numericUpDownNumMatrices.Maximum = new decimal(new int[] {
            50000,
            0,
            0,
            0});
            this.numericUpDownNumMatrices.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDownNumMatrices.Name = "numericUpDownNumMatrices";
            this.numericUpDownNumMatrices.Size = new System.Drawing.Size(120, 20);
            this.numericUpDownNumMatrices.TabIndex = 15;
            this.numericUpDownNumMatrices.ThousandsSeparator = true;
            this.numericUpDownNumMatrices.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // InfoDisplayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(340, 391);
            this.ControlBox = false;
            this.Controls.Add(this.numericUpDownNumMatrices);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.infoDisplayText);
            this.Controls.Add(this.graphPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoDisplayForm";
            this.Text = "Infos";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumMatrices)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Panel graphPanel;
        private System.Windows.Forms.TextBox infoDisplayText;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.NumericUpDown numericUpDownNumMatrices;
    }
}
