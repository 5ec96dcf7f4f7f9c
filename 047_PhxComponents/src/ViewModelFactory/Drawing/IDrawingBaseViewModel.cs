using System.ComponentModel;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;

using EventHandler = System.EventHandler;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the basic functionality for the "drawing" editor package wide used drawing ViewModels.
/// </summary>
/// <remarks>
/// CDAreainfo: Do not make this a class, because Native code does not so.
/// </remarks>
public interface IDrawingBaseViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Gets or sets the <see cref="IStateDataBase"/> that holds <see cref="IStateDataBase.KingStateKey"/>
    /// instance that should be displayed.
    /// </summary>
    /// <remarks>
    /// CDAreainfo: Do not make this a class type, because Native code does not do so.
    /// </remarks>
    IStateDataBase CurrentActiveStateData { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="IStateFilter"/> that should be applied to all needle information.
    /// </summary>
    IStateFilter CurrentStateFilter { get; set; }

    /// <summary>
    /// Gets or sets the size of a single stitch in pixel.
    /// </summary>
    /// <value>
    /// The size of a single stitch in pixel. In both dimensions should not be zero. The default value is [10, 10].
    /// </value>
    Dimension<int> SizeOfDrawingElement { get; set; }

    /// <summary>
    /// Gets the kind of drawing tool that this instance represents within.
    /// </summary>
    /// <value>
    /// The kind of drawing tool that this instance represents within.
    /// </value>
    DrawingToolKind ToolKind { get; }

    /// <summary>
    /// Gets or sets the working mode of this instance.
    /// </summary>
    /// <value>
    /// The working mode of this instance.
    /// </value>
    WorkingModeKind WorkingMode { get; set; }

    /// <summary>
    /// An event that indicates the <see cref="ICloudOfPointsInformation"/> of the <see cref="IDrawing2"/> represented
    /// by this instance has changed.
    /// </summary>
    event EventHandler<EventArgs>? CloudOfPointsChanged;

    /// <summary>
    /// An event that indicates a property of the <see cref="IDrawing2"/> represented by this instance has changed.
    /// The <see cref="EventArgs{TValue}.Value"/> indicates which property has changed.
    /// </summary>
    event EventHandler<EventArgs<Drawing2PropertyKind>>? DrawingPropertyChanged;

    /// <summary>
    /// Resets the options to default and resets the underlying drawing.
    /// </summary>
    void Reset();

    /// <summary>
    /// Resets all grasper ViewModel items.
    /// </summary>
    void ResetAllGraspers();
}
