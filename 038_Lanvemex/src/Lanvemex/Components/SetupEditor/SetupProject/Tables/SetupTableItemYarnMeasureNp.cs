/*
 * Holds one setup-table row: front and rear stitch-length keys, a wheel number and an active flag.
 * Each setter ignores an unchanged value; otherwise it stores the value, calls SetModified, raises
 * Changed with the matching property identifier, then calls OnAutoPropertyChanged. The read-only
 * strings render each key for display.
 */
using System;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

public class SetupTableItemYarnMeasureNp : SetupTableItemBase
{
    #region Events

    /// <summary>
    /// Handlers are kept in changedEvent instead of a delegate field. The event argument names the
    /// property that changed, so one subscription covers every property.
    /// </summary>
    public event EventHandler<EventArgs<SetupTableItemYarnMeasureNpProperties>> Changed
    {
        add { this.changedEvent.Add(value); }
        remove { this.changedEvent.Remove(value); }
    }

    private readonly Infrastructure.WeakEvent changedEvent = new();
    #endregion
    #region Properties

    private ushort stitchLengthKeyFront;
    public ushort StitchLengthKeyFront
    {
        get
        {
            return this.stitchLengthKeyFront;
        }
        set
        {
            if (this.stitchLengthKeyFront != value)
            {
                this.stitchLengthKeyFront = value;
                // SetModified runs before the event fires, so handlers run after the item has
                // already been marked modified.
                this.SetModified();
                this.FireChangedEvent(SetupTableItemYarnMeasureNpProperties.StitchLengthKeyFront);
                this.OnAutoPropertyChanged();
            }
        }
    }

    private ushort stitchLengthKeyRear;
    public ushort StitchLengthKeyRear
    {
        get
        {
            return this.stitchLengthKeyRear;
        }
        set
        {
            if (this.stitchLengthKeyRear != value)
            {
                this.stitchLengthKeyRear = value;
                this.SetModified();
                this.FireChangedEvent(SetupTableItemYarnMeasureNpProperties.StitchLengthKeyRear);
                this.OnAutoPropertyChanged();
            }
        }
    }

    private byte wheelNumber;
    public byte WheelNumber
    {
        get
        {
            return this.wheelNumber;
        }
        set
        {
            if (this.wheelNumber != value)
            {
                this.wheelNumber = value;
                this.SetModified();
                this.FireChangedEvent(SetupTableItemYarnMeasureNpProperties.WheelNumber);
                this.OnAutoPropertyChanged();
            }
        }
    }

    private bool isActive;
    public bool IsActive
    {
        get
        {
            return this.isActive;
        }
        set
        {
            if (this.isActive != value)
            {
                this.isActive = value;
                this.SetModified();
                this.FireChangedEvent(SetupTableItemYarnMeasureNpProperties.IsActive);
                this.OnAutoPropertyChanged();
            }
        }
    }

    private void FireChangedEvent(SetupTableItemYarnMeasureNpProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemYarnMeasureNpProperties>(property));
    }

    /// <summary>
    /// Property changes reported by the base class are cast to this item's enum and sent through
    /// the same Changed event as this class's own properties.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
        this.FireChangedEvent((SetupTableItemYarnMeasureNpProperties)property);
    }

    public string StitchLengthFrontString
    {
        get
        {
            // A key of zero shows as "-". For example, key 0 gives "-" and key 12 gives "NP12".
            if (StitchLengthKeyFront == 0)
            {
                return "-";
            }
            return $"NP{StitchLengthKeyFront}";
        }
    }

    public string StitchLengthRearString
    {
        get
        {
            if (StitchLengthKeyRear == 0)
            {
                return "-";
            }
            return $"NP{StitchLengthKeyRear}";
        }
    }

    /// <summary>
    /// These references are plain auto-properties. Setting them fires no Changed event and does not
    /// mark the item modified, and nothing here ties them to the stitch-length keys.
    /// </summary>
    public SetupTableItemStitchLength StitchLengthFrontSetupTableItem { get; set; }
    public SetupTableItemStitchLength StitchLengthRearSetupTableItem { get; set; }

    #endregion
}
