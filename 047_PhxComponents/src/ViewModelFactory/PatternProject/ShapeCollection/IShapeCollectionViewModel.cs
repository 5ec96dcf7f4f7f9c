using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection
{
    /// <summary>
    /// Interface for the view model wrapping the shape object.
    /// </summary>
    public interface IShapeCollectionViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Gives information whether the module template uses this shape collection or not.
        /// </summary>
        bool IsGKS { get; }

        /// <summary>
        /// Returns the <see cref="IShapeCollection"/> object wrapped by this class.
        /// </summary>
        [NotNull]
        IShapeCollection ShapeCollection { get; }

        /// <summary>
        /// Returns the view model object wrapping the meta data.
        /// </summary>
        [NotNull]
        IShapeCollectionMetaDataViewModel MetaDataViewModel { get; }

        /// <summary>
        /// Returns the view model object wrapping the shape size data collection.
        /// </summary>
        [NotNull]
        ReadOnlyObservableCollection<IShapeSizeDataViewModel> ShapeSizeCollection { get; }

        /// <summary>
        /// Returns the view model wrapping the pattern project data.
        /// </summary>
        [NotNull]
        IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Returns the view model object wrapping the grading shape data.
        /// </summary>
        [NotNull]
        IGradingDataViewModel GradingDataViewModel { get; }

        /// <summary>
        /// Gives the view model object for a single shape.
        /// </summary>
        ISingleShapeDataViewModel GetSingleShapeViewModel(ISingleShapeData singleShape);

        /// <summary>
        /// Returns the view model objects for all single shapes in shape collection.
        /// </summary>
        IList<ISingleShapeDataViewModel> GetAllSingleShapeViewModels();

        /// <summary>
        /// Event which is fired if single shape collection was changed.
        /// </summary>
        event EventHandler<EventArgs<CollectionChangeAction, ISingleShapeDataViewModel>> SingleShapeCollectionChanged;
    }
}
