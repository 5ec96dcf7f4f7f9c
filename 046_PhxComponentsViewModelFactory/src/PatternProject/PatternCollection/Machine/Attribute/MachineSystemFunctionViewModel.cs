/*
 * Exposes one system function attribute to bindings. The allowed system function combinations pass
 * through from IMcAttribSystemFunction, and CheckSysFktKomb hands a given set of functions to the
 * attribute for its check. Nothing is cached, and no attribute event is subscribed.
 */
#region

using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed system function parameters for bindings.
/// </summary>
public class MachineSystemFunctionViewModel : BindingBase, IMachineSystemFunctionViewModel
{
    #region Constructor

    public MachineSystemFunctionViewModel(
        MachineDataViewModel parentViewModel,
        IMcAttribSystemFunction dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;
    }

    #endregion

    #region Interface ISystemFunctionMachineData

    public IMcAttribSystemFunction DataAttribute { get; private set; }

    #endregion

    #region Properties from ISystemFunctionMachineDataViewModel

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public IEnumerable<IEnumerable<SysFunction>> SysFuncCombinations => DataAttribute.SysFuncCombinations;

    #endregion

    #region Methods

    /// <inheritdoc />
    public bool CheckSysFktKomb(ReadOnlyCollection<SysFunction> sysFunctions)
    {
        // The read-only collection is passed to the attribute unchanged, and the result is
        // whatever the attribute returns.
        return DataAttribute.CheckSysFktKomb(sysFunctions);
    }

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribSystemFunction dataAttribute)
    {
        // Both members read DataAttribute on demand, so they use the new attribute at once.
        DataAttribute = dataAttribute;
        OnAllPropertiesChanged();
    }

    #endregion
}
