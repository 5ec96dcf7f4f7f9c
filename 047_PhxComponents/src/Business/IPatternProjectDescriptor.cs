/*
 * Describes one pattern project by kind, name or identifier and repository type; its content comes
 * from a byte-array factory invoked on demand.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business
{
	public interface IPatternProjectDescriptor
	{
		PatternProjectKind ProjectKind { get; set; }
		string NameOrIdentifier { get; set; }
		RepositoryItemType RepositoryItemType { get; set; }
		Func<byte[]> ProjectContentAsByteArray { get; set; }
    }
}
