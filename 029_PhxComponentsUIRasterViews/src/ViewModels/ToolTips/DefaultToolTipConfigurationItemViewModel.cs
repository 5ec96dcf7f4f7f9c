using System;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.Category;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;


namespace Phx.Components.UI.RasterViews.ViewModels.ToolTips
{
    /// <summary>
    /// Plain settable holder for a tool tip configuration entry; the needle tool tip builds one to
    /// add a knitting element row that isn't in the user's configuration.
    /// </summary>
    public class DefaultToolTipConfigurationItemViewModel : BindingBase,
        IToolTipConfigurationItemViewModel
    {
        #region public properties

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        public ToolTipConfigurationCategory Category { get; set; }

        /// <summary>
        /// Gets or sets the sort index.
        /// </summary>
        public ushort SortIndex { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public Enum Type { get; set; }

        /// <summary>
        /// Gets or sets the preview.
        /// </summary>
        public string Preview { get; set; }

        /// <summary>
        /// Gets or sets the category view model.
        /// </summary>
        public IToolTipConfigurationCategoryItemViewModel CategoryViewModel { get; set; }

        /// <summary>
        /// Gets or sets the type view model.
        /// </summary>
        public IToolTipRepositoryItem TypeViewModel { get; set; }
        #endregion
    }
}
