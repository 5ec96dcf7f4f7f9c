/*
 * Keeps the four bars drawn on one side of a raster image, above or below, and reports their edits
 * to that image. Each bar stores a height and a sort index, and the row-color bar also stores a
 * kind and a control-data kind. Every setter that really changes a value calls the owning
 * collection's Change. Change either reports to the parent RasterImage at once with the side flag,
 * or, between BeginInit and EndInit, only records that something changed so that EndInit reports
 * it a single time. GetHeight sums the bars that have a height, and SortedBars returns the bars in
 * ascending sort-index order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.Native
{
    /// <summary>
    /// Holds the fields every bar shares; the derived bars expose them through properties that
    /// notify their collection.
    /// </summary>
    public abstract class RasterBarBase
    {
        /// <summary>
        /// Starts at zero, so a new bar has no height and adds nothing to its collection's total
        /// until a positive height is set.
        /// </summary>
        protected int height = 0;
        /// <summary>
        /// Each derived constructor sets its default position: 0 for solid color, 1 for second
        /// stitch length, 2 for row color and 3 for warp rotation.
        /// </summary>
        protected int sortIndex = 0;

        public bool HasHeight
        {
            // The result is marshaled as a one-byte boolean for native callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // A zero height and a negative height both count as no height.
                return this.height > 0;
            }
        }
    }

    public partial class RasterBarColor : RasterBarBase, IRasterBarColor
    {
        private RasterBarCollection collection;
        private Color fillColor;

        /// <summary>
        /// A bar belongs to one collection; its sort index starts at its place there.
        /// </summary>
        public RasterBarColor(RasterBarCollection collection)
        {
            this.collection = collection;
            this.sortIndex = 0;
        }

        public virtual int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                // Assigning the current value does nothing, so no change is reported or recorded;
                // the other setters follow the same rule.
                if (this.height != value)
                {
                    this.height = value;
                    this.collection.Change();
                }
            }
        }

        public virtual int SortIndex
        {
            get
            {
                return this.sortIndex;
            }
            set
            {
                if (this.sortIndex != value)
                {
                    this.sortIndex = value;
                    this.collection.Change();
                }
            }
        }

        public virtual Color FillColor
        {
            get
            {
                return this.fillColor;
            }
            set
            {
                // Colors are compared by value, so assigning an equal color reports no change.
                if (this.fillColor != value)
                {
                    this.fillColor = value;
                    this.collection.Change();
                }
            }
        }
    }

    public partial class RasterBarSecondStitchLength : RasterBarBase, IRasterBarSecondStitchLength
    {
        private RasterBarCollection collection;

        /// <summary>
        /// A bar belongs to one collection; its sort index starts at its place there.
        /// </summary>
        public RasterBarSecondStitchLength(RasterBarCollection collection)
        {
            this.collection = collection;
            this.sortIndex = 1;
        }

        public virtual int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if (this.height != value)
                {
                    this.height = value;
                    this.collection.Change();
                }
            }
        }

        public virtual int SortIndex
        {
            get
            {
                return this.sortIndex;
            }
            set
            {
                if (this.sortIndex != value)
                {
                    this.sortIndex = value;
                    this.collection.Change();
                }
            }
        }
    }

    public partial class RasterBarRowColor : RasterBarBase, IRasterBarRowColor
    {
        private RasterBarCollection collection;
        private RowColorKind kind;
        private RasterImageControlDataKind controlDataKind;

        /// <summary>
        /// A bar belongs to one collection; its sort index starts at its place there.
        /// </summary>
        public RasterBarRowColor(RasterBarCollection collection)
        {
            this.collection = collection;
            this.sortIndex = 2;
        }

        public virtual int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if (this.height != value)
                {
                    this.height = value;
                    this.collection.Change();
                }
            }
        }

        public virtual int SortIndex
        {
            get
            {
                return this.sortIndex;
            }
            set
            {
                if (this.sortIndex != value)
                {
                    this.sortIndex = value;
                    this.collection.Change();
                }
            }
        }

        public virtual RowColorKind Kind
        {
            get
            {
                return this.kind;
            }
            set
            {
                if (this.kind != value)
                {
                    this.kind = value;

                    // The parent's required control data is recomputed before the change is
                    // reported, so whatever the report triggers already sees the new kind.
                    this.collection.Parent.UpdateRequiredControlData();

                    this.collection.Change();
                }
            }
        }

        public virtual RasterImageControlDataKind ControlDataKind
        {
            get
            {
                return this.controlDataKind;
            }
            set
            {
                if (this.controlDataKind != value)
                {
                    // A value that the parent's current state does not support is dropped without
                    // notice: the old kind stays, and neither the parent update nor Change runs.
                    if (RasterImageControlDataKindHelper.GetSupportedAndOrdered(this.collection.Parent.State).Contains(value))
                    {
                        this.controlDataKind = value;

                        this.collection.Parent.UpdateRequiredControlData();

                        this.collection.Change();
                    }
                }
            }
        }
    }

    public partial class RasterBarWarpRotation : RasterBarBase, IRasterBarWarpRotation
    {
        private RasterBarCollection collection;

        /// <summary>
        /// A bar belongs to one collection; its sort index starts at its place there.
        /// </summary>
        public RasterBarWarpRotation(RasterBarCollection collection)
        {
            this.collection = collection;
            this.sortIndex = 3;
        }

        public virtual int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if (this.height != value)
                {
                    this.height = value;
                    this.collection.Change();
                }
            }
        }

        public virtual int SortIndex
        {
            get
            {
                return this.sortIndex;
            }
            set
            {
                if (this.sortIndex != value)
                {
                    this.sortIndex = value;
                    this.collection.Change();
                }
            }
        }
    }

    public class RasterBarCollection : IRasterBarCollection
    {
        private RasterImage rasterImage;
        private bool isAbove;
        /// <summary>
        /// True between BeginInit and EndInit. It is a plain flag, not a count, so the first
        /// EndInit ends the batch even if BeginInit was called twice.
        /// </summary>
        private bool isInitialize;
        /// <summary>
        /// Records that Change ran during a batch, so EndInit reports once however many setters
        /// changed values.
        /// </summary>
        private bool isChanged;

        private RasterBarColor solidColorBar;
        private RasterBarSecondStitchLength secondStitchLengthBar;
        private RasterBarRowColor rowColorBar;
        private RasterBarWarpRotation warpRotationBar;

        /// <summary>
        /// isAbove is the side passed back to the parent on every report. Each bar receives this
        /// collection before the collection is fully built; the bar constructors only store the
        /// reference.
        /// </summary>
        public RasterBarCollection(RasterImage rasterImage, [MarshalAs(UnmanagedType.U1)] bool isAbove)
        {
            this.rasterImage = rasterImage;
            this.isAbove = isAbove;

            this.solidColorBar = new RasterBarColor(this);
            this.secondStitchLengthBar = new RasterBarSecondStitchLength(this);
            this.rowColorBar = new RasterBarRowColor(this);
            this.warpRotationBar = new RasterBarWarpRotation(this);
        }

        public virtual void BeginInit()
        {
            this.isInitialize = true;
        }

        public void Change()
        {
            if (this.isInitialize)
            {
                // ここで変更を通知してしまうと二重にレンダリングしてしまい時間が無駄にかかるので、
                // EndInit() が呼ばれたタイミングで変更を通知する。

                this.isChanged = true;
            }
            else
            {
                // Outside a batch, every single change is reported right away.
                this.rasterImage.OnBarChanged(this.isAbove);
            }
        }

        public virtual void EndInit()
        {
            // The flag is cleared before reporting, so Change calls made while the parent handles
            // the report are reported directly rather than queued.
            this.isInitialize = false;

            if (this.isChanged)
            {
                this.rasterImage.OnBarChanged(this.isAbove);

                // Reset so that a later EndInit with no new changes reports nothing.
                this.isChanged = false;
            }
        }

        // IRasterBarCollection

        /// <summary>
        /// The height of all bars of this side together; a bar without height adds nothing.
        /// </summary>
        public virtual int GetHeight()
        {
            // For example, heights of 10, 0, -5 and 4 give 14, because the zero and negative bars
            // are skipped.
            int result = 0;

            if (this.solidColorBar.HasHeight)
            {
                result += this.solidColorBar.Height;
            }
            if (this.secondStitchLengthBar.HasHeight)
            {
                result += this.secondStitchLengthBar.Height;
            }
            if (this.rowColorBar.HasHeight)
            {
                result += this.rowColorBar.Height;
            }
            if (this.warpRotationBar.HasHeight)
            {
                result += this.warpRotationBar.Height;
            }

            return result;
        }

        public RasterImage Parent
        {
            get
            {
                return this.rasterImage;
            }
        }

        public virtual IRasterBarColor SolidColor
        {
            get
            {
                return this.solidColorBar;
            }
        }

        public virtual IRasterBarSecondStitchLength SecondStitchLength
        {
            get
            {
                return this.secondStitchLengthBar;
            }
        }

        public virtual IRasterBarRowColor RowColor
        {
            get
            {
                return this.rowColorBar;
            }
        }

        public virtual IRasterBarWarpRotation WarpRotation
        {
            get
            {
                return this.warpRotationBar;
            }
        }

        // Non interface methods

        public IEnumerable<RasterBarBase> SortedBars()
        {
            // A sorted dictionary keyed by sort index yields its values in ascending key order.
            // With the default indices the order is solid color, second stitch length, row color,
            // warp rotation; setting row color's index to 5 moves it to the end.
            var result = new SortedDictionary<int, RasterBarBase>();

            // Sort indices must be distinct. The assertions check this in debug builds only;
            // without them, a duplicate index lets the bar written later take the earlier bar's
            // slot.
            Debug.Assert(!result.ContainsKey(this.solidColorBar.SortIndex), "RasterBarCollection error");
            result[this.solidColorBar.SortIndex] = this.solidColorBar;

            Debug.Assert(!result.ContainsKey(this.secondStitchLengthBar.SortIndex), "RasterBarCollection error");
            result[this.secondStitchLengthBar.SortIndex] = this.secondStitchLengthBar;

            Debug.Assert(!result.ContainsKey(this.rowColorBar.SortIndex), "RasterBarCollection error");
            result[this.rowColorBar.SortIndex] = this.rowColorBar;

            Debug.Assert(!result.ContainsKey(this.warpRotationBar.SortIndex), "RasterBarCollection error");
            result[this.warpRotationBar.SortIndex] = this.warpRotationBar;

            // Bars with no height are returned as well.
            return result.Values;
        }
    }
}
