/*
 * Keeps a line-shaped fill to at most two graspers and holds the second one on the first one's
 * axis. Adding, previewing or moving a grasper copies one coordinate from its partner: X when any
 * LeftAndRight bit is set in SearchDirection, Y otherwise. Grasper storage and change events come
 * from DrawingFillingBase.
 */
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Position = Phx.Components.Data.Position<int>;
namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Drawing object that fills a bitmap (a background) with
    /// one ore more colors
    /// </summary>
    /// <seealso cref="Phx.Components.Business.Drawing.DrawingFillingBase" />
    internal sealed class DrawingFillingLine : DrawingFillingBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingFillingLine"/> class.
        /// </summary>
        public DrawingFillingLine()
        {
            SearchDirection = SearchDirectionType.LeftAndRight;
        }
        public override int MaxGraspers
        {
            get
            {
                return 2;
            }
        }
        public override bool AddGrasper(ref Position position)
        {
            // True when the grasper being added is the second one. Either exactly one is placed,
            // or two are placed and the last is only the temporary preview, which the new one
            // replaces. Example: Count 1, MaxGraspers 2 gives 1 == 2 - 1, so it snaps.
            if (Count == MaxGraspers - 1 || (Count == MaxGraspers && IsLastGrasperTheTemporaryGrasper))
            {
                if ((SearchDirection & SearchDirectionType.LeftAndRight) != 0)
                {
                    position.X = Graspers[0].X;
                }
                else
                {
                    position.Y = Graspers[0].Y;
                }
            }
            return base.AddGrasper(ref position);
        }
        public override bool AddTemporaryGrasper(ref Position position)
        {
            // The preview snaps as soon as one grasper exists, so the line shown while dragging
            // matches what AddGrasper will store.
            if (Count >= 1)
            {
                if ((SearchDirection & SearchDirectionType.LeftAndRight) != 0)
                {
                    position.X = Graspers[0].X;
                }
                else
                {
                    position.Y = Graspers[0].Y;
                }
            }
            // The preview is stored while Count is at most MaxGraspers, and the return value says
            // whether more graspers fit. Example: Count 1 stores and returns true; Count 2 stores
            // and returns false; Count 3 stores nothing.
            if (HasFixedNumberOfGraspers)
            {
                if (Count <= MaxGraspers)
                {
                    AddTemporary(position);
                }
                return Count < MaxGraspers;
            }
            AddTemporary(position);
            return true;
        }
        public override bool MoveGrasper(int grasperIndex, ref Position position, bool doSuppressChangeEvent = true)
        {
            if (Count >= 2)
            {
                // Partner index: 0 pairs with 1, any other index with the one before it, so with
                // two graspers index 1 pairs with 0.
                int otherGrasperIndex = grasperIndex == 0 ? 1 : grasperIndex - 1;
                // Snapping applies only with exactly two graspers; otherwise the position is
                // stored as given.
                if (Count == 2)
                {
                    if ((SearchDirection & SearchDirectionType.LeftAndRight) != 0)
                    {
                        position.X = Graspers[otherGrasperIndex].X;
                    }
                    else
                    {
                        position.Y = Graspers[otherGrasperIndex].Y;
                    }
                }
            }
            // By default the change event is suppressed; callers must pass false to get a
            // DrawingGraspers notification.
            this[grasperIndex] = position;
            if (!doSuppressChangeEvent)
            {
                OnChanged(DrawingProperty.DrawingGraspers);
            }
            return true;
        }
        public override bool CanResetSettings()
        {
            // Reset is offered when the direction differs from the LeftAndRight default or the
            // base class reports its own changes.
            return SearchDirection != SearchDirectionType.LeftAndRight || base.CanResetSettings();
        }
        internal override void LoadDefaultSettings()
        {
            ResetRasterValues();
            IsSearchBackgroundColor = true;
            IsSearchNeedleactionKe = false;
            IsSearchSelection = false;
            IsRegardRegionBorder = true;
            SearchDirection = SearchDirectionType.LeftAndRight;
        }
    }
}
