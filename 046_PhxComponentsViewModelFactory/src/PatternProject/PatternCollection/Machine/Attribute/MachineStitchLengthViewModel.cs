/*
 * Makes one stitch length attribute usable from bindings and callers by handing the min/max query
 * and the lookups by np and by mm straight to IMcAttribStitchLength. Besides the attribute and the
 * parent it keeps no state, and it has no event subscription.
 */
#region

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed stitch length parameters for bindings.
/// </summary>
public class MachineStitchLengthViewModel : BindingBase, IMachineStitchLengthViewModel
{
    #region Constructor

    public MachineStitchLengthViewModel(MachineDataViewModel parentViewModel, IMcAttribStitchLength dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;
    }

    #endregion

    #region Interface IStitchLengthMachineData

    public IMcAttribStitchLength DataAttribute { get; private set; }

    #endregion

    #region Properties and methods from IStitchLengthMachineDataViewModel

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public StitchCamMinMax MinMaxValues()
    {
        return DataAttribute.MinMaxValues();
    }

    /// <inheritdoc />
    public StitchCamItem SearchWithNp(ushort np)
    {
        // The ushort parameter limits the search value to 0 through 65535 before the attribute
        // sees it.
        return DataAttribute.SearchWithNp(np);
    }

    /// <inheritdoc />
    public StitchCamItem SearchWithMillimeter(ushort mm)
    {
        return DataAttribute.SearchWithMillimeter(mm);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribStitchLength dataAttribute)
    {
        // Each method reads DataAttribute on every call, so results come from the new attribute
        // right after the swap.
        DataAttribute = dataAttribute;
        OnAllPropertiesChanged();
    }

    #endregion
}
