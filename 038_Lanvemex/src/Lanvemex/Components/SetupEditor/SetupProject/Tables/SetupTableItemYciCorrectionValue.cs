/*
 * Holds one yarn carrier's YCI correction values as bindable properties, and every setter goes
 * through one private Set helper. Set ignores a write equal to the current value. Otherwise it
 * stores the value, calls SetModified on the ModifyParent row and then raises the change, so
 * listeners already read the new value. ModifyParent must be assigned, directly or through
 * Relocate, before edits can reach a row. While it is null, changes still notify but mark nothing.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// The correction values of one carrier in a row of the YCI table. Every change marks the row's
/// table modified.
/// </summary>
public class SetupTableItemYciCorrectionValue : BindingBase
{
    private string name;
    private int yarnCarrierNumber;
    /// <summary>
    /// The nullable fields start as null, so a carrier can hold no value. correctionValueRaised and
    /// correctionValueLowered are plain doubles and start at 0 instead.
    /// </summary>
    private double? correctionValueLeft;
    private double? correctionValueRight;
    private double? intarsiaCorrectionValueLeft;
    private double? intarsiaCorrectionValueRight;
    private double? engagingWidth;
    private double? heightOffset;
    private double? carriageSpeed;
    /// <summary>
    /// A byte, so the reduction is a whole number from 0 to 255, or null.
    /// </summary>
    private byte? carriageSpeedReduction;
    private double correctionValueRaised;
    private double correctionValueLowered;
    private double? carriageSpeedAutarkic;
    private bool? isAutomaticAdjust;

    /// <summary>
    /// The row that holds this value.
    /// </summary>
    public SetupTableItemYci ModifyParent { get; set; }

    /// <summary>
    /// Only points the value at another row. It marks nothing modified and raises no change, so
    /// moving a value does not by itself flag either the old row or the new one.
    /// </summary>
    public void Relocate(SetupTableItemYci newModifyParent) => ModifyParent = newModifyParent;

    /// <summary>
    /// The carrier's name as the file writes it, e.g. "Y5".
    /// </summary>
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

    public double? CorrectionValueLeft
    {
        get => correctionValueLeft;
        set => Set(ref correctionValueLeft, value, nameof(CorrectionValueLeft));
    }

    public double? CorrectionValueRight
    {
        get => correctionValueRight;
        set => Set(ref correctionValueRight, value, nameof(CorrectionValueRight));
    }

    public double? IntarsiaCorrectionValueLeft
    {
        get => intarsiaCorrectionValueLeft;
        set => Set(ref intarsiaCorrectionValueLeft, value, nameof(IntarsiaCorrectionValueLeft));
    }

    public double? IntarsiaCorrectionValueRight
    {
        get => intarsiaCorrectionValueRight;
        set => Set(ref intarsiaCorrectionValueRight, value, nameof(IntarsiaCorrectionValueRight));
    }

    public double? EngagingWidth
    {
        get => engagingWidth;
        set => Set(ref engagingWidth, value, nameof(EngagingWidth));
    }

    public double? HeightOffset
    {
        get => heightOffset;
        set => Set(ref heightOffset, value, nameof(HeightOffset));
    }

    public double? CarriageSpeed
    {
        get => carriageSpeed;
        set => Set(ref carriageSpeed, value, nameof(CarriageSpeed));
    }

    public byte? CarriageSpeedReduction
    {
        get => carriageSpeedReduction;
        set => Set(ref carriageSpeedReduction, value, nameof(CarriageSpeedReduction));
    }

    public double CorrectionValueRaised
    {
        get => correctionValueRaised;
        set => Set(ref correctionValueRaised, value, nameof(CorrectionValueRaised));
    }

    public double CorrectionValueLowered
    {
        get => correctionValueLowered;
        set => Set(ref correctionValueLowered, value, nameof(CorrectionValueLowered));
    }

    public double? CarriageSpeedAutarkic
    {
        get => carriageSpeedAutarkic;
        set => Set(ref carriageSpeedAutarkic, value, nameof(CarriageSpeedAutarkic));
    }

    public bool? IsAutomaticAdjust
    {
        get => isAutomaticAdjust;
        set => Set(ref isAutomaticAdjust, value, nameof(IsAutomaticAdjust));
    }

    private void Set<T>(ref T field, T value, string propertyName)
    {
        // object.Equals compares the boxed values, so null to null or 1.5 to 1.5 counts as no
        // change. Such a write neither marks the row nor notifies.
        if (Equals(field, value))
        {
            return;
        }

        field = value;
        // Runs after the store and before the notification. With no parent, the new value is kept
        // but no row is marked.
        ModifyParent?.SetModified();
        OnAutoPropertyChanged(propertyName);
    }
}
