using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef
{
	/// <summary>
	/// Interface for view model for table items with ref.
	/// </summary>
	public interface ITableItemJacquardViewModel
		: ITableItemRefBaseViewModel<ITableItemRefJacquard>, IIndicatorViewModel
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefJacquardProperties>>? ItemChanged;

		/// <summary>
		/// Gets or sets the Color (Table a)
		/// </summary>
		public Color Color { get; set; }

		/// <summary>
		/// Gets the Color Sequence (Table c)
		/// </summary>
		public ReadOnlyObservableCollection<ITableItemJacquardColorViewModel> ColorSequenceCollection { get; }

		/// <summary>
		/// Gets or sets the ColorUsage
		/// </summary>
		public JacquardUseColors ColorUsage { get; set; }

		/// <summary>
		/// Gets or sets the Description
		/// </summary>
		[NotNull]
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the IndexOfReliefColor
		/// </summary>
		public int IndexOfReliefColor { get; set; }

		/// <summary>
		/// Gets or sets the ColorTableDataColor
		/// </summary>
		[NotNull]
		public DataColor ColorTableDataColor { get; set; }

		/// <summary>
		/// Gets or sets the JacquardKnittingElement
		/// </summary>
		public UnionKeKeyOrId JacquardKnittingElement { get; set; }

		/// <summary>
		/// Gets or sets the NetPickupBlockKnittingElement (Table b)
		/// </summary>
		public UnionKeKeyOrId? NetPickupBlockKnittingElement { get; set; }

		/// <summary>
		/// Gets or sets the NetEndBlockKnittingElement (Table b)
		/// </summary>
		public UnionKeKeyOrId? NetEndBlockKnittingElement { get; set; }

		/// <summary>
		/// Gets or sets the NetPickupIntarsiaKnittingElement (Table b)
		/// </summary>
		public UnionKeKeyOrId? NetPickupIntarsiaKnittingElement { get; set; }

		/// <summary>Gets or sets the NetPickupBlockColorKey.</summary>
		public Key16 NetPickupBlockColorKey { get; set; }

		/// <summary>Gets or sets the NetEndBlockColorKey.</summary>
		public Key16 NetEndBlockColorKey { get; set; }

		/// <summary>Gets the color net end block view model.</summary>
		public ITableItemColorViewModel ColorNetEndBlockViewModel { get; }

		/// <summary>Gets the color net pickup block view model.</summary>
		public ITableItemColorViewModel ColorNetPickupBlockViewModel { get; }

		/// <summary>Gets the jacquard knitting action identifier view model.</summary>
		[NotNull]
		public IKnittingActionIdentifierViewModel JacquardKnittingActionIdentifierViewModel { get; }

		/// <summary>Gets the block jacquard start knitting action identifier view model.</summary>
		[NotNull]
		public IKnittingActionIdentifierWithInheritanceViewModel BlockJacquardStartKnittingActionIdentifierViewModel { get; }

		/// <summary>Gets the block jacquard end knitting action identifier view model.</summary>
		[NotNull]
		public IKnittingActionIdentifierWithInheritanceViewModel BlockJacquardEndKnittingActionIdentifierViewModel { get; }

		/// <summary>Gets the intarsia jacquard start knitting action identifier view model.</summary>
		[NotNull]
		public IKnittingActionIdentifierWithInheritanceViewModel IntarsiaJacquardStartKnittingActionIdentifierViewModel { get; }

		/// <summary>
		/// Gets or sets the JacquardType
		/// </summary>
		public ModuleSubTypes JacquardType { get; set; }

		/// <summary>
		/// Gets or sets the KnittingLayer
		/// </summary>
		public KwLayer KnittingLayer { get; set; }

		/// <summary>
		/// Gets the MainIndex
		/// </summary>
		public ushort MainIndex { get; }

		/// <summary>
		/// Gets or sets the NetBackNarrowerKnittingElement
		/// </summary>
		public UnionKeKeyOrId NetBackNarrowerKnittingElement { get; set; }

		/// <summary>
		/// Gets or sets the NetBackNarrowerWidth
		/// </summary>
		public int NetBackNarrowerWidth { get; set; }

		/// <summary>
		/// Gets or sets the Offset
		/// </summary>
		public Position<int> Offset { get; set; }

		/// <summary>
		/// Gets or sets the OffsetX
		/// </summary>
		public int OffsetX { get; set; }

		/// <summary>
		/// Gets or sets the OffsetY
		/// </summary>
		public int OffsetY { get; set; }

		/// <summary>
		/// Gets or sets the PictureSide
		/// </summary>
		public JacquardPictureSide PictureSide { get; set; }

		/// <summary>
		/// Gets or sets the JacquardSystemWorkflow
		/// </summary>
		public ushort JacquardSystemWorkflow { get; set; }

		/// <summary>
		/// Gets or sets the Sorting Index (Table c)
		/// </summary>
		public ushort SortIndex { get; set; }

		/// <summary>
		/// Gets or sets the StitchLengthUsage (Table d)
		/// </summary>
		public JacquardUseOfStitchLength StitchLengthUsage { get; set; }

		/// <summary>
		/// Gets or sets the UseSecondColorSequence (Table c)
		/// </summary>
		public bool UseSecondColorSequence { get; set; }

		/// <summary>Gets the color table color key.</summary>
		public Key16 ColorTableColorKey { get; }

		/// <summary>Gets the maximum value of the range.</summary>
		public int ValueRangeMaximumNetBackNarrowerWidth { get; }

		/// <summary>Gets the minimum value of the range.</summary>
		public int ValueRangeMinimumNetBackNarrowerWidth { get; }

		/// <summary>Gets the maximum value of the range.</summary>
		public int ValueRangeMaximumOffsetY { get; }

		/// <summary>Gets the minimum value of the range.</summary>
		public int ValueRangeMinimumOffsetY { get; }

		/// <summary>Gets the maximum value of the range.</summary>
		public int ValueRangeMaximumOffsetX { get; }

		/// <summary>Gets the minimum value of the range.</summary>
		public int ValueRangeMinimumOffsetX { get; }

		/// <summary>
		/// Adds the item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>The created view model.</returns>
		public ITableItemJacquardColorViewModel AddJacquardColorItem(IJacquardColorItemRef item);

		/// <summary>
		/// Create TableItemRef.
		/// </summary>
		/// <returns>new created item.</returns>
		public IJacquardColorItemRef CreateJacquardColorItem();

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		/// The result.
		/// </returns>
		public bool RemoveJacquardColorItem(IJacquardColorItemRef item);
	}
}
