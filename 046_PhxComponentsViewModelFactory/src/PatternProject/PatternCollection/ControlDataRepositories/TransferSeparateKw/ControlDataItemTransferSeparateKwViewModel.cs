/*
 * Wraps one transfer-separate control data object as a selectable view-model item and derives its
 * display text and indicator appearance from the stored instruction. The constructor first fills
 * the translated DisplayText, then the indicator text, icons and color. Both helpers switch on the
 * same nullable instruction, read through ControlData. An item whose instruction is null therefore
 * looks up an empty translation key and gets no indicator values. The instruction setter writes
 * through to the control data and raises a change notification only when a non-null, different
 * value arrives.
 */
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw
{
    using TransferSeparateKw = Phx.Components.Data.PatternData.State.IControlDataEnums.TransferSeparateKw;

    /// <summary>
    /// Repraesentiert die CDs, die für den Durchzug getrennter Lagen zuständig sind.
    /// </summary>
    public class ControlDataItemTransferSeparateKwViewModel
        : ControlDataRepositoryItem<IControlDataTransferSeparateKwRw>, IControlDataItemTransferSeparateKwViewModel
    {

        /// <summary>
        /// Both initialisers are sealed overrides that read ControlData, so they run here, after
        /// the base constructor has been given controlData. The item's text and indicator are thus
        /// computed from the instruction it was built with.
        /// </summary>
        public ControlDataItemTransferSeparateKwViewModel(IControlDataTransferSeparateKwRw controlData) : base(controlData)
        {
            SetLanguageDependentProperties();
            SetFixedProperties();
        }


        #region IControlDataTransferSeparateKwViewModel Members

        /// <summary>
        /// Gets / sets the type of instruction contained in this ControlData.
        /// </summary>
        public TransferSeparateKw? TransferSeparateKwInstruction
        {
            get { return ControlData.TransferSeparateKwInstruction; }
            // A null assignment is ignored and leaves the stored instruction as it was. An equal
            // value causes neither a write nor a notification. The setter only stores and
            // notifies; it does not call the text or indicator helpers.
            set
            {
                if (value.HasValue)
                {
                    if (ControlData.TransferSeparateKwInstruction != value)
                    {
                        ControlData.SetTransferSeparateKwInstruction(value.Value);
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        #endregion
     
        #region INonNullControlDataItem Members

        /// <summary>
        /// Sets the CD specific language dependent property values for initialization, but also for language change. 
        /// </summary>
        protected sealed override void SetLanguageDependentProperties()
        {
            // The key stays empty when the instruction is null or matches none of the three cases,
            // and that empty key is still passed to the lookup below.
            var key = string.Empty;
            if (TransferSeparateKwInstruction.HasValue)
            {
                switch (TransferSeparateKwInstruction.Value)
                {
                    case TransferSeparateKw.Off:
                        key = "Off_CDMultiTransfer";
                        break;
                    case TransferSeparateKw.LayerOpen:
                        key = "SymbolView_MenuItem_CdTransferSeparateKwLayerOpen";
                        break;
                    case TransferSeparateKw.LayerCovered:
                        key = "SymbolView_MenuItem_CdTransferSeparateKwLayerCovered";
                        break;
                }
            }

            DisplayText = Translation[key].ToString();
        }

        /// <summary>
        /// Sets the CD specific property values which are invariable over time, but change on language change. 
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
            // Off shows the text "0" in black with no icon. The two layer modes show an icon whose
            // white variant is the same resource name with "_White" appended, plus a fixed RGB
            // color. Nothing at all is set for a null instruction.
            if (TransferSeparateKwInstruction != null)
                switch (TransferSeparateKwInstruction.Value)
                {
                    case TransferSeparateKw.Off:
                        IndicatorText = "0";
                        IndicatorColor = Colors.Black;
                        break;
                    case TransferSeparateKw.LayerOpen:
                        IndicatorIconResource = "TransferSurroundSeparateLayersCd16";
                        IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                        IndicatorColor = Color.FromRgb(244, 254, 12);
                        break;
                    case TransferSeparateKw.LayerCovered:
                        IndicatorIconResource = "TransferSurroundCollectLayerCd16";
                        IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                        IndicatorColor = Color.FromRgb(255, 163, 31);
                        break;

                }
        }

        #endregion
    }
} 
