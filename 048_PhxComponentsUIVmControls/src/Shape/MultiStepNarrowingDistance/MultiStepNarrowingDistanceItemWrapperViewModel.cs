/*
 * Wraps one stepped narrowing data item so a view can bind to it. Every property reads and writes
 * straight through to the wrapped item, so the item holds all state and the wrapper keeps none of
 * its own. Two lookup properties turn the item's enum values into entries of the parent's shared
 * lists by matching each entry's Value. The raw enum setters raise change for those lookups, so a
 * bound selection follows direct edits. Step and index changes also refresh the composed row
 * header.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

namespace Phx.Components.UI.VmControls.Shape.MultiStepNarrowingDistance;

[DebuggerDisplay("MultiStepNarrowingDistanceItemWrapperViewModel  #{StepIndex}  RH={RowHeader} Index={Index}")]
public class MultiStepNarrowingDistanceItemWrapperViewModel : BindingBase
{
    public MultiStepNarrowingDistanceItemWrapperViewModel(MultiStepNarrowingDistanceViewModel parentViewModel,
                                                          IMultiStepNarrowingItemRef dataItem)
    {
        ParentViewModel = parentViewModel;
        DataItem = dataItem;
    }

    public IMultiStepNarrowingItemRef                   DataItem   { get; }
    public MultiStepNarrowingDistanceViewModel ParentViewModel { get; }

    public IShapeNarrowingLookItemViewModel ShapeNarrowingLookSelectedItem
    {
        // Yields null when no entry in the parent's list has a Value equal to the item's current
        // look.
        get => ParentViewModel.ShapeNarrowingLookViewModel.Items.FirstOrDefault(itm => itm.Value == DataItem.ShapeNarrowingLook);

        set
        {
            // The comparison goes through the getter, so choosing the entry that already matches
            // the stored look raises no change.
            if (ShapeNarrowingLookSelectedItem != value)
            {
                DataItem.ShapeNarrowingLook = value.Value;
                OnAutoPropertyChanged( nameof( ShapeNarrowingLookSelectedItem ) );
            }
        }
    }

    public Int16 Distance
    {
        get => DataItem.Distance;

        set
        {
            if (Distance != value)
            {
                DataItem.Distance = value;
                OnAutoPropertyChanged( nameof(Distance) );
            }
        }
    }

    public ShapeNarrowingLook ShapeNarrowingLook
    {
        get => DataItem.ShapeNarrowingLook;

        set
        {
            if (ShapeNarrowingLook != value)
            {
                DataItem.ShapeNarrowingLook = value;
                // Notifies the lookup property rather than this one, so a bound selection moves to
                // the entry for the new enum value.
                OnPropertyChanged( () => ShapeNarrowingLookSelectedItem );
            }
        }
    }

    public IShapeOverlapWidthNarrowingItemViewModel ShapeOverlapWidthNarrowingSelectedItem
    {
        get => ParentViewModel.ShapeOverlapWidthNarrowingViewModel.Items.FirstOrDefault(itm => itm.Value == DataItem.ShapeOverlapWidthNarrowing);

        set
        {
            if (ShapeOverlapWidthNarrowingSelectedItem != value)
            {
                // An entry whose Value is null writes nothing: the item keeps its previous width
                // narrowing and no change is raised.
                if (value.Value.HasValue)
                {
                    DataItem.ShapeOverlapWidthNarrowing = value.Value.Value;
                    OnAutoPropertyChanged( nameof( ShapeOverlapWidthNarrowingSelectedItem ) );
                }
            }
        }
    }

    public ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing
    {
        get => DataItem.ShapeOverlapWidthNarrowing;

        set
        {
            if (ShapeOverlapWidthNarrowing != value)
            {
                DataItem.ShapeOverlapWidthNarrowing = value;
                OnPropertyChanged( () => ShapeOverlapWidthNarrowingSelectedItem );
            }
        }
    }

    /// <summary>
    /// Both parts are right-aligned to width 2, and Index is shown one-based; for example StepIndex
    /// 3 and Index 0 give " 3. 1".
    /// </summary>
    public String RowHeader => $"{StepIndex,2}.{(Index + 1),2}";

    public UInt16 StepIndex
    {
        get => DataItem.SteppingRowIndex;

        set
        {
            if (StepIndex != value)
            {
                DataItem.SteppingRowIndex = value;
                // RowHeader is built from StepIndex, so it is notified along with the property
                // itself.
                OnPropertyChanged(() => RowHeader);
                OnAutoPropertyChanged( nameof(StepIndex) );
            }
        }
    }

    public UInt16 Index
    {
        get => DataItem.Index;

        set
        {
            if (Index != value)
            {
                DataItem.Index = value;
                OnPropertyChanged(() => RowHeader);
                OnAutoPropertyChanged( nameof(Index) );
            }
        }
    }
}
