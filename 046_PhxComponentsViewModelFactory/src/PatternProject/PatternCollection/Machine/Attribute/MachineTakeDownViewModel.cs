/*
 * Exposes the takedown values of one IMcAttribTakeDown, including the needle bed and value ranges,
 * RollerTypeId, Sensors and WmfIndizes, as read-only binding properties that read through on every
 * get. The class holds no event subscription, so its only refresh path is UpdateMachineData. That
 * method is internal and can therefore only be called from code in the same assembly.
 */
#region

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed takedown parameters for bindings.
/// </summary>
public class MachineTakeDownViewModel : BindingBase, IMachineTakeDownViewModel
{
    #region Constructor

    /// <summary>
    /// No subscription is taken, so the instance needs no cleanup.
    /// </summary>
    public MachineTakeDownViewModel(MachineDataViewModel parentViewModel, IMcAttribTakeDown dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;
    }

    #endregion

    #region Interface ITakeDownMachineData

    public IMcAttribTakeDown DataAttribute { get; private set; }

    #endregion

    #region Properties from ITakeDownMachineDataViewModel

    /// <inheritdoc />
    public bool Check => DataAttribute.Check;

    /// <inheritdoc />
    public double NeedleBedMax => DataAttribute.NeedleBedMax;

    /// <inheritdoc />
    public double NeedleBedMin => DataAttribute.NeedleBedMin;

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public int RollerTypeId => DataAttribute.RollerTypeId;

    /// <inheritdoc />
    public int Sensors => DataAttribute.Sensors;

    /// <inheritdoc />
    public double ValueMax => DataAttribute.ValueMax;

    /// <inheritdoc />
    public double ValueMin => DataAttribute.ValueMin;

    /// <inheritdoc />
    public int WmfIndizes => DataAttribute.WmfIndizes;

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    internal void UpdateMachineData(IMcAttribTakeDown dataAttribute)
    {
        // Every getter reads DataAttribute afresh, so after the all-properties notification the
        // bindings see the new values.
        DataAttribute = dataAttribute;
        OnAllPropertiesChanged();
    }

    #endregion
}
