using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.Business;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    /// <summary>
    /// Base for every part of a single shape: holds the owning shape, the selection state and
    /// lazily built ribbon command sets.
    /// </summary>
    public abstract class SingleShapePartViewModel : IActionRibbonCommands, ISelectable
    {
        #region Fields
        /// <summary>
        /// defines the _actionCommandsForGrading field
        /// </summary>
        private IReadOnlyCollection<ActionRibbonCommand> actionCommandsForGrading;
        /// <summary>
        /// defines the _actionCommandsForLineShape field
        /// </summary>
        private IReadOnlyCollection<ActionRibbonCommand> actionCommandsForLineShape;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleShapePartViewModel"/> class.
        /// </summary>
        protected SingleShapePartViewModel(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            GksSingleShapeViewModel = gksSingleShapeViewModel;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The Gks single shape view model.
        /// </summary>
        internal GksSingleShapeViewModel GksSingleShapeViewModel { get; }

        /// <summary>
        /// Gets the shaping base.
        /// </summary>
        internal IShapingBase ShapingBase => GksSingleShapeViewModel?.GksViewViewModelBase.ShapingBusiness;

        /// <summary>
        /// Gets the shaping grading.
        /// </summary>
        internal IShapingGrading ShapingGrading => GksSingleShapeViewModel?.GksViewViewModelBase.ShapingGrading;

        /// <summary>
        /// Gets the shape marks action ribbon commands.
        /// </summary>
        public IReadOnlyCollection<ActionRibbonCommand> ActionRibbonCommands_NLS
        {
            get
            {
                // An empty cached list counts as not built, so the factory is called again on
                // every read until it returns commands.
                if (actionCommandsForLineShape != null && actionCommandsForLineShape.Any())
                {
                    return actionCommandsForLineShape;
                }

                var actionCommands = CreateActionCommands_NLS();

                // A null from the factory keeps the previous field, which is null here, so callers
                // must accept a null result.
                if (actionCommands is not null)
                {
                    // Copied to a list so the factory's sequence is enumerated only once.
                    this.actionCommandsForLineShape = actionCommands.ToList();
                }
                return this.actionCommandsForLineShape;
            }
        }

        /// <summary>
        /// Gets the shape marks action ribbon commands.
        /// </summary>
        public IReadOnlyCollection<ActionRibbonCommand> ActionRibbonCommands_GKS
        {
            get
            {
                // Same caching rule as the NLS commands: empty or null means the factory runs
                // again.
                if (actionCommandsForGrading != null && actionCommandsForGrading.Any())
                {
                    return actionCommandsForGrading;
                }

                var actionCommands = CreateActionCommands_GKS();

                if (actionCommands is not null)
                {
                    this.actionCommandsForGrading = actionCommands.ToList();
                }
                return this.actionCommandsForGrading;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        [Browsable(false)]
        public bool IsSelected { get; set; }
        #endregion
        #region Methods

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public virtual void Cleanup()
        {
            // Clearing both caches makes the next read rebuild the commands.
            actionCommandsForGrading = null;
            actionCommandsForLineShape = null;
        }

        /// <summary>
        /// Returning null means this part offers no commands; derived parts override this.
        /// </summary>
        protected virtual IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
        {
            return null;
        }

        protected virtual IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
        {
            return null;
        }
        #endregion
    }
}
