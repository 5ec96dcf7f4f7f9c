using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.DefaultItems;

    /// <summary>
    /// TableItemRefParameterBaseViewModel
    /// </summary>
    public class DefaultTableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
        : DefaultTableItemRefBaseViewModel<TDataTableItem>,
        ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
        where TDataTableItem : ITableItemRefParameterBase<TDataNode>
        where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
        where TDataNode : ITableItemRefNodeBase
    {
        /// <summary>
        /// IndicatorColor
        /// </summary>
        public Color IndicatorColor { get; set; }

        /// <summary>
        /// The validation for table item <see cref="ITableItemSintralPrintViewModel.Index"/> of the view model.
        /// </summary>
        public Validator IndexValidation { get; set; }

        /// <summary>
        /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is indexed as a favorite or not.
        /// </summary>
        public bool IsFavorite { get; set; }

        /// <summary>
        /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is editable by firmware or not.
        /// </summary>
        public bool IsFirmware { get; set; }

        /// <summary>
        /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is editable by firmware or user.
        /// </summary>
        public bool IsFromTemplate { get; set; }

        /// <summary>
        /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is overwritable or not.
        /// </summary>
        public bool IsOverwritable { get; set; }

        /// <summary>
        /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is currently in the setup memory (intermediate memory) of the node unit or not.
        /// </summary>
        public bool IsInSetup { get; set; }

        /// <summary>
        /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is used in sintral functions or not.
        /// </summary>
        public bool IsUsedInSintralFunction { get; set; }

        /// <summary>
        /// The appearance color <see cref="DataColor"/> of the item row on the item overview screens.
        /// </summary>
        public DataColor ItemColor { get; set; }

        /// <summary>
        /// Gets or sets the designated main node <see cref="TNodeViewModel"/> of the table item <see cref="ITableItemRefNodeStitchLengthViewModel"/> of the view model.
        /// </summary>
        public TNodeViewModel MainNodeViewModel { get; set; }

        /// <summary>
        /// Determines whether the designated sub node <see cref="TNodeViewModel"/> of the table item <see cref="ITableItemRefNodeStitchLengthViewModel"/> of the view model exists or not.
        /// If false the single explicit value (in <see cref="ITableItemNodeStitchLengthViewModel.SinglePatternValueViewModelCollection"/> of the main node <see cref="TNodeViewModel"/>) can be used.
        /// </summary>
        public bool HasSubNodes { get; set; }

        /// <summary>
        /// The node collection <see cref="TNodeViewModel"/> of the table item <see cref="ITableItemRefNodeViewModel{TTable, TNode}"/>.
        /// </summary>
        public ReadOnlyObservableCollection<TNodeViewModel> NodeCollection { get; set; }

        /// <summary>
        /// Repository sort index of the table item.
        /// This includes all index order definitions for repositories. 
        /// Each time when a new repository item is added the index order must be specified and stored.
        /// However, the values in this property have no meaning for future use. Currently they are just stored as a historic transcript of newly created items.
        /// <para>
        /// This value is confusing the sorting of items. Therefore its use is deprecated.
        /// </para>
        /// </summary>
        public ushort SortIndex { get; set; }

        /// <summary>
        /// The matching parameter <see cref="IRepositoryItem{TModel, TData}.MatchingName"/>
        /// </summary>
        public string MatchingName { get; set; }

        /// <summary>
        /// The validation for table item <see cref="ITableItemSintralPrintViewModel.MatchingName"/> of the view model.
        /// </summary>
        public Validator MatchingNameValidation { get; set; }
        /// <summary>
        /// Exposes the typed main node through the non-generic interface. It returns the same
        /// instance as MainNodeViewModel, so it is null until that property is set.
        /// </summary>
        ITableItemNodeBaseViewModel ITableItemRefNodeBaseViewModelT.MainNodeViewModel => MainNodeViewModel;

    /// <summary>
    /// Returns default for any node, so callers get null (for reference type arguments) and no node
    /// view model is added to NodeCollection.
    /// </summary>
    public TNodeViewModel AddNode(TDataNode node)
    {
        // For the interface-typed node view models used by the derived classes, default is null,
        // so callers must check the result before using it.
        return default;
    }

    /// <summary>
    /// Returns default for every design region key, including an empty one. No data node is created
    /// or registered.
    /// </summary>
    public TDataNode CreateNode(Key16 designRegionKey)
    {
        // Callers must not rely on a non-null node here. For the interface-typed node arguments
        // used in this project, default is null.
        return default;
    }

    /// <summary>
    /// Has no effect for any argument, including null or a node that is not in NodeCollection. No
    /// change event is raised.
    /// </summary>
    public void RemoveNode(TDataNode node)
    {
    }

    /// <summary>
    /// Has no effect, whether the view model is in NodeCollection or not. MainNodeViewModel and
    /// HasSubNodes are left as they are.
    /// </summary>
    public void RemoveNode(TNodeViewModel node)
    {
    }

    /// <summary>
    /// Removing by single pattern data has no effect here. Nodes tied to that pattern remain.
    /// </summary>
    public void RemoveNode(ISinglePatternData singlePattern)
    {
    }

    /// <summary>
    /// Removing by single pattern view model has no effect, including for null.
    /// </summary>
    public void RemoveNode(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
    }

    /// <summary>
    /// Removing by design region key has no effect for any key.
    /// </summary>
    public void RemoveNode(Key16 designRegionKey)
    {
    }
}
