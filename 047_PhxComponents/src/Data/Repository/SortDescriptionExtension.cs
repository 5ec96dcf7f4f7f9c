/*
 * Packs a sort description into one uint: bits 0–15 hold the signed sort index, bits 16–23 the
 * sort property and bits 24–31 the sort direction, and each setter clears only its own field. For
 * example, SortDescription(-1, property 2, direction 1) gives 0x0102FFFF, and SortIndex reads -1
 * back.
 */
namespace Phx.Components.Data.Repository;

public static class SortDescriptionExtension
{
	public static short             SortIndex(this uint        sortDescription) => (short) ((ushort) (sortDescription & 0xFFFF));

	public static SortPropertyType  SortProperty(this uint     sortDescription) => (SortPropertyType)  ((byte) ((sortDescription >> 16) & 0xFF));

	public static SortDirectionType SortDirection(this uint    sortDescription) => (SortDirectionType) ((byte) ((sortDescription >> 24) & 0xFF));

	public static uint SortDescription(this short sortIndex, SortPropertyType sortProperty, SortDirectionType sortDirection) => ((uint) sortDirection << 24) | ((uint) sortProperty << 16) | (ushort) sortIndex;

	public static uint  SetSortIndex(this uint        sortDescription, short              newSortIndex)        => (sortDescription & 0xFFFF0000) | (ushort) newSortIndex;

	public static uint SetSortProperty(this uint      sortDescription, SortPropertyType   newSortProperty)    => (sortDescription & 0xFF00FFFF) | ((uint) newSortProperty    << 16);

	public static uint SetSortDirection(this uint     sortDescription, SortDirectionType  newSortDirection)   => (sortDescription & 0x00FFFFFF) | ((uint) newSortDirection   << 24);
}
