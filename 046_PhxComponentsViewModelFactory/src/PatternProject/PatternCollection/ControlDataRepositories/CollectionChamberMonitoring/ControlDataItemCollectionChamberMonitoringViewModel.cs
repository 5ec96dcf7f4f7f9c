/*
 * Wraps one chamber-monitoring control-data object for display. The constructor derives a
 * translated menu text, a short indicator code and a colour from the stored instruction. The
 * CollectionChamberMonitoringInstruction property reads and writes that instruction on the wrapped
 * object. The texts and colour are set once, at construction, and the property setter raises a
 * change notification for the instruction only, without recomputing them.
 */
using System.Windows.Media;

using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring
{
    using Phx.Components.Data.PatternData.State;

    public class ControlDataItemCollectionChamberMonitoringViewModel : ControlDataRepositoryItem<IControlDataCollectionChamberMonitoringRw>, IControlDataItemCollectionChamberMonitoringViewModel
    {
        #region Ctor

        public ControlDataItemCollectionChamberMonitoringViewModel( IControlDataCollectionChamberMonitoringRw controlData ) : base( controlData )
        {
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Private Methods

        protected sealed override void SetLanguageDependentProperties()
        {
            // Only the four known instructions map to a key. Any other value leaves the key empty
            // when the Translation lookup runs.
            var translationKey = string.Empty;

            switch( ControlData.CollectionChamberMonitoringInstruction )
            {
                case  CollectionChamberMonitoring.Off:
                    translationKey = "SymbolView_MenuItem_CdCollectionChamberMonitoringOff";
                    break;
                case CollectionChamberMonitoring.On:
                    translationKey = "SymbolView_MenuItem_CdCollectionChamberMonitoringOn";
                    break;
                case CollectionChamberMonitoring.BMSOff:
                    // The BMS instructions use translation keys ending in LwOff and LwOn rather
                    // than BMS.
                    translationKey = "SymbolView_MenuItem_CdCollectionChamberMonitoringLwOff";
                    break;
                case CollectionChamberMonitoring.BMSOn:
                    translationKey = "SymbolView_MenuItem_CdCollectionChamberMonitoringLwOn";
                    break;
            }

            DisplayText = Translation[translationKey].ToString();
        }

        protected sealed override void SetFixedProperties()
        {
            // Each instruction gets a fixed code and a fully opaque colour (alpha 255). The On
            // pair has its green channel above red and the Off pair the reverse: On is R152 G244
            // B152 and Off is R244 G152 B152. Any other value shows "-" on white.
            switch( ControlData.CollectionChamberMonitoringInstruction )
            {
                case CollectionChamberMonitoring.On:
                    IndicatorText = "LK1";
                    IndicatorColor = Color.FromArgb( 255, 152, 244, 152 );
                    break;
                case CollectionChamberMonitoring.Off:
                    IndicatorText = "LK0";
                    IndicatorColor = Color.FromArgb( 255, 244, 152, 152 );
                    break;
                case CollectionChamberMonitoring.BMSOn:
                    IndicatorText = "LW1";
                    IndicatorColor = Color.FromArgb( 255, 217, 249, 212 );
                    break;
                case CollectionChamberMonitoring.BMSOff:
                    IndicatorText = "LW0";
                    IndicatorColor = Color.FromArgb( 255, 249, 214, 212 );
                    break;
                default:
                    IndicatorText = "-";
                    IndicatorColor = Colors.White;
                    break;
            }
        }

        #endregion

        #region Properties

        public CollectionChamberMonitoring? CollectionChamberMonitoringInstruction
        {
            get => ControlData.CollectionChamberMonitoringInstruction;
            set
            {
                // A null value is ignored, and so is a value equal to the current one, so a no-op
                // raises no notification. For example, setting On when the instruction is already
                // On changes nothing and notifies nobody.
                if( value.HasValue && ControlData.CollectionChamberMonitoringInstruction != value )
                {
                    ControlData.SetCollectionChamberMonitoringInstruction( value.Value );
                    OnAutoPropertyChanged( nameof( CollectionChamberMonitoringInstruction ) );
                }
            }
        }

        #endregion
    }
}
