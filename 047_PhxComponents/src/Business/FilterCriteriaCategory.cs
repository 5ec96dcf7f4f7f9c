/*
 * Holds a named group of filter criteria items; data only.
 */
using System.Collections.Generic;

namespace Phx.Components.Business
{
	public class FilterCriteriaCategory
	{
		public string Name { get; set; }
		/// <summary>
		/// Stays null until a caller assigns a list.
		/// </summary>
		public List<FilterCriteriaItem> FilterCriteriaItems { get; set; }
	}
}
