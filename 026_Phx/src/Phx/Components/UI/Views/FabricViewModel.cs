/*
 * Holds the bindable settings and commands for a FabricView and passes most of them straight
 * through to that view. ShowDroppedStiches, ShowYcColors, ShowGrid and ZoomLevel read and write
 * the view directly, while ShowInverted and YarnWidth keep a local copy and push it to the view
 * when the value changes. Assigning State creates a FabricViewChangeEventSink for the new state,
 * and GetAndClearUpdateRange later reads the changed row range from that sink. CrossHairVisibility
 * and CurrentCursor depend on each other, so a change to the cross hair visibility raises
 * notifications for both.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Technics;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;

namespace Phx.Components.UI.Views
{
    /// <summary>
    /// FabricView-VM
    /// </summary>
    [HelpTopic(HelpTopicId.FabricView)]
    public class FabricViewModel : ViewModelBase
    {
        public delegate void StateDataChangedHandler(object sender, StateDataChangedMessage e);

        #region Members

        private Thickness crossHairX;
        private Thickness crossHairY;
        private Visibility crossHairVisibility = Visibility.Hidden;
        private Brush crossHairColor = Brushes.Red;
        /// <summary>
        /// These are public fields, not properties, so writing them raises no change notification.
        /// </summary>
        public float CrossHairXWorldCoordinates;
        public float CrossHairYWorldCoordinates;
        /// <summary>
        /// This flag defaults to true and is read by the getters of CrossHairVisibility and
        /// CurrentCursor.
        /// </summary>
        private bool isCrossHairCursor = true;
        private Cursor currentCursor = Cursors.Arrow;
        private bool showInverted;
        /// <summary>
        /// This class writes to the view's displayParams.LineWidth only when YarnWidth changes, so
        /// it never pushes this initial 0.1 itself.
        /// </summary>
        private float yarnWidth = 0.1f;
        private ISinglePatternStateDataBase state;
        private readonly FabricView view;
        private FabricViewChangeEventSink changeSink;

        #endregion

        
        /// <summary>
        /// C'Tor
        /// </summary>
        public FabricViewModel(FabricView fabricView)
        {
            // The view is stored first because both commands and most properties call into it.
            view = fabricView;
            CalculateDistortionsCommand = new ActionCommand(OnCalculateDistortionsCommandExecute);
            ShowOptionsCommand = new ActionCommand(OnShowOptions);

            // The tooltip is the translated text followed by the hotkey text in parentheses;
            // OnLanguageChanged rebuilds it the same way.
            var showRearHK = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.FabricShowRear, typeof(IHotkeyConfigurationFabricView));
            ShowRearToolTip = Translation["FabricView_Option_Show_Rear"] + " (" + showRearHK.TranslatedText + ")";
        }

        /// <summary>
        /// The Calc Distortions command.
        /// </summary>
        public ActionCommand CalculateDistortionsCommand { get; }

        /// <summary>
        /// The Show Options command.
        /// </summary>
        public ActionCommand ShowOptionsCommand { get; }

    
        /// <summary>
        /// This auto-property raises no change notification when it is set.
        /// </summary>
        public MouseOverStateDataViewModel MouseOverStateDataViewModel { get; set; }

        #region Overrides

        /// <summary>
        /// Refresh view when language is changed.
        /// </summary>
        public override void OnLanguageChanged()
        {
            Hotkey showRearHK = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.FabricShowRear, typeof(IHotkeyConfigurationFabricView));
            ShowRearToolTip = Translation["FabricView_Option_Show_Rear"] + " (" + showRearHK.TranslatedText + ")";
            // ShowRearToolTip is a plain auto-property, so the binding only refreshes because of
            // this explicit notification.
            OnPropertyChanged(() => ShowRearToolTip);

            base.OnLanguageChanged();
        }
        #endregion

        /// <summary>
        /// The state to show.
        /// </summary>
        public ISinglePatternStateDataBase State
        {
            set
            {
                // This is a reference comparison, so assigning the same state again keeps the
                // existing sink and the row range it has collected.
                if(state != value)
                {
                    state = value;
                    if (changeSink != null)
                    {
                        // The old sink is cleaned up and dropped before a sink for the new state
                        // is created, so only one sink exists at a time.
                        changeSink.Cleanup();
                        changeSink = null;
                    }
                    changeSink = new FabricViewChangeEventSink(state, this);
                }
            }

            get
            {
                return state;
            }
        }
        
        /// <summary>
        /// Gets the range of changed rows and resets it.
        /// </summary>
        /// <param name="minChangedRow">Int32 output.</param>
        /// <param name="maxChangedRow">Int32 output.</param>
        /// <param name="doGlobalUpdate">bool output.</param>
        public void GetAndClearUpdateRange(out int minChangedRow, out int maxChangedRow, out bool doGlobalUpdate)
        {
            // This may only be called while a sink exists, because changeSink is null before the
            // first State assignment and after ReleaseChangeSink.
            changeSink.GetAndClearUpdateRange(out minChangedRow, out maxChangedRow, out doGlobalUpdate);
        }

        /// <summary>
        /// Releases the change sink of the shown state.
        /// </summary>
        public void ReleaseChangeSink()
        {
            // After a release, assigning the same state object again does not create a new sink,
            // because the State setter only acts when the value differs.
            if (changeSink != null)
            {
                changeSink.Cleanup();
                changeSink = null;
            }
        }

        /// <summary>
        /// The cross hair thickness.
        /// </summary>
        public Thickness CrossHairX
        {
            get
            {
                return crossHairX;
            }
            set
            {
                crossHairX = value;
            }
        }

        /// <summary>
        /// The cross hair thickness.
        /// </summary>
        public Thickness CrossHairY
        {
            get
            {
                return crossHairY;
            }
            set
            {
                crossHairY = value;
            }
        }

        /// <summary>
        /// The color of the cross hair.
        /// </summary>
        public Brush CrossHairColor
        {
            get
            {
                return crossHairColor;
            }
            set
            {
                // No change notification is raised here, so a bound brush does not update until
                // something else refreshes it.
                if (crossHairColor != value)
                {
                    crossHairColor = value;
                }
            }
        }

        /// <summary>
        /// Shows cross hair when mouse cursor is within the view.
        /// </summary>
        public Visibility CrossHairVisibility
        {
            get
            {
                // When the cross hair cursor is off, this reports Hidden whatever was stored, but
                // the setter still records the stored value.
                if (!isCrossHairCursor)
                {
                    return Visibility.Hidden;
                }
                return crossHairVisibility;
            }
            set
            {
                if (crossHairVisibility != value)
                {
                    crossHairVisibility = value;
                    OnPropertyChanged(() => CrossHairVisibility);
                    // CurrentCursor is raised as well because its getter depends on
                    // crossHairVisibility.
                    OnPropertyChanged(() => CurrentCursor);
                }
            }
        }

        /// <summary>
        /// Flag to get information if the CrossHair cursor is used.
        /// </summary>
        public bool IsCrossHairCursor
        {
            get
            {
                return isCrossHairCursor;
            }
            set
            {
                // No notifications are raised here, so bindings to CrossHairVisibility and
                // CurrentCursor do not refresh until one of those properties raises its own
                // notification.
                isCrossHairCursor = value;
            }
        }

        /// <summary>
        /// The current mouse cursor.
        /// </summary>
        public Cursor CurrentCursor
        {
            get
            {
                var cur = currentCursor;
                // For example, with the cross hair cursor on, the cross hair Visible and the
                // stored cursor Arrow, None is returned so only the cross hair shows; any cursor
                // other than Arrow is returned unchanged.
                if (isCrossHairCursor && crossHairVisibility == Visibility.Visible)
                {
                    cur = cur == Cursors.Arrow ? Cursors.None : cur;
                }
                return cur;
            }
            set
            {
                if (currentCursor != value)
                {
                    currentCursor = value;
                    OnPropertyChanged(() => CurrentCursor);
                }
            }
        }

        /// <summary>
        /// Should show the reverse side?
        /// </summary>
        public bool ShowInverted
        {
            get
            {
                return showInverted;
            }
            set
            {
                if (ShowInverted != value)
                {
                    showInverted = value;
                    // The view is updated before the notification, so bound controls never see a
                    // value the view does not yet have.
                    this.view.ShowInverted = this.showInverted;
                    OnAutoPropertyChanged();
                }
            }
        }


        /// <summary>
        /// ToolTip for the show rear option
        /// </summary>
        public string ShowRearToolTip { get; set; }
        
        /// <summary>
        /// Show dropped stiches?
        /// </summary>
        public bool ShowDroppedStiches
        {
            get
            {
                // There is no local field; the view holds the only copy of this flag, as it does
                // for ShowYcColors and ShowGrid.
                return this.view.ShowDroppedStiches;
            }
            set
            {
                if (this.view.ShowDroppedStiches != value)
                {
                    this.view.ShowDroppedStiches = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Show yarn and needle colors?
        /// </summary>
        public bool ShowYcColors
        {
            get
            {
                return this.view.ShowYcColors;
            }
            set
            {
                if (this.view.ShowYcColors != value)
                {
                    this.view.ShowYcColors = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Show stitch grid?
        /// </summary>
        public bool ShowGrid
        {
            get
            {
                return this.view.ShowGrid;
            }
            set
            {
                if (this.view.ShowGrid != value)
                {
                    this.view.ShowGrid = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Can yarn and needle colors be shown?
        /// </summary>
        public bool ShowYcColorsEnabled
        {
            get 
            {
                // This is true only when the current state is an ITechnicStateData; the setter
                // ignores assigned values, and changing State raises no notification for this
                // property.
                return state is ITechnicStateData;
            }
            set 
            {
            }
        }


        private void OnCalculateDistortionsCommandExecute()
        {
            // The same command both starts and aborts the calculation, depending on the view's
            // current state.
            this.view.StartOrAbortCalculation();
        }

        /// <summary>
        /// Show the options.
        /// </summary>
        private void OnShowOptions()
        {
            // The view's click handler is called with a null sender and null event arguments.
            this.view.ButtonOptions_Click(null, null);
        }

        /// <summary>
        /// Width of the yarn.
        /// </summary>
        public float YarnWidth
        {
            get
            {
                return yarnWidth;
            }
            set
            {
                // The float comparison is exact, so any different value counts as a change.
                if (!YarnWidth.Equals(value))
                {
                    this.yarnWidth = value;
                    // The new width is written to the view's display parameters first, and then
                    // ParametersChanged(true) is called so the view picks it up.
                    this.view.displayParams.LineWidth = value;
                    this.view.ParametersChanged(true);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The minimum value for the zoom level.
        /// </summary>
        public int MinZoomLevel
        {
            get
            {
                // The zoom limits come from static members of FabricView, not from the view
                // instance.
                return FabricView.MinZoomLevel;
            }
        }

        /// <summary>
        /// The maximum value for the zoom level.
        /// </summary>
        public int MaxZoomLevel
        {
            get
            {
                return FabricView.MaxZoomLevel;
            }
        }

        /// <summary>
        /// Notify the ViewModel about changes in the FabricView.
        /// </summary>
        public void ZoomChanged()
        {
            // ZoomLevel has no backing field, so this method is the only place in this class that
            // raises its notification after the view's zoom changes.
            OnPropertyChanged(() => ZoomLevel);
        }

        /// <summary>
        /// The zoom level of the FabricView.
        /// </summary>
        public float ZoomLevel
        {
            get
            {
                return this.view.GetZoomLevel();
            }
            set
            {
                // No notification is raised here; bound controls refresh only when ZoomChanged is
                // called.
                this.view.SetZoomLevel(value);
            }
        }
    }
}
