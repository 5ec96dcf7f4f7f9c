/*
 * Holds one selectable filter criterion and whether it is checked; data only.
 */
namespace Phx.Components.Business
{
	public class FilterCriteriaItem
	{
		public string Name { get; set; }
		public string GroupId { get; set; }
		public bool IsChecked { get; set; }
	}
}
