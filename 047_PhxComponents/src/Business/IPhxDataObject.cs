/*
 * Extends the COM IDataObject with SetData overloads for a file group descriptor and a pattern
 * project group descriptor.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Phx.Components.Business
{
	/// <summary>
	/// See <see cref="IDataObject"/>
	/// </summary>
	[Guid("AF8DD2D5-4676-473A-9326-7530E37E56A5")]
	public interface IPhxDataObject : IDataObject
	{
		void SetData(IFileGroupDescriptor groupDescriptor);
		void SetData(IPatternProjectGroupDescriptor groupDescriptor);
	}
}
