/*
 * Keeps three mutually exclusive flags in step with the global insert needle bed type (front and
 * rear, front only, rear only) and exposes one ribbon command per type that writes the choice to
 * IGlobalStatus. The constructor subscribes to CurrentInsertNeedleBedTypeChanged, builds the
 * commands, then runs the handler once with the current type so bound toggles start in the right
 * state. Flags change only through that handler, never directly from a command. Cleanup detaches
 * the handler from the global status.
 */
using System;
using System.Linq.Expressions;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls
{
    public class DrawingNeedleBedControlViewModel : BindingBase, ICleanup
    {
        #region Fields

        private readonly IGlobalStatus globalStatus;

        #endregion

        #region Constructors

        public DrawingNeedleBedControlViewModel()
        {
            this.globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            this.globalStatus.CurrentInsertNeedleBedTypeChanged += this.OnCurrentInsertNeedleBedTypeChanged;

            // The three commands share one tooltip header key and set only tooltip and icon keys,
            // using the same key for the small and large images.
            this.InsertFrontAndRearCommand = new ActionRibbonCommand(this.OnInsertFrontAndRearCommandExecute)
            {
                ScreenTipDescriptionTranslationKey = "DrawingNeedleBedControl_Tooltip_InsertFrontAndRearNeedleBed",
                ScreenTipHeaderTranslationKey = "DrawingNeedleBedControl_TooltipHeader_NeedleBed",

                ImageSourceSmallKey = "FillNeedleBedBothColored216",
                ImageSourceLargeKey = "FillNeedleBedBothColored216"
            };

            this.InsertFrontCommand = new ActionRibbonCommand(this.OnInsertFrontCommandExecute)
            {
                ScreenTipDescriptionTranslationKey = "DrawingNeedleBedControl_Tooltip_InsertFrontNeedleBed",
                ScreenTipHeaderTranslationKey = "DrawingNeedleBedControl_TooltipHeader_NeedleBed",

                ImageSourceSmallKey = "FillNeedleBedFrontColored216",
                ImageSourceLargeKey = "FillNeedleBedFrontColored216"
            };

            this.InsertRearCommand = new ActionRibbonCommand(this.OnInsertRearCommandExecute)
            {
                ScreenTipDescriptionTranslationKey = "DrawingNeedleBedControl_Tooltip_InsertRearNeedleBed",
                ScreenTipHeaderTranslationKey = "DrawingNeedleBedControl_TooltipHeader_NeedleBed",

                ImageSourceSmallKey = "FillNeedleBedRearColored216",
                ImageSourceLargeKey = "FillNeedleBedRearColored216"
            };

            // This runs after the subscription, so a change raised later is still caught, while
            // the direct call covers the value already current at construction.
            this.OnCurrentInsertNeedleBedTypeChanged(this, new(this.globalStatus.CurrentInsertNeedleBedType));
        }

        #endregion

        #region Properties

        public ActionRibbonCommand InsertFrontAndRearCommand { get; }

        public ActionRibbonCommand InsertFrontCommand { get; }

        public ActionRibbonCommand InsertRearCommand { get; }

        /// <summary>
        /// The backing field sits beside its property; the setter notifies only on an actual
        /// change, as do IsFrontAndRear and IsRear.
        /// </summary>
        private bool isFront;
        public bool IsFront
        {
            get { return this.isFront; }
            set
            {
                if (this.IsFront != value)
                {
                    this.isFront = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        private bool isFrontAndRear;
        public bool IsFrontAndRear
        {
            get { return this.isFrontAndRear; }
            set
            {
                if (this.IsFrontAndRear != value)
                {
                    this.isFrontAndRear = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        private bool isRear;
        public bool IsRear
        {
            get { return this.isRear; }
            set
            {
                if (this.IsRear != value)
                {
                    this.isRear = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region ICleanup Members

        public void Cleanup()
        {
            // Removes the event handler so the global status no longer holds this view model or
            // drives its flags after cleanup.
            this.globalStatus.CurrentInsertNeedleBedTypeChanged -= this.OnCurrentInsertNeedleBedTypeChanged;
        }

        #endregion

        /// <summary>
        /// Signals that Translation changed so bindings pick up texts in the new language.
        /// </summary>
        public void ChangeLanguage()
        {
            base.OnPropertyChanged(() => Translation);
        }

        private void OnCurrentInsertNeedleBedTypeChanged(object sender, System.EventArgs<InsertNeedleBedType> e)
        {
            // Clearing first guarantees at most one flag is true. For example, switching from
            // OnlyFront to OnlyRear sets IsFront false and then IsRear true; an unlisted enum
            // value leaves all three false.
            this.IsFrontAndRear = false;
            this.IsFront = false;
            this.IsRear = false;

            switch (e.Argument)
            {
                case InsertNeedleBedType.FrontAndRear:
                    this.IsFrontAndRear = true;
                    break;
                case InsertNeedleBedType.OnlyFront:
                    this.IsFront = true;
                    break;
                case InsertNeedleBedType.OnlyRear:
                    this.IsRear = true;
                    break;
            }
        }

        /// <summary>
        /// Each command handler only sets the global type; the flags update through
        /// OnCurrentInsertNeedleBedTypeChanged.
        /// </summary>
        private void OnInsertFrontAndRearCommandExecute()
        {
            this.globalStatus.CurrentInsertNeedleBedType = InsertNeedleBedType.FrontAndRear;
        }

        private void OnInsertFrontCommandExecute()
        {
            this.globalStatus.CurrentInsertNeedleBedType = InsertNeedleBedType.OnlyFront;
        }

        private void OnInsertRearCommandExecute()
        {
            this.globalStatus.CurrentInsertNeedleBedType = InsertNeedleBedType.OnlyRear;
        }
    }
}
