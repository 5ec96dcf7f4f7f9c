/*
 * Presents the Sintral values of one IMcAttribSintral to bindings as read-only properties that
 * read through to the attribute on every get. The class subscribes to no attribute event, so
 * bindings only see new values when UpdateMachineData replaces the attribute and raises the
 * all-properties notification.
 */
#region

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public class MachineSintralViewModel : BindingBase, IMachineSintralViewModel
{
    #region Constructor

    public MachineSintralViewModel(MachineDataViewModel parentViewModel, IMcAttribSintral dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;
    }

    #endregion

    #region Interface ISintralMachineData

    public IMcAttribSintral DataAttribute { get; private set; }

    #endregion

    #region Properties from ISintralMachineDataViewModel

    /// <inheritdoc />
    public int JacLineCount => DataAttribute.JacLineCount;

    /// <inheritdoc />
    public int PABufferWidth => DataAttribute.PABufferWidth;

    /// <inheritdoc />
    public int PANPBufferWidth => DataAttribute.PANPBufferWidth;

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public int SintralLineCount => DataAttribute.SintralLineCount;

    /// <inheritdoc />
    public int SintralLinesWidth => DataAttribute.SintralLinesWidth;

    /// <inheritdoc />
    public string TypeNameSintral => DataAttribute.TypeNameSintral;

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribSintral dataAttribute)
    {
        // No event subscription is held, so the attribute can be swapped without detaching
        // anything. A null argument is accepted here, but every later property read then throws.
        DataAttribute = dataAttribute;
        OnAllPropertiesChanged();
    }

    #endregion
}
