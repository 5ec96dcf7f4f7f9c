/*
 * Start data for a single shape. It holds a settable grading-view stitch offset and Rs1, a
 * nullable ushort where null is its own state.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

public interface ISingleShapeStartDataViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    int OffsetStitchesForStartInGradingView { get; set; }
    ushort? Rs1 { get; set; }
}
