using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.PatternProject;
using Phx.Extensions;

namespace Phx.Components.Business
{
	/// <summary>
	/// Provides a descriptor about pattern projects.
	/// </summary>
	/// <remarks>
	/// The descriptor provides information about all projects that reside within a repository and its instances.
	/// </remarks>
	public class PatternProjectGroupDescriptor
		: IPatternProjectGroupDescriptor
	{
		/// <summary>
		/// Gets the static identifier.
		/// </summary>
		/// <value>The static identifier.</value>
		public System.Guid InstanceId { get; private set; } = StaticIdentifier.Id;

		/// <summary>
		/// Gets or sets the source.
		/// </summary>
		/// <value>The source.</value>
		public ProjectSource Source { get; set; }

		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		/// <value>The version.</value>
		public string? Version { get; set; }

		/// <summary>
		/// Gets the descriptors.
		/// </summary>
		/// <value>The descriptors.</value>
		public System.Collections.Generic.IEnumerable<IPatternProjectDescriptor> Descriptors
		{
			get
			{
				return descriptors;
			}
		}
		/// <summary>
		/// Creates the specified add to collection.
		/// </summary>
		/// <param name="addToCollection">if set to <c>true</c> [add to collection].</param>
		/// <returns>IPatternProjectDescriptor.</returns>
		public IPatternProjectDescriptor Create(bool addToCollection = false)
		{
			var descriptor = new PatternProjectDescriptor();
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
		public void Add(IPatternProjectDescriptor descriptor)
		{
			descriptors.Add(descriptor);
		}
		/// <summary>
		/// Loads the specified stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns><c>true</c> if loading succeeded, <c>false</c> otherwise.</returns>
		public bool Load(Stream stream)
		{
			// Malformed XML throws from here rather than returning false.
			var xElement = XElement.Load(stream);
			if (xElement.Name.LocalName != "PatternProjectGroupDescriptor")
			{
				return false;
			}
			var success = true;
			// Unknown attributes are ignored, and a missing one leaves the current value, so
			// InstanceId keeps the process identifier unless the stream supplies one.
			foreach (var xAttribute in xElement.Attributes())
			{
				switch (xAttribute.Name.LocalName)
				{
					case "Source":
					{
						if (System.Enum.TryParse(xAttribute.Value, out ProjectSource projectSource))
						{
							Source = projectSource;
						}
						else
						{
							success = false;
						}
						break;
					}
					case "InstanceId":
					{
						if (System.Guid.TryParse(xAttribute.Value, out System.Guid instanceId))
						{
							InstanceId = instanceId;
						}
						else
						{
							success = false;
						}
						break;
					}
					case "Version":
					{
						Version = xAttribute.Value;
						break;
					}
				}
			}
			// Attributes that parsed before a failure stay applied, but no descriptors are added.
			if (!success)
			{
				return false;
			}
			// Unrecognised or invalid child elements are skipped without failing the load; the
			// rest are appended to existing descriptors, not replacing them.
			var list = new List<IPatternProjectDescriptor>();
			foreach (var xDescriptor in xElement.Elements())
			{
				var descriptor = PatternProjectDescriptor.Create(xDescriptor);
				if (descriptor != null)
				{
					list.Add(descriptor);
				}
			}
			descriptors.AddRange(list);
			return true;
		}
		/// <summary>
		/// Converts to byte array.
		/// </summary>
		/// <returns>System.Byte[].</returns>
		public byte[]? ToByteArray()
		{
			var xElement = new XElement("PatternProjectGroupDescriptor");
			// Version is written only when non-null, since XAttribute rejects a null value.
			xElement.Add
			(
				new XAttribute("Source", Source.ToString()),
				new XAttribute("InstanceId", InstanceId.ToString()),
				Version != null ? new XAttribute("Version", Version) : null
			);
			// Only PatternProjectDescriptor instances are written; other implementations passed to
			// Add are left out.
			var query = from i in descriptors where i is PatternProjectDescriptor select (PatternProjectDescriptor)i;
			query.ForEach(i => xElement.Add(i.ToXElement()));
			var memoryStream = new MemoryStream();
			byte[]? result;
			try
			{
				xElement.Save(memoryStream, SaveOptions.DisableFormatting);
				// GetBuffer returns the whole backing array, which can be larger than the data,
				// e.g. 256 bytes of capacity for 180 written, so only Length bytes are copied.
				result = new byte[memoryStream.Length];
				System.Array.Copy(memoryStream.GetBuffer(), result, memoryStream.Length);
			}
			finally
			{
				if (memoryStream != null)
				{
					memoryStream.Dispose();
				}
			}
			return result;
		}
		/// <summary>
		/// The descriptors
		/// </summary>
		private readonly List<IPatternProjectDescriptor> descriptors = new List<IPatternProjectDescriptor>();
	}
}
