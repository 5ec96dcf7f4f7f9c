/*
 * Holds a print layout made of three item collections (header, footer, body) together with the
 * paper id and the header and footer heights, and reads and writes it as an XML element tree.
 * Create, or a successful Load, must run before the collections are used. LoadFile and SaveFile
 * wrap Load and Save around a document on disk and clear the modified flag. Save writes a fixed
 * attribute and child-element layout chosen by the schema's version for this data set. Load
 * accepts two on-disk versions: version 1 matches attributes by name and version 2 matches them by
 * XmlKind. Bad values are reported to FileReportWriter, and only some of those errors abort
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.PrintData;

/// <summary>
///   The <see cref="CustomerLayout" /> class.
/// </summary>
internal class CustomerLayout : ICustomerLayout
{
	private string paperId;
	private PrintItems itemsHeader;
	private PrintItems itemsFooter;
	private PrintItems items;
	/// <summary>
	/// Set only through SetModified and cleared only after a successful LoadFile or SaveFile.
	/// </summary>
	private bool isModified;
	/// <summary>
	/// Becomes true on every SaveFile, or takes the value read from the file.
	/// </summary>
	private bool isCustomized;

	/// <summary>
	///   Initializes an empty instance of the <see cref="CustomerLayout" />.
	/// </summary>
	public void Create(string id)
	{
		// Replaces any existing collections with empty ones owned by this layout.
		paperId = id;

		items = new PrintItems(this);
		itemsHeader = new PrintItems(this);
		itemsFooter = new PrintItems(this);
	}

	/// <inheritdoc />
	public string PaperId => paperId;

	/// <inheritdoc />
	public bool IsCustomized => isCustomized;

	/// <inheritdoc />
	public IPrintItems PrintItemsHeader => itemsHeader;

	/// <inheritdoc />
	public IPrintItems PrintItemsFooter => itemsFooter;

	/// <inheritdoc />
	public double HeaderHeight { get; set; }

	/// <inheritdoc />
	public double FooterHeight { get; set; }

	/// <inheritdoc />
	public IPrintItems PrintItems => items;

	/// <inheritdoc />
	public bool IsModified => isModified;

	/// <inheritdoc />
	public void SetModified() => isModified = true;

	#region file operations
	/// <inheritdoc />
	public bool LoadFile(string filename)
	{
		// Returns false, without reporting anything, when the file is missing or has no root. When
		// Load fails it also returns false and leaves isModified unchanged.
		if (!File.Exists(filename))
		{
			return false;
		}

		YDocument xml = YDocument.Load(filename);
		if (xml.Root == null)
		{
			return false;
		}

		if (!Load(xml.Root))
		{
			return false;
		}

		isModified = false;
		return true;
	}

	/// <inheritdoc />
	public Dimension<int>? LoadPreview(string filename)
	{
		// Always throws. Callers must not ask a customer layout for a preview.
		throw new NotSupportedException("A preview is not available for customer layouts.");
	}

	/// <inheritdoc />
	public void Scale(string newPaperId, double xScale, double yScale)
	{
		// Only the paper id changes here. The heights are not scaled, while all three item
		// collections are.
		paperId = newPaperId;
		items.Scale(xScale, yScale);
		itemsFooter.Scale(xScale, yScale);
		itemsHeader.Scale(xScale, yScale);
	}

	/// <inheritdoc />
	public bool SaveFile(string filename)
	{
		// The latest schema is loaded before Save reads the version number it uses to pick the
		// output layout.
		IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
		storageSchema.LoadLatestSchema();

		// Marks the layout customized and then removes hidden items from the in-memory
		// collections, so both changes persist after saving.
		isCustomized = true;
		RemoveHiddenItems();

		YDocument xml = new();
		xml.WriteHeader();
		xml.Root!.Add(Save(storageSchema, new YElement("Layout")));
		xml.Save(filename, YElementSaveFormat.None);
		isModified = false;
		return true;
	}

	#endregion file operations

	/// <inheritdoc />
	public string LoadedSchemaVersion { get; set; }

	#region node operations
	/// <inheritdoc />
	public YElement? Save(IStorageSchema schema, YElement targetNode)
	{
		// Version 2 writes the full layout, version -1 produces no element, and any other value
		// throws VersionNotFoundException.
		int v = schema[StorageDataIdentifier.dataset166];
		switch (v)
		{
			case 2:
				targetNode.SetAttributeValue("v", v);
				targetNode.SetAttributeValue("schema", schema.SchemaVersion);
				targetNode.SetAttributeValue("mssv", schema.MinimalSupportedSoftwareVersion);
				targetNode.SetAttributeValue("a0", paperId);
				targetNode.SetAttributeValue("a1", HeaderHeight);
				targetNode.SetAttributeValue("a2", FooterHeight);
				targetNode.SetAttributeValue("a3", isCustomized);
				// The child element names are fixed by position: e0 is the header, e1 the footer
				// and e2 the body items. Load expects the same names.
				targetNode.Add(itemsHeader.Save(schema, new("e0")));
				targetNode.Add(itemsFooter.Save(schema, new("e1")));
				targetNode.Add(items.Save(schema, new("e2")));
				return targetNode;
			case -1:
				return null;
			default:
				throw new VersionNotFoundException(GetType().FullName + ": " + v);
		}
	}

	/// <inheritdoc />
	public bool Load(YElement node)
	{
		// VersionAttribute selects the parser. Version -1 is treated as the wrong node, and an
		// unknown version is reported but still falls through to return true.
		switch (node.VersionAttribute())
		{
			case 1:
			{
				string value = string.Empty;
				for (bool hasAttribute = node.AttribIteratorFirst(); hasAttribute; hasAttribute = node.AttribIteratorNext())
				{
					switch (node.AttribIteratorName)
					{
						case "v":
							break;

						case "schema":
							// Files whose schema version is below 6.5 are rejected. The parsed
							// text stays in value, which the mssv check below uses.
							if (node.AttribIteratorValue(out value) && double.Parse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture) < 6.5)
							{
								FileReportWriter.AddError(node.Name.LocalName, "schema", FileReport.ErrorType.VersionUnsupported, false);
								return false;
							}
							break;

						case "mssv":
							string version;
							if (node.AttribIteratorValue(out version))
							{
								StorageSchema storageSchema = new();
								if (!StorageSchema.IsPossibleToLoad(version))
								{
									FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, version, true);
									return false;
								}

								// This comparison parses value, which holds the text of the schema
								// attribute, so it relies on schema having been iterated before
								// mssv. The layout is rejected when that version is newer than the
								// latest one known.
								if (double.Parse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture) > double.Parse(storageSchema.LatestSchemaVersion, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture))
								{
									FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, version, true);
									return false;
								}
							}
							break;

						case "a0":
							if (!node.AttribIteratorValue(out paperId))
							{
								// A bad paper id or height is reported as an error, but loading
								// goes on with whatever value the out parameter left.
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
							}
							break;

						case "a1":
							if (node.AttribIteratorValue(out double height))
							{
								HeaderHeight = height;
							}
							else
							{
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
							}
							break;

						case "a2":
							if (node.AttribIteratorValue(out double footer))
							{
								FooterHeight = footer;
							}
							else
							{
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
							}
							break;

						// Version 1 reads the customized flag from an attribute named
						// "customized", while Save writes it as a3.
						case "customized":
							if (!node.AttribIteratorValue(out isCustomized))
							{
								FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
							}
							break;

						default:
							FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
							break;
					}
				}

				foreach (YElement xe in node.Elements())
				{
					switch (xe.Name.LocalName)
					{
						case "e0":
							// Each collection is rebuilt from scratch before loading, and a failed
							// child load aborts the whole Load with false.
							itemsHeader = new PrintItems(this);
							if (!itemsHeader.Load(xe))
							{
								return false;
							}
							break;

						case "e1":
							itemsFooter = new PrintItems(this);
							if (!itemsFooter.Load(xe))
							{
								return false;
							}
							break;

						case "e2":
							items = new PrintItems(this);
							if (!items.Load(xe))
							{
								return false;
							}
							break;

						default:
							FileReportWriter.AddWarning(node.Name.LocalName, xe.Name.LocalName, FileReport.WarningType.ValueIgnored);
							break;
					}
				}
			}
			break;

			case 2:
			{
				string value = string.Empty;
				// Same rules as version 1, but attributes and elements are identified by XmlKind
				// values instead of string names.
				for (XmlKind xa = node.AttribIteratorXmlKindFirst(); xa != XmlKind.None; xa = node.AttribIteratorXmlKindNext())
				{
					switch (xa)
					{
						case XmlKind.v:
							break;

						case XmlKind.schema:
							if (node.AttribIteratorValue(out value) && double.Parse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture) < 6.5)
							{
								FileReportWriter.AddError(node.Name.LocalName, XmlKind.schema, FileReport.ErrorType.VersionUnsupported, false);
								return false;
							}
							break;

						case XmlKind.mssv:
							string version;
							if (node.AttribIteratorValue(out version))
							{
								StorageSchema storageSchema = new();
								if (!StorageSchema.IsPossibleToLoad(version))
								{
									FileReportWriter.AddError(node.Name.LocalName, XmlKind.mssv, FileReport.ErrorType.OnlyForNewerRelease, version, true);
									return false;
								}

								if (double.Parse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture) > double.Parse(storageSchema.LatestSchemaVersion, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture))
								{
									FileReportWriter.AddError(node.Name.LocalName, XmlKind.mssv, FileReport.ErrorType.OnlyForNewerRelease, version, true);
									return false;
								}
							}
							break;

						case XmlKind.a0:
							if (!node.AttribIteratorValue(out paperId))
							{
								FileReportWriter.AddError(node.Name.LocalName, xa, FileReport.ErrorType.InvalidValue, false);
							}
							break;

						case XmlKind.a1:
							if (node.AttribIteratorValue(out double height))
							{
								HeaderHeight = height;
							}
							else
							{
								FileReportWriter.AddError(node.Name.LocalName, xa, FileReport.ErrorType.InvalidValue, false);
							}
							break;

						case XmlKind.a2:
							if (node.AttribIteratorValue(out double footer))
							{
								FooterHeight = footer;
							}
							else
							{
								FileReportWriter.AddError(node.Name.LocalName, xa, FileReport.ErrorType.InvalidValue, false);
							}
							break;

						case XmlKind.a3:
							if (!node.AttribIteratorValue(out isCustomized))
							{
								FileReportWriter.AddError(node.Name.LocalName, xa, FileReport.ErrorType.InvalidValue, false);
							}
							break;

						default:
							FileReportWriter.AddWarning(node.Name.LocalName, xa, FileReport.WarningType.ValueIgnored);
							break;
					}
				}

				for (XmlKind xa = node.ElementIteratorXmlKindFirst(out YElement xe); xa != XmlKind.None; xa = node.ElementIteratorXmlKindNext(xe))
				{
					switch (xa)
					{
						case XmlKind.e0:
							itemsHeader = new PrintItems(this);
							if (!itemsHeader.Load(xe))
							{
								return false;
							}
							break;

						case XmlKind.e1:
							itemsFooter = new PrintItems(this);
							if (!itemsFooter.Load(xe))
							{
								return false;
							}
							break;

						case XmlKind.e2:
							items = new PrintItems(this);
							if (!items.Load(xe))
							{
								return false;
							}
							break;

						default:
							FileReportWriter.AddWarning(node.Name.LocalName, xe.Name.LocalName, FileReport.WarningType.ValueIgnored);
							break;
					}
				}
			}
			break;

			case -1:
				// A node without a recognisable version is treated as a foreign element and is
				// rejected.
				FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
				return false;
			default:
				FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
				break;
		}

		// Ensures all three collections exist even if the file lacked e0, e1 or e2, or Create was
		// never called.
		itemsHeader ??= new PrintItems(this);
		itemsFooter ??= new PrintItems(this);
		items ??= new PrintItems(this);

		return true;
	}

	#endregion node operations

	private void RemoveHiddenItems()
	{
		// remove hidden items
		if (itemsHeader != null)
		{
			// ToList takes a snapshot, so calling Remove while looping does not change the
			// sequence being enumerated.
			foreach (IPrintItemBase item in itemsHeader.Items.ToList())
			{
				if (item.IsHidden)
				{
					itemsHeader.Remove(item);
				}
			}

			foreach (IPrintItemBase item in itemsFooter.Items.ToList())
			{
				if (item.IsHidden)
				{
					itemsFooter.Remove(item);
				}
			}

			foreach (IPrintItemBase item in items.Items.ToList())
			{
				if (item.IsHidden)
				{
					items.Remove(item);
				}
			}
		}
	}
}
