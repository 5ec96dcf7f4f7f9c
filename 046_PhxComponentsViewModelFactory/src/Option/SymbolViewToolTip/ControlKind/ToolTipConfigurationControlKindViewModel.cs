/*
 * Builds the list of control kind item view models, one per ToolTipConfigurationControlKind value,
 * in ascending order of the underlying enum values. Each item fills its own texts and icons when
 * it is created.
 */
using System;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.ControlKind
{
    public class ToolTipConfigurationControlKindViewModel : StaticRepository<IToolTipConfigurationControlKindItemViewModel, ToolTipConfigurationControlKind>, IToolTipConfigurationControlKindViewModel
    {
        #region Constructor
        public ToolTipConfigurationControlKindViewModel()
        {
            // Must be assigned before the loop adds items to it.
            InternalItems = new AsyncObservableCollection<IToolTipConfigurationControlKindItemViewModel>();

            foreach (ToolTipConfigurationControlKind entry in Enum.GetValues(typeof(ToolTipConfigurationControlKind)))
            {                
                InternalItems.Add(CreateNewItem(entry));
            }
        }
        #endregion Constructor

        #region Overrides
        /// <summary>
        /// Called once per enum value by the constructor; each call returns a fresh item for that
        /// value.
        /// </summary>
        internal sealed override IToolTipConfigurationControlKindItemViewModel CreateNewItem(ToolTipConfigurationControlKind value)
        {
            return new ToolTipConfigurationControlKindItemViewModel(value);
        }

        protected override void SetBaseInformation()
        {
        }
        #endregion Overrides
    }
}
