/*
 * Wraps one front or one rear warp cam element control-data record as a list item view model. Each
 * constructor reads the record's instruction once to fill the translated display text and a short
 * indicator label with its colour. The Instruction setter writes a new value straight into the
 * record and raises a change notification. The front and rear classes behave the same way and
 * differ only in the letter of the indicator label.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement
{
    /// <summary>
    /// Item view model for a front record; the record passed to the base constructor is read back
    /// as ControlData, and Translation, DisplayText, IndicatorText and IndicatorColor come from the
    /// base class.
    /// </summary>
    public class ControlDataItemWarpCamElementFrontViewModel : ControlDataRepositoryItem<IControlDataWarpCamElementFrontRw>, IControlDataItemWarpCamElementFrontViewModel
    {
        public ControlDataItemWarpCamElementFrontViewModel(IControlDataWarpCamElementFrontRw controlData) : base(controlData)
        {
            // Both setters run after base construction so ControlData is available; each reads
            // Instruction, which reads the record.
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        public WarpCamElementInstruction? Instruction
        {
            get => ControlData.Instruction;
            set
            {
                // Null is ignored, and writing the value already stored does nothing, so no
                // notification fires; e.g. setting On while the record holds On leaves everything
                // unchanged.
                if (value is not null && ControlData.Instruction != value)
                {
                    // The cast unwraps the nullable, which the null check above makes valid.
                    ControlData.SetInstruction((WarpCamElementInstruction)value!);
                    OnAutoPropertyChanged();
                }
            }
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            // When Instruction is null or any value other than Off or On, no case matches and the
            // key passed to Translation stays empty.
            string displayTextKey = string.Empty;

            switch (Instruction)
            {
                case WarpCamElementInstruction.Off:
                    displayTextKey = "SymbolView_MenuItem_ControlDataWarpCamElementInstructionOff";
                    break;
                case WarpCamElementInstruction.On:
                    displayTextKey = "SymbolView_MenuItem_ControlDataWarpCamElementInstructionOn";
                    break;
            }

            DisplayText = Translation[displayTextKey].ToString();
        }

        protected sealed override void SetFixedProperties()
        {
            // Off gives "F0" in light red and On gives "F1" in light green; for any other value,
            // including null, the indicator properties keep whatever they held.
            switch (Instruction)
            {
                case WarpCamElementInstruction.Off:
                    IndicatorText = "F0";
                    IndicatorColor = Color.FromRgb(250, 150, 150);
                    break;
                case WarpCamElementInstruction.On:
                    IndicatorText = "F1";
                    IndicatorColor = Color.FromRgb(150, 250, 150);
                    break;
            }
        }
    }

    /// <summary>
    /// Same as the front item, except that its indicator label starts with R instead of F.
    /// </summary>
    public class ControlDataItemWarpCamElementRearViewModel : ControlDataRepositoryItem<IControlDataWarpCamElementRearRw>, IControlDataItemWarpCamElementRearViewModel
    {
        public ControlDataItemWarpCamElementRearViewModel(IControlDataWarpCamElementRearRw controlData) : base(controlData)
        {
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        public WarpCamElementInstruction? Instruction
        {
            get => ControlData.Instruction;
            set
            {
                if (value is not null && ControlData.Instruction != value)
                {
                    ControlData.SetInstruction((WarpCamElementInstruction)value!);
                    OnAutoPropertyChanged();
                }
            }
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            string displayTextKey = string.Empty;

            switch (Instruction)
            {
                case WarpCamElementInstruction.Off:
                    displayTextKey = "SymbolView_MenuItem_ControlDataWarpCamElementInstructionOff";
                    break;
                case WarpCamElementInstruction.On:
                    displayTextKey = "SymbolView_MenuItem_ControlDataWarpCamElementInstructionOn";
                    break;
            }

            DisplayText = Translation[displayTextKey].ToString();
        }

        protected sealed override void SetFixedProperties()
        {
            switch (Instruction)
            {
                case WarpCamElementInstruction.Off:
                    IndicatorText = "R0";
                    IndicatorColor = Color.FromRgb(250, 150, 150);
                    break;
                case WarpCamElementInstruction.On:
                    IndicatorText = "R1";
                    IndicatorColor = Color.FromRgb(150, 250, 150);
                    break;
            }
        }
    }
}
