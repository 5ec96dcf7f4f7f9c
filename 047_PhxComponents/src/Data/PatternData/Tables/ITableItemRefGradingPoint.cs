using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_RF_PUNKT data item.
	/// </summary>
	public interface ITableItemRefGradingPoint
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefGradingPointProperties>> TableItemChanged;

		/// <summary>
		/// Event is fired on changing a content of Dependencies of TableItemRef.
		/// </summary>
		event EventHandler<EventArgs<GradingPointDependenciesChangeType, IGradingPointDependencyRef>>
			ItemsCollectionChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefGradingPoint PhxClone();

		/// <summary>
		/// GET/SET the id of the shape type control.
		/// </summary>
		Guid ShapeTypeControlId { get; set; }

		/// <summary>
		/// GETet/SET value indicating whether the grading point is on th symmectry axis.
		/// </summary>
		bool IsOnSymmetryAxis { get; set; }

		/// <summary>
		/// GET/SET the <see cref="Key16"/> of the <see cref="T:PhxApplication.Data.PatternData.TablesData.PSY_ST_TEILE"/>.
		/// </summary>
		Key16 FabricPieceKey { get; set; }

		/// <summary>
		/// GET/SET the OriginKind.
		/// </summary>
		OriginKind OriginKind { get; set; }

		/// <summary>
		/// GET Dependencies item collection.
		/// </summary>
		IReadOnlyList<IGradingPointDependencyRef> Dependencies { get; }

		/// <summary>
		/// Creates new Instance of IGradingPointDependencyRef.
		/// </summary>
		/// <param name="kind">Kind of the new dependency.</param>
		/// <returns>New Item. Must not be null.</returns>
		IGradingPointDependencyRef CreateDependency(GradingPointDependendyKind kind);

		/// <summary>
		/// Adds the given item to Dependencies.
		/// </summary>
		/// <param name="dependency">Item to add.</param>
		void AddDependency(IGradingPointDependencyRef dependency);

		/// <summary>
		/// Removes the given item from Dependencies.
		/// </summary>
		/// <param name="dependency">Item to remove.</param>
		void RemoveDependency(IGradingPointDependencyRef dependency);

		/// <summary>
		/// Removes all items from Dependencies.
		/// </summary>
		void RemoveAllDependencies();
	}
}
