using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_JACQUARD item.
	/// </summary>
	public interface ITableItemRefJacquard
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefJacquardProperties>> TableItemChanged;

		/// <summary>
		/// Event is fired on changing JacquardColorItemsCollection.
		/// </summary>
		public event
			EventHandler<EventArgs<JacquardColorItemsCollectionChangeType, IJacquardColorItemRef>>
			ItemsCollectionChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefJacquard PhxClone();

		/// <summary>
		/// GET the main index of the item.
		/// </summary>
		ushort MainIndex { get; }

		/// <summary>
		/// GET the sub index of the item.
		/// </summary>
		ushort SubIndex { get; }

		/// <summary>
		/// GET if the element is a child of the parent element.
		/// </summary>
		bool IsSubItem { get; }

		// Attributes

		/// <summary>
		/// GET Color table DataColor.
		/// </summary>
		[NotNull]
		DataColor ColorTableDataColor { get; set; }

		/// <summary>
		/// GET ColorTable index.
		/// </summary>
		Key16 ColorTableColorKey { get; }

		// All other attributes

		/// <summary>
		/// GET/SET the Description. 
		/// </summary>
		[NotNull]
		string Description { get; set; }

		/// <summary>
		/// GET/SET enum JacquardUseColors.
		/// </summary>
		JacquardUseColors ColorUsage { get; set; }

		/// <summary>
		/// GET/SET the knitting element used for jacquard knitting.
		/// </summary>
		UnionKeKeyOrId JacquardKnittingElement { get; set; }

		/// <summary>
		/// GET/SET the knitting element used for narrowering of the pictures net back.
		/// </summary>
		UnionKeKeyOrId NetBackNarrowerKnittingElement { get; set; }

		/// <summary>
		/// GET/SET the int index of relief color.
		/// </summary>
		int IndexOfReliefColor { get; set; }

		/// <summary>
		/// GET/SET enum ModuleSubTypes.
		/// </summary>
		ModuleSubTypes JacquardType { get; set; }

		/// <summary>
		/// GET/SET enum KwLayer.
		/// </summary>
		KwLayer KnittingLayer { get; set; }

		/// <summary>
		/// GET/SET the Width of the Narrower in Net Back.
		/// </summary>
		int NetBackNarrowerWidth { get; set; }

		/// <summary>
		/// GET/SET the Offset of the jacquard pattern.
		/// </summary>
		Position<int> Offset { get; set; }

		/// <summary>
		/// GET/SET the JacquardSide (a picture side, used for front or rear picture correction).
		/// </summary>
		JacquardPictureSide PictureSide { get; set; }

		/// <summary>
		/// GET/SET enum JacquardUseOfStitchLength.
		/// </summary>
		JacquardUseOfStitchLength StitchLengthUsage { get; set; }

		/// <summary>
		/// GET/SET the KnittingElement for the intarsia element of the net pick up.
		/// </summary>
		UnionKeKeyOrId? NetPickupIntarsiaKnittingElement { get; set; }

		/// <summary>
		/// GET/SET the KnittingElement for the jacquard element of the net pick up.
		/// </summary>
		UnionKeKeyOrId? NetPickupBlockKnittingElement { get; set; }

		/// <summary>
		/// GET/SET the ColorKey for net pickup at cutting edge.
		/// </summary>
		Key16 NetPickupBlockColorKey { get; set; }

		/// <summary>
		/// GET/SET the KnittingElement for the intarsia element of the net pick up.
		/// </summary>
		UnionKeKeyOrId? NetEndBlockKnittingElement { get; set; }

		/// <summary>
		/// GET/SET the ColorKey for net pickup at cutting edge.
		/// </summary>
		Key16 NetEndBlockColorKey { get; set; }

		/// <summary>
		/// GET/SET if the second color sequence has to be used.
		/// </summary>
		bool UseSecondColorSequence { get; set; }

	    /// <summary>
	    /// GET/SET the value to determine the place of the picture in a sorted collection.
	    /// </summary>
	    ushort SortIndex { get; set; }

		/// <summary>
		/// GET/SET if the jacquard shall be knitted in a knitting group.
		/// For internal use only.
		/// </summary>
		ushort JacquardSystemWorkflow { get; set; }

		/// <summary>
		/// GET the ColorSequence1 items collection.
		/// </summary>
		[NotNull]
		IEnumerable<IJacquardColorItemRef> ColorSequence1Items { get; }

		/// <summary>
		/// GET the ColorSequence2 items collection.
		/// </summary>
		[NotNull]
		IEnumerable<IJacquardColorItemRef> ColorSequence2Items { get; }

		/// <summary>
		/// Sets an index for each item in <see cref="ColorSequence1Items"/> and <see cref="ColorSequence2Items"/>
		/// determined by its <see cref="Key16"/>.
		/// </summary>
		void SetJacquardColorPerKey();

		/// <summary>
		/// Search for JacquardColorItemRef with a specified key in ColorySequence1 and ColorySequence2
		/// </summary>
		/// <param name="colorKey">JacquardColorItem key</param>
		/// <returns><see cref="IJacquardColorItemRef"/> if found, <see langword="null" /> otherwise.</returns>
		IJacquardColorItemRef GetColorItem(Key16 colorKey);

		/// <summary>
		/// Factory method to create the item.
		/// </summary>
		/// <returns>Created new item. Must not be null.</returns>
		IJacquardColorItemRef CreateJacquardColorItem();

		/// <summary>
		/// Searches in <see cref="JacquardColorItemsCollection"/> and adds the given item if it was not found.
		/// </summary>
		/// <param name="item">The item to add.</param>
		/// <returns><see langword="true" /> if the item was added, <see langword="false" /> otherwise.</returns>
		bool AddJacquardColorItem(IJacquardColorItemRef item);

		/// <summary>
		/// Searches for the given item in <see cref="JacquardColorItemsCollection"/> and removes it if found.
		/// </summary>
		/// <param name="item">The item to add.</param>
		/// <returns><see langword="true" /> if the item was removed, <see langword="false" /> otherwise.</returns>
		bool RemoveJacquardColorItem(IJacquardColorItemRef item);

		/// <summary>
		/// Sets <see cref="IJacquardColorItemRef.IsReliefColor"/> to <c>true</c> for the
		/// item with the given color key. All other items in the collection will have <see cref="IJacquardColorItemRef.IsReliefColor"/>
		/// set to <c>false</c>.
		/// If no item with the given color is found, all items will have <see cref="IJacquardColorItemRef.IsReliefColor"/>
		/// set to <c>false</c>.
		/// </summary>
		/// <param name="reliefJacColorItem">The item, that is to be set to <c>IsReliefColor = true</c>.</param>
		void UpdateRefliefColor(IJacquardColorItemRef reliefJacColorItem);
	}
}
