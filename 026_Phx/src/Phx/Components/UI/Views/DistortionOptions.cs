/*
 * A fixed dialog that edits a distortion-parameter object in place and starts or aborts its
 * calculation through the owning FabricView. The constructor stores the parameters, builds the
 * controls, runs Init on the parameters and then copies their values into the controls. Each
 * control change handler calls GetDialogData, which writes every control value back into the
 * parameters. The updateActive flag blocks that write-back while UpdateDialogData is filling the
 * controls, because setting Checked or Value raises the same change events. The start buttons can
 * choose a relaxation algorithm before calling StartOrAbortCalculation.
 */
using System;
using System.Windows.Forms;

namespace Phx.Components.UI.Views
{
    public class DistortionOptions : Form
    {
        #region Fields
        /// <summary>
        /// Shared with the caller, so every edit in this dialog changes the caller's object
        /// directly.
        /// </summary>
        private GA_Processor.GA_DistortionParameters distParams;
        /// <summary>
        /// True only while UpdateDialogData runs, so the change events it raises do not write
        /// half-updated control values back.
        /// </summary>
        private Boolean updateActive;
        private FabricView mainWindow;

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox2;
        private CheckBox checkBoxCollisionForces;
        private CheckBox checkBoxTorsionForces;
        private CheckBox checkBoxExpandingSprings;
        private CheckBox checkBoxContractingSprings;
        private Button buttonStartRowwiseCalculation;
        private Button buttonStartCalculation;
        private NumericUpDown calculationTime;
        private NumericUpDown stepSize;
        private Label label2;
        private Label label1;
        private NumericUpDown torsionForceFactor;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private Label label3;
        private CheckBox checkBoxLoopPullsFloat;
        private GroupBox groupBox5;
        private Label label4;
        private NumericUpDown calculationPrecission;
        #endregion

        public DistortionOptions(FabricView mainWindow, GA_Processor.GA_DistortionParameters distParams)
        {
            this.distParams = distParams;

            // The controls must exist before UpdateDialogData below, and distParams must be set
            // before InitParams.
            InitializeComponent();

            this.mainWindow = mainWindow;

            InitParams();

            UpdateDialogData();
        }


        public void ClearReferences()
        {
            // After this, InitParams, GetDialogData and the start buttons would dereference null,
            // so call it only when the dialog's events can no longer fire.
            distParams = null;
            mainWindow = null;
        }

        public void InitParams()
        {
            distParams.Init();
        }

        public void UpdateDialogData()
        {
            updateActive = true;
            checkBoxContractingSprings.Checked = distParams.ContractingSprings;
            checkBoxExpandingSprings.Checked = distParams.ExpandingSprings;
            checkBoxTorsionForces.Checked = distParams.TorsionSprings;
            checkBoxLoopPullsFloat.Checked = distParams.TransferYarn;
            checkBoxCollisionForces.Checked = distParams.CollisionForces;
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum/Maximum, so
            // each parameter must already lie within its control's range.
            stepSize.Value = (decimal)distParams.StepSizePercent;
            torsionForceFactor.Value = (decimal)distParams.TorsionFocePercent;
            calculationTime.Value = (decimal)distParams.MaxCalculationTime;
            // Shown as a percentage: a stored norm of 0.05 appears as 5. The control's range of 1
            // to 30 therefore needs a norm between 0.01 and 0.30.
            calculationPrecission.Value = (decimal)(distParams.MaxRemainingNormOfForce*100f);
            updateActive = false;
        }

        public void GetDialogData()
        {
            // Skips the write-back while UpdateDialogData is filling the controls.
            if (updateActive)
                return;
            distParams.ContractingSprings = checkBoxContractingSprings.Checked;
            distParams.ExpandingSprings = checkBoxExpandingSprings.Checked;
            distParams.TorsionSprings = checkBoxTorsionForces.Checked;
            distParams.TransferYarn = checkBoxLoopPullsFloat.Checked;
            distParams.CollisionForces = checkBoxCollisionForces.Checked;
            distParams.StepSizePercent = (float)stepSize.Value;
            distParams.TorsionFocePercent = (float)torsionForceFactor.Value;
            distParams.MaxCalculationTime = (int)calculationTime.Value;
            // Reverses the scaling in UpdateDialogData: a shown value of 5 is stored as 0.05.
            distParams.MaxRemainingNormOfForce = (float)calculationPrecission.Value/100;

        }

