/*
 * Abstract base that keeps the ShapingBase given at construction and exposes it read-only to
 * grouping business subclasses.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.Business
{
    internal abstract class GradingPointGroupingBusinessBase : IGradingPointGroupingBusinessBase
    {
        /// <summary>
        /// Set once in the constructor and never reassigned.
        /// </summary>
        public ShapingBase Shaping { get; }
        protected GradingPointGroupingBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }
    }
}
