using System.Collections.Generic;

namespace Phx.Components.Business
{
	/// <summary>
	/// Class FileGroupDescriptor.
	/// </summary>
	/// <seealso cref="Phx.Components.Business.IFileGroupDescriptor" />
	public class FileGroupDescriptor
		: IFileGroupDescriptor
	{
		/// <summary>
		/// Gets the descriptors.
		/// </summary>
		/// <value>The descriptors.</value>
		internal System.Collections.Generic.IEnumerable<FileDescriptor> Descriptors
		{
			get
			{
				// Returns the live list, so later additions show through to callers.
				return descriptors;
			}
		}
		/// <summary>
		/// Creates the specified add to collection.
		/// </summary>
		/// <param name="addToCollection">if set to <c>true</c> [add to collection].</param>
		/// <returns>IFileDescriptor.</returns>
		public IFileDescriptor Create(bool addToCollection = false)
		{
			// Without addToCollection the descriptor is detached and appears in Descriptors only
			// after Add.
			var descriptor = new FileDescriptor();
			if (addToCollection)
			{
				descriptors.Add(descriptor);
			}
			return descriptor;
		}
		/// <summary>
		/// Adds the specified descriptor.
		/// </summary>
		/// <param name="descriptor">The descriptor.</param>
		public void Add(IFileDescriptor descriptor)
		{
			// Only FileDescriptor instances are accepted; any other implementation throws
			// InvalidCastException.
			descriptors.Add((FileDescriptor)descriptor);
		}
		/// <summary>
		/// The descriptors
		/// </summary>
		private readonly System.Collections.Generic.List<FileDescriptor> descriptors = new();
	}
}
