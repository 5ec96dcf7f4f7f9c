/*
 * Wraps one size-specific control dimensioning data item for UI binding. Getters read straight
 * from the data item, and setters skip unchanged values and write inside a transaction. Setters
 * raise no PropertyChanged themselves: the data item's Changed event, subscribed in the
 * constructor, turns every change into PropertyChanged and re-raises it as ItemChanged. The
 * matching shape size view model is found by searching a collection four parents up and cached
 * until ShapeSizeId changes. Cleanup detaches from the data item and drops all ItemChanged
 * subscribers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;

/// <summary>
/// ModelView for the <see cref="ISizeSpecificControlDimensioningData"/>
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class SizeSpecificControlDimensioningViewModel : BindingBase, ICleanup, ISizeSpecificControlDimensioningViewModel
{
    #region private

    /// <summary>
    /// Every setter here opens its transaction with this same id.
    /// </summary>
    private const TransactionId materialTransactionId = (TransactionId)60073;

    /// <summary>
    /// Lazily filled cache for ShapeSizeDataViewModel; it is null until first looked up and is
    /// reset when ShapeSizeId changes and in Cleanup.
    /// </summary>
    private IShapeSizeDataViewModel shapeSizeDataViewModel;

    /// <summary>
    /// Holds the ItemChanged subscribers; it is cleared in Cleanup.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
    #endregion

    #region constructor
    /// <summary>
    /// ctor
    /// </summary>
    public SizeSpecificControlDimensioningViewModel(
        TableItemControlDimensioningViewModel parentViewModel,
        ISizeSpecificControlDimensioningData sizeSpecificControlDimensioningData
        )
    {
        ParentViewModel = parentViewModel;

        SizeSpecificControlDimensioningData = sizeSpecificControlDimensioningData;

        // This subscription is what turns data edits, whether made through these setters or
        // elsewhere, into notifications; Cleanup removes it.
        SizeSpecificControlDimensioningData.Changed += OnSizeSpecificControlDimensioningChanged;
    }

    public string DebuggerDisplay => $"{nameof(SizeSpecificControlDimensioningViewModel)} {nameof(LengthInStitches)} : {LengthInStitches}";

    #endregion

    #region properties

    public TableItemControlDimensioningViewModel ParentViewModel { get; }
    #endregion

    #region cleanup

    public void Cleanup()
    {
        // Detaching first stops further callbacks from reaching the cleared cache and event.
        SizeSpecificControlDimensioningData.Changed -= OnSizeSpecificControlDimensioningChanged;

        shapeSizeDataViewModel = null;
        itemChangedUiWeakEvent.Clear();
    }

    #endregion
    #region SizeSpecificControlDimensioningData

    /// <summary>
    /// Number of stitches in the row. (REFERENCE)
    /// </summary>
    public int LengthInStitches {
        get {
            return SizeSpecificControlDimensioningData.LengthInStitches;
        }
        
    set {
            // An equal value returns early, so no transaction is opened for a no-op write.
            if (LengthInStitches == value) {
                return;
            }
            // No OnPropertyChanged follows; the notification comes back through
            // OnSizeSpecificControlDimensioningChanged once the data item raises Changed.
            TransactionManagerHelper.UseTransaction(materialTransactionId,
                () => SizeSpecificControlDimensioningData.LengthInStitches = value);
        }
    }

    /// <summary>
    /// Measured length of the fabric piece in cm. (REFERENCE)
    /// </summary>
    public double LengthInCm {
        get {
            return SizeSpecificControlDimensioningData.LengthInCm;
        }
        
    set {
            // Values within 0.001 count as equal: with a current 12.3, a new 12.3005 is ignored,
            // while 12.302 is written.
            if (Math.Abs(LengthInCm - value) <= 0.001d) {
                return;
            }
            TransactionManagerHelper.UseTransaction(materialTransactionId,
                () => SizeSpecificControlDimensioningData.LengthInCm = value);
        }
    }

    /// <summary>
    /// Id of the shape size this ControlDimensioning value belongs to.
    ///             </summary>
    public System.Guid ShapeSizeId {
        get {
            return SizeSpecificControlDimensioningData.ShapeSizeId;
        }
        
    set {
            if (ShapeSizeId == value) {
                return;
            }
            TransactionManagerHelper.UseTransaction(materialTransactionId,
                () => SizeSpecificControlDimensioningData.ShapeSizeId = value);
        }
    }

    /// <summary>
    /// Gets the <see cref="IShapeSizeDataViewModel"/> of the specific <see cref="ISizeSpecificControlDimensioningData"/>
    /// </summary>
    public IShapeSizeDataViewModel ShapeSizeDataViewModel => shapeSizeDataViewModel ??= ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.ShapeSizeCollection.FirstOrDefault(itm => itm.Id == ShapeSizeId);

    /// <summary>
    /// Gets the wrapped data item <see cref="ISizeSpecificControlDimensioningData"/>.
    /// </summary>
    public ISizeSpecificControlDimensioningData SizeSpecificControlDimensioningData { get; }
    #endregion

    #region ItemChanged

    public event EventHandler<EventArgs<SizeSpecificControlDimensioningDataProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    #endregion

    #region methods
    /// <inheritdoc />
    public override string ToString()
    {
        return DebuggerDisplay;
    }
    #region private callback methods

    private void OnSizeSpecificControlDimensioningChanged(object sender,
        EventArgs<SizeSpecificControlDimensioningDataProperties> e)
    {
        // Each known property raises its own PropertyChanged; any other argument raises none here
        // but still reaches ItemChanged below.
        switch (e.Argument)
        {
            case SizeSpecificControlDimensioningDataProperties.ShapeSizeId:
            {
                OnPropertyChanged(() => ShapeSizeId);
                // The cache is cleared between the two notifications, so a binding that re-reads
                // ShapeSizeDataViewModel looks it up with the new id.
                shapeSizeDataViewModel = null;
                OnPropertyChanged(() => ShapeSizeDataViewModel);
                break;
            }
            case SizeSpecificControlDimensioningDataProperties.LengthInStitches:
            {
                OnPropertyChanged(() => LengthInStitches);
                break;
            }
            case SizeSpecificControlDimensioningDataProperties.LengthInCm:
            {
                OnPropertyChanged(() => LengthInCm);
                break;
            }
        }

        // ItemChanged is raised for every change, including arguments that no case above matches.
        itemChangedUiWeakEvent.FireEvent(this,
            new EventArgs<SizeSpecificControlDimensioningDataProperties>(e.Argument));
    }
    #endregion
    #endregion
}