        public void SetCalculationButtonText(string text)
        {
            buttonStartCalculation.Text = text;
        }

        #region UI Eventhandling

        private void CheckBoxContractingSprings_CheckedChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void CheckBoxExpandingSprings_CheckedChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void CheckBoxTorsionForces_CheckedChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void CheckBoxMinimizeEveryPoint_CheckedChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void TorsionForceFactor_ValueChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void StepSize_ValueChanged(object sender, EventArgs e)
        {
            GetDialogData();

        }

        private void CheckBoxCollisionForces_CheckedChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void CalculationTime_ValueChanged(object sender, EventArgs e)
        {
            GetDialogData();

        }

        private void CheckBoxLoopPullsFloat_CheckedChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void CheckBoxNewForceCalculation_CheckedChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void ButtonStartCalculation_Click(object sender, EventArgs e)
        {
            // Leaves RelaxationAlgorithm unchanged, so it runs with whatever value Init or an
            // earlier button set.
            mainWindow.StartOrAbortCalculation();

        }

        private void ButtonStart2_Click(object sender, EventArgs e)
        {
            distParams.RelaxationAlgorithm = GA_Processor.GA_DistortionParameters.Algorithm.AlgorithmLineByLine1;
            mainWindow.StartOrAbortCalculation();
        }

        private void ButtonStart3_Click(object sender, EventArgs e)
        {
            distParams.RelaxationAlgorithm = GA_Processor.GA_DistortionParameters.Algorithm.AlgorithmLineByLine2;
            mainWindow.StartOrAbortCalculation();
        }
        private void ButtonStartRowwiseCalculation_Click(object sender, EventArgs e)
        {
            // The choice stays in distParams, so a later click on the calculation button reuses
            // this algorithm.
            distParams.RelaxationAlgorithm = GA_Processor.GA_DistortionParameters.Algorithm.AlgorithmLineByLine;
            mainWindow.StartOrAbortCalculation();
        }

        #endregion
        #region Windows Forms Designer generated code


