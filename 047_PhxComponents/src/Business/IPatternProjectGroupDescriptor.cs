/*
 * Groups project descriptors under a source, a get-only instance id and a version. Create builds a
 * descriptor and optionally adds it, Add appends one, and Load reads from a stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business
{
	[Guid("677B7714-DE77-4E2B-BBB1-BFA3B43831D7")]
	public interface IPatternProjectGroupDescriptor
	{
		ProjectSource Source { get; set; }
		Guid InstanceId { get; }
		string Version { get; set; }
		IEnumerable<IPatternProjectDescriptor> Descriptors { get; }
        IPatternProjectDescriptor Create(bool addToCollection = false);
		void Add(IPatternProjectDescriptor descriptor);

		bool Load(Stream stream);

    }
}
