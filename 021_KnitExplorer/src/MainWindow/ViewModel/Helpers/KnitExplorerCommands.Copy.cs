/*
 * Copies the repository items selected in providerViewModel to the WPF clipboard as XML text. The
 * clipboard format name tells a paste what kind of item it holds and whether it is one item or a
 * list. asyncCopy loads the latest storage schema once, then picks a branch by testing whether
 * every selected item shares one RepositoryItemType, and saves each item's data through that
 * schema. One item is stored as a single string and several as a List<string>. Mixed selections
 * and directories go through providerViewModel's telegram methods instead, and directories are
 * expanded into their hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Components.UI.BasicControls.BaseClasses;
using KnitExplorer.RepositoryProviderViewModels.Items;

namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
	/// <summary>
	/// KnitExplorerCommands
	/// </summary>
	public partial class KnitExplorerCommands : BindingBase
	{
		/// <summary>
		/// Asynchronous because the multi-item loops await a short delay after each item and the
		/// telegram path awaits providerViewModel; callers that need the clipboard filled must
		/// await the returned task.
		/// </summary>
		public async Task asyncCopy()
		{
			// An empty selection returns before Clipboard.Clear, so whatever was on the clipboard
			// stays there.
			if (!providerViewModel.SelectedItems.Any<RepositoryItemBaseViewModel>())
			{
				return;
			}

			// The clipboard is cleared up front, so if every Save below yields null the clipboard
			// ends up empty rather than holding an earlier copy.
			Clipboard.Clear();
			// The schema is resolved and LoadLatestSchema is called once per copy, before any
			// Save, because every typed branch passes this same instance to Save.
			IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
			storageSchema.LoadLatestSchema();

			// The branches are tested in order and the first type shared by every selected item
			// wins; the selection is known to be non-empty here, so All cannot pass vacuously. A
			// selection mixing types matches none and falls to the final else.
			if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.KnittingElement))
			{
				// With a non-empty selection, Count <= 1 means exactly one item. If that one item
				// is not a RepositoryKnittingElementViewModel, the pattern fails and the else
				// branch runs, where OfType filters it out and an empty list is stored under the
				// collection format.
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryKnittingElementViewModel repositoryKnittingElementViewModel)
				{
					IKnittingElementBaseData knittingElementBaseData = repositoryKnittingElementViewModel.ModuleData;
					// Knitting element data is saved through its PatternProject into a new root
					// named like the clipboard format. If ModuleData is null, the ?. yields null
					// and nothing is put on the clipboard.
					YElement yelement = knittingElementBaseData?.PatternProject.Save(storageSchema, new YElement("KnittingElement"));
					if (yelement != null)
					{
						Clipboard.SetData("KnittingElement", yelement.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					// ToList copies the matching items before the loop starts awaiting, so changes
					// to SelectedItems during the delays do not disturb this enumeration.
					foreach (RepositoryKnittingElementViewModel repositoryKnittingElementViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryKnittingElementViewModel>().ToList<RepositoryKnittingElementViewModel>())
					{
						IKnittingElementBaseData knittingElementBaseData = repositoryKnittingElementViewModel2.ModuleData;
						// Each item gets its own root element. Items whose data is null are
						// skipped, so the list can hold fewer strings than there are selected
						// items.
						YElement yelement2 = knittingElementBaseData?.PatternProject.Save(storageSchema, new YElement("KnittingElementCollection"));
						if (yelement2 != null)
						{
							list.Add(yelement2.ToString());
						}
						// The await hands control back after every item. For example, 40 selected
						// items add at least 40 × 25 = 1000 ms before the clipboard is set.
						await Task.Delay(25);
					}
					// The whole list is stored as one clipboard object under the collection
					// format, even when it is empty.
					Clipboard.SetData("KnittingElementCollection", list);
				}
			}
			else if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.PatternElement))
			{
				// Same single-versus-many split as knitting elements, using the pattern element
				// view model and the PatternElement formats.
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryPatternElementViewModel repositoryPatternElementViewModel)
				{
					// PatternElementData is typed as IKnittingElementBaseData, so it is saved
					// through PatternProject just like knitting elements.
					IKnittingElementBaseData knittingElementBaseData = repositoryPatternElementViewModel.PatternElementData;
					YElement yelement3 = knittingElementBaseData?.PatternProject.Save(storageSchema, new YElement("PatternElement"));
					if (yelement3 != null)
					{
						Clipboard.SetData("PatternElement", yelement3.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					foreach (RepositoryPatternElementViewModel repositoryPatternElementViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryPatternElementViewModel>().ToList<RepositoryPatternElementViewModel>())
					{
						IKnittingElementBaseData knittingElementBaseData = repositoryPatternElementViewModel2.PatternElementData;
						YElement yelement4 = knittingElementBaseData?.PatternProject.Save(storageSchema, new YElement("PatternElementCollection"));
						if (yelement4 != null)
						{
							list.Add(yelement4.ToString());
						}
						await Task.Delay(25);
					}
					Clipboard.SetData("PatternElementCollection", list);
				}
			}
			else if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.YarnType))
			{
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryYarnTypeViewModel repositoryYarnTypeViewModel)
				{
					// Yarn types are IDataContract values and are saved directly, with no
					// PatternProject step.
					IDataContract dataContract = repositoryYarnTypeViewModel.YarnTypeData;
					YElement yelement5 = dataContract?.Save(storageSchema, new YElement("YarnType"));
					if (yelement5 != null)
					{
						Clipboard.SetData("YarnType", yelement5.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					foreach (RepositoryYarnTypeViewModel repositoryYarnTypeViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryYarnTypeViewModel>().ToList<RepositoryYarnTypeViewModel>())
					{
						IDataContract dataContract = repositoryYarnTypeViewModel2.YarnTypeData;
						// Each yarn type is saved under its own YarnTypeCollection root; null data
						// is skipped.
						YElement yelement6 = dataContract?.Save(storageSchema, new YElement("YarnTypeCollection"));
						if (yelement6 != null)
						{
							list.Add(yelement6.ToString());
						}
						await Task.Delay(25);
					}
					Clipboard.SetData("YarnTypeCollection", list);
				}
			}
			else if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.YarnTexture))
			{
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryYarnTextureViewModel repositoryYarnTextureViewModel)
				{
					// Yarn textures follow the same direct IDataContract save as yarn types.
					IDataContract dataContract = repositoryYarnTextureViewModel.YarnTextureData;
					YElement yelement7 = dataContract?.Save(storageSchema, new YElement("YarnTexture"));
					if (yelement7 != null)
					{
						Clipboard.SetData("YarnTexture", yelement7.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					foreach (RepositoryYarnTextureViewModel repositoryYarnTextureViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryYarnTextureViewModel>().ToList<RepositoryYarnTextureViewModel>())
					{
						IDataContract dataContract = repositoryYarnTextureViewModel2.YarnTextureData;
						YElement yelement8 = dataContract?.Save(storageSchema, new YElement("YarnTextureCollection"));
						if (yelement8 != null)
						{
							list.Add(yelement8.ToString());
						}
						await Task.Delay(25);
					}
					Clipboard.SetData("YarnTextureCollection", list);
				}
			}
			else if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.ColorArrangement))
			{
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryColorArrangementViewModel repositoryColorArrangementViewModel)
				{
					// Color arrangements carry IKnittingElementBaseData and are saved through
					// PatternProject under the ColorArrangeElement root.
					IKnittingElementBaseData knittingElementBaseData = repositoryColorArrangementViewModel.ColorArrangeElementData;
					YElement yelement9 = knittingElementBaseData?.PatternProject.Save(storageSchema, new YElement("ColorArrangeElement"));
					if (yelement9 != null)
					{
						Clipboard.SetData("ColorArrangeElement", yelement9.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					foreach (RepositoryColorArrangementViewModel repositoryColorArrangementViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryColorArrangementViewModel>().ToList<RepositoryColorArrangementViewModel>())
					{
						IKnittingElementBaseData knittingElementBaseData = repositoryColorArrangementViewModel2.ColorArrangeElementData;
						YElement yelement10 = knittingElementBaseData?.PatternProject.Save(storageSchema, new YElement("ColorArrangeElementCollection"));
						if (yelement10 != null)
						{
							list.Add(yelement10.ToString());
						}
						await Task.Delay(25);
					}
					Clipboard.SetData("ColorArrangeElementCollection", list);
				}
			}
			else if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.ModuleArrangement))
			{
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryKnittingArrangeElementViewModel repositoryKnittingArrangeElementViewModel)
				{
					// Module arrangements are handled by RepositoryKnittingArrangeElementViewModel
					// and saved through PatternProject under the ModuleArrangeElement root.
					IKnittingElementBaseData knittingElementBaseData = repositoryKnittingArrangeElementViewModel.ModuleArrangeElementData;
					YElement yelement11 = knittingElementBaseData?.PatternProject.Save(storageSchema, new YElement("ModuleArrangeElement"));
					if (yelement11 != null)
					{
						Clipboard.SetData("ModuleArrangeElement", yelement11.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					foreach (RepositoryKnittingArrangeElementViewModel repositoryKnittingArrangeElementViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryKnittingArrangeElementViewModel>().ToList<RepositoryKnittingArrangeElementViewModel>())
					{
						IKnittingElementBaseData knittingElementBaseData = repositoryKnittingArrangeElementViewModel2.ModuleArrangeElementData;
						YElement yelement12 = knittingElementBaseData?.PatternProject.Save(storageSchema, new YElement("ModuleArrangeElementCollection"));
						if (yelement12 != null)
						{
							list.Add(yelement12.ToString());
						}
						await Task.Delay(25);
					}
					Clipboard.SetData("ModuleArrangeElementCollection", list);
				}
			}
			else if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.Machine))
			{
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryMachineViewModel repositoryMachineViewModel)
				{
					// Machine data is an IDataContract saved directly under a Machine root.
					IDataContract dataContract = repositoryMachineViewModel.MachineData;
					YElement yelement13 = dataContract?.Save(storageSchema, new YElement("Machine"));
					if (yelement13 != null)
					{
						Clipboard.SetData("Machine", yelement13.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					foreach (RepositoryMachineViewModel repositoryMachineViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryMachineViewModel>().ToList<RepositoryMachineViewModel>())
					{
						IDataContract dataContract = repositoryMachineViewModel2.MachineData;
						YElement yelement14 = dataContract?.Save(storageSchema, new YElement("MachineCollection"));
						if (yelement14 != null)
						{
							list.Add(yelement14.ToString());
						}
						await Task.Delay(25);
					}
					Clipboard.SetData("MachineCollection", list);
				}
			}
			else if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.LineShape))
			{
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryLineShapeViewModel repositoryLineShapeViewModel)
				{
					// A single line shape is stored as "LineShape", but several are stored under
					// "ShapeCollection", so a paste has to check both names.
					IDataContract dataContract = repositoryLineShapeViewModel.ShapeData;
					YElement yelement15 = dataContract?.Save(storageSchema, new YElement("LineShape"));
					if (yelement15 != null)
					{
						Clipboard.SetData("LineShape", yelement15.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					foreach (RepositoryLineShapeViewModel repositoryLineShapeViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryLineShapeViewModel>().ToList<RepositoryLineShapeViewModel>())
					{
						IDataContract dataContract = repositoryLineShapeViewModel2.ShapeData;
						// Each shape's root uses the same "ShapeCollection" name as the clipboard
						// format set after the loop.
						YElement yelement16 = dataContract?.Save(storageSchema, new YElement("ShapeCollection"));
						if (yelement16 != null)
						{
							list.Add(yelement16.ToString());
						}
						await Task.Delay(25);
					}
					Clipboard.SetData("ShapeCollection", list);
				}
			}
			else if (providerViewModel.SelectedItems.All((RepositoryItemBaseViewModel d) => d.RepositoryItemType == RepositoryItemType.GradingShape))
			{
				if (providerViewModel.SelectedItems.Count <= 1 && providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>() is RepositoryGradingShapeViewModel repositoryGradingShapeViewModel)
				{
					// Grading shapes also read ShapeData. They are stored as "GradingShape" when
					// single and "ShapeCollectionGrading" when several, which keeps them apart
					// from line shapes.
					IDataContract dataContract = repositoryGradingShapeViewModel.ShapeData;
					YElement yelement17 = dataContract?.Save(storageSchema, new YElement("GradingShape"));
					if (yelement17 != null)
					{
						Clipboard.SetData("GradingShape", yelement17.ToString());
					}
				}
				else
				{
					List<string> list = new List<string>();
					foreach (RepositoryGradingShapeViewModel repositoryGradingShapeViewModel2 in providerViewModel.SelectedItems.OfType<RepositoryGradingShapeViewModel>().ToList<RepositoryGradingShapeViewModel>())
					{
						IDataContract dataContract = repositoryGradingShapeViewModel2.ShapeData;
						YElement yelement18 = dataContract?.Save(storageSchema, new YElement("ShapeCollectionGrading"));
						if (yelement18 != null)
						{
							list.Add(yelement18.ToString());
						}
						await Task.Delay(25);
					}
					Clipboard.SetData("ShapeCollectionGrading", list);
				}
			}
			else
			{
				// Reached when no single type covers the whole selection, or when the type is not
				// one of those listed above. For example, two knitting elements plus one machine
				// fail every All test and land here with Count 3.
				RepositoryItemBaseViewModel repositoryItemBaseViewModel = providerViewModel.SelectedItems.FirstOrDefault<RepositoryItemBaseViewModel>();
				if (repositoryItemBaseViewModel != null)
				{
					// More than one item, or a single directory, takes the collection path. A
					// single item of any other unlisted type goes to the single-telegram path
					// below.
					if (providerViewModel.SelectedItems.Count > 1 || repositoryItemBaseViewModel.RepositoryItemType == RepositoryItemType.Directory)
					{
						// The selection is copied before the loop, because each iteration awaits
						// and SelectedItems could change in between.
						List<RepositoryItemBaseViewModel> list20 = providerViewModel.SelectedItems.ToList<RepositoryItemBaseViewModel>();
						List<string> list = new List<string>();
						foreach (RepositoryItemBaseViewModel repositoryItemBaseViewModel2 in list20)
						{
							if (repositoryItemBaseViewModel2 is RepositoryDirectoryViewModel repositoryDirectoryViewModel)
							{
								// A directory is expanded by passing its child items to
								// GetHierarchicalTelegramOf. Each returned telegram adds one XML
								// string, so one directory can add many entries.
								IEnumerable<Telegram> telegrams = await providerViewModel.GetHierarchicalTelegramOf(repositoryDirectoryViewModel, repositoryDirectoryViewModel.RepositoryItems.ToArray<RepositoryItemBaseViewModel>());
								foreach (Telegram telegram in telegrams)
								{
									list.Add(telegram.GetXml().ToString());
								}
							}
							else
							{
								// Non-directory items are turned into a single telegram. A null
								// result is skipped rather than added.
								Telegram telegram2 = await providerViewModel.GetTelegramOf(repositoryItemBaseViewModel2, false);
								if (telegram2 != null)
								{
									list.Add(telegram2.GetXml().ToString());
								}
							}
							// The delay runs once per selected item, not once per telegram, so a
							// large directory counts as one step here.
							await Task.Delay(25);
						}
						// Directory and mixed copies share the "RepositoryItemCollection" format,
						// and each string is a telegram's XML rather than a YElement.
						Clipboard.SetData("RepositoryItemCollection", list);
					}
					else
					{
						// A single item of an unlisted, non-directory type becomes one telegram
						// stored under "RepositoryItem". If the telegram is null, the clipboard
						// stays empty.
						Telegram telegram3 = await providerViewModel.GetTelegramOf(repositoryItemBaseViewModel, false);
						if (telegram3 != null)
						{
							Clipboard.SetData("RepositoryItem", telegram3.GetXml().ToString());
						}
					}
				}
			}
		}
	}
}
