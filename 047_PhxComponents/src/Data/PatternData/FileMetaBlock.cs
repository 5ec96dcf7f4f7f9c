/*
 * Reads and writes small XML metadata documents that describe the program's data files, and turns
 * images into JPEG byte arrays. Each concrete meta block derives from MetaBlockBase, which owns
 * one XDocument. Each top-level value is a child element of the root, named after an enum member,
 * and its text is the stored value. Repeated entries such as single patterns or shapes are sibling
 * elements that carry their values as attributes, wrapped by MetaNodeBase subclasses. Typed
 * properties convert to and from text on every access and never cache anything, so loading a file
 * immediately changes what every property returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Translation;

#nullable enable

namespace Phx.Components.Data.PatternData
{
	/// <summary>
	/// Static container for the JPEG helpers and the nested meta block classes; it holds no state
	/// of its own.
	/// </summary>
	public static class FileMetaBlock
	{
		/// <summary>
		/// Renders a GDI+ image onto a new bitmap of the same pixel size and DPI, then encodes that
		/// bitmap as JPEG at low quality, for example for a compact thumbnail.
		/// </summary>
		public static byte[] ImageAsJpeg(this Image image)
		{
			using (Bitmap bmp = new Bitmap(image.Width, image.Height))
			{
				// Copying the source DPI keeps the drawn image at its pixel size;
				// DrawImageUnscaled honours the image's physical size, so differing resolutions
				// would otherwise rescale it.
				bmp.SetResolution(image.HorizontalResolution, image.VerticalResolution);
				using (Graphics gr = Graphics.FromImage(bmp))
				{
					// JPEG has no alpha channel, so transparent source pixels are filled with
					// white first instead of whatever the encoder would make of them.
					gr.Clear(Color.White);
					gr.DrawImageUnscaled(image, 0, 0);
				}
				using (MemoryStream ms = new())
				{
					System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
					EncoderParameters myEncoderParameters = new EncoderParameters(1);
					// Quality 25 on the 0–100 scale trades detail for small output; raising it
					// grows the byte array.
					EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, 25L);
					myEncoderParameters.Param[0] = myEncoderParameter;
					// The encoder is chosen by MIME type because Bitmap.Save with encoder
					// parameters needs an ImageCodecInfo rather than an ImageFormat.
					ImageCodecInfo jgpEncoder = GetEncoderInfo("image/jpeg");
					bmp.Save(ms, jgpEncoder, myEncoderParameters);
					return ms.ToArray();
				}
			}
		}

		/// <summary>
		/// Encodes a WPF bitmap source as a single-frame JPEG; unlike the GDI+ overload, it does
		/// not flatten transparency or resample, and it uses full quality.
		/// </summary>
		public static byte[] ImageAsJpeg(this BitmapSource source)
		{
			var enc = new JpegBitmapEncoder();
			enc.Frames.Add(BitmapFrame.Create(source));
			// QualityLevel 100 is the top of the WPF encoder's 1–100 range, so this overload
			// yields larger output than the quality-25 GDI+ one.
			enc.QualityLevel = 100;

            using MemoryStream ms = new();
            enc.Save(ms);
            return ms.ToArray();
        }

		/// <summary>
		/// Linear scan over the installed GDI+ encoders; the first whose MimeType equals the
		/// argument by exact, case-sensitive string comparison wins, and no match gives null.
		/// </summary>
		private static ImageCodecInfo? GetEncoderInfo(string mimeType)
		{
			var encoders = ImageCodecInfo.GetImageEncoders();
			for (int j = 0; j < encoders.Length; j++)
			{
				if (encoders[j].MimeType == mimeType)
				{
					return encoders[j];
				}
			}
			return null;
		}

		/// <summary>
		/// Base for all meta blocks: wraps one XDocument and offers name-keyed get and set helpers
		/// for direct children of its root element. Subclasses map each property to an enum member
		/// whose name becomes the XML element name. Renaming an enum member therefore changes the
		/// tag that is written and stops existing files from being read for that value.
		/// </summary>
		public abstract class MetaBlockBase
		{
			/// <summary>
			/// The whole metadata document; Load replaces it, so references obtained before a load
			/// point into the old document.
			/// </summary>
			private XDocument metaBlock = new XDocument();
			/// <summary>
			/// Cached root of metaBlock; every lookup and insert goes through it, so it must be
			/// reassigned together with metaBlock.
			/// </summary>
			private XElement rootNode;

			protected MetaBlockBase()
			{
				// A new block starts as an empty MetaInfo root, ready for setters to append
				// children.
				rootNode = new XElement("MetaInfo");
				metaBlock.Add(rootNode);
			}

			/// <summary>
			/// Replaces the in-memory document with the file's content; parse or IO errors surface
			/// as exceptions from XDocument.Load, so the true return value carries no information.
			/// </summary>
			public bool Load(string filename)
			{
				metaBlock = XDocument.Load(filename);
				// The loaded root is used whatever its name, so a file whose root is not MetaInfo
				// still loads and is searched by child names only.
				rootNode = metaBlock.Root;
				return true;
			}

			/// <summary>
			/// Same as the file overload but reads from the stream's current position.
			/// </summary>
			public bool Load(Stream stream)
			{
				metaBlock = XDocument.Load(stream);
				rootNode = metaBlock.Root;
				return true;
			}

			/// <summary>
			/// Writes the whole document, including any elements this class does not know about,
			/// because nothing is filtered on load.
			/// </summary>
			public void Save(string filename)
			{
				metaBlock.Save(filename);
			}

			public void Save(Stream stream)
			{
				metaBlock.Save(stream);
			}

			/// <summary>
			/// Wraps one repeated XML element, such as a single pattern entry, and stores its
			/// fields as attributes named after enum members rather than as child elements.
			/// </summary>
			public abstract class MetaNodeBase
			{
				/// <summary>
				/// The wrapped element; setters write straight into it, so changes appear in the
				/// owning document when the element is attached there.
				/// </summary>
				public XElement XmlNode { get; set; }

				/// <summary>
				/// Returns the attribute text named by the key, or an empty string when no element
				/// is wrapped or the attribute is absent, so callers cannot tell missing from
				/// empty.
				/// </summary>
				protected string GetValue(Enum key)
				{
					if (XmlNode == null)
						return string.Empty;

					XAttribute child = XmlNode.Attribute(key.ToString());
					if (child != null)
						return child.Value;
					else
						return string.Empty;
				}

				/// <summary>
				/// SetAttributeValue creates or overwrites the attribute; a null value removes it.
				/// Unlike GetValue, there is no guard for a missing XmlNode.
				/// </summary>
				protected void SetValue(Enum key, String value) => XmlNode.SetAttributeValue(key.ToString(), value);
			}

			/// <summary>
			/// Looks up the first direct child of the root whose local name matches the key. Only
			/// that first match is read when duplicates exist, and a missing element reads as an
			/// empty string.
			/// </summary>
			protected string GetValue(Enum key)
			{
				// Matching on LocalName ignores any XML namespace on the element, so namespaced
				// and plain tags with the same name are treated alike.
				var foundElement = rootNode.Elements().FirstOrDefault(e => e.Name.LocalName == key.ToString());
				return foundElement?.Value ?? string.Empty;
			}

			/// <summary>
			/// Upsert for top-level values: updates the first element with the key's name or
			/// appends a new one at the end of the root. Calling it repeatedly never creates
			/// duplicates.
			/// </summary>
			protected void SetValue(Enum key, string value)
			{
				var foundElement = rootNode.Elements().FirstOrDefault(e => e.Name.LocalName == key.ToString());
				// replace if there is already an entry for this tag, otherwise create it
				if (foundElement == null)
				{
					foundElement = new XElement(key.ToString());
					rootNode.Add(foundElement);
				}
				// Setting XElement.Value replaces all content of the element with a single text
				// node, dropping any child elements it had.
				foundElement.Value = value;
			}

            /// <summary>
            /// Lazy query over root children with the key's name; it is re-evaluated on each
            /// enumeration, so elements added later show up in later loops.
            /// </summary>
            protected IEnumerable<XElement> GetSubNodes(Enum key)
            {
				return rootNode.Elements().Where(entry => entry.Name.LocalName == key.ToString());
            }

			/// <summary>
			/// Appends without any duplicate check, so each call adds another sibling even for
			/// identical content.
			/// </summary>
			protected void AddSubNode(XElement element)
            {
				rootNode.Add(element);
            }
		}

		/// <summary>
		/// Metadata for a pattern file. It holds top-level descriptive values plus any number of
		/// SinglePatterns child elements, one per contained pattern. Its timestamps are written in
		/// the "s" format, while the other blocks in this file use "u".
		/// </summary>
		public sealed class PatternMetaBlock : MetaBlockBase
		{
			/// <summary>
			/// One entry under the pattern block; its Name, Order, Width, Height and Runtime live
			/// as attributes of a SinglePatterns element.
			/// </summary>
			public class SinglePatternMetaNode : MetaNodeBase
			{
				/// <summary>
				/// Member names are the attribute names written to the file, so they must stay
				/// stable for existing files to read back.
				/// </summary>
				private enum XmlNodeTags
				{
					Name,
					Order,
					Width,
					Height,
					Runtime
				}

				public string Order
				{
					get => GetValue(XmlNodeTags.Order);
					set => SetValue(XmlNodeTags.Order, value);
				}

				public string Name
				{
					get => GetValue(XmlNodeTags.Name);
					set => SetValue(XmlNodeTags.Name, value);
				}

				public int Width
				{
					// A missing or non-numeric attribute reads as 0, for example "abc" gives 0
					// while "12" gives 12, so 0 also stands for "unknown".
					get => int.TryParse(GetValue(XmlNodeTags.Width), out int result) ? result : 0;

					set => SetValue(XmlNodeTags.Width, value.ToString());
				}

				public int Height
				{
					get => int.TryParse(GetValue(XmlNodeTags.Height), out int result) ? result : 0;

					set => SetValue(XmlNodeTags.Height, value.ToString());
				}

				/// <summary>
				/// Uses the invariant "c" format, for example 1 day and 2 hours becomes
				/// "1.02:00:00". A null span stores an empty attribute rather than removing it.
				/// </summary>
				public void SetRuntime(TimeSpan? span) => SetValue(XmlNodeTags.Runtime, span?.ToString("c") ?? string.Empty);

				/// <summary>
				/// Read-only counterpart of SetRuntime; an empty or unparseable attribute yields
				/// null, so a null written by SetRuntime comes back as null.
				/// </summary>
				public TimeSpan? Runtime =>
					TimeSpan.TryParse(GetValue(XmlNodeTags.Runtime), out TimeSpan result)
						? result
						: default(TimeSpan?);
			}

			/// <summary>
			/// Each member name is both the element tag written to the file and the lookup key;
			/// enum order and numeric values play no part.
			/// </summary>
			private enum XmlTags
			{
				MachineName,
				FileSchema,
				Description,
				FirstProcessor,
				FirstTimestamp,
				FirstVersion,
				FirstModification,
				LastProcessor,
				LastTimestamp,
				LastVersion,
				LastModification,
				Thumbnail,
				FabricThumbnail,
				SinglePatterns,
                StreamLock,
                Application
            }

			public string MachineName
			{
				get => GetValue(XmlTags.MachineName);

				set => SetValue(XmlTags.MachineName, value);
			}

			public string FileSchema
			{
				get => GetValue(XmlTags.FileSchema);

				set => SetValue(XmlTags.FileSchema, value);
			}

			public string StreamLock
			{
				get => GetValue(XmlTags.StreamLock);
				set => SetValue(XmlTags.StreamLock, value);
			}

			public string Application
			{
				get => GetValue(XmlTags.Application);
				set => SetValue(XmlTags.Application, value);
			}

			public string Description
			{
				get => GetValue(XmlTags.Description);
				set => SetValue(XmlTags.Description, value);
			}

			public string FirstProcessor
			{
				get => GetValue(XmlTags.FirstProcessor);
				set => SetValue(XmlTags.FirstProcessor, value);
			}

			public DateTime FirstTimestamp
			{
				// Parses with the current translation culture and AdjustToUniversal. An "s" string
				// carries no zone, so its clock value is returned unchanged, while a missing or
				// unparseable value yields DateTime.MinValue.
				get => DateTime.TryParse(GetValue(XmlTags.FirstTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				// The "s" format writes yyyy-MM-ddTHH:mm:ss with no zone marker and drops
				// fractions of a second, so a round trip keeps whole seconds only.
				set => SetValue(XmlTags.FirstTimestamp, value.ToString("s"));
			}

			public string FirstVersion
			{
				get => GetValue(XmlTags.FirstVersion);

				set => SetValue(XmlTags.FirstVersion, value);
			}

			public ModificationHistoryClassification FirstModification
			{
				// Enum.TryParse matches member names case-sensitively and also accepts numeric
				// strings; a missing tag reads as Created, so absence and an explicit Created look
				// the same.
				get => Enum.TryParse(GetValue(XmlTags.FirstModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.FirstModification, value.ToString());
			}

			public string LastProcessor
			{
				get => GetValue(XmlTags.LastProcessor);

				set => SetValue(XmlTags.LastProcessor, value);
			}

			public DateTime LastTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.LastTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.LastTimestamp, value.ToString("s"));
			}

			public string LastVersion
			{
				get => GetValue(XmlTags.LastVersion);

				set => SetValue(XmlTags.LastVersion, value);
			}

			public ModificationHistoryClassification LastModification
			{
				get => Enum.TryParse(GetValue(XmlTags.LastModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.LastModification, value.ToString());
			}

			public byte[] Thumbnail
			{
				// A missing tag gives an empty string, which decodes to an empty array; malformed
				// Base64 text throws FormatException here.
				get => Convert.FromBase64String(GetValue(XmlTags.Thumbnail));

				// Stored as one Base64 text element, so the XML grows by about four characters for
				// every three bytes of image data.
				set => SetValue(XmlTags.Thumbnail, Convert.ToBase64String(value));
			}

			public byte[] FabricThumbnail
			{
				get => Convert.FromBase64String(GetValue(XmlTags.FabricThumbnail));

				set => SetValue(XmlTags.FabricThumbnail, Convert.ToBase64String(value));
			}

			public IEnumerable<SinglePatternMetaNode> SinglePatterns
			{
				// Each enumeration creates fresh wrapper objects around the live elements, so
				// setters on a yielded node edit the document directly.
				get => GetSubNodes(XmlTags.SinglePatterns).Select(element => new SinglePatternMetaNode { XmlNode = element });
            }

			/// <summary>
			/// Builds one pattern entry and appends it to the root; the element name SinglePatterns
			/// must match XmlTags.SinglePatterns, or the SinglePatterns property will not find the
			/// entry.
			/// </summary>
			public void AddSinglePatternMetaNode(string name, string order, TimeSpan? runtime, int width, int height)
            {
				var node = new SinglePatternMetaNode()
				{
					XmlNode = new XElement("SinglePatterns"),
					Name = name,
					Order = order,
					Width = width,
					Height = height,
				};
				// Runtime has no settable property, so it is written through SetRuntime after the
				// initializer has set the other attributes.
				node.SetRuntime(runtime);
				// Calling this twice with the same arguments appends two separate entries, because
				// AddSubNode does not deduplicate.
				AddSubNode(node.XmlNode);
			}
		}

		/// <summary>
		/// Metadata for a knitting element file, with sizes, design rows, module type, fabric type,
		/// history fields and two Base64 thumbnails. Its timestamps use the "u" format.
		/// </summary>
		public sealed class KnittingElementMetaBlock : MetaBlockBase
		{
			/// <summary>
			/// As in the other blocks, these names are the element tags in the file; order here
			/// does not affect the XML.
			/// </summary>
			private enum XmlTags
			{
				FileSchema,
				FabricType,
				Type,
				Width,
				Height,
				DesignRows,
				Description,
				LastProcessor,
				LastTimestamp,
				LastVersion,
				LastModification,
				Thumbnail,
				FabricThumbnail,
				FirstProcessor,
				FirstTimestamp,
				FirstVersion,
				FirstModification,
				StreamLock,
				Application
			}

			public string FileSchema
			{
				get => GetValue(XmlTags.FileSchema);

				set => SetValue(XmlTags.FileSchema, value);
			}

			public string StreamLock
			{
				get => GetValue(XmlTags.StreamLock);
				set => SetValue(XmlTags.StreamLock, value);
			}

			public string Application
			{
				get => GetValue(XmlTags.Application);
				set => SetValue(XmlTags.Application, value);
			}

			public int Width
			{
				get => int.TryParse(GetValue(XmlTags.Width), out int result) ? result : 0;

				set => SetValue(XmlTags.Width, value.ToString());
			}

			public int Height
			{
				get => int.TryParse(GetValue(XmlTags.Height), out int result) ? result : 0;

				set => SetValue(XmlTags.Height, value.ToString());
			}

			/// <summary>
			/// Same parse rule as Width and Height: any missing or non-integer text reads as 0.
			/// </summary>
			public int DesignRows
			{
				get => int.TryParse(GetValue(XmlTags.DesignRows), out int result) ? result : 0;

				set => SetValue(XmlTags.DesignRows, value.ToString());
			}

			public string Description
			{
				get => GetValue(XmlTags.Description);
				set => SetValue(XmlTags.Description, value);
			}

			public ModuleTypes Type
			{
				// An unknown or missing type reads as ModuleTypes.DrawingModule.
				get => Enum.TryParse(GetValue(XmlTags.Type), out ModuleTypes result) ? result : ModuleTypes.DrawingModule;

				set => SetValue(XmlTags.Type, value.ToString());
			}

			public FabricType FabricType
			{
				// An unknown or missing fabric type reads as FullyFashion.
				get => Enum.TryParse(GetValue(XmlTags.FabricType), out FabricType result) ? result : FabricType.FullyFashion;

				set => SetValue(XmlTags.FabricType, value.ToString());
			}

			public string FirstProcessor
			{
				get => GetValue(XmlTags.FirstProcessor);
				set => SetValue(XmlTags.FirstProcessor, value);
			}

			public DateTime FirstTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.FirstTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				// The "u" format writes a space-separated time ending in Z without converting the
				// value to UTC; on reading, the Z marks it as UTC, so it comes back unshifted.
				set => SetValue(XmlTags.FirstTimestamp, value.ToString("u"));
			}

			public string FirstVersion
			{
				get => GetValue(XmlTags.FirstVersion);

				set => SetValue(XmlTags.FirstVersion, value);
			}

			public ModificationHistoryClassification FirstModification
			{
				get => Enum.TryParse(GetValue(XmlTags.FirstModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.FirstModification, value.ToString());
			}

			public string LastProcessor
			{
				get => GetValue(XmlTags.LastProcessor);

				set => SetValue(XmlTags.LastProcessor, value);
			}

			public DateTime LastTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.LastTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.LastTimestamp, value.ToString("u"));
			}

			public string LastVersion
			{
				get => GetValue(XmlTags.LastVersion);

				set => SetValue(XmlTags.LastVersion, value);
			}

			public ModificationHistoryClassification LastModification
			{
				get => Enum.TryParse(GetValue(XmlTags.LastModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.LastModification, value.ToString());
			}

			/// <summary>
			/// Same Base64 rules as the pattern block: a missing tag decodes to an empty array.
			/// </summary>
			public byte[] Thumbnail
			{
				get => Convert.FromBase64String(GetValue(XmlTags.Thumbnail));

				set => SetValue(XmlTags.Thumbnail, Convert.ToBase64String(value));
			}

			public byte[] FabricThumbnail
			{
				get => Convert.FromBase64String(GetValue(XmlTags.FabricThumbnail));

				set => SetValue(XmlTags.FabricThumbnail, Convert.ToBase64String(value));
			}
		}

		/// <summary>
		/// Metadata for a colour arrangement file: size, description, history fields and a single
		/// thumbnail, with no fabric thumbnail and no sub-entries.
		/// </summary>
		public sealed class ColorArrangementMetaBlock : MetaBlockBase
		{
			private enum XmlTags
			{
				FileSchema,
				Width,
				Height,
				Description,
				LastProcessor,
				LastTimestamp,
				LastVersion,
				LastModification,
				Thumbnail,
				FirstProcessor,
				FirstTimestamp,
				FirstVersion,
				FirstModification,
				StreamLock,
				Application
			}

			public string FileSchema
			{
				get => GetValue(XmlTags.FileSchema);

				set => SetValue(XmlTags.FileSchema, value);
			}

			public string StreamLock
			{
				get => GetValue(XmlTags.StreamLock);
				set => SetValue(XmlTags.StreamLock, value);
			}

			public string Application
			{
				get => GetValue(XmlTags.Application);
				set => SetValue(XmlTags.Application, value);
			}

			public int Width
			{
				get => int.TryParse(GetValue(XmlTags.Width), out int result) ? result : 0;

				set => SetValue(XmlTags.Width, value.ToString());
			}

			public int Height
			{
				get => int.TryParse(GetValue(XmlTags.Height), out int result) ? result : 0;

				set => SetValue(XmlTags.Height, value.ToString());
			}

			public string Description
			{
				get => GetValue(XmlTags.Description);
				set => SetValue(XmlTags.Description, value);
			}

			public string FirstProcessor
			{
				get => GetValue(XmlTags.FirstProcessor);
				set => SetValue(XmlTags.FirstProcessor, value);
			}

			public DateTime FirstTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.FirstTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.FirstTimestamp, value.ToString("u"));
			}

			public string FirstVersion
			{
				get => GetValue(XmlTags.FirstVersion);

				set => SetValue(XmlTags.FirstVersion, value);
			}

			public ModificationHistoryClassification FirstModification
			{
				get => Enum.TryParse(GetValue(XmlTags.FirstModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.FirstModification, value.ToString());
			}

			public string LastProcessor
			{
				get => GetValue(XmlTags.LastProcessor);

				set => SetValue(XmlTags.LastProcessor, value);
			}

			public DateTime LastTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.LastTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.LastTimestamp, value.ToString("u"));
			}

			public string LastVersion
			{
				get => GetValue(XmlTags.LastVersion);

				set => SetValue(XmlTags.LastVersion, value);
			}

			public ModificationHistoryClassification LastModification
			{
				get => Enum.TryParse(GetValue(XmlTags.LastModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.LastModification, value.ToString());
			}

			public byte[] Thumbnail
			{
				get => Convert.FromBase64String(GetValue(XmlTags.Thumbnail));

				set => SetValue(XmlTags.Thumbnail, Convert.ToBase64String(value));
			}
		}

		/// <summary>
		/// Same layout and conversions as the colour arrangement block, but kept as a separate type
		/// with its own tag enum.
		/// </summary>
		public sealed class KnittingArrangementMetaBlock : MetaBlockBase
		{
			private enum XmlTags
			{
				FileSchema,
				Width,
				Height,
				Description,
				LastProcessor,
				LastTimestamp,
				LastVersion,
				LastModification,
				Thumbnail,
				FirstProcessor,
				FirstTimestamp,
				FirstVersion,
				FirstModification,
				StreamLock,
				Application
			}

			public string FileSchema
			{
				get => GetValue(XmlTags.FileSchema);

				set => SetValue(XmlTags.FileSchema, value);
			}

			public string StreamLock
			{
				get => GetValue(XmlTags.StreamLock);
				set => SetValue(XmlTags.StreamLock, value);
			}

			public string Application
			{
				get => GetValue(XmlTags.Application);
				set => SetValue(XmlTags.Application, value);
			}

			public int Width
			{
				get => int.TryParse(GetValue(XmlTags.Width), out int result) ? result : 0;

				set => SetValue(XmlTags.Width, value.ToString());
			}

			public int Height
			{
				get => int.TryParse(GetValue(XmlTags.Height), out int result) ? result : 0;

				set => SetValue(XmlTags.Height, value.ToString());
			}

			public string Description
			{
				get => GetValue(XmlTags.Description);
				set => SetValue(XmlTags.Description, value);
			}

			public string FirstProcessor
			{
				get => GetValue(XmlTags.FirstProcessor);
				set => SetValue(XmlTags.FirstProcessor, value);
			}

			public DateTime FirstTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.FirstTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.FirstTimestamp, value.ToString("u"));
			}

			public string FirstVersion
			{
				get => GetValue(XmlTags.FirstVersion);

				set => SetValue(XmlTags.FirstVersion, value);
			}

			public ModificationHistoryClassification FirstModification
			{
				get => Enum.TryParse(GetValue(XmlTags.FirstModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.FirstModification, value.ToString());
			}

			public string LastProcessor
			{
				get => GetValue(XmlTags.LastProcessor);

				set => SetValue(XmlTags.LastProcessor, value);
			}

			public DateTime LastTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.LastTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.LastTimestamp, value.ToString("u"));
			}

			public string LastVersion
			{
				get => GetValue(XmlTags.LastVersion);

				set => SetValue(XmlTags.LastVersion, value);
			}

			public ModificationHistoryClassification LastModification
			{
				get => Enum.TryParse(GetValue(XmlTags.LastModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.LastModification, value.ToString());
			}

			public byte[] Thumbnail
			{
				get => Convert.FromBase64String(GetValue(XmlTags.Thumbnail));

				set => SetValue(XmlTags.Thumbnail, Convert.ToBase64String(value));
			}
		}

		/// <summary>
		/// Machine description metadata in which every value, including Gauge and SystemDistance,
		/// is stored and returned as raw text with no parsing or defaults beyond an empty string.
		/// </summary>
		public sealed class MachineMetaBlock : MetaBlockBase
		{
			public class PossibleYarnCarrierMetaNode : MetaNodeBase
			{
				private enum XmlNodeTags
				{
					Name
				}

				public string Name
				{
					get => GetValue(XmlNodeTags.Name);
					set => SetValue(XmlNodeTags.Name, value);
				}
			}

			/// <summary>
			/// Tag names for the machine block; Name here is a top-level element, distinct from the
			/// Name attribute used by node classes.
			/// </summary>
			private enum XmlTags
			{
				FileSchema,
				Name,
				Gauge,
				ClampType,
				SystemDistance,
				CombType,
				Description,
				Annotations,
				StreamLock,
				Application
			}

			public string FileSchema
			{
				get => GetValue(XmlTags.FileSchema);

				set => SetValue(XmlTags.FileSchema, value);
			}

			public string StreamLock
			{
				get => GetValue(XmlTags.StreamLock);
				set => SetValue(XmlTags.StreamLock, value);
			}

			public string Application
			{
				get => GetValue(XmlTags.Application);
				set => SetValue(XmlTags.Application, value);
			}

			public string Name
			{
				get => GetValue(XmlTags.Name);

				set => SetValue(XmlTags.Name, value);
			}

			/// <summary>
			/// Kept as a string, so whatever text the file holds is passed through unvalidated.
			/// </summary>
			public string Gauge
			{
				get => GetValue(XmlTags.Gauge);

				set => SetValue(XmlTags.Gauge, value);
			}

			public string Description
			{
				get => GetValue(XmlTags.Description);

				set => SetValue(XmlTags.Description, value);
			}

			public string Annotations
			{
				get => GetValue(XmlTags.Annotations);

				set => SetValue(XmlTags.Annotations, value);
			}

			public string ClampType
			{
				get => GetValue(XmlTags.ClampType);

				set => SetValue(XmlTags.ClampType, value);
			}

			public string SystemDistance
			{
				get => GetValue(XmlTags.SystemDistance);

				set => SetValue(XmlTags.SystemDistance, value);
			}

			public string CombType
			{
				get => GetValue(XmlTags.CombType);

				set => SetValue(XmlTags.CombType, value);
			}
		}

		/// <summary>
		/// Metadata for a shape file: flags and history fields plus any number of SingleShapes
		/// child elements describing individual shapes.
		/// </summary>
		public sealed class ShapeMetaBlock : MetaBlockBase
		{
			/// <summary>
			/// One shape entry stored as attributes Name, ShapeSize, Width and Height on a
			/// SingleShapes element.
			/// </summary>
			public class SingleShapeMetaNode : MetaNodeBase
			{
				private enum XmlNodeTags
				{
					Name,
					ShapeSize,
					Width,
					Height
				}

                public string Name
                {
					get => GetValue(XmlNodeTags.Name);
					set => SetValue(XmlNodeTags.Name, value);
                }

				public string ShapeSize
				{
					get => GetValue(XmlNodeTags.ShapeSize);
					set => SetValue(XmlNodeTags.ShapeSize, value);
				}

				public int Width
				{
					get => int.TryParse(GetValue(XmlNodeTags.Width), out int result) ? result : 0;
					set => SetValue(XmlNodeTags.Width, value.ToString());
				}

				public int Height
				{
					get => int.TryParse(GetValue(XmlNodeTags.Height), out int result) ? result : 0;
					set => SetValue(XmlNodeTags.Height, value.ToString());
				}
			}

			/// <summary>
			/// The IsGrading tag name differs from the IsGradingShape property that reads it, so
			/// renaming either one does not rename the other.
			/// </summary>
			private enum XmlTags
			{
				IsGrading,
				FileSchema,
				FabricType,
				Description,
				LastProcessor,
				LastTimestamp,
				LastVersion,
				LastModification,
				Thumbnail,
				SingleShapes,
				FirstModification,
				FirstVersion,
				FirstTimestamp,
				FirstProcessor,
				StreamLock,
				Application
			}

			public bool IsGradingShape
			{
				// bool.ToString writes "True" or "False", and bool.TryParse reads either case;
				// anything else, or a missing tag, gives false.
				get => bool.TryParse(GetValue(XmlTags.IsGrading), out bool result) ? result : false;
				set => SetValue(XmlTags.IsGrading, value.ToString());
			}

			public string FileSchema
			{
				get => GetValue(XmlTags.FileSchema);

				set => SetValue(XmlTags.FileSchema, value);
			}

			public string StreamLock
			{
				get => GetValue(XmlTags.StreamLock);
				set => SetValue(XmlTags.StreamLock, value);
			}

			public string Application
			{
				get => GetValue(XmlTags.Application);
				set => SetValue(XmlTags.Application, value);
			}

			/// <summary>
			/// An unknown or missing fabric type reads as FullyFashion, as in the knitting element
			/// block.
			/// </summary>
			public FabricType FabricType
			{
				get => Enum.TryParse(GetValue(XmlTags.FabricType), out FabricType result) ? result : FabricType.FullyFashion;

				set => SetValue(XmlTags.FabricType, value.ToString());
			}

			public string Description
			{
				get => GetValue(XmlTags.Description);

				set => SetValue(XmlTags.Description, value);
			}

			public string FirstProcessor
			{
				get => GetValue(XmlTags.FirstProcessor);

				set => SetValue(XmlTags.FirstProcessor, value);
			}

			public DateTime FirstTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.FirstTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.FirstTimestamp, value.ToString("u"));
			}

			public string FirstVersion
			{
				get => GetValue(XmlTags.FirstVersion);

				set => SetValue(XmlTags.FirstVersion, value);
			}

			public ModificationHistoryClassification FirstModification
			{
				get => Enum.TryParse(GetValue(XmlTags.FirstModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.FirstModification, value.ToString());
			}

			public string LastProcessor
			{
				get => GetValue(XmlTags.LastProcessor);

				set => SetValue(XmlTags.LastProcessor, value);
			}

			public DateTime LastTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.LastTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.LastTimestamp, value.ToString("u"));
			}

			public string LastVersion
			{
				get => GetValue(XmlTags.LastVersion);

				set => SetValue(XmlTags.LastVersion, value);
			}

			public ModificationHistoryClassification LastModification
			{
				get => Enum.TryParse(GetValue(XmlTags.LastModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.LastModification, value.ToString());
			}

			public byte[] Thumbnail
			{
				// A missing tag decodes to an empty array rather than null.
				get => Convert.FromBase64String(GetValue(XmlTags.Thumbnail));
				set
				{
					// Assigning null leaves any previously stored thumbnail in place instead of
					// clearing it.
					if (value != null)
					{
						SetValue(XmlTags.Thumbnail, Convert.ToBase64String(value));
					}
				}
			}

			/// <summary>
			/// Lazy, re-evaluated view over the SingleShapes elements; the wrappers share the live
			/// elements, so edits write through.
			/// </summary>
			public IEnumerable<SingleShapeMetaNode> SingleShapes
			{
				get => GetSubNodes(XmlTags.SingleShapes).Select(element => new SingleShapeMetaNode { XmlNode = element });
			}

			/// <summary>
			/// Appends one shape entry; the element name must equal XmlTags.SingleShapes so that
			/// SingleShapes finds it again.
			/// </summary>
			public void AddSingleShapeMetaNode(string name, string shapeSize, int width, int height)
			{
				AddSubNode(new SingleShapeMetaNode
				{
					XmlNode = new XElement("SingleShapes"),
					Name = name,
					ShapeSize = shapeSize,
					Width = width,
					Height = height
				}.XmlNode);
			}
		}

		/// <summary>
		/// Metadata for a pattern element file: sizes, source, history fields and two Base64
		/// thumbnails, with "u"-format timestamps.
		/// </summary>
		public sealed class PatternElementMetaBlock : MetaBlockBase
		{
			private enum XmlTags
			{
				FileSchema,
				Width,
				Height,
				LastProcessor,
				LastTimestamp,
				LastVersion,
				LastModification,
				Thumbnail,
				Source,
				FabricThumbnail,
				FirstModification,
				FirstVersion,
				FirstTimestamp,
				FirstProcessor,
				StreamLock,
				Application
			}

			public string FileSchema
			{
				get => GetValue(XmlTags.FileSchema);

				set => SetValue(XmlTags.FileSchema, value);
			}

			public string StreamLock
			{
				get => GetValue(XmlTags.StreamLock);
				set => SetValue(XmlTags.StreamLock, value);
			}

			public string Application
			{
				get => GetValue(XmlTags.Application);
				set => SetValue(XmlTags.Application, value);
			}

			/// <summary>
			/// An unknown or missing source reads as UserGenerated.
			/// </summary>
			public PatternElementSource Source
			{
				get => Enum.TryParse(GetValue(XmlTags.Source), out PatternElementSource result)
					? result
					: PatternElementSource.UserGenerated;

				set => SetValue(XmlTags.Source, value.ToString());
			}

			public int Width
			{
				get => int.TryParse(GetValue(XmlTags.Width), out int result) ? result : 0;

				set => SetValue(XmlTags.Width, value.ToString());
			}

			public int Height
			{
				get => int.TryParse(GetValue(XmlTags.Height), out int result) ? result : 0;

				set => SetValue(XmlTags.Height, value.ToString());
			}

			public string FirstProcessor
			{
				get => GetValue(XmlTags.FirstProcessor);
				set => SetValue(XmlTags.FirstProcessor, value);
			}

			public DateTime FirstTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.FirstTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.FirstTimestamp, value.ToString("u"));
			}

			public string FirstVersion
			{
				get => GetValue(XmlTags.FirstVersion);

				set => SetValue(XmlTags.FirstVersion, value);
			}

			public ModificationHistoryClassification FirstModification
			{
				get => Enum.TryParse(GetValue(XmlTags.FirstModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.FirstModification, value.ToString());
			}

			public string LastProcessor
			{
				get => GetValue(XmlTags.LastProcessor);

				set => SetValue(XmlTags.LastProcessor, value);
			}

			public DateTime LastTimestamp
			{
				get => DateTime.TryParse(GetValue(XmlTags.LastTimestamp), TranslationManager.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var result)
                    ? result
					: DateTime.MinValue;

				set => SetValue(XmlTags.LastTimestamp, value.ToString("u"));
			}

			public string LastVersion
			{
				get => GetValue(XmlTags.LastVersion);

				set => SetValue(XmlTags.LastVersion, value);
			}

			public ModificationHistoryClassification LastModification
			{
				get => Enum.TryParse(GetValue(XmlTags.LastModification), out ModificationHistoryClassification result)
					? result
					: ModificationHistoryClassification.Created;

				set => SetValue(XmlTags.LastModification, value.ToString());
			}

			/// <summary>
			/// Same Base64 conventions as the other blocks: an absent tag gives an empty array, and
			/// malformed text throws FormatException.
			/// </summary>
			public byte[] Thumbnail
			{
				get => Convert.FromBase64String(GetValue(XmlTags.Thumbnail));

				set => SetValue(XmlTags.Thumbnail, Convert.ToBase64String(value));
			}

			public byte[] FabricThumbnail
			{
				get => Convert.FromBase64String(GetValue(XmlTags.FabricThumbnail));

				set => SetValue(XmlTags.FabricThumbnail, Convert.ToBase64String(value));
			}
		}
	}
}
