/*
 * Keeps a keyed pool of images for a shape collection, storing each one as encoded bytes rather
 * than as a decoded image. New images get the lowest free key and pass through AddImagePoolItem,
 * which records an undo task, marks shapeData modified and fires ImagesCollectionChanged;
 * RemoveImage does the same in reverse. Process replays those recorded tasks for undo and redo.
 * Save and Load move the pool to and from a versioned node, with version 2 the only one handled
 * and each image stored as base64.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using DataSetV070 = Phx.Components.Data.PatternData.StorageDataIdentifier;

namespace Phx.Components.Data.PatternData.Shape
{
	internal class ImagePool : IImagePool, IDataContractRef
	{
		private readonly ShapeCollection shapeData;
		private readonly WeakEvent imagesCollectionChangedEvent = new WeakEvent();
		/// <summary>
		/// Pool content keyed by image key; a null byte array is allowed here, and such an entry
		/// decodes to null and is skipped on save.
		/// </summary>
		private readonly Dictionary<Key16, ImagePoolItem> items = new Dictionary<Key16, ImagePoolItem>();

		public ImagePool(ShapeCollection shapeData)
		{
			this.shapeData = shapeData;
		}

		public event EventHandler<EventArgs<ImagePoolChangeType, Key16>> ImagesCollectionChanged
		{
			add => imagesCollectionChangedEvent.Add(value);
			remove => imagesCollectionChangedEvent.Remove(value);
		}

		public bool IsEmpty => items.Count == 0;

		/// <summary>
		/// Always succeeds; a null imageSource still gets a key and an entry, only with null bytes.
		/// Only the file name part of name is kept.
		/// </summary>
		public bool AddImage(BitmapSource imageSource, string name, out Key16 key)
		{
			key = (Key16)GetNextFreeKey();
			AddImagePoolItem(new ImagePoolItem(key, BitmapSourceToBytes(imageSource), Path.GetFileName(name)));
			return true;
		}

		public bool AddImage(string filename, out Key16 key)
		{
			if (File.Exists(filename))
			{
				// Re-encodes whatever System.Drawing can read as PNG, because the indexer decodes
				// the stored bytes with a PNG decoder.
				var img = System.Drawing.Image.FromFile(filename);
				var ms = new MemoryStream();
				img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				img.Dispose();
				var imgByte = ms.ToArray();
				key = (Key16)GetNextFreeKey();
				AddImagePoolItem(new ImagePoolItem(key, imgByte, Path.GetFileName(filename)));
				return true;
			}
			key = Key16.Empty;
			return false;
		}

		public void RemoveImage(Key16 key)
		{
			// Unknown keys are ignored, so no undo task, modified flag or event is produced for
			// them.
			if (items.ContainsKey(key))
			{
				var imagePoolItem = items[key];
				// The task is recorded before the entry goes so that Process can put the removed
				// item, bytes included, back on undo.
				this.AddTransactionTask(imagePoolItem, null, ImagePoolChangeType.Removed);
				items.Remove(key);
				shapeData.SetModified();
				FireImagesCollectionChangedEvent(ImagePoolChangeType.Removed, key);
			}
		}

		public IEnumerable<KeyValuePair<Key16, ImageSource>> Images
		{
			get
			{
				foreach (var keyValuePair in items)
				{
					yield return new KeyValuePair<Key16, ImageSource>(keyValuePair.Key, this[keyValuePair.Key]);
				}
			}
		}

		public ImageSource this[Key16 key]
		{
			get
			{
				// Decodes afresh on each call and returns the first frame, so callers get a new
				// image object every time; unknown keys and entries without bytes give null.
				if (items.TryGetValue(key, out var imagePoolItem) && imagePoolItem.ImageAsByteStream != null)
				{
					var decoder = new PngBitmapDecoder(new MemoryStream(imagePoolItem.ImageAsByteStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
					return decoder.Frames[0];
				}
				return null;
			}
		}

		public ImageSource GetImage(Key16 key)
		{
			return this[key];
		}

		public string GetName(Key16 key)
		{
			return items.TryGetValue(key, out var imagePoolItem) ? imagePoolItem.Name : null;
		}

		internal void AddImagePoolItem(ImagePoolItem imagePoolItem)
		{
			items[imagePoolItem.Key] = imagePoolItem;
			this.AddTransactionTask(null, imagePoolItem, ImagePoolChangeType.Added);
			shapeData.SetModified();
			FireImagesCollectionChangedEvent(ImagePoolChangeType.Added, imagePoolItem.Key);
		}

		/// <summary>
		/// Returns the lowest unused key counting up from 1, so removed keys get reused; with keys
		/// 1, 2 and 4 in use it returns 3.
		/// </summary>
		private ushort GetNextFreeKey()
		{
			ushort key = 1;
			while (items.ContainsKey((Key16)key))
			{
				key++;
			}
			return key;
		}
		private byte[] BitmapSourceToBytes(BitmapSource bitmapSource)
		{
			byte[] bitmapBytes;
			if (bitmapSource != null)
			{
				var encoder = new PngBitmapEncoder { Interlace = PngInterlaceOption.On };
				encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
				using (var stream = new MemoryStream())
				{
					encoder.Save(stream);
					bitmapBytes = stream.ToArray();
				}
			}
			else
			{
				bitmapBytes = null;
			}
			return bitmapBytes;
		}

		private void FireImagesCollectionChangedEvent(ImagePoolChangeType changeType, Key16 key)
		{
			imagesCollectionChangedEvent.FireEvent(this, new EventArgs<ImagePoolChangeType, Key16>(changeType, key));
		}

		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			if (!(dataTaskRef.Property is ImagePoolChangeType changeType)) return;
			var itemTaskRef = (IDataTaskRef<ImagePoolItem>)dataTaskRef;
			// Undo reverses the recorded change and redo repeats it; both go through RemoveImage
			// or AddImagePoolItem, so they again mark the data modified and fire the change event.
			switch (changeType)
			{
				case ImagePoolChangeType.Added:
					if (itemTaskRef.NewValue != null)
					{
						if (processType == ProcessType.Undo) RemoveImage(itemTaskRef.NewValue.Key);
						else AddImagePoolItem(itemTaskRef.NewValue);
					}
					break;
				case ImagePoolChangeType.Removed:
					if (itemTaskRef.OldValue != null)
					{
						if (processType == ProcessType.Undo) AddImagePoolItem(itemTaskRef.OldValue);
						else RemoveImage(itemTaskRef.OldValue.Key);
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			// Without a transaction manager instance nothing is recorded and the change cannot be
			// undone.
			var transactionManagerAccess = TransactionManagerAccess.Instance;
			transactionManagerAccess?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
		}

		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// A version of -1 from the schema means this data set is not written, and null is
			// returned.
			var version = schema[DataSetV070.dataset070];
			if (version != -1)
			{
				switch (version)
				{
					case 2: 
						foreach(var item in items) 
						{
							// Entries without bytes are not written, so they do not survive a save
							// and load round trip.
							if (item.Value.ImageAsByteStream == null) continue;
							var imageNode = new YElement("n0");
							imageNode.SetAttributeValue("k0", item.Key.Key);
							imageNode.SetAttributeValue("k1", System.Convert.ToBase64String(item.Value.ImageAsByteStream));
							imageNode.SetAttributeValue("k2", item.Value.Name);
							targetNode.Add(imageNode);
						}
						// The version attribute is set only when at least one image was written,
						// so an empty pool returns null unless targetNode already had attributes.
						if (targetNode.HasElements) targetNode.SetAttributeValue("v", version);
						break;
					default:
						throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version);
				}

				return targetNode.HasAttributes ? targetNode : null;
			}
			return null;      
		}

		public bool Load(YElement node)
		{
			switch (node.VersionAttribute())
			{
				// A node without a version attribute is reported and is the only case that returns
				// false; an unsupported version is reported but still returns true.
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;
				case 2:
					var elementKind = node.ElementIteratorXmlKindFirst(out var element);
					while (elementKind != XmlKind.None)
					{
						switch (elementKind)
						{
							case XmlKind.n0:
								Key16 key = Key16.Empty;
								byte[] imageBytes = null;
								string name = string.Empty;
								// Attributes may come in any order; each known one fills its
								// local, and a bad value is reported while the default stays in
								// place.
								for (var attribKind = element.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = element.AttribIteratorXmlKindNext())
								{
									switch (attribKind)
									{
										case XmlKind.Version:
											continue;
										case XmlKind.k0:
											if (!element.AttribIteratorValue(out key))
											{
												FileReportWriter.AddError(node.Name.LocalName, attribKind,
													FileReport.ErrorType.InvalidValue);
											}
											continue;
										case XmlKind.k1:
											if (!element.AttribIteratorValue(out string content))
											{
												FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
													FileReport.ErrorType.InvalidValue);
											}
											else imageBytes = System.Convert.FromBase64String(content);
											continue;
										case XmlKind.k2:
											if (!element.AttribIteratorValue(out name))
											{
												FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
													FileReport.ErrorType.InvalidValue);
											}
											continue;
										default:
											FileReportWriter.AddWarning(node.Name.LocalName, attribKind,
												FileReport.WarningType.ValueIgnored);
											break;
									}
								}
								// Entries lacking a key or bytes are dropped and a missing name
								// stays empty; loaded entries go straight into items without an
								// undo task, modified flag or event, and a repeated key keeps the
								// last one.
								if (key.Key != Key16.Empty.Key && imageBytes != null) items[key] = new ImagePoolItem(key, imageBytes, name);
								break;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
								break;
						}
						elementKind = node.ElementIteratorXmlKindNext(element);
					}
					break;
				default:
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					break;
			}
			return true;
		}
	}
}
