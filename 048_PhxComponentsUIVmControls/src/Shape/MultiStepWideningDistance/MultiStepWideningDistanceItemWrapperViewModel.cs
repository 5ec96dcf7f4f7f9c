/*
 * Exposes one row of a multi-step widening table for binding by forwarding every property read and
 * write straight to the wrapped data item, so the wrapper keeps no values of its own. Each setter
 * skips unchanged values, writes through to the item, then raises change notifications. Changes to
 * either index also refresh the computed row header. The widening selection is resolved against
 * the item list owned by the parent view model, so that parent's
 * ShapeOverlapWidthWideningViewModel must be available whenever the selection is read.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

namespace Phx.Components.UI.VmControls.Shape.MultiStepWideningDistance
{
    [System.Diagnostics.DebuggerDisplay("MultiStepWideningDistanceItemWrapperViewModel  #{StepIndex}  RH={RowHeader} Index={Index}")]
    public class MultiStepWideningDistanceItemWrapperViewModel : BindingBase
    {
        public MultiStepWideningDistanceItemWrapperViewModel(MultiStepWideningDistanceViewModel parentViewModel, IMultiStepWideningItemRef dataItem)
        {
            this.ParentViewModel = parentViewModel;
            this.DataItem = dataItem;
        }
        public IMultiStepWideningItemRef DataItem { get; }

        
        public MultiStepWideningDistanceViewModel ParentViewModel { get; }

        public short Distance
        {
            get
            {
                return this.DataItem.Distance;
            }

            set
            {
                if (this.Distance != value)
                {
                    this.DataItem.Distance = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public IShapeOverlapWidthWideningItemViewModel ShapeOverlapWidthWideningSelectedItem
        {
            get
            {
                // Returns the first entry in the parent's list whose Value equals the stored enum,
                // or null when none matches, so a stored value missing from the list shows as no
                // selection.
                return this.ParentViewModel.ShapeOverlapWidthWideningViewModel.Items.FirstOrDefault(itm => itm.Value == this.DataItem.ShapeOverlapWidthWidening);
            }

            set
            {
                if (this.ShapeOverlapWidthWideningSelectedItem != value)
                {
                    // value must be non-null here because its Value is read; only this selection
                    // property is notified, not ShapeOverlapWidthWidening.
                    this.DataItem.ShapeOverlapWidthWidening = value.Value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public ShapeOverlapWidthWidening ShapeOverlapWidthWidening
        {
            get
            {
                return this.DataItem.ShapeOverlapWidthWidening;
            }

            set
            {
                if (this.ShapeOverlapWidthWidening != value)
                {
                    this.DataItem.ShapeOverlapWidthWidening = value;
                    // Setting the raw enum notifies the selection property, so a bound picker runs
                    // its lookup again and shows the matching entry.
                    this.OnPropertyChanged(() => ShapeOverlapWidthWideningSelectedItem);
                }
            }
        }

        /// <summary>
        /// Zeilenkopf - string mit Index StepIndex . Index (für Darstellung)
        /// </summary>
        public string RowHeader => $"{this.StepIndex,2}.{this.Index + 1,2}";

        /// <summary>
        /// Index - Stepping-Index
        /// </summary>
        public UInt16 StepIndex
        {
            get => this.DataItem.SteppingRowIndex;

            set
            {
                if (this.StepIndex != value)
                {
                    this.DataItem.SteppingRowIndex = value;
                    // The row header pads each part to two characters and shows Index one-based,
                    // for example StepIndex 3 and Index 0 give " 3. 1", so it is refreshed before
                    // the property itself.
                    this.OnPropertyChanged(() => this.RowHeader);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public UInt16 Index
        {
            get => this.DataItem.Index;

            set
            {
                if (this.Index != value)
                {
                    this.DataItem.Index = value;
                    // Index also feeds the row header, so the header is refreshed here as well.
                    this.OnPropertyChanged(() => this.RowHeader);
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }
}
