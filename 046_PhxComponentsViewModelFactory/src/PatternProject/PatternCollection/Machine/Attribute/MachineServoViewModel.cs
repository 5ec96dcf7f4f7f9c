#region

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed servo parameters for bindings.
/// </summary>
public class MachineServoViewModel : BindingBase, IMachineServoViewModel
{
    #region Constructor

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="parentViewModel">Parent view model.</param>
    /// <param name="dataAttribute">Machine data.</param>
    public MachineServoViewModel(MachineDataViewModel parentViewModel, IMcAttribServo dataAttribute)
    {
        // Takes no DataChanged subscription, so bound values refresh only through
        // UpdateMachineData.
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;
    }

    #endregion

    #region Interface IServoMachineData

    public IMcAttribServo DataAttribute { get; private set; }

    #endregion

    #region Properties from IServoMachineDataViewModel

    /// <inheritdoc />
    public double DistanceRotationFactor => DataAttribute.DistanceRotationFactor;

    /// <inheritdoc />
    public int FastTurningBack => DataAttribute.FastTurningBack;

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public double RampLengthStart => DataAttribute.RampLengthStart;

    /// <inheritdoc />
    public double RampLengthStopp => DataAttribute.RampLengthStopp;

    /// <inheritdoc />
    public int RampType => DataAttribute.RampType;

    /// <inheritdoc />
    public int SWEndSwitchLeft => DataAttribute.SWEndSwitchLeft;

    /// <inheritdoc />
    public int SWEndSwitchRight => DataAttribute.SWEndSwitchRight;

    /// <inheritdoc />
    public int Type => DataAttribute.Type;

    /// <inheritdoc />
    public double VFactor => DataAttribute.VFactor;

    /// <inheritdoc />
    public double VRef => DataAttribute.VRef;

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribServo dataAttribute)
    {
        // Without event wiring the swap alone is enough; OnAllPropertiesChanged then refreshes
        // every read-through property.
        DataAttribute = dataAttribute;
        OnAllPropertiesChanged();
    }

    #endregion
}
