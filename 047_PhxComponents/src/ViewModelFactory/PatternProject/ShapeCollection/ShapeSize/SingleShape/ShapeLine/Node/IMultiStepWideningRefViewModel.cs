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
    /// View model of a <see cref="IMultiStepWideningBase"/>
    /// </summary>
    public interface IMultiStepWideningRefViewModel : IRepositoryBindingBase, IFillingKnittingElement
    {
        /// <summary>
        /// Gets the <see cref="IMultiStepWideningRef"/>.
        /// </summary>
        IMultiStepWideningRef DataItem { get; }

        /// <summary>
        /// Gets a collection of all <see cref="IMultiStepWideningItemRef"/> within the <see cref="IMultiStepWideningRef"/>.
        /// </summary>
        ReadOnlyObservableCollection<IMultiStepWideningItemRefViewModel> MultiStepWideningItemCollection { get; }

        /// <summary>
        /// Adds a <see cref="IMultiStepWideningItemRefViewModel"/> to the <see cref="MultiStepWideningItemCollection"/>.
        /// </summary>
        /// <param name="item">The <see cref="IMultiStepWideningItemRefViewModel"/> to add.</param>
        void AddMultiStepWideningItem(IMultiStepWideningItemRef item);

        /// <summary>
        /// Creates a new <see cref="IMultiStepWideningItemRef"/> for the given <see cref="IMultiStepWideningRef"/>.
        /// </summary>
        /// <returns>A new <see cref="IMultiStepWideningItemRef"/>.</returns>
        IMultiStepWideningItemRef CreateMultiStepWideningItem();

        /// <summary>
        /// Deletes a <see cref="IMultiStepWideningItemRefViewModel"/> in the <see cref="MultiStepWideningItemCollection"/>.
        /// To support the <see cref="UndoManager"/> only the <see cref="IMultiStepWideningItemRef"/> is removed from the <see cref="IMultiStepWideningItemRef"/>.
        /// </summary>
        /// <param name="item">The <see cref="IMultiStepWideningItemRef"/> to delete with dependent <see cref="ControlElement"/></param>
        /// <remarks>Do not call this method from an enumeration of the <see cref="MultiStepWideningItemCollection"/> like foreach.</remarks>
        void DeleteMultiStepWideningItem(IMultiStepWideningItemRef item);

        /// <summary>
        /// Deletes a given <see cref="IMultiStepWideningItemRefViewModel"/>.  It provides access to the corresponding <see cref="ITableItemMultiStepWideningItemRefViewModel"/>, allowing it to work directly with the items data model (<see cref="IMultiStepWideningItemRef"/>).
        /// </summary>
        /// <param name="item">The <see cref="IMultiStepWideningItemRefViewModel"/> to delete with dependent <see cref="ControlElement"/></param>
        /// <remarks>Do not call this method from an enumeration of the <see cref="MultiStepWideningItemCollection"/> like foreach.</remarks>
        void DeleteMultiStepWideningItem(IMultiStepWideningItemRefViewModel item);

        /// <summary>
        /// Gets the flag indicating the widening multistep looks is automatically or not.
        /// </summary>
        bool IsAutomatic { get; set; }

        /// <summary>
        /// Will be raised if something inside of the <see cref="IMultiStepWideningRef"/> changed.
        /// </summary>
        event EventHandler<EventArgs<MultiStepWideningRefProperties>> ItemChanged;
    }
}
