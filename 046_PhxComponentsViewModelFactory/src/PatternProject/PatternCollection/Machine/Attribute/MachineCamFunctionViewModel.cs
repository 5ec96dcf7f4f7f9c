/*
 * Exposes a machine cam function attribute and its parent machine view model to bindings. It
 * subscribes to no attribute events, so its properties are refreshed only when UpdateMachineData
 * swaps in a new attribute.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    public class MachineCamFunctionViewModel : BindingBase, IMachineCamFunctionViewModel
    {
        public MachineCamFunctionViewModel(MachineDataViewModel parentViewModel, IMcAttribCamFunction dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;
        }

        #region IMcAttribCamFunction Members

        /// <summary>
        /// Gets the data attribute interface.
        /// </summary>
        public IMcAttribCamFunction DataAttribute { get; private set; }

        public MachineDataViewModel ParentViewModel { get; }
        #endregion


        /// <summary>
        /// Updates the using data attribute instance.
        /// </summary>
        /// <param name="dataAttribute">Data attribute.</param>
        public void UpdateMachineData(IMcAttribCamFunction dataAttribute)
        {
            DataAttribute = dataAttribute;

            // Without this notification, bindings would keep showing values read from the previous
            // attribute.
            OnAllPropertiesChanged();
        }
    }
}
