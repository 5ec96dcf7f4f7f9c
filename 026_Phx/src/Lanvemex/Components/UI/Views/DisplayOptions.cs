using System;
using System.Windows.Forms;

namespace Phx.Components.UI.Views
{
    /// <summary>
    /// The fabric view's display options: switches for the display parameters the view wraps
    /// (back side, yarn carrier colours, dropped stitches, grid). Written: declared nowhere; the
    /// view creates it with its display parameters and shows or hides it from its options button.
    /// </summary>
    public class DisplayOptions : Form
    {
        private FabricView mainWindow;
        private readonly CheckBox checkBoxInverted = new CheckBox { Text = "Back side", AutoSize = true };
        private readonly CheckBox checkBoxYcColors = new CheckBox { Text = "Yarn carrier colours", AutoSize = true };
        private readonly CheckBox checkBoxDroppedStitches = new CheckBox { Text = "Dropped stitches", AutoSize = true };
        private readonly CheckBox checkBoxGrid = new CheckBox { Text = "Grid", AutoSize = true };

        public DisplayOptions(FabricView mainWindow, GA_Processor.GA_DisplayParameters dispParams)
        {
            this.mainWindow = mainWindow;
            this.Text = "Display options";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { checkBoxInverted, checkBoxYcColors, checkBoxDroppedStitches, checkBoxGrid });
            this.Controls.Add(panel);

            checkBoxInverted.CheckedChanged += (s, e) => { if (this.mainWindow != null) this.mainWindow.ShowInverted = checkBoxInverted.Checked; };
            checkBoxYcColors.CheckedChanged += (s, e) => { if (this.mainWindow != null) this.mainWindow.ShowYcColors = checkBoxYcColors.Checked; };
            checkBoxDroppedStitches.CheckedChanged += (s, e) => { if (this.mainWindow != null) this.mainWindow.ShowDroppedStiches = checkBoxDroppedStitches.Checked; };
            checkBoxGrid.CheckedChanged += (s, e) => { if (this.mainWindow != null) this.mainWindow.ShowGrid = checkBoxGrid.Checked; };
        }

        /// <summary>
        /// The switches show the view's current state each time the form is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible && this.mainWindow != null)
            {
                checkBoxInverted.Checked = this.mainWindow.ShowInverted;
                checkBoxYcColors.Checked = this.mainWindow.ShowYcColors;
                checkBoxDroppedStitches.Checked = this.mainWindow.ShowDroppedStiches;
                checkBoxGrid.Checked = this.mainWindow.ShowGrid;
            }
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Closing only hides the form, so the view can show it again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
            base.OnFormClosing(e);
        }

        public void ClearReferences()
        {
            this.mainWindow = null;
        }
    }
}
