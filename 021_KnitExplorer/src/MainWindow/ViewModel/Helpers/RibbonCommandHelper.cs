/*
 * Gives ribbon commands their display keys: each internal method takes an already created
 * ActionRibbonCommand and writes string keys into some of its small-image, large-image, label and
 * screen-tip properties, returning nothing. The class holds no state, so the methods can be called
 * in any order; the caller creates the command, passes it to one initializer, and then uses it. A
 * method overwrites only the properties it assigns, so any property it skips keeps whatever value
 * the command already had, and calling two initializers on one command leaves a mix of both.
 * Passing null makes the first property assignment throw a NullReferenceException.
 */
using Phx.Components.UI.BasicControls.ActionCommands;


namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
	/// <summary>
	/// The class is public but every member is internal, so code outside this assembly can see the
	/// type but cannot call any of its methods.
	/// </summary>
	public static class RibbonCommandHelper
	{
		/// <summary>
		/// Both image properties get the same key, so the small and large variants of this command
		/// carry one image key.
		/// </summary>
		internal static void InitAsOpenItemCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Phx16";
			command.ImageSourceLargeKey = "Phx16";
			command.LabelTranslationKey = "KnitExplorer_OpenItemCommand";
		}

		/// <summary>
		/// Unlike the open-item initializer, the small and large keys differ here, one ending in 16
		/// and the other in 32.
		/// </summary>
		internal static void InitAsCutItemsCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Cut16";
			command.ImageSourceLargeKey = "Cut32";
			command.LabelTranslationKey = "KnitExplorer_CutCommand";
		}

		internal static void InitAsCopyItemsCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Copy16";
			command.ImageSourceLargeKey = "Copy16";
			command.LabelTranslationKey = "KnitExplorer_CopyCommand";
		}

		/// <summary>
		/// Sets the same three properties as the cut and copy initializers; only the key values
		/// differ.
		/// </summary>
		internal static void InitAsPastItemsCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Paste16";
			command.ImageSourceLargeKey = "Paste32";
			command.LabelTranslationKey = "KnitExplorer_PasteCommand";
		}

		internal static void InitAsPasteItemsAsLinkCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "InsertAsLink16";
			command.ImageSourceLargeKey = "InsertAsLink16";
			command.LabelTranslationKey = "KnitExplorer_PasteAsLinkCommand";
		}

		internal static void InitAsDeleteItemsCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Delete16";
			command.ImageSourceLargeKey = "Delete16";
			command.LabelTranslationKey = "KnitExplorer_DeleteCommand";
		}

		/// <summary>
		/// Reuses the delete image keys with a separate label key, so this command and the plain
		/// delete command differ only in their label key.
		/// </summary>
		internal static void InitAsDeleteItemsFromQuickAccessCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Delete16";
			command.ImageSourceLargeKey = "Delete16";
			command.LabelTranslationKey = "KnitExplorer_DeleteFromQuickAccessCommand";
		}

		internal static void InitAsRenameCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Rename16";
			command.ImageSourceLargeKey = "Rename16";
			command.LabelTranslationKey = "KnitExplorer_RenameCommand";
		}

		internal static void InitAsOpenPropertiesCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "FileProperties16";
			command.ImageSourceLargeKey = "FileProperties32";
			command.LabelTranslationKey = "KnitExplorer_OpenPropertiesCommand";
		}

		/// <summary>
		/// Its label key uses the MainWindowPattern prefix instead of the KnitExplorer prefix most
		/// initializers here use, so its text is defined under a differently named key.
		/// </summary>
		internal static void InitAsSendToMachineCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "SendPatternToMachine16";
			command.ImageSourceLargeKey = "SendPatternToMachine32";
			command.LabelTranslationKey = "MainWindowPattern_SendPatternToMachineCommand_Label";
		}

		/// <summary>
		/// Sets only the label key; image and screen-tip properties keep the values the command
		/// already had.
		/// </summary>
		internal static void InitAsOpenItemPathCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_OpenItemPathCommand";
		}

		/// <summary>
		/// Like the item-path initializer, this assigns the label key alone and no image keys.
		/// </summary>
		internal static void InitAsToggleQuickInfoStateCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_ShowQuickinfoCommand";
		}

		internal static void InitAsImportCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "ImportPageLayout16";
			command.ImageSourceLargeKey = "ImportPageLayout16";
			command.LabelTranslationKey = "KnitExplorer_ImportCommand";
		}

		/// <summary>
		/// This is the only import initializer that also sets a screen-tip description. The plain
		/// import and folder-structure import initializers share its image key but leave the
		/// description as it was.
		/// </summary>
		internal static void InitAsImportJacCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "ImportPageLayout16";
			command.ImageSourceLargeKey = "ImportPageLayout16";
			command.LabelTranslationKey = "KnitExplorer_ImportJacCommand";
			command.ScreenTipDescriptionTranslationKey = "KnitExplorer_ImportJacCommand_Tooltip";
		}

		internal static void InitAsImportFolderStructureCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "ImportPageLayout16";
			command.ImageSourceLargeKey = "ImportPageLayout16";
			command.LabelTranslationKey = "KnitExplorer_ImportFolderStructureCommand";
		}

		/// <summary>
		/// Export and folder-structure export share one image key for both sizes and differ only in
		/// their label key.
		/// </summary>
		internal static void InitAsExportFolderStructureCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "ExportPageLayout16";
			command.ImageSourceLargeKey = "ExportPageLayout16";
			command.LabelTranslationKey = "KnitExplorer_ExportFolderStructureCommand";
		}

		internal static void InitAsExportCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "ExportPageLayout16";
			command.ImageSourceLargeKey = "ExportPageLayout16";
			command.LabelTranslationKey = "KnitExplorer_ExportCommand";
		}

		internal static void InitAsCreateNewDirectoryCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Folder16";
			command.ImageSourceLargeKey = "Folder32";
			command.LabelTranslationKey = "KnitExplorer_CreateDirectoryCommand";
		}

		/// <summary>
		/// Sets all three text keys, including a separate screen-tip header and description, before
		/// the image keys; the order of these assignments does not affect the result.
		/// </summary>
		internal static void InitAsCreateNewKnittingElementCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "CreateNewKnittingElement";
			command.ScreenTipDescriptionTranslationKey = "CreateNewKnittingElementTooltip";
			command.ScreenTipHeaderTranslationKey = "CreateNewKnittingElementTooltipHeader";

			command.ImageSourceSmallKey = "KnittingElementBlue16";
			command.ImageSourceLargeKey = "KnittingElementBlue32";
		}

		/// <summary>
		/// The sort index has its own command-text key and, unlike the sort initializers below it,
		/// no matching column-visibility initializer.
		/// </summary>
		internal static void InitAsSortBySortIndexCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_CommandText_SortBySortIndex";
		}

		/// <summary>
		/// Each sort-by initializer from here through the author one reuses the label key of the
		/// column-visibility initializer for the same column. Both methods hard-code the same
		/// literal, so editing the translation for that key changes both commands, while changing
		/// the key in only one method separates them.
		/// </summary>
		internal static void InitAsSortByNameCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeaderName";
		}

		internal static void InitAsSortByRepositoryTypeCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeaderType";
		}

		internal static void InitAsSortByKnittingElementTypeCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_KnittingElementType";
		}

		internal static void InitAsSortByKnittingElementSubTypeCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_KnittingElementSubType";
		}

		internal static void InitAsSortByObjectSizeCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_ObjectSize";
		}

		internal static void InitAsSortByLastModifyCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeaderLastModify";
		}

		internal static void InitAsSortByDateCreatedCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_DateCreated";
		}

		internal static void InitAsSortByAuthorCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_Author";
		}

		/// <summary>
		/// Only the small image key is set here, so the large image key keeps its prior value; the
		/// descending initializer below works the same way with a downward arrow key.
		/// </summary>
		internal static void InitAsSortDirectionAscendingCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "ArrowSmallUpward16";
			command.LabelTranslationKey = "KnitExplorer_Command_SetSortDirectionAscending";
		}

		internal static void InitAsSortDirectionDescendingCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "ArrowSmallDownward16";
			command.LabelTranslationKey = "KnitExplorer_Command_SetSortDirectionDescending";
		}

		/// <summary>
		/// Sets a small image key and a label, and leaves the large image key as it was.
		/// </summary>
		internal static void InitAsRestoreDalranixOrderCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "FirmwareKe16";
			command.LabelTranslationKey = "KnitExplorer_Command_RestoreDalranixOrder";
		}

		/// <summary>
		/// Uses one quick-access image key for both sizes.
		/// </summary>
		internal static void InitAsCreateQuickAccessLinkCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "KexQuickAccess16";
			command.ImageSourceLargeKey = "KexQuickAccess16";
			command.LabelTranslationKey = "KnitExplorer_Command_CreateQuickAccessLink";
		}

		internal static void InitAsSyncShareCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "YcViewSynchronize16";
			command.ImageSourceLargeKey = "YcViewSynchronize16";
			command.LabelTranslationKey = "KnitExplorer_Command_SyncShare";
		}

		/// <summary>
		/// Small and large keys both carry a _White suffix, which no other initializer in this
		/// class uses.
		/// </summary>
		internal static void InitSaveAsCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "FileSaveAs16_White";
			command.ImageSourceLargeKey = "FileSaveAs32_White";
			command.LabelTranslationKey = "KnitExplorer_Command_SaveAs";
		}

		#region Explorer view

		/// <summary>
		/// Header, description and label all receive the same key, so all three text properties
		/// point to one translation entry.
		/// </summary>
		internal static void InitAsAdjustAllColumnsCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "KexAutoAdjustColumnWidth16";
			command.ImageSourceLargeKey = "KexAutoAdjustColumnWidth16";
			command.ScreenTipHeaderTranslationKey = "KnitExplorer_DetailsColumnHeader_FitToSizeDetailColumns";
			command.ScreenTipDescriptionTranslationKey = "KnitExplorer_DetailsColumnHeader_FitToSizeDetailColumns";
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_FitToSizeDetailColumns";
		}

		/// <summary>
		/// Sets the same key into all three text properties but no image keys, so any images come
		/// from the command's existing values.
		/// </summary>
		internal static void InitAsShowFabricThumbnailsCommand(ActionRibbonCommand command)
		{
			command.ScreenTipHeaderTranslationKey = "KnitExplorer_DetailsColumnHeader_ShowFabricThumbnails";
			command.ScreenTipDescriptionTranslationKey = "KnitExplorer_DetailsColumnHeader_ShowFabricThumbnails";
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_ShowFabricThumbnails";
		}

		/// <summary>
		/// The column-visibility initializers here set the label key only, each using the same key
		/// as the matching sort-by initializer above.
		/// </summary>
		internal static void InitAsToggleColumnNameVisibilityCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeaderName";
		}

		internal static void InitAsToggleColumnRepositoryTypeVisibilityCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeaderType";
		}

		internal static void InitAsToggleColumnKnittingElementTypeVisibilityCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_KnittingElementType";
		}

		internal static void InitAsToggleColumnKnittingElementSubTypeVisibilityCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_KnittingElementSubType";
		}

		internal static void InitAsToggleColumnObjectSizeVisibilityCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_ObjectSize";
		}

		internal static void InitAsToggleColumnLastModifyVisibilityCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeaderLastModify";
		}

		internal static void InitAsToggleColumnDateCreatedVisibilityCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_DateCreated";
		}

		internal static void InitAsToggleColumnAuthorVisibilityCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_Author";
		}

		/// <summary>
		/// The three view-option initializers each use a single key for both image sizes and differ
		/// in image and label keys only.
		/// </summary>
		internal static void InitAsSetViewOptionSymbolCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "KexLargeSymbols16";
			command.ImageSourceLargeKey = "KexLargeSymbols16";
			command.LabelTranslationKey = "KnitExplorer_SetViewOptionSymbolCommand";
		}

		internal static void InitAsSetViewOptionListCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "KexList16";
			command.ImageSourceLargeKey = "KexList16";
			command.LabelTranslationKey = "KnitExplorer_SetViewOptionListCommand";
		}

		internal static void InitAsSetViewOptionDetailCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "KexDetails16";
			command.ImageSourceLargeKey = "KexDetails16";
			command.LabelTranslationKey = "KnitExplorer_SetViewOptionDetailsCommand";
		}

		#endregion
		#region Recycle Bin view

		/// <summary>
		/// Only the first two initializers in this region name recycle-bin actions; the
		/// default-setting and repository-selection initializers follow the same pattern of
		/// assigning keys only.
		/// </summary>
		internal static void InitAsClearRecycleBinCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_ClearRecycleBinCommand";
		}

		internal static void InitAsRestoreCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_RestoreCommand";
		}

		/// <summary>
		/// Sets only the label key; the sorting-default initializer below does the same with its
		/// own key.
		/// </summary>
		internal static void InitAsSetViewTypeAsDefaultCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_SetViewTypeAsDefaultCommand";
		}

		internal static void InitAsSortingAsDefaultCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_SetSortingAsDefaultCommand";
		}

		/// <summary>
		/// Unlike most initializers here, this one sets distinct small and large keys with 16 and
		/// 32 suffixes.
		/// </summary>
		internal static void InitAsSelectLocalRepositoryCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "StartPage16";
			command.ImageSourceLargeKey = "StartPage32";
			command.LabelTranslationKey = "KnitExplorer_SelectLocalRepositoryCommand";
		}

		# endregion
		#region Search repository

		/// <summary>
		/// Uses the same Folder16 and Folder32 keys as the create-directory initializer, so the two
		/// commands share image keys and differ only in label.
		/// </summary>
		internal static void InitAsSearchInCurrentDirectoryCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Folder16";
			command.ImageSourceLargeKey = "Folder32";
			command.LabelTranslationKey = "KnitExplorer_SearchInCurrentDirectoryCommand";
		}

		/// <summary>
		/// Distinct 16 and 32 keys for the two image sizes, like the current-directory search above
		/// it.
		/// </summary>
		internal static void InitAsSearchInAllSubDirectoriesCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "KnitExplorerShowAllSubFolders16";
			command.ImageSourceLargeKey = "KnitExplorerShowAllSubFolders32";
			command.LabelTranslationKey = "KnitExplorer_SearchInAllSubDirectoriesCommand";
		}

		/// <summary>
		/// The name, description and author search initializers set a label key only.
		/// </summary>
		internal static void InitAsSearchNameCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_SearchNameCommand";
		}

		internal static void InitAsSearchDescriptionCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_SearchDescriptionCommand";
		}

		internal static void InitAsSearchAuthorCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_SearchAuthorCommand";
		}

		/// <summary>
		/// Reuses the Delete16 key for both image sizes, the same image keys the delete and
		/// quick-access delete initializers use.
		/// </summary>
		internal static void InitAsCloseRepositorySearchCommand(ActionRibbonCommand command)
		{
			command.ImageSourceSmallKey = "Delete16";
			command.ImageSourceLargeKey = "Delete16";
			command.LabelTranslationKey = "KnitExplorer_CloseRepositorySearchCommand";
		}
		# endregion

		/// <summary>
		/// Placed outside any region and sets only the label key, so images and screen tips keep
		/// their prior values.
		/// </summary>
		internal static void InitAsPatternFromShapeCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "KnitExplorer_PatternFromShapeCommand";
		}
	}
}
