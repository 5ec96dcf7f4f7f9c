namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// One measuring wheel of the yarn length control (Ascon), on the left or the right side: the
/// carrier it measures, its control unit (YCU) and its correction.
/// </summary>
public class SetupTableItemYarnMeasureWheel : SetupTableItemBase
{
    private bool isLeft;
    private string yYarnCarrierKey = string.Empty;
    private byte yCUNumber;
    private double correction;

    public bool IsLeft
    {
        get => isLeft;
        set
        {
            if (isLeft != value)
            {
                isLeft = value;
                SetModified();
                OnAutoPropertyChanged(nameof(IsLeft));
            }
        }
    }

    /// <summary>
    /// The carrier as the file names it.
    /// </summary>
    public string YYarnCarrierKey
    {
        get => yYarnCarrierKey;
        set
        {
            if (yYarnCarrierKey != value)
            {
                yYarnCarrierKey = value;
                SetModified();
                OnAutoPropertyChanged(nameof(YYarnCarrierKey));
            }
        }
    }

    public byte YCUNumber
    {
        get => yCUNumber;
        set
        {
            if (yCUNumber != value)
            {
                yCUNumber = value;
                SetModified();
                OnAutoPropertyChanged(nameof(YCUNumber));
            }
        }
    }

    public double Correction
    {
        get => correction;
        set
        {
            if (correction != value)
            {
                correction = value;
                SetModified();
                OnAutoPropertyChanged(nameof(Correction));
            }
        }
    }

    /// <summary>
    /// Nothing listens to the changes of this row beyond its bindings.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
    }
}
