using System;
using System.IO;

namespace Phx.Components.Business
{
	/// <summary>
	/// Class FileDescriptor.
	/// </summary>
	/// <seealso cref="Phx.Components.Business.IFileDescriptor" />
	public class FileDescriptor
		: IFileDescriptor
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string? Name { get; set; }
		/// <summary>
		/// Gets or sets the length.
		/// </summary>
		/// <value>The length.</value>
		public long? Length { get; set; }
		/// <summary>
		/// Gets or sets the change time UTC.
		/// </summary>
		/// <value>The change time UTC.</value>
		public DateTime? ChangeTimeUtc { get; set; }
		/// <summary>
		/// Gets or sets the file content as stream.
		/// </summary>
		/// <value>The file content as stream.</value>
		public Action<Stream>? FileContentAsStream { get; set; }
	}
}
