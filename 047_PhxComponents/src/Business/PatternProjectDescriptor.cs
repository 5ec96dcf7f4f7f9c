using System;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business
{
	/// <summary>
	/// Class PatternProjectDescriptor.
	/// </summary>
	/// <seealso cref="Phx.Components.Business.IPatternProjectDescriptor" />
	public class PatternProjectDescriptor
		: IPatternProjectDescriptor
	{
		/// <summary>
		/// Gets the name or identifier.
		/// </summary>
		/// <value>The name or identifier.</value>
		public string NameOrIdentifier { get; set; } = String.Empty;

		/// <summary>
		/// Gets or sets the project content as byte array.
		/// </summary>
		/// <value>The project content as byte array.</value>
		public Func<byte[]?>? ProjectContentAsByteArray { get; set; }
		/// <summary>
		/// Gets or sets the kind of the project.
		/// </summary>
		/// <value>The kind of the project.</value>
		public PatternProjectKind ProjectKind { get; set; }
		/// <summary>
		/// Gets or sets the type of the repository item.
		/// </summary>
		/// <value>The type of the repository item.</value>
		public RepositoryItemType RepositoryItemType { get; set; }

		/// <summary>
		/// Creates the specified x element.
		/// </summary>
		/// <param name="xElement">The x element.</param>
		/// <returns>PatternProjectDescriptor.</returns>
		internal static PatternProjectDescriptor? Create(XElement xElement)
		{
			// Returns null for any other element, which the group loader skips.
			if (xElement.Name.LocalName != "PatternProjectDescriptor")
			{
				return null;
			}
			var success = true;
			var projectDescriptor = new PatternProjectDescriptor();
			// Absent attributes keep their defaults; NameOrIdentifier stays empty.
			foreach (var xAttribute in xElement.Attributes())
			{
				switch (xAttribute.Name.LocalName)
				{
					case "ProjectKind":
					{
						// Enum.TryParse is case-sensitive and also accepts numeric strings,
						// including values outside the defined members.
						if (Enum.TryParse(xAttribute.Value, out PatternProjectKind projectKind))
						{
							projectDescriptor.ProjectKind = projectKind;
						}
						else
						{
							success = false;
						}
						break;
					}
					case "NameOrIdentifier":
					{
						projectDescriptor.NameOrIdentifier = xAttribute.Value;
						break;
					}
					case "RepositoryItemType":
					{
						if (Enum.TryParse(xAttribute.Value, out RepositoryItemType repositoryItemType))
						{
							projectDescriptor.RepositoryItemType = repositoryItemType;
						}
						else
						{
							success = false;
						}
						break;
					}
				}
			}
			// One unparsable enum attribute discards the whole descriptor.
			if (success)
			{
				return projectDescriptor;
			}
			return null;
		}

		/// <summary>
		/// Converts to xelement.
		/// </summary>
		/// <returns>XElement.</returns>
		internal XElement ToXElement()
		{
			// Enums are written by name, matching what Create parses; ProjectContentAsByteArray is
			// not serialized.
			var xElement = new XElement("PatternProjectDescriptor");
			xElement.Add
			(
				new XAttribute("ProjectKind", ProjectKind),
				new XAttribute("RepositoryItemType", RepositoryItemType)
			);
			// An empty name is omitted, and Create restores it as empty, so the round trip keeps
			// it.
			if (!String.IsNullOrEmpty(NameOrIdentifier))
			{
				xElement.Add(new XAttribute("NameOrIdentifier", NameOrIdentifier));
			}
			return xElement;
		}
	}
}
