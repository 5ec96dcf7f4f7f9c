using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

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
                OnAutoPropertyChanged(nameof(YarnCarrierName));
            }
        }
    }

    /// <summary>
    /// The carrier's name (Y1A ...) as the yarn table shows it; a key that names no carrier shows
    /// as it is.
    /// </summary>
    public string YarnCarrierName => PossibleYarnCarrier.FirstOrDefault(carrier => carrier.Key == YYarnCarrierKey).Value ?? YYarnCarrierKey;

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
    /// The carriers to choose from: the file's carrier number (1 = Y1A, four per track, as the
    /// setup import numbers them) and its name.
    /// </summary>
    public IList<KeyValuePair<string, string>> PossibleYarnCarrier { get; } =
        Enum.GetValues<YarnCarrierNames>().Select(name => new KeyValuePair<string, string>(((int)name + 1).ToString(), name.ToString())).ToList();

    /// <summary>
    /// The control units to choose from: 1..16 are 1L..16L, 17..32 are 16R..1R (as the yarn
    /// measure wheel table numbers them).
    /// </summary>
    public IList<KeyValuePair<byte, string>> PossibleYarnCarrierUnit { get; } =
        Enumerable.Range(1, 32).Select(ycu => new KeyValuePair<byte, string>((byte)ycu, ycu <= 16 ? $"{ycu}L" : $"{33 - ycu}R")).ToList();

    /// <summary>
    /// Nothing listens to the changes of this row beyond its bindings.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
    }
}
