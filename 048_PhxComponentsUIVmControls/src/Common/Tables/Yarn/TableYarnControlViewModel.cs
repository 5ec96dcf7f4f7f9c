/*
 * Presents the yarn table as an editable grid: each table item is wrapped in a
 * TableItemYarnWrapperViewModel row kept in InternalItems, and ListCollectionView exposes those
 * rows to the view. The constructor first seeds the rows from the table's current Items and only
 * then builds the column set, because one column depends on the access right read by
 * IsImagePartVisible. The add and remove image commands receive the selected rows as an IList and
 * write ImageKey on each row's item view model. Pasting copies yarn fields from clipboard items
 * into existing rows, and the help hot key opens a browser on a help topic.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

#endregion


namespace Phx.Components.UI.VmControls.Common.Tables.Yarn
{
	public class TableYarnControlViewModel
		: TableBaseControlViewModel<ITableRefYarn, ITableItemRefYarn, ITableItemYarnViewModel, TableItemYarnWrapperViewModel>
	{
		/// <summary>
		/// Identifiers handed to each column wrapper in CreateColumns; Image is only used when the
		/// image column is added.
		/// </summary>
		private enum YarnColumns
		{
			Key,
			Description,
			TwistedThreadBrush,
			YarnNumber,
			QualityUnit,
			Quality,
			ThreadsInYarn,
			Image,
			Vendor,
			Producer,
			Composition
		}

		#region Constructors and Finalizers

		public TableYarnControlViewModel(ITableYarnViewModel tableBaseViewModel)
			: base(tableBaseViewModel)
		{
			// The view is built over InternalItems before the rows are seeded, so the seeding
			// below already reaches the view.
			ListCollectionView = new ListCollectionView(InternalItems);

			RemoveImageCommand = new ActionCommand<IList>(OnRemoveImageCommandExecute);
			AddImageCommand = new ActionCommand<IList>(OnAddImageCommandExecute);

			// Replays every item currently in the table as one Add notification, so the same
			// change handler that follows later edits also takes in the initial rows.
			OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
			// Runs after seeding; CreateColumns is sealed, so no subclass override can run here
			// before the subclass has been constructed.
			CreateColumns();
		}

		#endregion


		#region Public Properties

		public ActionCommand<IList> AddImageCommand { get; }

		/// <summary>
		/// True only when AccessSecurity grants SecurityRights.ReadOnlyAllowed; CreateColumns reads
		/// it once, so a change of rights later does not add or remove the image column.
		/// </summary>
		public bool IsImagePartVisible => AccessSecurity.IsRightGranted(SecurityRights.ReadOnlyAllowed);

		public ListCollectionView ListCollectionView { get; }

		public ActionCommand<IList> RemoveImageCommand { get; }

		#endregion


		#region Methods

		/// <summary>
		/// Returns true when the key was handled here. Only the ShowHelp_ToolWindow action is
		/// taken; every other key goes to the base handler.
		/// </summary>
		public override bool HandleHotKey(KeyEventArgs e)
		{
			if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.ShowHelp_ToolWindow)
			{
				OnShowToolWindowHelpCommandExecute();
				return true;
			}
			return base.HandleHotKey(e);
		}
		#endregion
		#region Methods

		/// <summary>
		/// Fills ColumnsSource once per instance. Binding paths are produced by Property.NameOf
		/// from expressions on DummyItem, so they follow the wrapper and item view model property
		/// names.
		/// </summary>
		internal override sealed void CreateColumns()
		{
			// The key column is read-only, hidden unless IsKeyColumnShown, and cannot be toggled
			// from the header context menu.
			ColumnsSource.Add(new TextColumnPropertyWrapper(YarnColumns.Key)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.Key),
				CellProperties =
				{
					CanUserEdit = false
				},
				ColumnProperties =
				{
					LocalizedName = "KEY",
					TranslationToolTipKey = "Key",
					IsAvailableInHeaderContextMenu = false,
					IsVisible = IsKeyColumnShown
				}
			});

			// A button cell drawn with the twisted thread template that runs the row's
			// ChangeColorCommand. Sorting goes by IsUsed and copy and paste go through ColorInHex,
			// because the cell itself binds to no value.
			ColumnsSource.Add(new ButtonColumnPropertyWrapper(YarnColumns.TwistedThreadBrush)
			{
				Binding = string.Empty,
				CommandParameterPath = string.Empty,
				CommandPath = Property.NameOf(() => DummyItem.ChangeColorCommand),
				ButtonTemplate = DataGridCellDataTemplateResource.TwistedThreadDataTemplate,
				CanBeNull = false,
				ColumnProperties =
				{
					IsAvailableInHeaderContextMenu = false,
					CanUserResize = false,
					TranslationKey = "Tables_YarnDefinition_Column_TwistedThread",
					TranslationToolTipKey = "Tables_YarnDefinition_Column_TwistedThread_ToolTip",
					SortMemberPath = Property.NameOf(() => DummyItem.ItemViewModel.IsUsed),
					CopyPasteBindingPath = Property.NameOf(() => DummyItem.ColorInHex)
				}
			});

			ColumnsSource.Add(new TextColumnPropertyWrapper(YarnColumns.YarnNumber)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.YarnNumber),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnDefinition_Column_YarnNumber",
					TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnNumber_ToolTip"
				}
			});

			ColumnsSource.Add(new TextColumnPropertyWrapper(YarnColumns.Description)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.Description),
				ColumnProperties =
				{
					TranslationKey = "DescriptionHeaderTables",
					TranslationToolTipKey = "DescriptionTooltipTables"
				}
			});

			// A typed null local that only appears inside the Property.NameOf expression below,
			// where it supplies the Value path name.
			IYarnQualityUnitItemViewModel dummyItem2 = null;
			// The choices come from each row's YarnQualityUnitViewModel.Items and the stored value
			// is the item's Value. Whether a row may hold no unit is bound per row to
			// IsInGlobalStatusRear.
			ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(YarnColumns.QualityUnit)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.QualityUnit),
				SelectedValuePath = Property.NameOf(() => dummyItem2.Value),
				CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsInGlobalStatusRear)),
				ComboBoxItemTemplateSelector = ComboBoxSelectorResource.YarnQualityUnitTemplateSelector,
				ItemsSourceBindingPath = Property.NameOf(() => DummyItem.YarnQualityUnitViewModel.Items),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnDefinition_Column_QualityUnity",
					TranslationToolTipKey = "Tables_YarnDefinition_Column_QualityUnity_ToolTip"
				}
			});

			// One decimal place, a step of 0.1 and no empty value. For example, entering 12.34 is
			// limited to one decimal, within the Table_Yarn_Quality range constants.
			ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnColumns.Quality)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.Quality),
				DecimalPlaces = 1,
				CanBeNull = false,
				MaxValue = ValueRanges.Table_Yarn_Quality_MaxValue,
				MinValue = ValueRanges.Table_Yarn_Quality_MinValue,
				StepSize = 0.1,
				CellProperties =
				{
					HorizontalAlignment = HorizontalAlignment.Right
				},
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnDefinition_Column_YarnQuality",
					TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnQuality_ToolTip"
				}
			});

			// Whole-number entry with no empty value, kept inside the Table_Yarn_ThreadsInYarn
			// range constants.
			ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnColumns.ThreadsInYarn)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.ThreadsInYarn),
				CanBeNull = false,
				MaxValue = ValueRanges.Table_Yarn_ThreadsInYarn_MaxValue,
				MinValue = ValueRanges.Table_Yarn_ThreadsInYarn_MinValue,
				CellProperties =
				{
					HorizontalAlignment = HorizontalAlignment.Right
				},
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnDefinition_Column_YarnThreadsNumber",
					TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnThreadsNumber_ToolTip"
				}
			});


			// The image column exists only when IsImagePartVisible is true, so the number of
			// columns differs by one depending on access rights.
			if (IsImagePartVisible)
			{
				ColumnsSource.Add(new ImageColumnPropertyWrapper(YarnColumns.Image)
				{
					Binding = Property.NameOf(() => DummyItem.Image),
					CellProperties =
					{
						CanUserEdit = false
					},
					ColumnProperties =
					{
						TranslationKey = "Tables_YarnDefinition_Column_Image",
						TranslationToolTipKey = "Tables_YarnDefinition_Column_Image_ToolTip"
					}
				});
			}
			
			ColumnsSource.Add(new TextColumnPropertyWrapper(YarnColumns.Vendor)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.Vendor),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnDefinition_Column_Vendor",
					TranslationToolTipKey = "Tables_YarnDefinition_Column_Vendor_ToolTip"
				}
			});


			ColumnsSource.Add(new TextColumnPropertyWrapper(YarnColumns.Producer)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.Producer),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnDefinition_Column_Producer",
					TranslationToolTipKey = "Tables_YarnDefinition_Column_Producer_ToolTip"
				}
			});


			ColumnsSource.Add(new TextColumnPropertyWrapper(YarnColumns.Composition)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.Composition),
				ColumnProperties =
				{
					TranslationKey = "Tables_YarnDefinition_Column_Composition",
					TranslationToolTipKey = "Tables_YarnDefinition_Column_Composition_ToolTip"
				}
			});
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies ten yarn fields from a clipboard item onto an existing row. Key is not copied, so
		/// the target row keeps its own identity and takes only the content.
		/// </summary>
		protected override void CopyDataItemToItem(ITableItemRefYarn clipboardItem, TableItemYarnWrapperViewModel wrapperItem)
		{
			wrapperItem.ItemViewModel.Description = clipboardItem.Description;
			wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor;
			wrapperItem.ItemViewModel.Quality = clipboardItem.Quality;
			wrapperItem.ItemViewModel.QualityUnit = clipboardItem.QualityUnit;
			wrapperItem.ItemViewModel.ThreadsInYarn = clipboardItem.ThreadsInYarn;
			wrapperItem.ItemViewModel.Vendor = clipboardItem.Vendor;
			wrapperItem.ItemViewModel.YarnNumber = clipboardItem.YarnNumber;
			wrapperItem.ItemViewModel.ImageKey = clipboardItem.ImageKey;
			wrapperItem.ItemViewModel.Producer = clipboardItem.Producer;
			wrapperItem.ItemViewModel.Composition = clipboardItem.Composition;
		}

		/// <summary>
		/// Clipboard format name under which yarn rows are copied and pasted.
		/// </summary>
		protected override string GetCopyPasteFormat()
		{
			return "TableYarnIndex";
		}

		/// <summary>
		/// Returns a snapshot list, so sorting works on a copy and not on the live InternalItems
		/// collection.
		/// </summary>
		protected override IList<TableItemYarnWrapperViewModel> GetItemsForSorting()
		{
			return InternalItems.ToList();
		}

		protected override TableItemYarnWrapperViewModel OnItemAdded(ITableItemYarnViewModel newItem)
		{
			return new TableItemYarnWrapperViewModel(this, newItem);
		}

		protected override void SetParentToItem(TableItemYarnWrapperViewModel newWrapper)
		{
			newWrapper.SetParent(this);
		}

		/// <summary>
		/// Opens one file dialog for each selected yarn row, in selection order; entries of other
		/// types are dropped by OfType. A cancel, an unlisted extension or a failed add to the
		/// image pool returns from the whole method, so later rows get no dialog and keep their
		/// image. With three rows selected and the second dialog cancelled, only the first row gets
		/// a new image.
		/// </summary>
		private void OnAddImageCommandExecute(IList list)
		{
			var items = list.OfType<TableItemYarnWrapperViewModel>().ToList();
			// Fetched once; every chosen file is added to the same shape collection's image pool.
			IShapeCollection shapeCollection = TableBaseViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeCollection;
			foreach (TableItemYarnWrapperViewModel item in items)
			{
				var selectFilesDialog = new CommonOpenFileDialog
				{
					EnsureFileExists = true,
					EnsurePathExists = true,
					EnsureValidNames = true,
					Multiselect = false
				};
				selectFilesDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["SingleShapeTypeViewModel_Pictures"].ToString(), ".bmp, .png, .jpg"));
				selectFilesDialog.DefaultDirectory = InterProcessData.GetLastDirectory();
				selectFilesDialog.InitialDirectory = InterProcessData.GetLastDirectory();
				if (selectFilesDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
					return;


				string extension = System.IO.Path.GetExtension(selectFilesDialog.FileName.ToLower());
				// The lower-cased extension must be found inside the filter string. For example,
				// ".PNG" becomes ".png", which passes, while ".gif" ends the command.
				if (String.IsNullOrEmpty(extension) || !".bmp, .png, .jpg".Contains(extension))
					return;

				Key16 imageKey;
				// The pool returns the key of the stored image; the row stores only that key.
				if (!shapeCollection.ImagePool.AddImage(selectFilesDialog.FileName, out imageKey))
					return;

				item.ItemViewModel.ImageKey = imageKey;
			}
		}
		/// <summary>
		/// Local help is prepared before the browser starts. If starting the browser for the tool
		/// window topic throws, the main help topic is opened instead.
		/// </summary>
		private void OnShowToolWindowHelpCommandExecute()
		{
			IHelpSystem helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
			helpSystem.PrepareLocalHelp();

			try
			{
				// The condition is the constant false, so the ToolWindowYarns topic is the one
				// opened.
				ProcessStarter.StartBrowser(false /* other version: ProjectKind == PatternProjectKind.Shadow_JoinedPieceCuttingAndBarCalculation (no such kind here) */
					? HelpUriBuilder.ToTopic(HelpTopicId.ToolWindowAddYarns_F_014_R_002_01)
					: HelpUriBuilder.ToTopic(HelpTopicId.ToolWindowYarns));
			}
			catch
			{
				ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Main));
			}
		}

		/// <summary>
		/// Static because it uses no instance state. Setting Key16.Empty on each selected yarn row
		/// clears its image reference; the image pool itself is not touched.
		/// </summary>
		private static void OnRemoveImageCommandExecute(IList list)
		{
			var items = list.OfType<TableItemYarnWrapperViewModel>().ToList();
			foreach (TableItemYarnWrapperViewModel item in items)
			{
				item.ItemViewModel.ImageKey = Key16.Empty;
			}
		}

		#endregion
	}
}
