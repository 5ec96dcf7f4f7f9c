/*
 * Builds the list of category item view models, one per ToolTipConfigurationCategory value, in
 * ascending order of their underlying values as Enum.GetValues returns them.
 */
using System;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.Category
{
    public class ToolTipConfigurationCategoryViewModel : StaticRepository<IToolTipConfigurationCategoryItemViewModel, ToolTipConfigurationCategory>, IToolTipConfigurationCategoryViewModel
    {
        #region Constructor
        public ToolTipConfigurationCategoryViewModel()
        {
            // The collection must exist before the loop adds to it.
            InternalItems = new AsyncObservableCollection<IToolTipConfigurationCategoryItemViewModel>();

            foreach (ToolTipConfigurationCategory entry in Enum.GetValues(typeof(ToolTipConfigurationCategory)))
            {
                InternalItems.Add(CreateNewItem(entry));
            }
        }
        #endregion Constructor

        #region Overrides
        /// <summary>
        /// Factory that the constructor calls once for each enum value; each item sets its own text
        /// and icons when it is constructed.
        /// </summary>
        internal sealed override IToolTipConfigurationCategoryItemViewModel CreateNewItem(ToolTipConfigurationCategory value)
        {
            return new ToolTipConfigurationCategoryItemViewModel(value);
        }

        protected override void SetBaseInformation()
        {
        }
        #endregion Overrides
    }
}
