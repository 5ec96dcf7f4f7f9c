using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeSide;
using System;
using System.Windows;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark
{
    /// <summary>
    /// View model of a <see cref="ITableItemRefShapeMark"/>.
    /// </summary>
    public interface ITableItemShapeMarkViewModel : ITableItemRefPositionInfoBaseViewModel<ITableItemRefShapeMark>
    {
        /// <summary>
        /// How the origin of a shape will computed. The devault value is <see cref="OriginKind.OverlappingShape"/>.
        /// </summary>
        OriginKind OriginPointAllSizes { get; set; }

        /// <summary>
        /// Gets the flag indicating, that the pattern element is a Jacquard pattern element.
        /// </summary>
        /// <remarks>
        /// Properties of jacquard can effect the calculation of the yarn consumption.
        /// </remarks>
        /// <seealso cref="IStatisticService"/>
        bool IsPatternElementJacquardForYarnCalculation { get; set; }

        /// <summary>
        /// Gets the knitting element.
        /// </summary>
        /// <remarks>
        /// The <see cref="IKnittingElement"/> can refer to a <see cref="IModuleRef"/> or <see cref="IModuleArrangementRef"/>.
        /// </remarks>
        /// <seealso cref="INamedRepositoryKey"/>
        /// <seealso cref="NamedRepositoryIdentifierWithInheritanceAndPatternElement{T,U,V}"/>
        UnionKeKeyOrId KnittingElement { get; set; }

        /// <summary>
        /// Gets a <see cref="IKnittingActionIdentifierViewModel"/>
        /// </summary>
        /// <remarks>
        /// This property should only be used if the value of <see cref="KnittingElement"/> is not <c>null</c>.
        /// </remarks>
        [NotNull]
        IKnittingActionIdentifierViewModel KnittingActionIdentifierViewModel { get; }

        /// <summary>
        /// The point of the symbol which touches the line (start row) or is touched by the line (end row).
        /// </summary>
        MarkContentKind MarkContentKind { get; set; }

        /// <summary>
        /// Gets the offset in stitches of the mark at the shape line.
        /// </summary>
        Point OffsetInStitchesAtShapeLine { get; set; }

        /// <summary>
        /// Gets the offset in the current unit of the mark at the shape line.
        /// </summary>
        Point OffsetInUnitAtShapeLine { get; set; }

        /// <summary>
        /// Gets the horizontal offset in stitches of the mark at the shape line.
        /// </summary>
        int OffsetXInStitchesAtShapeLine { get; set; }

        /// <summary>
        /// Gets the horizontal offset in the current unit of the mark at the shape line.
        /// </summary>
        double OffsetXInUnitAtShapeLine { get; set; }

        /// <summary>
        /// Gets the vertical offset in stitches of the mark at the shape line.
        /// </summary>
        int OffsetYInStitchesAtShapeLine { get; set; }

        /// <summary>
        /// Gets the vertical offset in the current unit of the mark at the shape line.
        /// </summary>
        double OffsetYInUnitAtShapeLine { get; set; }

        /// <summary>
        /// Gets the pattern element of the mark.
        /// </summary>
        UnionKeyOrId PatternElement { get; set; }

        /// <summary>
        /// Gets the alignment of the mark at the side of the shape.
        /// </summary>
        ShapeSideAnchor Alignment { get; set; }

        /// <summary>
        /// Gets the position of the mark at the shape line.
        /// </summary>
        ShapeMarkLinePos PositionAtShapeLine { get; set; }

        /// <summary>
        /// Gets the <see cref="IShapeMarkLinePosItemViewModel"/> of <see cref="PositionAtShapeLine"/>.
        /// </summary>
        /// <remarks>
        /// This property should only be used if the value of <see cref="PositionAtShapeLine"/>
        /// is not <c>null</c>.
        /// </remarks>
        IShapeMarkLinePosItemViewModel SelectedShapeMarkLinePosItemViewModel { get; set; }

        /// <summary>
        /// Gets the <see cref="IShapeMarkAlignmentItemViewModel"/> of <see cref="Alignment"/>
        /// </summary>
        /// <remarks>
        /// This property should only be used if the value of <see cref="Alignment"/>
        /// is not <c>null</c>.
        /// </remarks>
        IShapeMarkAlignmentItemViewModel SelectedShapeMarkAlignmentItemViewModel { get; set; }

        /// <summary>
        /// Type of a marking. You can add, but not edit, more types of marking when uploading a new
        /// symbol library.
        /// </summary>
        ShapeMarkKind ShapeMarkKind { get; set; }

        /// <summary>
        /// Gets a view model of a shape mark line position.
        /// </summary>
        IShapeMarkLinePosViewModel ShapeMarkLinePosViewModel { get; }

        /// <summary>
        /// Gets a view model of a shape mark alignment.
        /// </summary>
        IShapeMarkAlignmentViewModel ShapeMarkAlignmentViewModel { get; }

        /// <summary>
        /// Gets a view model of a shape side.
        /// </summary>
        /// <remarks>
        /// This view model should only be used if <see cref="PositionAtShapeLine"/> is not <c>null</c>.
        /// </remarks>
        IShapeSideViewModel ShapeSideViewModel { get; }

        /// <summary>
        /// Gets a <see cref="ITableItemShapeLineViewModel"/> of a line.
        /// </summary>
        /// <remarks>
        /// This view model should only be used if <see cref="PositionAtShapeLine"/> is not <c>null</c>.
        /// </remarks>
        ITableItemShapeLineViewModel TableItemShapeLineViewModel { get; }

        /// <summary>
        /// Counter that defines the vertical arrangement of several symbols in a row.
        /// </summary>
        int ZIndex { get; set; }

        /// <summary>
        /// Will be raised if something inside of the <see cref="ITableItemShapeMark"/> changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefShapeMarkProperties>> ItemChanged;

        /// <inheritdoc cref="ISingleShapeDataViewModel.IsSelected"/>
        bool IsSelected { get; set; }

        /// <inheritdoc cref="IDesignDataViewModel.MirrorKind"/>
        MirrorKind MirrorKind { get; set; }

        /// <inheritdoc cref="IDesignDataViewModel.Name"/>
        string Name { get; set; }
    }
}
