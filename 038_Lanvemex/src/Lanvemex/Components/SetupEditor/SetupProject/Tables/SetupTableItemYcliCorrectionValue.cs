/*
 * Holds one yarn carrier's YCLI warp correction values as bindable properties, and all of them are
 * routed through a private Set helper. Set ignores a write equal to the current value. Otherwise
 * it stores the value, calls SetModified on the ModifyParent row and then raises the change for
 * the property named by nameof. ModifyParent, set directly or by Relocate, decides which row a
 * later edit marks. A null parent leaves edits unmarked but still notified.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// The warp correction values of one carrier in a row of the YCLI table: horizontal, vertical and
/// swing corrections (each also at the start and end of laying) and the autarkic speed.
/// </summary>
public class SetupTableItemYcliCorrectionValue : BindingBase
{
    private string name;
    private int yarnCarrierNumber;
    /// <summary>
    /// All corrections are nullable doubles that start as null, so a carrier can leave any of them
    /// empty.
    /// </summary>
    private double? correctionValueHorizontalLeft;
    private double? correctionValueHorizontalRight;
    private double? correctionValueVertical;
    private double? correctionValueVerticalLayingStart;
    private double? correctionValueVerticalLayingEnd;
    private double? correctionSwing;
    private double? correctionSwingLayingStart;
    private double? correctionSwingLayingEnd;
    /// <summary>
    /// A nullable ushort: a whole number from 0 to 65535, or null.
    /// </summary>
    private ushort? autarcicSpeed;

    /// <summary>
    /// The row that holds this value.
    /// </summary>
    public SetupTableItemYcli ModifyParent { get; set; }

    /// <summary>
    /// Switches the row that later edits mark. The switch itself raises no change and marks no row.
    /// </summary>
    public void Relocate(SetupTableItemYcli newModifyParent) => ModifyParent = newModifyParent;

    public string Name
    {
        get => name;
        set => Set(ref name, value, nameof(Name));
    }

    public int YarnCarrierNumber
    {
        get => yarnCarrierNumber;
        set => Set(ref yarnCarrierNumber, value, nameof(YarnCarrierNumber));
    }

    public double? CorrectionValueHorizontalLeft
    {
        get => correctionValueHorizontalLeft;
        set => Set(ref correctionValueHorizontalLeft, value, nameof(CorrectionValueHorizontalLeft));
    }

    public double? CorrectionValueHorizontalRight
    {
        get => correctionValueHorizontalRight;
        set => Set(ref correctionValueHorizontalRight, value, nameof(CorrectionValueHorizontalRight));
    }

    public double? CorrectionValueVertical
    {
        get => correctionValueVertical;
        set => Set(ref correctionValueVertical, value, nameof(CorrectionValueVertical));
    }

    public double? CorrectionValueVerticalLayingStart
    {
        get => correctionValueVerticalLayingStart;
        set => Set(ref correctionValueVerticalLayingStart, value, nameof(CorrectionValueVerticalLayingStart));
    }

    public double? CorrectionValueVerticalLayingEnd
    {
        get => correctionValueVerticalLayingEnd;
        set => Set(ref correctionValueVerticalLayingEnd, value, nameof(CorrectionValueVerticalLayingEnd));
    }

    public double? CorrectionSwing
    {
        get => correctionSwing;
        set => Set(ref correctionSwing, value, nameof(CorrectionSwing));
    }

    public double? CorrectionSwingLayingStart
    {
        get => correctionSwingLayingStart;
        set => Set(ref correctionSwingLayingStart, value, nameof(CorrectionSwingLayingStart));
    }

    public double? CorrectionSwingLayingEnd
    {
        get => correctionSwingLayingEnd;
        set => Set(ref correctionSwingLayingEnd, value, nameof(CorrectionSwingLayingEnd));
    }

    public ushort? AutarcicSpeed
    {
        get => autarcicSpeed;
        set => Set(ref autarcicSpeed, value, nameof(AutarcicSpeed));
    }

    private void Set<T>(ref T field, T value, string propertyName)
    {
        // Equal values, including two nulls, end here without marking the row or notifying.
        if (Equals(field, value))
        {
            return;
        }

        field = value;
        // Called after the field is stored, so SetModified runs with the new value already in
        // place. With no parent, only the notification follows.
        ModifyParent?.SetModified();
        OnAutoPropertyChanged(propertyName);
    }
}
