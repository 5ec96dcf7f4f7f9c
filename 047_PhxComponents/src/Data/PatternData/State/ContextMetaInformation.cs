/*
 * Formats a named metadata entry as one text line: "Name:" when Name is non-empty, Value when
 * non-null, then always a line break, so an empty entry gives just a newline.
 */
using Phx.Components.Data.PatternData;
using System.Linq;
using System.Text;

namespace Phx.Components.Data.PatternData.State
{
	public class ContextMetaInformation
		: CustomMetaDataItem
	{
		#region members
		public string Name { get; set; }
		#endregion

		#region methods
		#region public
		public override string ToString()
		{
			var result = new StringBuilder();
			if (!string.IsNullOrEmpty(this.Name))
			{
				result.Append(this.Name);
				result.Append(":");
			}
			if (this.Value != null)
			{
				result.Append(this.Value);
			}
			result.AppendLine();
			return result.ToString();
		}
		#endregion
		#endregion
	}
}
