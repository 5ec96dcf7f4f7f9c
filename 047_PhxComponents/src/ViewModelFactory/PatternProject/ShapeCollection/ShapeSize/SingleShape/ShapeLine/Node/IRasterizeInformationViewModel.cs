using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Windows;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="IRasterizeInformation"/>
    /// </summary>
    public interface IRasterizeInformationViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Will be raised if something inside of the <see cref="IRasterizeInformation"/> changed.
        /// </summary>
        event EventHandler<EventArgs<RasterizeInformationProperties>> ItemChanged;

        /// <summary>
        /// Gets the steppings in stitches.
        /// Used to store the destinations of absolute steps of line steeping.
        /// </summary>
        Point[] SteppingsInStitches { get; set; }

        /// <summary>
        /// Gets the steppings in centimetres.
        /// Used to store the destinations of absolute steps of line steeping.
        /// </summary>
        Point[] SteppingsInCm { get; set; }
    }
}
