using System.IO;
using System.Windows;
using Phx.Components.Business.DataObject.ExtensionMethods;

namespace Phx.Components.Business
{
	/// <summary>
	/// The drag and drop data formats of the pattern projects on a data object: the pattern project
	/// group (format <see cref="IPatternProjectGroupDescriptorExtensions.FormatTypeString"/>, the XML that
	/// <see cref="PatternProjectGroupDescriptor.ToByteArray"/> writes), the content of its n-th project
	/// (format "PatternProjectContent" followed by n, the project file's bytes) and managed values
	/// that the repository views put on their drags ("RepositoryId", "RepositoryIdCollection",
	/// "RepositoryType").
	/// </summary>
	public static class NetDataObjectExtensions
	{
		/// <summary>
		/// The format of a project's content, followed by the project's index in the group.
		/// </summary>
		public const string PatternProjectContentFormat = "PatternProjectContent";

		/// <summary>
		/// Reads the pattern project group of the data object; null when it holds none or the group
		/// cannot be read. With <paramref name="withContent"/> each project reads its content from
		/// the data object when asked for it; without, the projects only describe themselves (as a
		/// drag over a target needs).
		/// </summary>
		public static IPatternProjectGroupDescriptor GetPatterProjectGroupData(this IDataObject dataObject, bool withContent = false)
		{
			Stream? stream = ToStream(dataObject.GetDataEx(IPatternProjectGroupDescriptorExtensions.FormatTypeString));
			if (stream == null)
			{
				return null;
			}

			IPatternProjectGroupDescriptor groupDescriptor = DependencyInjectionFactory.GetInstance<IPatternProjectGroupDescriptor>();
			using (stream)
			{
				if (!groupDescriptor.Load(stream))
				{
					return null;
				}
			}

			if (withContent)
			{
				int index = 0;
				foreach (IPatternProjectDescriptor descriptor in groupDescriptor.Descriptors)
				{
					string format = PatternProjectContentFormat + index++;
					descriptor.ProjectContentAsByteArray = () =>
					{
						using Stream? content = ToStream(dataObject.GetDataEx(format));
						if (content == null)
						{
							return null;
						}
						using var memoryStream = new MemoryStream();
						content.CopyTo(memoryStream);
						return memoryStream.ToArray();
					};
				}
			}

			return groupDescriptor;
		}

		/// <summary>
		/// The data of the format as it was stored (no conversion to another format); null when the
		/// data object holds no data of that format.
		/// </summary>
		public static object GetDataEx(this IDataObject dataObject, string format)
		{
			return dataObject.GetDataPresent(format, false) ? dataObject.GetData(format, false) : null;
		}

		/// <summary>
		/// Puts a managed value on the data object under the format, as it is (no other formats are
		/// added for it); <see cref="GetDataEx"/> reads it back.
		/// </summary>
		public static void SetManagedData(this IPhxDataObject dataObject, string format, object value)
		{
			new System.Windows.DataObject(dataObject).SetData(format, value, false);
		}

		private static Stream? ToStream(object data)
		{
			return data switch
			{
				Stream stream => stream,
				byte[] bytes => new MemoryStream(bytes),
				_ => null
			};
		}
	}
}
