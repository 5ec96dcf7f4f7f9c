namespace Phx.Components.UI.Views
{
    partial class OptionsForm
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
            this.numericUpDownYarnWidth = new System.Windows.Forms.NumericUpDown();
            this.labelYarnThickness = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxCalculateDistortions = new System.Windows.Forms.CheckBox();
            this.labelCalculateDistortions = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownYarnWidth)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // numericUpDownYarnWidth
            // 
            this.numericUpDownYarnWidth.DecimalPlaces = 3;
            this.numericUpDownYarnWidth.Increment = new decimal(new int[] {
            5,
            0,
            0,
            196608});
            this.numericUpDownYarnWidth.Location = new System.Drawing.Point(229, 32);
            this.numericUpDownYarnWidth.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.numericUpDownYarnWidth.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            131072});
            this.numericUpDownYarnWidth.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            131072});
            this.numericUpDownYarnWidth.Name = "numericUpDownYarnWidth";
            this.numericUpDownYarnWidth.Size = new System.Drawing.Size(103, 22);
            this.numericUpDownYarnWidth.TabIndex = 0;
            this.numericUpDownYarnWidth.Value = new decimal(new int[] {
            10,
            0,
            0,
            131072});
            this.numericUpDownYarnWidth.ValueChanged += new System.EventHandler(this.NumericUpDownYarnWidth_ValueChanged);
            // 
            // labelYarnThickness
            // 
            this.labelYarnThickness.AutoSize = true;
            this.labelYarnThickness.Location = new System.Drawing.Point(13, 32);
            this.labelYarnThickness.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelYarnThickness.Name = "labelYarnThickness";
            this.labelYarnThickness.Size = new System.Drawing.Size(79, 17);
            this.labelYarnThickness.TabIndex = 4;
            this.labelYarnThickness.Text = "Garnstärke";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxCalculateDistortions);
            this.groupBox1.Controls.Add(this.labelCalculateDistortions);
            this.groupBox1.Controls.Add(this.labelYarnThickness);
            this.groupBox1.Controls.Add(this.numericUpDownYarnWidth);
            this.groupBox1.Location = new System.Drawing.Point(16, 15);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Size = new System.Drawing.Size(355, 114);
            this.groupBox1.TabIndex = 26;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Display";
            // 
            // checkBoxCalculateDistortions
            // 
            this.checkBoxCalculateDistortions.AutoSize = true;
            this.checkBoxCalculateDistortions.Location = new System.Drawing.Point(229, 71);
            this.checkBoxCalculateDistortions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxCalculateDistortions.Name = "checkBoxCalculateDistortions";
            this.checkBoxCalculateDistortions.Size = new System.Drawing.Size(18, 17);
            this.checkBoxCalculateDistortions.TabIndex = 6;
            this.checkBoxCalculateDistortions.UseVisualStyleBackColor = true;
            this.checkBoxCalculateDistortions.CheckedChanged += new System.EventHandler(this.CheckBoxCalculateDistortions_CheckedChanged);
            // 
            // labelCalculateDistortions
            // 
            this.labelCalculateDistortions.AutoSize = true;
            this.labelCalculateDistortions.Location = new System.Drawing.Point(13, 71);
            this.labelCalculateDistortions.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCalculateDistortions.Name = "labelCalculateDistortions";
            this.labelCalculateDistortions.Size = new System.Drawing.Size(137, 17);
            this.labelCalculateDistortions.TabIndex = 5;
            this.labelCalculateDistortions.Text = "Calculate Distortions";
            // 
            // OptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(384, 135);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.Text = "Options";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OptionsForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownYarnWidth)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.NumericUpDown numericUpDownYarnWidth;
        private System.Windows.Forms.Label labelYarnThickness;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelCalculateDistortions;
        private System.Windows.Forms.CheckBox checkBoxCalculateDistortions;
    }
}
