using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using System;
using System.Collections.ObjectModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="IMultiStepNarrowingRef"/>
    /// </summary>
    public interface IMultiStepNarrowingRefViewModel : IRepositoryBindingBase, IFillingKnittingElement
    {
        /// <summary>
        /// Gets the <see cref="IMultiStepNarrowingRef"/>.
        /// </summary>
        IMultiStepNarrowingRef DataItem { get; }

        /// <summary>
        /// Gets a collection of all <see cref="IMultiStepNarrowingItemRef"/> within the <see cref="IMultiStepNarrowingRef"/>.
        /// </summary>
        ReadOnlyObservableCollection<IMultiStepNarrowingItemRefViewModel> MultiStepNarrowingItemCollection { get; set; }

        /// <summary>
        /// Gets the width of pleat.
        /// </summary>
        ushort PleatWidth { get; set; }

        /// <summary>
        /// Gets the number of pleat.
        /// </summary>
        /// <remarks>
        /// The value 0 n not valid and used internal to determine pleats will be derived from the pattern!
        /// </remarks>
        ushort PleatCount { get; set; }

        /// <summary>
        /// Gets the number of bobs.
        /// </summary>
        /// <remarks>
        /// The value 0 n not valid and used internal to determine bobs will be derived from the pattern!
        /// </remarks>
        ushort DartCount { get; set; }

        /// <summary>
        /// Defines the distance from the middle of jag pattern left and right! of each jag. DartCount
        /// will derived from this value. @see JagPitchInStitches.
        /// </summary>
        ushort JagDistanceToCenter { get; set; }

        /// <summary>
        /// Gets the jag type.
        /// </summary>
        ShapeMultiStepJagType JagType { get; set; }

        /// <summary>
        /// Gets the narrowing look.
        /// </summary>
        ShapeNarrowingLook? ShapeNarrowingLook { get; set; }

        /// <summary>
        /// Gets the overlap width of narrowing lines.
        /// </summary>
        ShapeOverlapWidthNarrowing? ShapeOverlapWidthNarrowing { get; set; }

        /// <summary>
        /// Gets the default narrowing look.
        /// </summary>
        ShapeNarrowingLook DefaultShapeNarrowingLook { get; }

        /// <summary>
        /// Gets the default overlap width of narrowing lines.
        /// </summary>
        ShapeOverlapWidthNarrowing DefaultShapeOverlapWidthNarrowing { get; }

        /// <summary>
        /// Defines the way in which the default values of the multi-step rows are automatically calculated from their number.
        /// </summary>
        StepAutoMoveMode StepAutoMoveMode { get; set; }

        /// <summary>
        /// Gets the flag indicating the narrowing multistep looks is automatically or not.
        /// </summary>
        bool IsAutomatic { get; set; }

        /// <summary>
        /// Gets the flag to determine whether a point should be hit exactly or not.
        /// </summary>
        bool IsHitTargetPointExactly { get; set; }

        /// <summary>
        /// Gets the flag indicating, if the narrowings are generated at the outside of a jag,
        /// otherwise the narrowings are generated at the inside.
        /// </summary>
        bool IsJagNarrowingsAtTheOutside { get; set; }

        /// <summary>
        /// Gets the number of needles of a jag without slope.
        /// </summary>
        /// <remarks>
        /// If this value is not 0, then the narrowings
        /// have a rectangular region without slope and with <see cref="JagNeedlesWithoutSlope"/> needles in the middle.
        /// </remarks>
        ushort JagNeedlesWithoutSlope { get; set; }

        /// <summary>
        /// Adds a <see cref="IMultiStepNarrowingItemRefViewModel"/> to the <see cref="MultiStepNarrowingItemCollection"/>.
        /// </summary>
        /// <param name="item">The <see cref="IMultiStepNarrowingItemRefViewModel"/> to add.</param>
        void AddMultiStepNarrowingItem(IMultiStepNarrowingItemRef item);

        /// <summary>
        /// Creates a new <see cref="IMultiStepNarrowingItemRef"/> for the given <see cref="IMultiStepNarrowingRef"/>.
        /// </summary>
        /// <returns>A new <see cref="IMultiStepNarrowingItemRef"/>.</returns>
        IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem();

        /// <summary>
        /// Deletes a <see cref="IMultiStepNarrowingItemRefViewModel"/> in the <see cref="MultiStepNarrowingItemCollection"/>.
        /// To support the <see cref="UndoManager"/> only the <see cref="IMultiStepNarrowingItemRef"/> is removed from the <see cref="IMultiStepNarrowingBase"/>.
        /// </summary>
        /// <param name="item">The <see cref="IMultiStepNarrowingItemRef"/> to delete with dependent <see cref="ControlElement"/></param>
        /// <remarks>Do not call this method from an enumeration of the <see cref="MultiStepNarrowingItemCollection"/> like foreach.</remarks>
        void DeleteMultiStepNarrowingItem(IMultiStepNarrowingItemRef item);

        /// <summary>
        /// Deletes a given <see cref="IMultiStepNarrowingItemRefViewModel"/>.  It provides access to the corresponding <see cref="ITableItemMultiStepNarrowingItemRefViewModel"/>, allowing it to work directly with the items data model (<see cref="IMultiStepNarrowingItemRef"/>).
        /// </summary>
        /// <param name="item">The <see cref="IMultiStepNarrowingItemRefViewModel"/> to delete with dependent <see cref="ControlElement"/></param>
        /// <remarks>Do not call this method from an enumeration of the <see cref="MultiStepNarrowingItemCollection"/> like foreach.</remarks>
        void DeleteMultiStepNarrowingItem(IMultiStepNarrowingItemRefViewModel item);

        /// <summary>
        /// Will be raised if something inside of the <see cref="IMultiStepNarrowingRef"/> changed.
        /// </summary>
        event EventHandler<EventArgs<MultiStepNarrowingRefProperties>> ItemChanged;
    }
}
