/*
 * Holds one yarn row of a setup table: identifying text fields, a quality value with its unit,
 * thread counts, a measure-wheel number and a left flag. Every stored-property setter ignores a
 * write equal to the current value; otherwise it stores the value, calls SetModified, raises
 * Changed with the matching SetupTableItemYarnProperties member and then calls
 * OnAutoPropertyChanged. Base-class property changes reach the same Changed event through the
 * FireChangedEvent override. YarnWheel and YarnQualityUnitViewModel sit outside this pattern and
 * raise nothing.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

public class SetupTableItemYarn : SetupTableItemBase
{
    #region events
    /// <summary>
    /// Single backing store for Changed; the private FireChangedEvent is the only place in this
    /// class that raises it.
    /// </summary>
    private readonly WeakEvent changedEvent = new WeakEvent();
    public event EventHandler<EventArgs<SetupTableItemYarnProperties>> Changed
    {
        add { changedEvent.Add(value); }
        remove { changedEvent.Remove(value); }
    }

    #endregion

    #region List Box Properties

    /// <summary>
    /// Auto-property: assigning it calls neither SetModified nor Changed, so replacing the wheel
    /// object goes unannounced here.
    /// </summary>
    public SetupTableItemYarnMeasureWheel YarnWheel { get; set; }

    #endregion

    #region Public Property

    #region YarnNumber.

    private string yarnNumber;
    /// <summary>
    /// Gets/Sets the Yarn number.
    /// </summary>
    public string YarnNumber
    {
        get => this.yarnNumber;
        set
        {
            // String != compares by value and case-sensitively, so changing only the letter case
            // still counts as a change, and so does going from null to any string.
            if (this.yarnNumber != value)
            {
                this.yarnNumber = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.YarnNumber);
                OnAutoPropertyChanged();
            }
        }
    }

    #endregion

    #region QualityUnit.

    private YarnQualityUnit qualityUnit;

    public YarnQualityUnit QualityUnit
    {
        get => this.qualityUnit;
        set
        {
            // Enum comparison by underlying value; assigning the same unit again fires nothing.
            if (this.qualityUnit != value)
            {
                this.qualityUnit = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.QualityUnit);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Returned from the factory on every read, not stored in this object.
    /// </summary>
    public IYarnQualityUnitViewModel YarnQualityUnitViewModel => Factory.GetYarnQualityUnitViewModel();
        
    #endregion

    #region QualityValue.

    private double quality;
    /// <summary>
    /// Gets the Yarn Value.
    /// </summary>
    public double Quality
    {
        get => this.quality;
        set
        {
            // Plain double comparison: NaN never equals itself, so writing NaN again passes this
            // check each time, while 0.0 and -0.0 count as equal.
            if (this.quality != value)
            {
                this.quality = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.Quality);
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion

    #region ThreadsInYarn.

    private int threadsInYarn;
    /// <summary>
    /// Gets/sets the threads in the yarn.
    /// </summary>
    public int ThreadsInYarn
    {
        get => this.threadsInYarn;
        set
        {
            if (this.threadsInYarn != value)
            {
                this.threadsInYarn = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.ThreadsInYarn);
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion

    #region Vendor.

    private string vendor;
    /// <summary>
    /// Gets/Sets the Vendor.
    /// </summary>
    public string Vendor
    {
        get => this.vendor;
        set
        {
            // Vendor, Producer and Composition use the same case-sensitive value comparison as
            // YarnNumber.
            if (this.vendor != value)
            {
                this.vendor = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.Vendor);
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion

    #region Producer.

    private string producer;
    /// <summary>
    /// Gets/Sets the Producer.
    /// </summary>
    public string Producer
    {
        get => this.producer;
        set
        {
            if (this.producer != value)
            {
                this.producer = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.Producer);
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion

    #region Composition.

    private string composition;
    /// <summary>
    /// Gets/Sets the Composition.
    /// </summary>
    public string Composition
    {
        get => this.composition;
        set
        {
            if (this.composition != value)
            {
                this.composition = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.Composition);
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion

    #region YarnMeasureWheel.

    private byte yarnMeasureWheel;
    /// <summary>
    /// Gets/Sets the Measure Wheel.
    /// </summary>
    public byte YarnMeasureWheel
    {
        get => this.yarnMeasureWheel;
        set
        {
            // The byte type limits the stored wheel number to 0 to 255; no range check is made
            // here.
            if (this.yarnMeasureWheel != value)
            {
                this.yarnMeasureWheel = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.YarnMeasureWheel);
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion

    #region ThreadCount.

    private byte threadCount;
    /// <summary>
    /// Gets/Sets the Thread Count.
    /// </summary>
    public byte ThreadCount
    {
        get => this.threadCount;
        set
        {
            if (this.threadCount != value)
            {
                this.threadCount = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.ThreadCount);
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion

    #region IsLeft.

    private bool isLeft;
    /// <summary>
    /// Gets/Sets the IsLeft.
    /// </summary>
    public bool IsLeft
    {
        get => this.isLeft;
        set
        {
            if (this.isLeft != value)
            {
                this.isLeft = value;
                SetModified();
                FireChangedEvent(SetupTableItemYarnProperties.IsLeft);
                OnAutoPropertyChanged();
            }
        }
    }

    #endregion

    #endregion // end of public properties

    private void FireChangedEvent(SetupTableItemYarnProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemYarnProperties>(property));
    }

    /// <summary>
    /// The cast converts by underlying number, so each base member is raised as the
    /// SetupTableItemYarnProperties member with the same value.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
        FireChangedEvent((SetupTableItemYarnProperties)property);
    }
}
