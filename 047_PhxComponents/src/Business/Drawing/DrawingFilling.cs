/*
 * Fill drawing that adds a diagonal-growth flag and constrains grasper placement by search
 * direction. With SearchDirection All it keeps a single grasper. In any other direction it allows
 * two, and the second grasper, or the moved one when two exist, is snapped to the first's X when
 * the LeftAndRight flag is set and to its Y otherwise.
 */
using System.ComponentModel;
using Phx.Components.Native.Drawing;
using Phx.Components.Data;

namespace Phx.Components.Business.Drawing
{
    internal class DrawingFilling : DrawingFillingBase
    {
        private bool isGrowDiagonal;

        /// <summary>
        /// Assigning through the virtual property also trims graspers and raises its change event.
        /// </summary>
        public DrawingFilling()
        {
            SearchDirection = SearchDirectionType.All;
        }

        #region Properties
        [Category("Other")]
        [Description("Search with diagonal growing")]
        public bool IsGrowDiagonal
        {
            get { return isGrowDiagonal; }
            set
            {
                // Unlike the base flags, this event fires only when the value actually changes.
                if (isGrowDiagonal != value)
                {
                    isGrowDiagonal = value;
                    OnChanged(DrawingProperty.DrawingFillingIsGrowDiagonal);
                }
            }
        }

        public override int MaxGraspers
        {
            // The limit follows the current direction, so choosing All drops it to 1.
            get { return SearchDirection == SearchDirectionType.All ? 1 : 2; }
        }
        #endregion

        #region public methods
        public override bool AddGrasper(ref Position<int> position)
        {
            if (SearchDirection == SearchDirectionType.All)
            {
                return base.AddGrasper(ref position);
            }
            else
            {
                // The snap applies when this call adds the second grasper, or when the limit is
                // reached and the last grasper is the temporary one.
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
        }

        public override bool AddTemporaryGrasper(ref Position<int> position)
        {
            if (SearchDirection == SearchDirectionType.All)
            {
                // In All mode the temporary grasper is added only below the limit, and the result
                // is Count < MaxGraspers evaluated after that.
                if (Count < MaxGraspers)
                {
                    AddTemporary(position);
                }

                return Count < MaxGraspers;
            }
            else
            {
                // Snapping applies once a fixed grasper exists, or when two or more graspers are
                // present.
                if (Count >= 2 || (Count == 1 && !IsLastGrasperTheTemporaryGrasper))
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

                // The base class reports true here. AddTemporary still runs when Count equals the
                // limit, but the result is then false.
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
        }

        public override bool MoveGrasper(int grasperIndex, ref Position<int> position, bool doSuppressChangeEvent = true)
        {
            if (SearchDirection == SearchDirectionType.All)
            {
                // In All mode only the single grasper at index 0 can move; any other request
                // returns false and changes nothing.
                if (Count == 1 && grasperIndex == 0)
                {
                    this[grasperIndex] = position;

                    // doSuppressChangeEvent defaults to true, so the event is raised only when the
                    // caller passes false.
                    if (!doSuppressChangeEvent)
                    {
                        OnChanged(DrawingProperty.DrawingGraspers);
                    }
                    return true;
                }
            }
            else
            {
                if (Count >= 2)
                {
                    // With exactly two graspers, the moved one is snapped to the other: index 0
                    // uses index 1, and index 1 uses index 0.
                    int starterIndex = (grasperIndex == 0) ? 1 : grasperIndex - 1;
                    if (Count == 2)
                    {
                        if ((SearchDirection & SearchDirectionType.LeftAndRight) != 0)
                        {
                            position.X = Graspers[starterIndex].X;
                        }
                        else
                        {
                            position.Y = Graspers[starterIndex].Y;
                        }
                    }
                }

                this[grasperIndex] = position;

                if (!doSuppressChangeEvent)
                {
                    OnChanged(DrawingProperty.DrawingGraspers);
                }

                return true;
            }

            return false;
        }

        public override bool CanResetSettings()
        {
            return IsGrowDiagonal || base.CanResetSettings();
        }
        #endregion

        #region internal methods
        internal override void LoadDefaultSettings()
        {
            // Raster values are reset first. The same four flags as the base defaults are then set
            // directly, along with the diagonal flag, without calling the base method, and each
            // setter raises its own event.
            ResetRasterValues();

            // Set settings
            IsGrowDiagonal = false;
            IsSearchBackgroundColor = true;
            IsSearchNeedleactionKe = false;
            IsSearchSelection = false;
            IsRegardRegionBorder = true;
        }
        #endregion
    }
}
