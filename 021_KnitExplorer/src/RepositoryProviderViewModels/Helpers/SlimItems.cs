/*
 * Converts repository items into flat telegrams, keyed by property enums and flag strings, and
 * back again. One factory builds a slim item from a live repository item, serializing its data to
 * XML text against the latest storage schema. The other reads a telegram's RepositoryType entry
 * and hands the telegram to the matching subclass constructor. Each subclass's GetTelegram writes
 * its metadata and data text and then calls AddAdditional, and its telegram constructor reads them
 * back and ends with ReadAdditional, so both sides must use the same keys. Directory items also
 * gather sub items by Id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.Repository;
using Phx.Translation;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers
{
	/// <summary>
	/// Common metadata and the two optional flags shared by every slim item kind; each subclass
	/// supplies its own GetTelegram.
	/// </summary>
	internal abstract class SlimBaseItem
	{
		internal abstract Telegram GetTelegram();

		public bool DoCutOutIfPossible { get; set; }
		public RepositoryItemType RepositoryItemType { get; set; }
		public Guid Id { get; set; }
		public Guid ParentId { get; set; }
		public string Name { get; set; }
		public bool IsHierarchySubItem { get; set; }

		internal static SlimBaseItem Create(Telegram telegram)
		{
			// A type text that does not parse, or that parses to a type with no case below, yields
			// null rather than an exception.
			if (Enum.TryParse<RepositoryItemType>(telegram[RepositoryItemProperties.RepositoryType], out var type))
			{
				switch (type)
				{
					case RepositoryItemType.Directory:
						return new SlimDirectoryItem(telegram);

					case RepositoryItemType.Link:
						return new SlimLinkItem(telegram);

					case RepositoryItemType.KnittingElement:
						return new SlimKnittingElementItem(telegram);

					case RepositoryItemType.PatternElement:
						return new SlimPatternElementItem(telegram);

					case RepositoryItemType.ColorArrangement:
						return new SlimColorArrangeElementItem(telegram);

					case RepositoryItemType.ModuleArrangement:
						return new SlimKnittingArrangeElementItem(telegram);

					case RepositoryItemType.NeedleAction:
						return new SlimNeedleActionItem(telegram);

					case RepositoryItemType.YarnType:
						return new SlimYarnTypeItem(telegram);

					case RepositoryItemType.Machine:
						return new SlimMachineItem(telegram);

					case RepositoryItemType.LineShape:
						return new SlimLineShapeItem(telegram);

					case RepositoryItemType.GradingShape:
						return new SlimGradingShapeItem(telegram);
				}
			}

			return null;
		}
		
		/// <summary>
		/// Four kinds go through awaited CreateAsync factories and the others are built
		/// synchronously; unlike the telegram factory, a type with no case here throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static async Task<SlimBaseItem> Create(IRepositoryItemBase repositoryItem)
		{
			switch (repositoryItem.RepositoryItemType)
			{
				case RepositoryItemType.Directory:
					return new SlimDirectoryItem((IRepositoryDirectory) repositoryItem);

				case RepositoryItemType.Link:
					return new SlimLinkItem((IRepositoryLink) repositoryItem);

				case RepositoryItemType.KnittingElement:
					return await SlimKnittingElementItem.CreateAsync((IRepositoryModule) repositoryItem);

				case RepositoryItemType.PatternElement:
					return await SlimPatternElementItem.CreateAsync((IRepositoryPatternElement) repositoryItem);

				case RepositoryItemType.ColorArrangement:
					return await SlimColorArrangeElementItem.CreateAsync((IRepositoryColorArrangement) repositoryItem);

				case RepositoryItemType.ModuleArrangement:
					return await SlimKnittingArrangeElementItem.CreateAsync((IRepositoryModuleArrangement) repositoryItem);

				case RepositoryItemType.NeedleAction:
					return new SlimNeedleActionItem((IRepositoryNeedleAction) repositoryItem);

				case RepositoryItemType.YarnType:
					return SlimYarnTypeItem.Create((IRepositoryYarnType) repositoryItem);

				// other version: case RepositoryItemType.Pattern: (no such member here)
					// return null;

				case RepositoryItemType.Machine:
					return SlimMachineItem.Create((IRepositoryMachine) repositoryItem);

				case RepositoryItemType.LineShape:
					return SlimLineShapeItem.Create((IRepositoryLineShape) repositoryItem);

				case RepositoryItemType.GradingShape:
					return SlimGradingShapeItem.Create((IRepositoryGradingShape) repositoryItem);

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// DoCutOutIfPossible is written on every call as "True" or "False", while
		/// IsHierarchySubItem is written only when true, so a missing entry has to be read as
		/// false.
		/// </summary>
		protected void AddAdditional(Telegram telegram)
		{
			// Prio 1
			telegram[FlagDoCutOutIfPossible] = DoCutOutIfPossible.ToString();

			// Prio 2
			if (IsHierarchySubItem)
			{
				telegram[FlagIsHierarchySubItem] = IsHierarchySubItem.ToString();
			}
		}

		/// <summary>
		/// Each flag changes only when its text parses as a bool, so an absent or malformed entry
		/// leaves the current value, which is false on a fresh item; the bool.ToString text written
		/// by AddAdditional parses back.
		/// </summary>
		protected void ReadAdditional(Telegram telegram)
		{
			// Prio 1
			if (bool.TryParse(telegram[FlagDoCutOutIfPossible], out var doCutOutIfPossible))
			{
				DoCutOutIfPossible = doCutOutIfPossible;
			}

			// Prio 2
			if (telegram[FlagIsHierarchySubItem] != null && bool.TryParse(telegram[FlagIsHierarchySubItem], out bool isHierarchySubItem))
			{
				IsHierarchySubItem = isHierarchySubItem;
			}
		}

		/// <summary>
		/// Flag keys share the telegram with the property enum keys; the sub-item key is internal,
		/// so other code in the assembly can look it up.
		/// </summary>
		private static string FlagDoCutOutIfPossible = "_Flag_DoCutOutIfPossible_";
		internal static string FlagIsHierarchySubItem = "_Flag_IsHierarchySubItem_";
	}

	internal class SlimColorArrangeElementItem : SlimBaseItem
	{
		/// <summary>
		/// The type is set before the check, so a telegram of another type still yields a
		/// ColorArrangement item whose Id and ParentId stay Guid.Empty and whose Name and data stay
		/// null.
		/// </summary>
		public SlimColorArrangeElementItem(Telegram telegram)
		{
			RepositoryItemType = RepositoryItemType.ColorArrangement;

			if (Enum.TryParse<RepositoryItemType>(telegram[RepositoryItemProperties.RepositoryType], out var type) && type == RepositoryItemType.ColorArrangement)
			{
				// Looping over the enum and matching only ItemId, ParentId and Name ignores any
				// other property keys.
				foreach (RepositoryColorArrangementProperties repositoryProperty in Enum.GetValues(typeof(RepositoryColorArrangementProperties)))
				{
					switch (repositoryProperty)
					{
						case RepositoryColorArrangementProperties.ItemId:
							// An Id that fails to parse leaves Guid.Empty; the same holds for
							// ParentId below.
							if (Guid.TryParse(telegram[RepositoryColorArrangementProperties.ItemId], out var id))
							{
								Id = id;
							}

							break;

						case RepositoryColorArrangementProperties.ParentId:
							if (Guid.TryParse(telegram[RepositoryColorArrangementProperties.ParentId], out var parentId))
							{
								ParentId = parentId;
							}

							break;

						case RepositoryColorArrangementProperties.Name:
							Name = telegram[RepositoryColorArrangementProperties.Name];
							break;
					}
				}

				// The XML text is kept as it is and is only decoded when ColorArrangeElementData
				// is read.
				SerializedColorArrangeElementData = telegram[TagColorArrangeElementData];

				ReadAdditional(telegram);
			}
		}

		/// <summary>
		/// Builds the item from a live arrangement: awaits its data, saves it as XML under a
		/// ColorArrangementData root, and takes ParentId from the containing directory's ItemId.
		/// When the data is null, the serialized text stays null and ColorArrangeElementData later
		/// returns null.
		/// </summary>
		public static async Task<SlimColorArrangeElementItem> CreateAsync(IRepositoryColorArrangement colorArrangement)
		{
			SlimColorArrangeElementItem slimItem = new SlimColorArrangeElementItem();

			IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
			// The latest schema is loaded before Save, so the XML is written with it.
			schema.LoadLatestSchema();
			
			// Serializing data
			IColorArrangementData colorArrangeElementData = await colorArrangement.GetColorArrangementDataAsync();

			if (colorArrangeElementData != null)
			{
				slimItem.SerializedColorArrangeElementData = colorArrangeElementData.Save(schema, new YElement("ColorArrangementData")).ToString();
			}
			
			// Serializing meta data
			slimItem.RepositoryItemType = RepositoryItemType.ColorArrangement;
			slimItem.Id = colorArrangement.ItemId;
			slimItem.ParentId = colorArrangement.Directory.ItemId;
			slimItem.Name = colorArrangement.Name;

			return slimItem;
		}

		public SlimColorArrangeElementItem()
		{

		}

		/// <summary>
		/// The RepositoryType entry lets SlimBaseItem.Create(Telegram) route this telegram back to
		/// the telegram constructor; AddAdditional runs last and adds the flag entries.
		/// </summary>
		internal override Telegram GetTelegram()
		{
			var telegram = new Telegram
			{
				[RepositoryColorArrangementProperties.RepositoryType] = RepositoryItemType.ToString(),

				[RepositoryColorArrangementProperties.ItemId] = Id.ToString(),
				[RepositoryColorArrangementProperties.ParentId] = ParentId.ToString(),
				[RepositoryColorArrangementProperties.Name] = Name,

				[TagColorArrangeElementData] = SerializedColorArrangeElementData
			};

			AddAdditional(telegram);

			return telegram;
		}

		
		public string SerializedColorArrangeElementData { get; set; }

		/// <summary>
		/// Nothing is cached: each read parses the text and loads a new model from the container,
		/// and it returns null for empty text or when Load reports failure.
		/// </summary>
		public IColorArrangementData ColorArrangeElementData
		{
			get
			{
				if (!string.IsNullOrEmpty(SerializedColorArrangeElementData))
				{
					var xElement = YElement.Parse(SerializedColorArrangeElementData);
					IColorArrangementData model = DependencyInjectionFactory.GetInstance <IColorArrangementData>();

					if (model.Load(xElement))
					{
						return model;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Key under which the XML text travels in the telegram; the writer and the reader both use
		/// it.
		/// </summary>
		private static string TagColorArrangeElementData = "_Tag_ColorArrangeElementData_";
	}

	internal class SlimDirectoryItem : SlimBaseItem
	{
		/// <summary>
		/// Sub items keyed by Id; AddSubItem keeps the first item seen for each Id.
		/// </summary>
		private Dictionary<Guid, SlimBaseItem> subItems = new Dictionary<Guid, SlimBaseItem>();

		public SlimDirectoryItem(Telegram telegram)
		{
			RepositoryItemType = RepositoryItemType.Directory;

			if (Enum.TryParse<RepositoryItemType>(telegram[RepositoryItemProperties.RepositoryType], out var type) && type == RepositoryItemType.Directory)
			{
				foreach (RepositoryDirectoryProperties repositoryProperty in Enum.GetValues(typeof(RepositoryDirectoryProperties)))
				{
					switch (repositoryProperty)
					{
						case RepositoryDirectoryProperties.ItemId:
							if (Guid.TryParse(telegram[RepositoryDirectoryProperties.ItemId], out var id))
							{
								Id = id;
							}

							break;

						case RepositoryDirectoryProperties.ParentId:
							if (Guid.TryParse(telegram[RepositoryDirectoryProperties.ParentId], out var parentId))
							{
								ParentId = parentId;
							}

							break;

						case RepositoryDirectoryProperties.Name:
							Name = telegram[RepositoryDirectoryProperties.Name];
							break;
					}
				}

				ReadAdditional(telegram);

				// The root flag is present only when true, so an absent entry leaves false.
				if (telegram[FlagIsHierarchyRootItem] != null && bool.TryParse(telegram[FlagIsHierarchyRootItem], out bool isHierarchyRootItem))
				{
					IsHierarchyRootItem = isHierarchyRootItem;
				}
			}
		}

		/// <summary>
		/// Firmware directories take their name from the translation lookup by ItemId instead of
		/// the stored name; this constructor sets neither hierarchy flag.
		/// </summary>
		public SlimDirectoryItem(IRepositoryDirectory directory)
		{
			RepositoryItemType = RepositoryItemType.Directory;

			// Serializing meta data
			Id = directory.ItemId;
			ParentId = directory.Directory.ItemId;

			if (directory.IsFirmware)
			{
				Name = TranslationManager.GetTextByKDB(directory.ItemId);
			}
			else
			{
				Name = directory.Name;
			}
		}

		/// <summary>
		/// Directory telegrams carry only metadata and flags; sub items are not written into them.
		/// </summary>
		internal override Telegram GetTelegram()
		{
			var telegram = new Telegram
			{
				[RepositoryDirectoryProperties.RepositoryType] = RepositoryItemType.ToString(),

				[RepositoryDirectoryProperties.ItemId] = Id.ToString(),
				[RepositoryDirectoryProperties.ParentId] = ParentId.ToString(),
				[RepositoryDirectoryProperties.Name] = Name
			};

			AddAdditional(telegram);

			if (IsHierarchyRootItem)
			{
				telegram[FlagIsHierarchyRootItem] = IsHierarchyRootItem.ToString();
			}

			return telegram;
		}

		public bool IsHierarchyRootItem { get; set; }

		/// <summary>
		/// A second item with an Id that is already stored is ignored, not replaced.
		/// </summary>
		internal void AddSubItem(SlimBaseItem subItem)
		{
			if (!subItems.ContainsKey(subItem.Id))
			{
				subItems[subItem.Id] = subItem;
			}
		}

		/// <summary>
		/// Returned in dictionary enumeration order, which is not defined as insertion order.
		/// </summary>
		internal IEnumerable<SlimBaseItem> SubItems => subItems.Values;

		private static string FlagIsHierarchyRootItem = "_Flag_IsHierarchyRootItem_";
	}

	internal class SlimGradingShapeItem : SlimBaseItem
	{
		/// <summary>
		/// Follows the same reading pattern as the other slim items, with the shape data text
		/// stored under its own tag.
		/// </summary>
		public SlimGradingShapeItem(Telegram telegram)
		{
			RepositoryItemType = RepositoryItemType.GradingShape;

			if (Enum.TryParse<RepositoryItemType>(telegram[RepositoryItemProperties.RepositoryType], out var type) && type == RepositoryItemType.GradingShape)
			{
				foreach (RepositoryGradingShapeProperties repositoryProperty in Enum.GetValues(typeof(RepositoryGradingShapeProperties)))
				{
					switch (repositoryProperty)
					{
						case RepositoryGradingShapeProperties.ItemId:
							if (Guid.TryParse(telegram[RepositoryGradingShapeProperties.ItemId], out var id))
							{
								Id = id;
							}

							break;

						case RepositoryGradingShapeProperties.ParentId:
							if (Guid.TryParse(telegram[RepositoryGradingShapeProperties.ParentId], out var parentId))
							{
								ParentId = parentId;
							}

							break;

						case RepositoryGradingShapeProperties.Name:
							Name = telegram[RepositoryGradingShapeProperties.Name];
							break;
					}
				}

				SerializedGradingShapeData = telegram[TagShapeGradingData];

				ReadAdditional(telegram);
			}
		}

		/// <summary>
		/// Synchronous, since the shape data is a plain property; null shape data leaves the
		/// serialized text null.
		/// </summary>
		public static SlimGradingShapeItem Create(IRepositoryGradingShape gradingShape)
		{
			SlimGradingShapeItem slimItem = new SlimGradingShapeItem();

			IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
			schema.LoadLatestSchema();
			
			// Serializing data
			IShapeCollectionGrading gradingShapeData = gradingShape.ShapeData;

			if (gradingShapeData != null)
			{
				slimItem.SerializedGradingShapeData = gradingShapeData.Save(schema, new YElement("gradingShapeData")).ToString();
			}
			
			// Serializing meta data
			slimItem.RepositoryItemType = RepositoryItemType.GradingShape;
			slimItem.Id = gradingShape.ItemId;
			slimItem.ParentId = gradingShape.Directory.ItemId;
			slimItem.Name = gradingShape.Name;

			return slimItem;
		}

		public SlimGradingShapeItem()
		{

		}

		internal override Telegram GetTelegram()
		{
			var telegram = new Telegram
			{
				[RepositoryGradingShapeProperties.RepositoryType] = RepositoryItemType.ToString(),

				[RepositoryGradingShapeProperties.ItemId] = Id.ToString(),
				[RepositoryGradingShapeProperties.ParentId] = ParentId.ToString(),
				[RepositoryGradingShapeProperties.Name] = Name,

				[TagShapeGradingData] = SerializedGradingShapeData
			};

			AddAdditional(telegram);

			return telegram;
		}

		
		public string SerializedGradingShapeData { get; set; }

		/// <summary>
		/// Rebuilt from the XML text on each read, and null when the text is empty or Load fails.
		/// </summary>
		public IShapeCollectionGrading GradingShapeData
		{
			get
			{
				if (!string.IsNullOrEmpty(SerializedGradingShapeData))
				{
					var xElement = YElement.Parse(SerializedGradingShapeData);
					IShapeCollectionGrading model = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();

					if (model.Load(xElement))
					{
						return model;
					}
				}

				return null;
			}
		}

		private static string TagShapeGradingData = "_Tag_ShapeGradingData_";
	}
}
