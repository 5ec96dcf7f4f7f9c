using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="IGoreDataRef"/>
    /// </summary>
    public interface IGoreDataRefViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// See <see cref="ITableItemGoreDataRefViewModel.PropertyChangedAction"/>
        /// </summary>
        event EventHandler<EventArgs<GoreDataRefProperties>> ItemChanged;

        /// <summary>
        /// Gets the flag determining whether to align the number of rows with evenly distributed gore rows.
        /// </summary>
        bool IsAlignNumberOfRows { get; set; }

        /// <summary>
        /// Gets the flag determining whether to bind off the needles that need to be removed by gore.
        /// </summary>
        bool IsBindOff { get; set; }

        /// <summary>
        /// Defines the needles that are to be knitted at the beginning and end of each row in addition to the ones required for the gore.
        /// </summary>
        short NumberOfRowsAdditional { get; set; }

        /// <summary>
        /// Defines the gore depth, i.e. the needles that must be removed per row to achieve gores.
        /// </summary>
        short NumberOfRowsInGore { get; set; }
    }
}
