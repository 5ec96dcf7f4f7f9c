/*
 * Options dialog that edits the line width in a shared GA_DisplayParameters object and tells the
 * owning FabricView to redisplay or to start or abort the distortion calculation. Two flags keep
 * programmatic control changes from echoing back: updateActive while values are loaded into the
 * controls, updatingCheckBox while the checkbox mirrors the calculation state. Closing the form
 * notifies the owner.
 */
using Phx.Components.UI.Views.GA_Processor;
using Phx.Translation;
using System;
using System.Windows.Forms;

namespace Phx.Components.UI.Views
{
    public partial class OptionsForm : Form
    {

        private GA_DisplayParameters dispParams;
        private FabricView mainWindow;
        private bool updateActive;
        private bool updatingCheckBox;

        public OptionsForm(FabricView mainWindow, GA_DisplayParameters dispParams)
        {
            this.dispParams = dispParams;
            this.mainWindow = mainWindow;
            InitializeComponent();
            labelCalculateDistortions.Text = TranslationManager.Translation["CalculatingRackedDistortionMessage"].ToString();
            labelYarnThickness.Text = TranslationManager.Translation["YarnThicknessFabricDialogTextbox"].ToString();
            this.Text = TranslationManager.Translation["OptionCalcFabricDialogTitle"].ToString();
            UpdateDialogData();
        }

        public void ClearReferences()
        {
            // After this, the event handlers that dereference mainWindow throw if raised.
            dispParams = null;
            mainWindow = null;
        }

        public void UpdateDialogData()
        {
            // While set, the ValueChanged handler raised by the assignment below skips writing
            // back, though it still asks the owner to redisplay.
            updateActive = true;
            // Loads the stored width over the designer default; dispParams must be non-null and
            // LineWidth within the control's 0.02 to 0.15 range, or setting Value throws.
            numericUpDownYarnWidth.Value = (decimal)dispParams.LineWidth;

            updateActive = false;
        }

        public void GetDialogData()
        {
            if (updateActive)
            { return; }
            dispParams.LineWidth = (float)(float)numericUpDownYarnWidth.Value;
        }

        public void SetCalculationRunning(bool calculationIsRuning)
        {
            // Suppresses the CheckedChanged handler so mirroring the state does not start or abort
            // the calculation again; only user clicks do.
            updatingCheckBox = true;
            if (calculationIsRuning)
            {
                if (!checkBoxCalculateDistortions.Checked)
                { checkBoxCalculateDistortions.Checked = true; }
            }
            else
            {
                if (checkBoxCalculateDistortions.Checked)
                { checkBoxCalculateDistortions.Checked = false; }
            }
            updatingCheckBox = false;
        }

        private void NumericUpDownYarnWidth_ValueChanged(object sender, EventArgs e)
        {
            GetDialogData();
            mainWindow.ParametersChangedNeedingRedisplay();
        }

        private void ButtonStartCalculation_Click(object sender, EventArgs e)
        {
            mainWindow.StartOrAbortCalculation();
        }

        private void CalculationTime_ValueChanged(object sender, EventArgs e)
        {
            GetDialogData();
        }

        private void OptionsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            mainWindow.OptionsFormClosed();
        }

        private void NumericUpDownTangentScale_ValueChanged(object sender, EventArgs e)
        {
            GetDialogData();
            mainWindow.ParametersChangedNeedingRedisplay();
        }

        private void CheckBoxCalculateDistortions_CheckedChanged(object sender, EventArgs e)
        {
            if (!updatingCheckBox)
            { mainWindow.StartOrAbortCalculation(); }
        }

    }
}
