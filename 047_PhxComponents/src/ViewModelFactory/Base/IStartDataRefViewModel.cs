namespace Phx.Components.ViewModelFactory.Base;

using System;
using System.Collections.Generic;
using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;

/// <summary>
/// The start data ViewModel interface.
/// </summary>
public interface IStartDataRefViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
  /// <summary>
  /// Occurs when the data has changed.
  /// </summary>
  event EventHandler<EventArgs<StartDataProperties>>? ItemChanged;

  /// <summary>
  /// Occurs when a multi step narrow item was added or removed.
  /// </summary>
  event EventHandler<EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>>?
    MultiStepNarrowingCollectionChanged;

  /// <summary>
  /// Occurs when a multi step widen item was added or removed.
  /// </summary>
  event EventHandler<EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>>?
    MultiStepWideningCollectionChanged;

  /// <summary>
  /// Gets or sets the color key.
  /// </summary>
  /// <value>The color key.</value>
  Key16 ColorKey { get; set; }

  /// <summary>
  /// Gets or sets the doubling element ref key.
  /// </summary>
  /// <value>The doubling element ref key.</value>
  UnionKeKeyOrId DoublingElementKeyOrId { get; set; }

  /// <summary>
  /// Gets or sets the Width Left of the doubling.
  /// </summary>
  /// <value>The doubling wide left.</value>
  ushort DoublingWidthLeft { get; set; }

  /// <summary>
  /// Gets or sets the Width Right of the doubling.
  /// </summary>
  /// <value>The doubling width Right.</value>
  ushort DoublingWidthRight { get; set; }

  /// <summary>
  /// Gets or sets the inverse doubling width left.
  /// </summary>
  /// <value>The inverse doubling width left.</value>
  ushort InverseDoublingWidthLeft { get; set; }

  /// <summary>
  /// Gets or sets the inverse doubling width right.
  /// </summary>
  /// <value>The inverse doubling width right.</value>
  ushort InverseDoublingWidthRight { get; set; }

  /// <summary>
  /// Gets or sets the inverse doubling element ref key.
  /// </summary>
  /// <value>The inverse doubling element ref key.</value>
  UnionKeKeyOrId InverseDoublingElementKeyOrId { get; set; }

  /// <summary>
  /// Gets the multi step narrowing items.
  /// </summary>
  /// <value>The multi step narrowing items.</value>
  IEnumerable<IMultiStepNarrowingItemRef> MultiStepNarrowingItems { get; }

  /// <summary>
  /// Gets the multi step widening items.
  /// </summary>
  /// <value>The multi step widening items.</value>
  IEnumerable<IMultiStepWideningItemRef> MultiStepWideningItems { get; }

  /// <summary>
  /// Gets or sets the start element ref key.
  /// </summary>
  /// <value>The start element ref key.</value>
  UnionKeKeyOrId StartElementKeyOrId { get; set; }

  /// <summary>
  /// Gets or sets the start row range mark keys.
  /// </summary>
  /// <value>The start row range mark keys.</value>
  Key16[] StartRowRangeMarkKeys { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether [use doubling].
  /// </summary>
  /// <value><c>true</c> if [use doubling]; otherwise, <c>false</c>.</value>
  bool UseDoubling { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether [use inverse doubling].
  /// </summary>
  /// <value><c>true</c> if [use inverse doubling]; otherwise, <c>false</c>.</value>
  bool UseInverseDoubling { get; set; }

  /// <summary>
  /// Gets the start data.
  /// </summary>
  /// <value>The start data.</value>
  IStartData StartData { get; }

  /// <summary>
  /// Gets the doubling knitting action identifier view model.
  /// </summary>
  /// <value>The doubling knitting action identifier view model.</value>
  [NotNull]
  IKnittingActionIdentifierViewModel DoublingKnittingActionIdentifierViewModel { get; }

  /// <summary>
  /// Gets the start knitting action identifier view model.
  /// </summary>
  /// <value>The start knitting action identifier view model.</value>
  [NotNull]
  IKnittingActionIdentifierViewModel StartKnittingActionIdentifierViewModel { get; }

  /// <summary>
  /// Gets the inverse doubling knitting action identifier view model.
  /// </summary>
  /// <value>The inverse doubling knitting action identifier view model.</value>
  [NotNull]
  IKnittingActionIdentifierViewModel InverseDoublingKnittingActionIdentifierViewModel { get; }

  /// <summary>
  /// Adds the specified item.
  /// </summary>
  /// <param name="item">The item.</param>
  void AddMultiStepNarrowingItem(IMultiStepNarrowingItemRef item);

  /// <summary>
  /// Adds the specified item.
  /// </summary>
  /// <param name="item">The item.</param>
  void AddMultiStepWideningItem(IMultiStepWideningItemRef item);

  /// <summary>
  /// Creates the multi step narrowing item.
  /// </summary>
  /// <returns>IMultiStepNarrowingItem.</returns>
  IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem();

  /// <summary>
  /// Creates the multi step widening item.
  /// </summary>
  /// <returns>IMultiStepWideningItem.</returns>
  IMultiStepWideningItemRef CreateMultiStepWideningItem();

  /// <summary>
  /// Deletes the multi step narrowing item.
  /// </summary>
  /// <param name="item">The item.</param>
  void DeleteMultiStepNarrowingItem(IMultiStepNarrowingItemRef item);

  /// <summary>
  /// Deletes the multi step widening item.
  /// </summary>
  /// <param name="item">The item.</param>
  void DeleteMultiStepWideningItem(IMultiStepWideningItemRef item);
}
