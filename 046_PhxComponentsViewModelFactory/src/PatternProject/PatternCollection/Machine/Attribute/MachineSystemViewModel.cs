/*
 * Presents the system values of one IMcAttribSystem, such as SysCount, SysDistance, the VMax
 * values and the split flags, as read-only binding properties. Each property reads through to the
 * attribute on every get. No attribute event is subscribed, so bindings only see new values after
 * UpdateMachineData swaps the attribute and raises the all-properties notification.
 */
#region

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed system parameters for bindings.
/// </summary>
public class MachineSystemViewModel : BindingBase, IMachineSystemViewModel
{
    #region Constructor

    /// <summary>
    /// Only the references are stored. No subscription is made, so there is nothing to detach
    /// later.
    /// </summary>
    public MachineSystemViewModel(MachineDataViewModel parentViewModel, IMcAttribSystem dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;
    }

    #endregion

    #region Interface ISystemMachineData

    public IMcAttribSystem DataAttribute { get; private set; }

    #endregion

    #region Properties from ISystemMachineDataViewModel

    /// <inheritdoc />
    public bool IsReclaiming => DataAttribute.IsReclaiming;

    /// <inheritdoc />
    public bool IsSecondStitchLength => DataAttribute.IsSecondStitchLength;

    /// <inheritdoc />
    public bool IsSinkerControllable => DataAttribute.IsSinkerControllable;

    /// <inheritdoc />
    public bool IsSplit => DataAttribute.IsSplit;

    /// <inheritdoc />
    public bool IsSplitDoubleJersey => DataAttribute.IsSplitDoubleJersey;

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public PresserFootType PresserFootType => DataAttribute.PresserFootType;

    /// <inheritdoc />
    public int SysCount => DataAttribute.SysCount;

    /// <inheritdoc />
    public double SysDistance => DataAttribute.SysDistance;

    /// <inheritdoc />
    public double VMax => DataAttribute.VMax;

    /// <inheritdoc />
    public double VMaxIntarsia => DataAttribute.VMaxIntarsia;

    /// <inheritdoc />
    public double VMaxS0 => DataAttribute.VMaxS0;

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribSystem dataAttribute)
    {
        // Replacing the attribute needs no unsubscribe, since this class never attaches to it.
        // Getters read the new attribute from the next read on.
        DataAttribute = dataAttribute;
        OnAllPropertiesChanged();
    }

    #endregion
}
