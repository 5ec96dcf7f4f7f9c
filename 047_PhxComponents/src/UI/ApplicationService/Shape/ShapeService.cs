/*
 * Drives the save and import dialogs for knitting shapes and opens a single shape as a raster form
 * preview. Each save method gathers single shapes from a view model and asks for a file name and
 * storage schema in a save dialog. It then exports the shapes through the delocalizer into a
 * temporary shape collection and writes that collection with the chosen schema. Both import
 * methods load a chosen file into a temporary collection or convert an .shp file. They check that
 * its shape input types fit the target, import through the current ShapingBase strategy, and offer
 * to refresh project items that are older than the database. File dialogs remember their folders
 * through IInterProcessData, and load errors are read from the shared FileReport.Errors list.
 */
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
namespace Phx.Components.UI.ApplicationService.Shape
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using Business;
	using Business.Importers;
	using Business.Localizing;
	using Data;
	using Data.PatternData;
	using Data.PatternData.KnittingElements;
	using Data.PatternData.PatternProject;
	using Data.PatternData.Shape;
	using Data.PatternData.Tables;
	using static Infrastructure.ApplicationSettings;
	using Microsoft.WindowsAPICodePack.Dialogs;
	using Microsoft.WindowsAPICodePack.Dialogs.Controls;
	using Microsoft.WindowsAPICodePack.Shell;
	using Translation;
	using UI.BasicControls.Contracts;
	using UI.BasicControls.Enums;
	using UI.Dialogs.Common;
	using UI.Dialogs.Shape.ImportSHPShape;
	using UI.Dialogs.Shape.ImportShape;
	using ViewModelFactory.PatternProject.ColorArrangeElementCollection;
	using ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
	using ViewModelFactory.PatternProject.PatternElementCollection;
	using ViewModelFactory.PatternProject.ShapeCollection;
	using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
	using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
	using static Phx.Components.ViewModelFactory.ViewModel;
	using Services;

	#endregion

	/// <summary>
	/// Application-level shape operations used through IShapeService; it keeps no state apart from
	/// the owning ApplicationService and the shaping strategy below.
	/// </summary>
	internal class ShapeService : IShapeService
	{
		#region Private fields

		/// <summary>
		/// Backing field for ShapingBase; it stays null until first read or until a value is
		/// assigned.
		/// </summary>
		private IShapingBase shapingBase;

		#endregion

		#region Constructors and Destructor

		///<summary>
		///Create a new ShapeService.
		///</summary>
		public ShapeService(ApplicationService applicationService)
		{
			// The application service is reached later for the view manager, the tool windows and
			// the module, arrangement and pattern element services used after an import.
			this.ApplicationService = applicationService;
		}

		#endregion

		#region Properties

		public ApplicationService ApplicationService { get; }

		/// <summary>
		/// Shaping strategy that decides how imported single shapes are merged into a target
		/// collection; the import methods test it against IShapingGrading and IShapingLineShape.
		/// </summary>
		public IShapingBase ShapingBase
		{
			get
			{
				// Resolved lazily: on first read with no value set, an IShapingLineShape instance
				// is taken from the DI container and cached, so later reads return the same
				// object.
				return shapingBase ?? (shapingBase = DependencyInjectionFactory.GetInstance<IShapingLineShape>());
			}
			set
			{
				// Assigning another strategy, such as an IShapingGrading implementation, replaces
				// the cached one; assigning null makes the next read resolve a new
				// IShapingLineShape.
				shapingBase = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Saves one single shape as a new .slsf file. Returns true when the user cancels,
		/// otherwise the result of SaveFile.
		/// </summary>
		public bool SaveLocalizedSingleShapeAsNewFile(ISingleShapeDataViewModel singleShapeDataViewModel)
		{
			string defaultFileName = singleShapeDataViewModel.FabricPieceViewModel.Name;
			// A shape without a name falls back to the translated "unnamed" text, so the dialog
			// always proposes a file name.
			if (string.IsNullOrEmpty(defaultFileName))
			{
				defaultFileName = TranslationManager.Translation["PatternData_String_LocalizerTextUnnamed"].ToString();
			}
			// Only Cancel stops the save; filename and schema are valid only when this check
			// passes, because the dialog helper sets them to null on cancel.
			if (ShowSaveFileDialogForNewShapeFile(defaultFileName, out string filename, out IStorageSchema schema) != CommonFileDialogResult.Cancel)
			{
				// The delocalizer builds a separate temporary collection holding the exported
				// shape; the live project data is not the object written to disk.
				DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportSingleShape(singleShapeDataViewModel.SingleShape, out IShapeCollection temporaryPatternProject);
				// The saved collection is named after the chosen file, e.g. "Shapes\Front.slsf"
				// gives "Front".
				temporaryPatternProject.MetaData.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
				return temporaryPatternProject.SaveFile(filename, schema);
			}
			// Cancelling counts as success so callers do not report an error.
			return true; // aborted
		}

		/// <summary>
		/// Same flow as SaveLocalizedSingleShapeAsNewFile, but the dialog offers and appends the
		/// .slsfkw extension.
		/// </summary>
		public bool SaveLocalizedSingleShapeKwAsNewFile(ISingleShapeDataViewModel singleShapeDataViewModel)
		{
			string defaultFileName = singleShapeDataViewModel.FabricPieceViewModel.Name;
			if (string.IsNullOrEmpty(defaultFileName))
			{
				defaultFileName = TranslationManager.Translation["PatternData_String_LocalizerTextUnnamed"].ToString();
			}
			if (ShowSaveFileDialogForNewKwShapeFile(defaultFileName, out string filename, out IStorageSchema schema) != CommonFileDialogResult.Cancel)
			{
				DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportSingleShape(singleShapeDataViewModel.SingleShape, out IShapeCollection temporaryPatternProject);
				temporaryPatternProject.MetaData.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
				return temporaryPatternProject.SaveFile(filename, schema);
			}
			return true; // aborted
		}

		/// <summary>
		/// Saves every single shape of the collection view model into one .slsf file. Returns false
		/// when there are none, true on cancel, otherwise the SaveFile result.
		/// </summary>
		public bool SaveLocalizedAllShapesAsNewFile(IShapeCollectionViewModel shapeCollectionViewModel)
		{
			ISingleShapeDataViewModel[] singleShapeViewModels = shapeCollectionViewModel.GetAllSingleShapeViewModels().ToArray();
			// The view models are reduced to their underlying single shape data, which is what the
			// delocalizer exports.
			ISingleShapeData[] singleShapesToSave = singleShapeViewModels.Select(itm => itm.SingleShape).ToArray();

			// An empty collection returns false before any dialog is shown, unlike cancelling,
			// which returns true.
			if (!singleShapesToSave.Any()) return false;

			// There is no single shape name to use here, so the proposed file name is always the
			// translated "unnamed" text.
			string defaultFileName = TranslationManager.Translation["PatternData_String_LocalizerTextUnnamed"].ToString();
			if (ShowSaveFileDialogForNewShapeFile(defaultFileName, out string filename, out IStorageSchema schema) != CommonFileDialogResult.Cancel)
			{
				// ExportSingleShapes puts all shapes into one temporary collection, so one file
				// holds them all.
				DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportSingleShapes(singleShapesToSave, out IShapeCollection temporaryShapeCollection);
				temporaryShapeCollection.MetaData.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
				return temporaryShapeCollection.SaveFile(filename, schema);
			}
			return true; // aborted
		}

		/// <summary>
		/// Same as SaveLocalizedAllShapesAsNewFile, but through the .slsfkw save dialog.
		/// </summary>
		public bool SaveLocalizedAllKwShapesAsNewFile(IShapeCollectionViewModel shapeCollectionViewModel)
		{
			ISingleShapeDataViewModel[] singleShapeViewModels = shapeCollectionViewModel.GetAllSingleShapeViewModels().ToArray();
			ISingleShapeData[] singleShapesToSave = singleShapeViewModels.Select(itm => itm.SingleShape).ToArray();

			if (!singleShapesToSave.Any()) return false;

			string defaultFileName = TranslationManager.Translation["PatternData_String_LocalizerTextUnnamed"].ToString();
			if (ShowSaveFileDialogForNewKwShapeFile(defaultFileName, out string filename, out IStorageSchema schema) != CommonFileDialogResult.Cancel)
			{
				DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportSingleShapes(singleShapesToSave, out IShapeCollection temporaryShapeCollection);
				temporaryShapeCollection.MetaData.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
				return temporaryShapeCollection.SaveFile(filename, schema);
			}
			return true; // aborted
		}

		/// <summary>
		/// Saves the single shapes of one shape size into a new .slsf file; empty sizes return
		/// false, cancel returns true.
		/// </summary>
		public bool SaveLocalizedShapeSizeAsNewFile(IShapeSizeDataViewModel shapeSizeDataViewModel)
		{
			ISingleShapeData[] singleShapesToSave = shapeSizeDataViewModel.SingleShapeCollection.Select(itm => itm.SingleShape).ToArray();

			if (!singleShapesToSave.Any()) return false;

			// The proposed file name is the size name, or the translated "unnamed" text when the
			// size has none.
			string defaultFileName = shapeSizeDataViewModel.Name;
			if (string.IsNullOrEmpty(defaultFileName))
			{
				defaultFileName = TranslationManager.Translation["PatternData_String_LocalizerTextUnnamed"].ToString();
			}
			if (ShowSaveFileDialogForNewShapeFile(defaultFileName, out string filename, out IStorageSchema schema) != CommonFileDialogResult.Cancel)
			{
				DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportSingleShapes(singleShapesToSave, out IShapeCollection temporaryShapeCollection);
				temporaryShapeCollection.MetaData.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
				return temporaryShapeCollection.SaveFile(filename, schema);
			}
			return true; // aborted
		}

		/// <summary>
		/// Same as SaveLocalizedShapeSizeAsNewFile, but written through the .slsfkw save dialog.
		/// </summary>
		public bool SaveLocalizedShapeKwSizeAsNewFile(IShapeSizeDataViewModel shapeSizeDataViewModel)
		{
			ISingleShapeData[] singleShapesToSave = shapeSizeDataViewModel.SingleShapeCollection.Select(itm => itm.SingleShape).ToArray();

			if (!singleShapesToSave.Any()) return false;

			string defaultFileName = shapeSizeDataViewModel.Name;
			if (string.IsNullOrEmpty(defaultFileName))
			{
				defaultFileName = TranslationManager.Translation["PatternData_String_LocalizerTextUnnamed"].ToString();
			}
			if (ShowSaveFileDialogForNewKwShapeFile(defaultFileName, out string filename, out IStorageSchema schema) != CommonFileDialogResult.Cancel)
			{
				DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportSingleShapes(singleShapesToSave, out IShapeCollection temporaryShapeCollection);
				temporaryShapeCollection.MetaData.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
				return temporaryShapeCollection.SaveFile(filename, schema);
			}
			return true; // aborted
		}


		/// <summary>
		/// Lets the user pick a shape file and imports its shapes into the target collection. .shp
		/// files are converted by IImportSHP. .slsf, .sgsf and .gks files are loaded and checked
		/// for compatible shape input types first. Errors end in a task dialog built from
		/// FileReport.Errors.
		/// </summary>
		public void ImportShape(IShapeCollectionViewModel targetShapeCollectionViewModel)
		{
			// A null target ends the method before any dialog is shown.
			if (targetShapeCollectionViewModel == null) return;

			// Single selection only; the dialog itself rejects missing paths and files and invalid
			// names.
			CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog
			{
				EnsureFileExists = true,
				EnsurePathExists = true,
				EnsureValidNames = true,
				Multiselect = false
			};

			// The user's shapes folder is pinned at the top of the dialog's places only when it
			// exists on disk.
			if (System.IO.Directory.Exists(Infrastructure.ApplicationSettings.Directories.MyShapesDirectory))
			{
				ShellContainer myShapesFolder = ShellFileSystemFolder.FromFolderPath(Infrastructure.ApplicationSettings.Directories.MyShapesDirectory);
				openFileDialog.AddPlace(myShapesFolder, FileDialogAddPlaceLocation.Top);
			}

			// The first filter combines all accepted extensions; the following ones narrow to line
			// shapes, grading shapes and .shp files.
			string filterAllshapes = ".sgsf,.gks" + "," + ".slsf" + "," + ".shp";
			string filterKnitframe = ".sgsf" + "," + ".gks";
			openFileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextShapes"].ToString(), filterAllshapes));
			openFileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterLineShape"].ToString(), ".slsf"));
			openFileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterGradingShape"].ToString(), filterKnitframe));
			openFileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterShp"].ToString(), ".shp"));

			// Opens in the last folder used for shapes, which is stored apart from the folder used
			// by the save dialogs.
			openFileDialog.InitialDirectory = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastDirectoryForShapes();

			if (openFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
			{
				return;
			}
			string filename = openFileDialog.FileName;
			// The chosen folder is stored before loading, so it is remembered even if the import
			// fails.
			DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastDirectoryForShapes(System.IO.Path.GetDirectoryName(filename) ?? string.Empty);

			string fileExt = System.IO.Path.GetExtension(filename);
			// GetExtension returns an empty string, not null, for a name without extension, so
			// such a file goes on to the else branch below.
			if (fileExt == null) return;

			// result drives the closing error handling; errorTranslationKey starts empty and is
			// only read by the message code at the end.
			bool result = false;
			string errorTranslationKey = string.Empty;
			// Lower-casing makes ".SHP" and ".shp" take the same conversion path.
			if (fileExt.ToLower() == ".shp")
			{
				// The whole .shp conversion, including the density dialog, runs inside one
				// transaction opened with the fabric piece add-new id.
				using (TransactionUnit transaction = new TransactionUnit(TransactionId.TMG_FabricPiece_AddNew))
				{
					IImportSHP importSHP = DependencyInjectionFactory.GetInstance<IImportSHP>();

					// Grading strategy: the user first chooses a stitch density, which the
					// conversion needs.
					if (ShapingBase is IShapingGrading shapingGrading)
					{
						// Reads two stitch density values from the .shp file relative to the
						// target's StitchDensityTo setting; they only prefill the dialog.
						importSHP.GetStitchDensityValues(filename, targetShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo, out double stitchDensityValue, out double stitchDensityValue2);

						IImportSHPShapeDialog importShpDialog = DependencyInjectionFactory.GetInstance<IImportSHPShapeDialog>();
						importShpDialog.Init(targetShapeCollectionViewModel.PatternProjectDataViewModel, stitchDensityValue, stitchDensityValue2);
						importShpDialog.DoModal(System.Windows.Application.Current.MainWindow);
						// If the dialog is not confirmed, result stays false, so the error
						// handling at the end of the method runs.
						if (importShpDialog.ExitState == DialogExitState.Ok)
						{
							Key16 stitchDensityKey = importShpDialog.SelectedStitchDensityKey;
							// The key chosen in the dialog is looked up in the target's stitch
							// density table, and that entry is passed to the converter.
							ITableItemRefStitchDensity stitchDensity = targetShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.DataTable[stitchDensityKey];
							result = importSHP.ImportM1ShpShape(out IShapeCollection importedModuleArrangementDataTmp, filename, stitchDensity);
							if (result)
							{
								// The converted data is wrapped in a temporary project view model
								// so its shape collection can be read in the same way as a loaded
								// project.
								IShapeCollectionViewModel importedShapeCollectionViewModel = ViewModelFactory.ViewModel.Factory.GetTemporaryPatternProjectViewModel(importedModuleArrangementDataTmp.PatternProject).ShapeCollectionViewModel;
								shapingGrading.ImportShape(importedShapeCollectionViewModel.ShapeCollection.GetSingleShapesOfAllGroups().ToList(), targetShapeCollectionViewModel.ShapeCollection);
								// The temporary view model is removed from the factory once its
								// shapes have been handed over.
								ViewModelFactory.ViewModel.Factory.RemoveViewModel(importedShapeCollectionViewModel);
							}
						}
						importShpDialog.Cleanup();
					}
					// This check is separate from the grading one, so an object implementing both
					// interfaces would run both imports.
					if (ShapingBase is IShapingLineShape shapingLineShape)
					{
						// Line-shape import converts without a stitch density, passing null.
						result = importSHP.ImportM1ShpShape(out IShapeCollection importedModuleArrangementDataTmp, filename, null);
						if (result)
						{
							IShapeCollectionViewModel importedShapeCollectionViewModel = ViewModelFactory.ViewModel.Factory.GetTemporaryPatternProjectViewModel(importedModuleArrangementDataTmp.PatternProject).ShapeCollectionViewModel;
							shapingLineShape.ImportShape(importedShapeCollectionViewModel.ShapeCollection.GetSingleShapesOfAllGroups().ToList(), targetShapeCollectionViewModel.ShapeCollection);
							ViewModelFactory.ViewModel.Factory.RemoveViewModel(importedShapeCollectionViewModel);
						}
					}
				}
			}
			else
			{
				// Non-.shp path: the file is loaded into a fresh collection of the matching kind
				// and compared with the target before anything is imported.
				IShapeCollection targetShapeData = targetShapeCollectionViewModel.ShapeCollection;
				bool typeOfSchemaCompatible = true;
				IShapeCollection? schemaImportSchemaBasedFile = null;
				// .slsf loads into a plain IShapeCollection and .sgsf or .gks into an
				// IShapeCollectionGrading; for other extensions the variable stays null and result
				// stays false.
				if (filename.ToLower().EndsWith(".slsf"))
				{
					schemaImportSchemaBasedFile = DependencyInjectionFactory.GetInstance<IShapeCollection>();
				}
				else if (filename.ToLower().EndsWith(".sgsf") || filename.ToLower().EndsWith(".gks"))
				{
					schemaImportSchemaBasedFile = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
				}
				if (schemaImportSchemaBasedFile != null)
				{
					// Data change events are switched off only for the load; the saved value is
					// put back right after, whether the load succeeded or not.
					bool saveDataChangeEventValue = Infrastructure.ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
					Infrastructure.ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
					// result records whether the temporary collection was filled from the file.
					result = filename.ToLower().EndsWith(".shp") ? DependencyInjectionFactory.GetInstance<IImportSHP>().ImportM1ShpShape(out schemaImportSchemaBasedFile, filename, null) : schemaImportSchemaBasedFile.LoadFile(filename);
					// A failed load shows a message box and sets typeOfSchemaCompatible to false
					// so nothing is imported; result also stays false, so the closing error dialog
					// runs too.
					if (!result)
					{
						PhxMessageBox.Show(TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(), TranslationManager.Translation["Error"].ToString(),
											MessageBoxButton.OK, MessageBoxImage.Error);
						Infrastructure.ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = saveDataChangeEventValue;
						typeOfSchemaCompatible = false;
					}

					Infrastructure.ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = saveDataChangeEventValue;
					// Distinct input types of the target and of the loaded file; an empty list
					// means that side has no single shapes.
					IList<ShapeInputType> availableShapeInputTypes = GetShapeInputType(targetShapeData);
					IList<ShapeInputType> availableShapeInputTypesToImport = GetShapeInputType(schemaImportSchemaBasedFile);
					// The constant false operand makes this flag false for every file, and &&
					// skips reading the right-hand side, so the rules below that require the flag
					// never match.
					bool isHandKnittingMethod = false /* schemaImportSchemaBasedFile.PatternProject.ProjectKind == PatternProjectKind.KnitFrames: other version, no such member here */
												&& schemaImportSchemaBasedFile.Grading.GradingProperties.IsHandKnittingMethod;
					// compatibleShapeType allows the import at all;
					// compatibleShapeTypeWithStitchSize is passed to the multi-shape dialog and is
					// cleared whenever the target holds grading shapes.
					bool compatibleShapeType = false;
					bool compatibleShapeTypeWithStitchSize = false;
					// If either side has no shapes, both flags become true. For example, target
					// {Steps} with import {HandKnitting} matches no rule and is rejected; target
					// {Grading} that is not hand knitting, with import {Stitches}, is allowed with
					// the stitch-size flag false.
					if (availableShapeInputTypes.Any())
					{
						if (availableShapeInputTypesToImport.Any())
						{
							// Steps or Stitches in the target accepts Steps or Stitches from the
							// file, with stitch size.
							if (availableShapeInputTypes.Contains(ShapeInputType.Steps) || availableShapeInputTypes.Contains(ShapeInputType.Stitches))
							{
								if (availableShapeInputTypesToImport.Contains(ShapeInputType.Steps) || availableShapeInputTypesToImport.Contains(ShapeInputType.Stitches))
								{
									compatibleShapeType = true;
									compatibleShapeTypeWithStitchSize = true;
								}
							}
							// Steps or Stitches in the target also accepts grading shapes when the
							// imported file is not treated as hand knitting.
							if (availableShapeInputTypes.Contains(ShapeInputType.Steps) || availableShapeInputTypes.Contains(ShapeInputType.Stitches))
							{
								if (availableShapeInputTypesToImport.Contains(ShapeInputType.Grading) && !isHandKnittingMethod)
								{
									compatibleShapeType = true;
									compatibleShapeTypeWithStitchSize = true;
								}
							}
							// Hand knitting shapes are accepted only when the target already holds
							// hand knitting shapes.
							if (availableShapeInputTypes.Contains(ShapeInputType.HandKnitting) && availableShapeInputTypesToImport.Contains(ShapeInputType.HandKnitting))
							{
								compatibleShapeType = true;
								compatibleShapeTypeWithStitchSize = true;
							}
							if (availableShapeInputTypesToImport.Contains(ShapeInputType.Grading) && isHandKnittingMethod && availableShapeInputTypes.Contains(ShapeInputType.HandKnitting))
							{
								compatibleShapeType = true;
								compatibleShapeTypeWithStitchSize = true;
							}
							// Grading in the target always clears the stitch-size flag, even if an
							// earlier rule set it; e.g. target {Steps, Grading} with import
							// {Stitches} ends with compatible true and stitch size false.
							if (availableShapeInputTypes.Contains(ShapeInputType.Grading))
							{
								compatibleShapeTypeWithStitchSize = false;
								// A hand knitting grading target accepts hand knitting shapes, or
								// grading shapes whose own file is also hand knitting.
								if (targetShapeData.Grading.GradingProperties.IsHandKnittingMethod)
								{
									if (availableShapeInputTypesToImport.Contains(ShapeInputType.HandKnitting))
									{
										compatibleShapeType = true;
									}
									if (availableShapeInputTypesToImport.Contains(ShapeInputType.Grading) && schemaImportSchemaBasedFile.Grading.GradingProperties.IsHandKnittingMethod)
									{
										compatibleShapeType = true;
									}
								}
								else
								{
									// A grading target that is not hand knitting accepts Steps or
									// Stitches, or grading shapes that are not hand knitting.
									if (availableShapeInputTypesToImport.Contains(ShapeInputType.Steps) || availableShapeInputTypesToImport.Contains(ShapeInputType.Stitches))
									{
										compatibleShapeType = true;
									}
									if (availableShapeInputTypesToImport.Contains(ShapeInputType.Grading) && !schemaImportSchemaBasedFile.Grading.GradingProperties.IsHandKnittingMethod)
									{
										compatibleShapeType = true;
									}
								}
							}
						}
						else
						{
							// A file without any single shapes passes the check.
							compatibleShapeType = true;
							compatibleShapeTypeWithStitchSize = true;
						}
					}
					else
					{
						// An empty target accepts any file.
						compatibleShapeType = true;
						compatibleShapeTypeWithStitchSize = true;
					}
					// Any mix not matched above is refused with a message and nothing is imported.
					if (!compatibleShapeType)
					{
						PhxMessageBox.Show(TranslationManager.Translation["ImportShapeDialog_ErrorMessage_ShapeInputType"].ToString(), TranslationManager.Translation["Error"].ToString(),
										   MessageBoxButton.OK, MessageBoxImage.Error);
						typeOfSchemaCompatible = false;
					}

					if (typeOfSchemaCompatible)
					{
						// Flattens the single shapes of all imported sizes; their count decides
						// between a direct import and the selection dialog.
						List<ISingleShapeData> singleShapesToImport = schemaImportSchemaBasedFile.ShapeSizes.SelectMany(_s => _s.SingleShapes).ToList();
						// Exactly one shape is imported directly, without asking the user, inside
						// its own transaction.
						if (singleShapesToImport.Count == 1)
						{
							using (TransactionUnit transaction = new TransactionUnit(TransactionId.TMG_ShapeSize_ImportSingleshape))
							{
								// The same strategy tests as in the .shp path; each check runs on
								// its own.
								if (ShapingBase is IShapingGrading grading)
								{
									grading.ImportShape(singleShapesToImport, targetShapeData);
								}
								if (ShapingBase is IShapingLineShape lineshape)
								{
									lineshape.ImportShape(singleShapesToImport, targetShapeData);
								}
							}
							// After a direct import the shape tool window is shown unless the main
							// window is the grading shape window.
							if (ApplicationService.ViewManagerService.MainWindowType != MainWindowType.GradingShape)
							{
								ApplicationService.ToolWindowManagerService.ToolWindowShapeViewModel.Show();
							}
						}
						else
						{
							// With zero or several shapes, the import dialog lets the user choose;
							// it works on the target collection and the loaded file, and receives
							// the stitch-size flag.
							IImportShapeDialog importShapeDialog = DependencyInjectionFactory.GetInstance<IImportShapeDialog>();
							importShapeDialog.Init(targetShapeCollectionViewModel.ShapeCollection, schemaImportSchemaBasedFile, compatibleShapeTypeWithStitchSize);
							importShapeDialog.DoModal(System.Windows.Application.Current.MainWindow);
							importShapeDialog.Cleanup();
						}
						// The temporary collection is cleaned up after either path.
						schemaImportSchemaBasedFile.Cleanup();
						// Reaching this point counts as success, whatever the user chose in the
						// import dialog.
						result = true;

						// Compares the project's modules, module arrangements, colour arrangements
						// and pattern elements with the database versions.
						IKeOutOfDateVerify keOutOfDateVerify = DependencyInjectionFactory.GetInstance<IKeOutOfDateVerify>();
						bool knittingElementsOutOfDate = keOutOfDateVerify.AreKnittingElementsInDatabaseOutOfDate(targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ModuleCollection);
						bool moduleArrangementsOutOfDate = keOutOfDateVerify.AreModuleArrangementsInDatabaseOutOfDate(targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ModuleArrangementCollection);
						bool colorArrangementsOutOfDate = keOutOfDateVerify.AreColorArrangementsInDatabaseOutOfDate(targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ColorArrangementCollection);
						bool patternElementsOutOfDate = keOutOfDateVerify.ArePatternElementInDatabaseOutOfDate(targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.PatternElementCollection);
						// The user is asked once for all kinds; answering No leaves every item as
						// it is.
						if (knittingElementsOutOfDate || moduleArrangementsOutOfDate || colorArrangementsOutOfDate || patternElementsOutOfDate)
						{
							if (PhxMessageBox.Show(TranslationManager.Translation["MainWindow_MsgBox_NewerKnittingElementsInDb"] + Environment.NewLine +
													TranslationManager.Translation["MainWindow_MsgBox_NewerKnittingElementsInDb2"], TranslationManager.Translation["MsgBox_Title_Note"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
							{
								// Only kinds that were found out of date are refreshed.
								if (knittingElementsOutOfDate)
								{
									foreach (IModuleRegionHost module in targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ModuleCollection.ModuleRegionHosts)
									{
										ApplicationService.ModuleService.UpdateModule(module.Module, targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData);
									}
								}
								if (colorArrangementsOutOfDate)
								{
									// ToList iterates a copy, so changes made to the collection
									// during the updates do not affect the loop.
									foreach (IColorArrangementLocalViewModel colorArrangement in targetShapeCollectionViewModel.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection.ToList())
									{
										ApplicationService.ColorArrangementService.UpdateColorArrangement(colorArrangement.ColorArrangementData, targetShapeCollectionViewModel.PatternProjectDataViewModel);
									}
								}
								if (moduleArrangementsOutOfDate)
								{
									foreach (IModuleArrangementLocalViewModel moduleArrangement in targetShapeCollectionViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection.ToList())
									{
										ApplicationService.ModuleArrangementService.UpdateModuleArrangement(moduleArrangement.ModuleArrangementData, targetShapeCollectionViewModel.PatternProjectDataViewModel);
									}
								}
								if (patternElementsOutOfDate)
								{
									foreach (IPatternElementLocalViewModel patternElement in targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.ToList())
									{
										ApplicationService.PatternElementService.UpdatePatternElement(patternElement.PatternElementData, targetShapeCollectionViewModel.PatternProjectDataViewModel);
									}
								}
							}
						}
					}
				}
			}
			// Failure handling reads the shared FileReport.Errors list filled by the load or
			// conversion code.
			if (!result)
			{
				// An error saying the file needs a newer release gets its own dialog with the
				// error text and file name, and the method returns without the generic message.
				FileReport.ErrorItem? error = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == FileReport.ErrorType.OnlyForNewerRelease);
				if (error != null)
				{
					TaskDialog dialog = new TaskDialog
					{
						Icon = TaskDialogStandardIcon.Error,
						Caption = TranslationManager.Translation["Error"].ToString(),
						InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
						Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), error.Text, filename)
					};
					dialog.Show();
					return;
				}
				// With no FileReport error, the dialog text falls back to the translated
				// errorTranslationKey, or to nothing when the key is empty.
				string errorText = errorTranslationKey != string.Empty ? TranslationManager.Translation[errorTranslationKey].ToString() : string.Empty;
				// Only the first FileReport error is shown, even if several are listed.
				TaskDialog dialog2 = new TaskDialog
				{
					Icon = TaskDialogStandardIcon.Error,
					Caption = TranslationManager.Translation["Error"].ToString(),
					InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
					Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : errorText
				};
				dialog2.Show();
			}
			else
			{
				// On success a warning about an incomplete import appears only when
				// errorTranslationKey is set.
				if (errorTranslationKey != string.Empty)
				{
					TaskDialog dialog = new TaskDialog
					{
						Icon = TaskDialogStandardIcon.Warning,
						Caption = TranslationManager.Translation["Warning"].ToString(),
						InstructionText = TranslationManager.Translation["DXF_Import_NotCompletely"].ToString(),
						Text = errorTranslationKey != string.Empty ? TranslationManager.Translation[errorTranslationKey].ToString() : string.Empty
					};
					dialog.Show();
				}
			}

			// Collects the input type of every single shape in all sizes and removes duplicates;
			// e.g. shapes typed Steps, Steps, Grading give [Steps, Grading]; a collection without
			// shapes gives an empty list.
			IList<ShapeInputType> GetShapeInputType(IShapeCollection shapeData)
			{
				IList<ShapeInputType> shapeInputTypes = new List<ShapeInputType>();
				foreach (IShapeSizeData shapeSize in shapeData.ShapeSizes)
				{
					foreach (ISingleShapeData singleShape in shapeSize.SingleShapes)
					{
						shapeInputTypes.Add(singleShape.ShapeInputType);
					}
				}
				return shapeInputTypes.Distinct().ToList();
			}
		}

		/// <summary>
		/// Same flow as ImportShape for .slsfkw and .shp files. The non-.shp path always loads into
		/// an IShapeCollectionKw, whatever the extension, and applies the same compatibility rules,
		/// import paths, database refresh and error dialogs.
		/// </summary>
		public void ImportShapeKw(IShapeCollectionViewModel targetShapeCollectionViewModel)
		{
			if (targetShapeCollectionViewModel == null) return;

			CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog
			{
				EnsureFileExists = true,
				EnsurePathExists = true,
				EnsureValidNames = true,
				Multiselect = false
			};

			if (System.IO.Directory.Exists(Infrastructure.ApplicationSettings.Directories.MyShapesDirectory))
			{
				ShellContainer myShapesFolder = ShellFileSystemFolder.FromFolderPath(Infrastructure.ApplicationSettings.Directories.MyShapesDirectory);
				openFileDialog.AddPlace(myShapesFolder, FileDialogAddPlaceLocation.Top);
			}

			// Only .slsfkw and .shp appear here; the grading formats are not offered.
			string filterAllshapes = ".slsfkw" + "," + ".shp";
			openFileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextShapes"].ToString(), filterAllshapes));
			openFileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterLineShapeKw"].ToString(), ".slsfkw"));
			openFileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterShp"].ToString(), ".shp"));
			openFileDialog.InitialDirectory = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastDirectoryForShapes();

			if (openFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
			{
				return;
			}
			string filename = openFileDialog.FileName;
			DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastDirectoryForShapes(System.IO.Path.GetDirectoryName(filename) ?? string.Empty);

			string fileExt = System.IO.Path.GetExtension(filename);
			if (fileExt == null) return;

			bool result = false;
			string errorTranslationKey = string.Empty;
			// Same .shp conversion as in ImportShape, with the same transaction and the same
			// strategy tests.
			if (fileExt.ToLower() == ".shp")
			{
				using (TransactionUnit transaction = new TransactionUnit(TransactionId.TMG_FabricPiece_AddNew))
				{
					IImportSHP importSHP = DependencyInjectionFactory.GetInstance<IImportSHP>();

					if (ShapingBase is IShapingGrading shapingGrading)
					{
						importSHP.GetStitchDensityValues(filename, targetShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo, out double stitchDensityValue, out double stitchDensityValue2);

						IImportSHPShapeDialog importShpDialog = DependencyInjectionFactory.GetInstance<IImportSHPShapeDialog>();
						importShpDialog.Init(targetShapeCollectionViewModel.PatternProjectDataViewModel, stitchDensityValue, stitchDensityValue2);
						importShpDialog.DoModal(System.Windows.Application.Current.MainWindow);
						if (importShpDialog.ExitState == DialogExitState.Ok)
						{
							Key16 stitchDensityKey = importShpDialog.SelectedStitchDensityKey;
							ITableItemRefStitchDensity stitchDensity = targetShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.DataTable[stitchDensityKey];
							result = importSHP.ImportM1ShpShape(out IShapeCollection importedModuleArrangementDataTmp, filename, stitchDensity);
							if (result)
							{
								IShapeCollectionViewModel importedShapeCollectionViewModel = ViewModelFactory.ViewModel.Factory.GetTemporaryPatternProjectViewModel(importedModuleArrangementDataTmp.PatternProject).ShapeCollectionViewModel;
								shapingGrading.ImportShape(importedShapeCollectionViewModel.ShapeCollection.GetSingleShapesOfAllGroups().ToList(), targetShapeCollectionViewModel.ShapeCollection);
								ViewModelFactory.ViewModel.Factory.RemoveViewModel(importedShapeCollectionViewModel);
							}
						}
						importShpDialog.Cleanup();
					}
					if (ShapingBase is IShapingLineShape shapingLineShape)
					{
						result = importSHP.ImportM1ShpShape(out IShapeCollection importedModuleArrangementDataTmp, filename, null);
						if (result)
						{
							IShapeCollectionViewModel importedShapeCollectionViewModel = ViewModelFactory.ViewModel.Factory.GetTemporaryPatternProjectViewModel(importedModuleArrangementDataTmp.PatternProject).ShapeCollectionViewModel;
							shapingLineShape.ImportShape(importedShapeCollectionViewModel.ShapeCollection.GetSingleShapesOfAllGroups().ToList(), targetShapeCollectionViewModel.ShapeCollection);
							ViewModelFactory.ViewModel.Factory.RemoveViewModel(importedShapeCollectionViewModel);
						}
					}
				}
			}
			else
			{
				IShapeCollection targetShapeData = targetShapeCollectionViewModel.ShapeCollection;
				bool typeOfSchemaCompatible = true;
				// The collection to load into comes straight from the DI container; the null test
				// below only guards against that call returning nothing.
				IShapeCollection? schemaImportSchemaBasedFile = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
				if (schemaImportSchemaBasedFile != null)
				{
					bool saveDataChangeEventValue = Infrastructure.ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
					// Data change events are off only while the file loads, as in ImportShape.
					Infrastructure.ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
					result = filename.ToLower().EndsWith(".shp") ? DependencyInjectionFactory.GetInstance<IImportSHP>().ImportM1ShpShape(out schemaImportSchemaBasedFile, filename, null) : schemaImportSchemaBasedFile.LoadFile(filename);
					if (!result)
					{
						PhxMessageBox.Show(TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(), TranslationManager.Translation["Error"].ToString(),
											MessageBoxButton.OK, MessageBoxImage.Error);
						Infrastructure.ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = saveDataChangeEventValue;
						typeOfSchemaCompatible = false;
					}

					Infrastructure.ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = saveDataChangeEventValue;
					// The compatibility rules below match those in ImportShape one for one,
					// including the always-false hand knitting flag.
					IList<ShapeInputType> availableShapeInputTypes = GetShapeInputType(targetShapeData);
					IList<ShapeInputType> availableShapeInputTypesToImport = GetShapeInputType(schemaImportSchemaBasedFile);
					bool isHandKnittingMethod = false /* schemaImportSchemaBasedFile.PatternProject.ProjectKind == PatternProjectKind.KnitFrames: other version, no such member here */
												&& schemaImportSchemaBasedFile.Grading.GradingProperties.IsHandKnittingMethod;
					bool compatibleShapeType = false;
					bool compatibleShapeTypeWithStitchSize = false;
					if (availableShapeInputTypes.Any())
					{
						if (availableShapeInputTypesToImport.Any())
						{
							if (availableShapeInputTypes.Contains(ShapeInputType.Steps) || availableShapeInputTypes.Contains(ShapeInputType.Stitches))
							{
								if (availableShapeInputTypesToImport.Contains(ShapeInputType.Steps) || availableShapeInputTypesToImport.Contains(ShapeInputType.Stitches))
								{
									compatibleShapeType = true;
									compatibleShapeTypeWithStitchSize = true;
								}
							}
							if (availableShapeInputTypes.Contains(ShapeInputType.Steps) || availableShapeInputTypes.Contains(ShapeInputType.Stitches))
							{
								if (availableShapeInputTypesToImport.Contains(ShapeInputType.Grading) && !isHandKnittingMethod)
								{
									compatibleShapeType = true;
									compatibleShapeTypeWithStitchSize = true;
								}
							}
							if (availableShapeInputTypes.Contains(ShapeInputType.HandKnitting) && availableShapeInputTypesToImport.Contains(ShapeInputType.HandKnitting))
							{
								compatibleShapeType = true;
								compatibleShapeTypeWithStitchSize = true;
							}
							if (availableShapeInputTypesToImport.Contains(ShapeInputType.Grading) && isHandKnittingMethod && availableShapeInputTypes.Contains(ShapeInputType.HandKnitting))
							{
								compatibleShapeType = true;
								compatibleShapeTypeWithStitchSize = true;
							}
							if (availableShapeInputTypes.Contains(ShapeInputType.Grading))
							{
								compatibleShapeTypeWithStitchSize = false;
								if (targetShapeData.Grading.GradingProperties.IsHandKnittingMethod)
								{
									if (availableShapeInputTypesToImport.Contains(ShapeInputType.HandKnitting))
									{
										compatibleShapeType = true;
									}
									if (availableShapeInputTypesToImport.Contains(ShapeInputType.Grading) && schemaImportSchemaBasedFile.Grading.GradingProperties.IsHandKnittingMethod)
									{
										compatibleShapeType = true;
									}
								}
								else
								{
									if (availableShapeInputTypesToImport.Contains(ShapeInputType.Steps) || availableShapeInputTypesToImport.Contains(ShapeInputType.Stitches))
									{
										compatibleShapeType = true;
									}
									if (availableShapeInputTypesToImport.Contains(ShapeInputType.Grading) && !schemaImportSchemaBasedFile.Grading.GradingProperties.IsHandKnittingMethod)
									{
										compatibleShapeType = true;
									}
								}
							}
						}
						else
						{
							compatibleShapeType = true;
							compatibleShapeTypeWithStitchSize = true;
						}
					}
					else
					{
						compatibleShapeType = true;
						compatibleShapeTypeWithStitchSize = true;
					}
					if (!compatibleShapeType)
					{
						PhxMessageBox.Show(TranslationManager.Translation["ImportShapeDialog_ErrorMessage_ShapeInputType"].ToString(), TranslationManager.Translation["Error"].ToString(),
										   MessageBoxButton.OK, MessageBoxImage.Error);
						typeOfSchemaCompatible = false;
					}

					if (typeOfSchemaCompatible)
					{
						// One shape is imported directly, several go through the import dialog,
						// exactly as in ImportShape.
						List<ISingleShapeData> singleShapesToImport = schemaImportSchemaBasedFile.ShapeSizes.SelectMany(_s => _s.SingleShapes).ToList();
						if (singleShapesToImport.Count == 1)
						{
							using (TransactionUnit transaction = new TransactionUnit(TransactionId.TMG_ShapeSize_ImportSingleshape))
							{
								if (ShapingBase is IShapingGrading grading)
								{
									grading.ImportShape(singleShapesToImport, targetShapeData);
								}
								if (ShapingBase is IShapingLineShape lineshape)
								{
									lineshape.ImportShape(singleShapesToImport, targetShapeData);
								}
							}
							if (ApplicationService.ViewManagerService.MainWindowType != MainWindowType.GradingShape)
							{
								ApplicationService.ToolWindowManagerService.ToolWindowShapeViewModel.Show();
							}
						}
						else
						{
							IImportShapeDialog importShapeDialog = DependencyInjectionFactory.GetInstance<IImportShapeDialog>();
							importShapeDialog.Init(targetShapeCollectionViewModel.ShapeCollection, schemaImportSchemaBasedFile, compatibleShapeTypeWithStitchSize);
							importShapeDialog.DoModal(System.Windows.Application.Current.MainWindow);
							importShapeDialog.Cleanup();
						}
						schemaImportSchemaBasedFile.Cleanup();
						result = true;

						// Offers the same database refresh as ImportShape once the shapes are in
						// the target.
						IKeOutOfDateVerify keOutOfDateVerify = DependencyInjectionFactory.GetInstance<IKeOutOfDateVerify>();
						bool knittingElementsOutOfDate = keOutOfDateVerify.AreKnittingElementsInDatabaseOutOfDate(targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ModuleCollection);
						bool moduleArrangementsOutOfDate = keOutOfDateVerify.AreModuleArrangementsInDatabaseOutOfDate(targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ModuleArrangementCollection);
						bool colorArrangementsOutOfDate = keOutOfDateVerify.AreColorArrangementsInDatabaseOutOfDate(targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ColorArrangementCollection);
						bool patternElementsOutOfDate = keOutOfDateVerify.ArePatternElementInDatabaseOutOfDate(targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.PatternElementCollection);
						if (knittingElementsOutOfDate || moduleArrangementsOutOfDate || colorArrangementsOutOfDate || patternElementsOutOfDate)
						{
							if (PhxMessageBox.Show(TranslationManager.Translation["MainWindow_MsgBox_NewerKnittingElementsInDb"] + Environment.NewLine +
													TranslationManager.Translation["MainWindow_MsgBox_NewerKnittingElementsInDb2"], TranslationManager.Translation["MsgBox_Title_Note"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
							{
								if (knittingElementsOutOfDate)
								{
									foreach (IModuleRegionHost module in targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ModuleCollection.ModuleRegionHosts)
									{
										ApplicationService.ModuleService.UpdateModule(module.Module, targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData);
									}
								}
								if (colorArrangementsOutOfDate)
								{
									foreach (IColorArrangementLocalViewModel colorArrangement in targetShapeCollectionViewModel.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection.ToList())
									{
										ApplicationService.ColorArrangementService.UpdateColorArrangement(colorArrangement.ColorArrangementData, targetShapeCollectionViewModel.PatternProjectDataViewModel);
									}
								}
								if (moduleArrangementsOutOfDate)
								{
									foreach (IModuleArrangementLocalViewModel moduleArrangement in targetShapeCollectionViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection.ToList())
									{
										ApplicationService.ModuleArrangementService.UpdateModuleArrangement(moduleArrangement.ModuleArrangementData, targetShapeCollectionViewModel.PatternProjectDataViewModel);
									}
								}
								if (patternElementsOutOfDate)
								{
									foreach (IPatternElementLocalViewModel patternElement in targetShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.ToList())
									{
										ApplicationService.PatternElementService.UpdatePatternElement(patternElement.PatternElementData, targetShapeCollectionViewModel.PatternProjectDataViewModel);
									}
								}
							}
						}
					}
				}
			}
			// Error reporting is the same as in ImportShape, including the separate newer-release
			// message.
			if (!result)
			{
				FileReport.ErrorItem? error = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == FileReport.ErrorType.OnlyForNewerRelease);
				if (error != null)
				{
					TaskDialog dialog = new TaskDialog
					{
						Icon = TaskDialogStandardIcon.Error,
						Caption = TranslationManager.Translation["Error"].ToString(),
						InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
						Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), error.Text, filename)
					};
					dialog.Show();
					return;
				}
				string errorText = errorTranslationKey != string.Empty ? TranslationManager.Translation[errorTranslationKey].ToString() : string.Empty;
				TaskDialog dialog2 = new TaskDialog
				{
					Icon = TaskDialogStandardIcon.Error,
					Caption = TranslationManager.Translation["Error"].ToString(),
					InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
					Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : errorText
				};
				dialog2.Show();
			}
			else
			{
				if (errorTranslationKey != string.Empty)
				{
					TaskDialog dialog = new TaskDialog
					{
						Icon = TaskDialogStandardIcon.Warning,
						Caption = TranslationManager.Translation["Warning"].ToString(),
						InstructionText = TranslationManager.Translation["DXF_Import_NotCompletely"].ToString(),
						Text = errorTranslationKey != string.Empty ? TranslationManager.Translation[errorTranslationKey].ToString() : string.Empty
					};
					dialog.Show();
				}
			}

			// Same helper as in ImportShape: distinct input types over all sizes and their single
			// shapes.
			IList<ShapeInputType> GetShapeInputType(IShapeCollection shapeData)
			{
				IList<ShapeInputType> shapeInputTypes = new List<ShapeInputType>();
				foreach (IShapeSizeData shapeSize in shapeData.ShapeSizes)
				{
					foreach (ISingleShapeData singleShape in shapeSize.SingleShapes)
					{
						shapeInputTypes.Add(singleShape.ShapeInputType);
					}
				}
				return shapeInputTypes.Distinct().ToList();
			}
		}


		///<summary>
		/// Open a SingleShape as RasterFormPreview
		///</summary>
		///<param name="singleShapeViewModel"></param>
		public void OpenSingleShapeRasterFormPreview(ISingleShapeDataViewModel singleShapeViewModel)
		{
			// The preview service is disposed when the using block ends, after the view has been
			// opened from the element it created.
			using (IUpdateRasterFormPreviewService updateRasterFormPreviewService = DependencyInjectionFactory.GetInstance<IUpdateRasterFormPreviewService>())
			{
				// Builds a pattern element from the single shape; that element is what the raster
				// view shows.
				IPatternElementData patternElementData = updateRasterFormPreviewService.CreatePreviewPatternElement(singleShapeViewModel.SingleShape);
				var documentWindowViewModelOpenViewParameter = new ViewModelFactory.Option.OpenViewParameter.OpenRasterViewSingleShapeRasterformPreviewParameter()
				{
					StateData = patternElementData.StateData, // need to pass state data directly, since setting of PatternElementData is an asynchronous process
					PatternElementData = patternElementData,
					SourceSingleShapeData = singleShapeViewModel.SingleShape,
					CanBeSerialized = false
				};
				// CanBeSerialized is false, so this preview view is marked as not to be
				// serialized; the view manager returns the window view model.
				var windowViewModel = ApplicationService.ViewManagerService.OpenView(documentWindowViewModelOpenViewParameter);
				// The title is the translated raster view title plus a space and the fabric piece
				// name, e.g. "<title> Front".
				windowViewModel.Title = TranslationManager.Translation["RasterView_Title"] + " " + singleShapeViewModel.FabricPieceViewModel.Name;
			}
		}

		///<summary>
		/// Shows a dialog to select a filename and file schema when saving a new shape file.
		///</summary>
		private CommonFileDialogResult ShowSaveFileDialogForNewShapeFile(string shapeName, out string fileName, out IStorageSchema schema)
		{
			// Shared by the .slsf save methods; the only filter is .slsf, which is also the
			// default extension.
			CommonSaveFileDialog saveFileDialog = new CommonSaveFileDialog();
			string filterJoinElements = TranslationManager.Translation["ComponentControls_CommonSaveFileDialog_SingleShapeItemTextShapes"].ToString();
			saveFileDialog.Filters.Add(new CommonFileDialogFilter($"{filterJoinElements}", ".slsf"));
			saveFileDialog.DefaultExtension = ".slsf";
			// Starts in the last general folder, not the shapes folder used by the import methods.
			saveFileDialog.DefaultDirectory = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastDirectory();
			saveFileDialog.DefaultFileName = shapeName + ".slsf";

			// Schemas are sorted by SchemaVersionNumeric ascending and then reversed, so the
			// highest version comes first; e.g. versions 1, 2, 3 are listed as 3, 2, 1.
			IList<IStorageSchema> schemaList = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(a => a.SchemaVersionNumeric).Reverse().ToList();
			CommonFileDialogGroupBox groupSelectSchema = new CommonFileDialogGroupBox("grp", TranslationManager.Translation["CommonDialogs_FileVersion"].ToString());
			CommonFileDialogComboBox cbSchemaVersion = new CommonFileDialogComboBox("cb1");
			foreach (IStorageSchema storageSchema in schemaList)
			{
				// Combo items are added in schemaList order, so an item's index equals the index
				// of its schema; a title, when present, is shown in brackets after the version.
				cbSchemaVersion.Items.Add(string.IsNullOrEmpty(storageSchema.SchemaTitle) ? new CommonFileDialogComboBoxItem(storageSchema.SchemaVersion) : new CommonFileDialogComboBoxItem(storageSchema.SchemaVersion + " (" + storageSchema.SchemaTitle + ")"));
			}
			// The first entry, the highest version, is preselected.
			cbSchemaVersion.SelectedIndex = 0;
			groupSelectSchema.Items.Add(cbSchemaVersion);
			saveFileDialog.Controls.Add(groupSelectSchema);

			CommonFileDialogResult dialogResult = saveFileDialog.ShowDialog();
			if (dialogResult != CommonFileDialogResult.Cancel)
			{
				fileName = saveFileDialog.FileName;
				// Equality holds only when the name has neither a folder part nor an extension,
				// e.g. "Front" becomes "Front.slsf"; a name with a folder part is left as it is.
				if (fileName == System.IO.Path.GetFileNameWithoutExtension(fileName))
				{
					fileName += ".slsf";
				}
				// The selected combo index maps straight back to schemaList, because both use the
				// same order.
				schema = schemaList[cbSchemaVersion.SelectedIndex];
				// The folder of the chosen file becomes the new default for later save dialogs.
				DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastDirectory(System.IO.Path.GetDirectoryName(fileName) ?? string.Empty);
				return dialogResult;
			}
			// On cancel both out values are null; the callers read them only when the result is
			// not Cancel.
			schema = null!;
			fileName = null!;
			return dialogResult;
		}


		///<summary>
		/// Shows a dialog to select a filename and file schema when saving a new shape file.
		///</summary>
		private CommonFileDialogResult ShowSaveFileDialogForNewKwShapeFile(string shapeName, out string fileName, out IStorageSchema schema)
		{
			// Copy of ShowSaveFileDialogForNewShapeFile for .slsfkw: same schema list, combo box
			// order and stored folder, with .slsfkw as filter, default and appended extension.
			CommonSaveFileDialog saveFileDialog = new CommonSaveFileDialog();
			string filterJoinElements = TranslationManager.Translation["ComponentControls_CommonSaveFileDialog_SingleShapeItemTextShapes"].ToString();
			saveFileDialog.Filters.Add(new CommonFileDialogFilter($"{filterJoinElements}", ".slsfkw"));
			saveFileDialog.DefaultExtension = ".slsfkw";
			saveFileDialog.DefaultDirectory = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastDirectory();
			saveFileDialog.DefaultFileName = shapeName + ".slsfkw";

			// Highest schema version first, index-aligned with the combo items, as in the .slsf
			// dialog.
			IList<IStorageSchema> schemaList = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(a => a.SchemaVersionNumeric).Reverse().ToList();
			CommonFileDialogGroupBox groupSelectSchema = new CommonFileDialogGroupBox("grp", TranslationManager.Translation["CommonDialogs_FileVersion"].ToString());
			CommonFileDialogComboBox cbSchemaVersion = new CommonFileDialogComboBox("cb1");
			foreach (IStorageSchema storageSchema in schemaList)
			{
				cbSchemaVersion.Items.Add(string.IsNullOrEmpty(storageSchema.SchemaTitle) ? new CommonFileDialogComboBoxItem(storageSchema.SchemaVersion) : new CommonFileDialogComboBoxItem(storageSchema.SchemaVersion + " (" + storageSchema.SchemaTitle + ")"));
			}
			cbSchemaVersion.SelectedIndex = 0;
			groupSelectSchema.Items.Add(cbSchemaVersion);
			saveFileDialog.Controls.Add(groupSelectSchema);

			CommonFileDialogResult dialogResult = saveFileDialog.ShowDialog();
			if (dialogResult != CommonFileDialogResult.Cancel)
			{
				fileName = saveFileDialog.FileName;
				// A bare name such as "Front" becomes "Front.slsfkw".
				if (fileName == System.IO.Path.GetFileNameWithoutExtension(fileName))
				{
					fileName += ".slsfkw";
				}
				schema = schemaList[cbSchemaVersion.SelectedIndex];
				DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastDirectory(System.IO.Path.GetDirectoryName(fileName) ?? string.Empty);
				return dialogResult;
			}
			schema = null!;
			fileName = null!;
			return dialogResult;
		}

		/// <summary>
		/// Adds a new shapeSize to the patternproject.
		/// </summary>
		/// <returns>The added shapeSize. NULL if shapeCollection is null</returns>
		public IShapeSizeData AddShapeSize(IPatternProjectData patternProjectData)
		{
			// The new size is named "NoName"; the null-conditional returns null without creating
			// anything when the project has no shape collection.
			return patternProjectData.ShapeCollection?.CreateShapeSize("NoName");
		}
		
		#endregion
	}
}