        private void CalculationPrecission_ValueChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Vom Designer generiert
        /// <summary>
        /// The last int of each decimal array holds the scale, so 65536 means one decimal place:
        /// {1,0,0,65536} is 0.1 and {5,0,0,65536} is 0.5. The checkboxes, stepSize and
        /// torsionForceFactor are created disabled. Only the calculation time, the precision and
        /// the two buttons can be changed by the user.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxLoopPullsFloat = new System.Windows.Forms.CheckBox();
            this.checkBoxCollisionForces = new System.Windows.Forms.CheckBox();
            this.checkBoxTorsionForces = new System.Windows.Forms.CheckBox();
            this.checkBoxExpandingSprings = new System.Windows.Forms.CheckBox();
            this.checkBoxContractingSprings = new System.Windows.Forms.CheckBox();
            this.buttonStartRowwiseCalculation = new System.Windows.Forms.Button();
            this.buttonStartCalculation = new System.Windows.Forms.Button();
            this.calculationTime = new System.Windows.Forms.NumericUpDown();
            this.stepSize = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.torsionForceFactor = new System.Windows.Forms.NumericUpDown();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.calculationPrecission = new System.Windows.Forms.NumericUpDown();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calculationTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.torsionForceFactor)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calculationPrecission)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxLoopPullsFloat);
            this.groupBox2.Controls.Add(this.checkBoxCollisionForces);
            this.groupBox2.Controls.Add(this.checkBoxTorsionForces);
            this.groupBox2.Controls.Add(this.checkBoxExpandingSprings);
            this.groupBox2.Controls.Add(this.checkBoxContractingSprings);
            this.groupBox2.Location = new System.Drawing.Point(9, 9);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox2.Size = new System.Drawing.Size(168, 134);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Kräfte";
            // 
            // checkBoxLoopPullsFloat
            // 
            this.checkBoxLoopPullsFloat.AutoSize = true;
            this.checkBoxLoopPullsFloat.Enabled = false;
            this.checkBoxLoopPullsFloat.Location = new System.Drawing.Point(5, 108);
            this.checkBoxLoopPullsFloat.Name = "checkBoxLoopPullsFloat";
            this.checkBoxLoopPullsFloat.Size = new System.Drawing.Size(135, 17);
            this.checkBoxLoopPullsFloat.TabIndex = 7;
            this.checkBoxLoopPullsFloat.Text = "Garnlänge ausgleichen";
            this.checkBoxLoopPullsFloat.UseVisualStyleBackColor = true;
            this.checkBoxLoopPullsFloat.CheckedChanged += new System.EventHandler(this.CheckBoxLoopPullsFloat_CheckedChanged);
            // 
            // checkBoxCollisionForces
            // 
            this.checkBoxCollisionForces.AutoSize = true;
            this.checkBoxCollisionForces.Enabled = false;
            this.checkBoxCollisionForces.Location = new System.Drawing.Point(5, 85);
            this.checkBoxCollisionForces.Name = "checkBoxCollisionForces";
            this.checkBoxCollisionForces.Size = new System.Drawing.Size(64, 17);
            this.checkBoxCollisionForces.TabIndex = 6;
            this.checkBoxCollisionForces.Text = "Kollision";
            this.checkBoxCollisionForces.UseVisualStyleBackColor = true;
            this.checkBoxCollisionForces.CheckedChanged += new System.EventHandler(this.CheckBoxCollisionForces_CheckedChanged);
            // 
            // checkBoxTorsionForces
            // 
            this.checkBoxTorsionForces.AutoSize = true;
            this.checkBoxTorsionForces.Enabled = false;
            this.checkBoxTorsionForces.Location = new System.Drawing.Point(5, 62);
            this.checkBoxTorsionForces.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxTorsionForces.Name = "checkBoxTorsionForces";
            this.checkBoxTorsionForces.Size = new System.Drawing.Size(61, 17);
            this.checkBoxTorsionForces.TabIndex = 2;
            this.checkBoxTorsionForces.Text = "Torsion";
            this.checkBoxTorsionForces.UseVisualStyleBackColor = true;
            this.checkBoxTorsionForces.CheckedChanged += new System.EventHandler(this.CheckBoxTorsionForces_CheckedChanged);
            // 
            // checkBoxExpandingSprings
            // 
            this.checkBoxExpandingSprings.AutoSize = true;
            this.checkBoxExpandingSprings.Enabled = false;
            this.checkBoxExpandingSprings.Location = new System.Drawing.Point(5, 39);
            this.checkBoxExpandingSprings.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxExpandingSprings.Name = "checkBoxExpandingSprings";
            this.checkBoxExpandingSprings.Size = new System.Drawing.Size(85, 17);
            this.checkBoxExpandingSprings.TabIndex = 1;
            this.checkBoxExpandingSprings.Text = "Druckfedern";
            this.checkBoxExpandingSprings.UseVisualStyleBackColor = true;
            this.checkBoxExpandingSprings.CheckedChanged += new System.EventHandler(this.CheckBoxExpandingSprings_CheckedChanged);
            // 
            // checkBoxContractingSprings
            // 
            this.checkBoxContractingSprings.AutoSize = true;
            this.checkBoxContractingSprings.Enabled = false;
            this.checkBoxContractingSprings.Location = new System.Drawing.Point(5, 16);
            this.checkBoxContractingSprings.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxContractingSprings.Name = "checkBoxContractingSprings";
            this.checkBoxContractingSprings.Size = new System.Drawing.Size(75, 17);
            this.checkBoxContractingSprings.TabIndex = 0;
            this.checkBoxContractingSprings.Text = "Zugfedern";
            this.checkBoxContractingSprings.UseVisualStyleBackColor = true;
            this.checkBoxContractingSprings.CheckedChanged += new System.EventHandler(this.CheckBoxContractingSprings_CheckedChanged);
            // 
            // buttonStartRowwiseCalculation
            // 
            this.buttonStartRowwiseCalculation.Location = new System.Drawing.Point(144, 17);
            this.buttonStartRowwiseCalculation.Name = "buttonStartRowwiseCalculation";
            this.buttonStartRowwiseCalculation.Size = new System.Drawing.Size(73, 23);
            this.buttonStartRowwiseCalculation.TabIndex = 24;
            this.buttonStartRowwiseCalculation.Text = "Entspannen";
            this.buttonStartRowwiseCalculation.UseVisualStyleBackColor = true;
            this.buttonStartRowwiseCalculation.Click += new System.EventHandler(this.ButtonStartRowwiseCalculation_Click);
            // 
            // buttonStartCalculation
            // 
            this.buttonStartCalculation.Location = new System.Drawing.Point(141, 15);
            this.buttonStartCalculation.Name = "buttonStartCalculation";
            this.buttonStartCalculation.Size = new System.Drawing.Size(76, 23);
            this.buttonStartCalculation.TabIndex = 23;
            this.buttonStartCalculation.Text = "Rechnen";
            this.buttonStartCalculation.UseVisualStyleBackColor = true;
            this.buttonStartCalculation.Click += new System.EventHandler(this.ButtonStartCalculation_Click);
            // 
            // calculationTime
            // 
            this.calculationTime.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.calculationTime.Location = new System.Drawing.Point(70, 17);
            this.calculationTime.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.calculationTime.Name = "CalculationTime";
            this.calculationTime.Size = new System.Drawing.Size(50, 20);
            this.calculationTime.TabIndex = 21;
            this.calculationTime.ValueChanged += new System.EventHandler(this.CalculationTime_ValueChanged);
            // 
            // stepSize
            // 
            this.stepSize.DecimalPlaces = 1;
            this.stepSize.Enabled = false;
            this.stepSize.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.stepSize.Location = new System.Drawing.Point(83, 37);
            this.stepSize.Margin = new System.Windows.Forms.Padding(2);
            this.stepSize.Name = "StepSize";
            this.stepSize.Size = new System.Drawing.Size(90, 20);
            this.stepSize.TabIndex = 20;
            this.stepSize.ValueChanged += new System.EventHandler(this.StepSize_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 37);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "Schrittweite";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 18;
            this.label1.Text = "Torsionsfaktor";
            // 
            // torsionForceFactor
            // 
            this.torsionForceFactor.DecimalPlaces = 1;
            this.torsionForceFactor.Enabled = false;
            this.torsionForceFactor.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.torsionForceFactor.Location = new System.Drawing.Point(83, 14);
            this.torsionForceFactor.Margin = new System.Windows.Forms.Padding(2);
            this.torsionForceFactor.Name = "TorsionForceFactor";
            this.torsionForceFactor.Size = new System.Drawing.Size(90, 20);
            this.torsionForceFactor.TabIndex = 17;
            this.torsionForceFactor.ValueChanged += new System.EventHandler(this.TorsionForceFactor_ValueChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.torsionForceFactor);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.stepSize);
            this.groupBox3.Location = new System.Drawing.Point(182, 11);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox3.Size = new System.Drawing.Size(222, 65);
            this.groupBox3.TabIndex = 25;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Federparameter";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label3);
            this.groupBox4.Controls.Add(this.calculationTime);
            this.groupBox4.Controls.Add(this.buttonStartCalculation);
            this.groupBox4.Location = new System.Drawing.Point(182, 87);
            this.groupBox4.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox4.Size = new System.Drawing.Size(222, 56);
            this.groupBox4.TabIndex = 26;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Vorgegebene Rechenzeit";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 19);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 25;
            this.label3.Text = "Rechenzeit";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label4);
            this.groupBox5.Controls.Add(this.calculationPrecission);
            this.groupBox5.Controls.Add(this.buttonStartRowwiseCalculation);
            this.groupBox5.Location = new System.Drawing.Point(182, 153);
            this.groupBox5.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox5.Size = new System.Drawing.Size(222, 56);
            this.groupBox5.TabIndex = 27;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Vorgegebene Genauigkeit";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 19);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 13);
            this.label4.TabIndex = 25;
            this.label4.Text = "Genauigkeit";
            // 
            // calculationPrecission
            // 
            this.calculationPrecission.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.calculationPrecission.Location = new System.Drawing.Point(70, 18);
            this.calculationPrecission.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.calculationPrecission.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.calculationPrecission.Name = "CalculationPrecission";
            this.calculationPrecission.Size = new System.Drawing.Size(50, 20);
            this.calculationPrecission.TabIndex = 21;
            this.calculationPrecission.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.calculationPrecission.ValueChanged += new System.EventHandler(this.CalculationPrecission_ValueChanged);
            // 
            // DistortionOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(413, 217);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DistortionOptions";
            this.Text = "DistortionOptions";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calculationTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.torsionForceFactor)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calculationPrecission)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

    }

}
