/*
 * Each public method here takes a shape, design pattern or image, prepares it, and hands it to the
 * matching conversion dialog; if loading fails, it shows an error TaskDialog instead. Each
 * shape-based method first loads its data with data-change events switched off. It then runs the
 * same start-minimization pass over the fabric-piece table and restores the event flag just before
 * the dialog opens. The shape and pattern methods make a fresh Window the application's main
 * window. The two image methods keep their window in temporaryWindowToHoldLifeCycle and release it
 * through CloseTemporaryWindowLifeCycle once DoModal returns. Errors come from the shared
 * FileReport.Errors list filled during loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Contracts.Correspondents;
using Phx.Components.UI.Dialogs.Correspondents.ImageImport;
using Phx.Components.UI.Dialogs.Llz.NewLLZ;
using Phx.Components.UI.Dialogs.Pattern.DesignToPattern;
using Phx.Components.UI.Dialogs.Pattern.NewPattern;
using Phx.Components.UI.Dialogs.Shape.KwShapeToKwPattern;
using Phx.Components.UI.Dialogs.Shape.ShapeToDesignPattern;
using Phx.Components.UI.Dialogs.Shape.ShapeToPattern;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.UI.Theme;
using Phx.Translation;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.UI.MainWindow.Service
{
  public partial class MainWindowService : IMainWindowService, ICleanup
  {
    /// <summary>
    /// Converts a shape already held by the repository, looked up by id, rather than one read from
    /// a file; the item must be a line shape or a grading shape, and the line shape's data wins
    /// when both casts succeed.
    /// </summary>
    public void ConvertPatternAllSizes(Guid shapeId)
    {
      // The loader, the language and a new main window are set up before any repository access, so
      // the error dialog below is also translated and has a main window to live under.
      GenericLoader.Load();
      TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;
      Window window = new Window();
      Application.Current.MainWindow = window;
      IRepositoryItemBase itm = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(shapeId);
      IRepositoryLineShape isl = itm as IRepositoryLineShape;
      IRepositoryGradingShape igs = itm as IRepositoryGradingShape;
      // The null-conditional chain yields null when the item is neither shape kind or when its
      // ShapeData is null, and both cases lead to the same error branch.
      IShapeCollection shapeCollectionFromRepository = isl?.ShapeData ?? igs?.ShapeData;
      // This check runs before the event flag is touched, so the error path never needs to restore
      // it.
      if ((isl == null && igs == null) || shapeCollectionFromRepository == null)
      {
        new TaskDialog()
        {
          Icon = TaskDialogStandardIcon.Error,
          Caption = TranslationManager.Translation["Error"].ToString(),
          InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
          Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : string.Empty
        }.Show();
        // Only this method closes its temporary window on failure; the file-based shape methods
        // leave theirs open.
        window.Close();
      }
      else
      {
        // The current flag is saved so the original value, whatever it was, can be put back;
        // events stay off while the start data is rewritten.
        bool isDataChangeEventEnabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
        // Minimization pass, repeated verbatim in the two file-based shape methods: each fabric
        // piece that starts from a knitting element with row-range marks gets that start reduced
        // to a smaller module.
        foreach (ITableItemRefFabricPiece tableItemRefFabricPiece in (IEnumerable<ITableItemRefFabricPiece>) shapeCollectionFromRepository.Grading.TableFabricPiece)
        {
          // An entry qualifies only if it has a non-empty start key and at least one mark key; a
          // null or zero-length mark array skips it.
          if (!tableItemRefFabricPiece.StartData.StartElementKeyOrId.IsEmpty && tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys != null && tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys.Length != 0)
          {
            // A key with no region host is passed over silently and the entry keeps its original
            // start data.
            IModuleRegionHost moduleRegionHost = shapeCollectionFromRepository.PatternProject.ModuleCollection.GetModuleRegionHost(tableItemRefFabricPiece.StartData.StartElementKeyOrId.Key);
            if (moduleRegionHost != null)
            {
              // The full module is added to the large-backup collection before minimizing, so it
              // stays reachable after the entry stops pointing at it.
              shapeCollectionFromRepository.PatternProject.ModuleCollectionForLargeBackup.AddModule(moduleRegionHost.Module);
              IModuleData moduleData;
              // When MinimizeStart reports failure, the entry is left unchanged, though the module
              // has already been added to the backup collection.
              if (DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>().MinimizeStart(shapeCollectionFromRepository.PatternProject, moduleRegionHost.Module, tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys, out moduleData))
              {
                // On success the entry now points at the key of the new regionized module, and the
                // marks are cleared; a second pass would therefore skip it, because its mark array
                // is null.
                tableItemRefFabricPiece.StartData.StartElementKeyOrId = (UnionKeKeyOrId) ((IRegionizedModuleData) moduleData).Key;
                tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys = (Key16[]) null;
              }
            }
          }
        }
        // The Closed handler is attached before DoModal so the close of this dialog reaches
        // OnShapeToPatternDialogClosed.
        IShapeToPatternDialog dialog = DependencyInjectionFactory.GetInstance<IShapeToPatternDialog>();
        dialog.Init(shapeCollectionFromRepository);
        ((IDialogBase) dialog).Closed += new EventHandler(this.OnShapeToPatternDialogClosed);
        // The flag is restored after Init and before DoModal, so changes made while the dialog is
        // open raise events again.
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
        ((IDialogBase) dialog).DoModal((Window) null, false);
      }
    }

    /// <summary>
    /// Reads a shape from a file into a new IShapeCollectionKw and opens the KW shape-to-pattern
    /// dialog; the collection is used through its IShapeCollection interface throughout.
    /// </summary>
    public void ConvertKwShapeToKwPattern(string shapeFilePath)
    {
      GenericLoader.Load();
      TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;
      Window window = new Window();
      Application.Current.MainWindow = window;
      IShapeCollectionKw shapeCollectionKw = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
      // Events are switched off before LoadFile, so the file load itself raises no data-change
      // events either.
      bool isDataChangeEventEnabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
      ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
      // The file path is stored in MetaData only after a successful load.
      if (((IShapeCollection) shapeCollectionKw).LoadFile(shapeFilePath))
      {
        ((IShapeCollection) shapeCollectionKw).MetaData.FilePath = shapeFilePath;
        foreach (ITableItemRefFabricPiece tableItemRefFabricPiece in (IEnumerable<ITableItemRefFabricPiece>) ((IShapeCollection) shapeCollectionKw).Grading.TableFabricPiece)
        {
          // Same qualifying test as in ConvertPatternAllSizes, with the start key read into a
          // local first.
          UnionKeKeyOrId startElementKeyOrId = tableItemRefFabricPiece.StartData.StartElementKeyOrId;
          if (!startElementKeyOrId.IsEmpty && tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys != null && tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys.Length != 0)
          {
            IModuleCollection moduleCollection = ((IShapeCollection) shapeCollectionKw).PatternProject.ModuleCollection;
            startElementKeyOrId = tableItemRefFabricPiece.StartData.StartElementKeyOrId;
            Key16 key = startElementKeyOrId.Key;
            IModuleRegionHost moduleRegionHost = moduleCollection.GetModuleRegionHost(key);
            if (moduleRegionHost != null)
            {
              ((IShapeCollection) shapeCollectionKw).PatternProject.ModuleCollectionForLargeBackup.AddModule(moduleRegionHost.Module);
              IModuleData moduleData;
              if (DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>().MinimizeStart(((IShapeCollection) shapeCollectionKw).PatternProject, moduleRegionHost.Module, tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys, out moduleData))
              {
                tableItemRefFabricPiece.StartData.StartElementKeyOrId = (UnionKeKeyOrId) ((IRegionizedModuleData) moduleData).Key;
                tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys = (Key16[]) null;
              }
            }
          }
        }
        // Only an entry whose MinimizeStart succeeded has changed by this point; every other entry
        // reaches the dialog in its loaded form.
        IKwShapeToKwPatternDialog dialog = DependencyInjectionFactory.GetInstance<IKwShapeToKwPatternDialog>();
        dialog.Init((IShapeCollection) shapeCollectionKw);
        ((IDialogBase) dialog).Closed += new EventHandler(this.OnKwShapeToKwPatternDialogClosed);
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
        ((IDialogBase) dialog).DoModal((Window) null, false);
      }
      else
      {
        // On failure the flag is restored first, so the error path also leaves the setting as it
        // was found.
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
        // An OnlyForNewerRelease error takes precedence over whatever error comes first in the
        // list, and gets its own message built from the error text and the path.
        ErrorItem errorItem = FileReport.Errors.FirstOrDefault<ErrorItem>((Func<ErrorItem, bool>) (err => err.TypeOfError == FileReport.ErrorType.OnlyForNewerRelease));
        if (errorItem != null)
        {
          // Loading_Version_Error is formatted with two arguments: index 0 is the error item's
          // text and index 1 is the shape file path.
          new TaskDialog()
          {
            Icon = TaskDialogStandardIcon.Error,
            Caption = TranslationManager.Translation["Error"].ToString(),
            InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
            Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), (object) errorItem.Text, (object) shapeFilePath)
          }.Show();
        }
        else
        {
          // Otherwise the first reported error is shown, or an empty text if none was recorded.
          new TaskDialog()
          {
            Icon = TaskDialogStandardIcon.Error,
            Caption = TranslationManager.Translation["Error"].ToString(),
            InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
            Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : string.Empty
          }.Show();
        }
      }
    }

    /// <summary>
    /// Loads a shape file and opens the shape-to-design-pattern dialog; the extension alone chooses
    /// which collection type reads the file.
    /// </summary>
    public void ConvertDesignPatternAllSizes(string shapeFilePath)
    {
      GenericLoader.Load();
      TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;
      Window window = new Window();
      Application.Current.MainWindow = window;
      IShapeCollection shapeCollection;
      // The comparison is on the lower-cased extension, so "Part.SLSF" yields ".slsf" and takes
      // the plain IShapeCollection branch, while any other extension, or none, gets a grading
      // collection.
      if (Path.GetExtension(shapeFilePath).ToLower() != ".slsf")
      {
        IShapeCollectionGrading shapeCollectionGrading = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
        shapeCollection = (IShapeCollection) shapeCollectionGrading;
      }
      else
        shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
      // From here on both collection kinds follow the same path through the IShapeCollection
      // interface.
      IShapeCollection isc = shapeCollection;
      bool isDataChangeEventEnabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
      ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
      // Load, minimization and dialog setup follow the same order as in ConvertKwShapeToKwPattern:
      // events stay off until just before DoModal.
      if (isc.LoadFile(shapeFilePath))
      {
        isc.MetaData.FilePath = shapeFilePath;
        foreach (ITableItemRefFabricPiece tableItemRefFabricPiece in (IEnumerable<ITableItemRefFabricPiece>) isc.Grading.TableFabricPiece)
        {
          UnionKeKeyOrId startElementKeyOrId = tableItemRefFabricPiece.StartData.StartElementKeyOrId;
          // Entries need a non-empty start key and a non-empty mark array, as in the other shape
          // methods.
          if (!startElementKeyOrId.IsEmpty && tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys != null && tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys.Length != 0)
          {
            IModuleCollection moduleCollection = isc.PatternProject.ModuleCollection;
            startElementKeyOrId = tableItemRefFabricPiece.StartData.StartElementKeyOrId;
            Key16 key = startElementKeyOrId.Key;
            IModuleRegionHost moduleRegionHost = moduleCollection.GetModuleRegionHost(key);
            if (moduleRegionHost != null)
            {
              // The module is backed up before minimization and stays in the backup collection
              // whether or not MinimizeStart succeeds.
              isc.PatternProject.ModuleCollectionForLargeBackup.AddModule(moduleRegionHost.Module);
              IModuleData moduleData;
              if (DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>().MinimizeStart(isc.PatternProject, moduleRegionHost.Module, tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys, out moduleData))
              {
                // After a successful minimization the entry points at the smaller module's key and
                // its marks are cleared.
                tableItemRefFabricPiece.StartData.StartElementKeyOrId = (UnionKeKeyOrId) ((IRegionizedModuleData) moduleData).Key;
                tableItemRefFabricPiece.StartData.StartRowRangeMarkKeys = (Key16[]) null;
              }
            }
          }
        }
        // OnShapeToDesignPatternDialogClosed is attached before the dialog opens.
        IShapeToDesignPatternDialog dialog = DependencyInjectionFactory.GetInstance<IShapeToDesignPatternDialog>();
        dialog.Init(isc);
        ((IDialogBase) dialog).Closed += new EventHandler(this.OnShapeToDesignPatternDialogClosed);
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
        ((IDialogBase) dialog).DoModal((Window) null, false);
      }
      else
      {
        // The flag is restored before any error dialog is built.
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
        // A newer-release error is searched for anywhere in the list and preferred over the first
        // error.
        ErrorItem errorItem = FileReport.Errors.FirstOrDefault<ErrorItem>((Func<ErrorItem, bool>) (err => err.TypeOfError == FileReport.ErrorType.OnlyForNewerRelease));
        if (errorItem != null)
        {
          new TaskDialog()
          {
            Icon = TaskDialogStandardIcon.Error,
            Caption = TranslationManager.Translation["Error"].ToString(),
            InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
            Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), (object) errorItem.Text, (object) shapeFilePath)
          }.Show();
        }
        else
        {
          new TaskDialog()
          {
            Icon = TaskDialogStandardIcon.Error,
            Caption = TranslationManager.Translation["Error"].ToString(),
            InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
            Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : string.Empty
          }.Show();
        }
      }
    }

    /// <summary>
    /// Loads a design pattern file and opens the design-to-pattern dialog; no fabric-piece
    /// minimization applies, because the input is a pattern collection, not a shape.
    /// </summary>
    public void ConvertDesignPatternToPattern(string designFilePath)
    {
      GenericLoader.Load();
      TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;
      Window window = new Window();
      Application.Current.MainWindow = window;
      IPatternCollectionDesign patternCollectionDesign = DependencyInjectionFactory.GetInstance<IPatternCollectionDesign>();
      bool isDataChangeEventEnabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
      ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
      // The loaded collection is used through IPatternCollection for LoadFile and MetaData, but
      // the dialog's Init receives the design interface.
      if (((IPatternCollection) patternCollectionDesign).LoadFile(designFilePath))
      {
        ((IPatternCollection) patternCollectionDesign).MetaData.FilePath = designFilePath;
        IDesignToPatternDialog dialog = DependencyInjectionFactory.GetInstance<IDesignToPatternDialog>();
        dialog.Init(patternCollectionDesign);
        ((IDialogBase) dialog).Closed += new EventHandler(this.OnDesignToPatternDialogClosed);
        // The event flag is restored only after Init, as in the shape methods.
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
        ((IDialogBase) dialog).DoModal((Window) null, false);
      }
      else
      {
        // The failure branch restores the flag and reports errors in the same way as the shape
        // methods, but with the pattern load-error instruction text.
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
        ErrorItem errorItem = FileReport.Errors.FirstOrDefault<ErrorItem>((Func<ErrorItem, bool>) (err => err.TypeOfError == FileReport.ErrorType.OnlyForNewerRelease));
        if (errorItem != null)
        {
          new TaskDialog()
          {
            Icon = TaskDialogStandardIcon.Error,
            Caption = TranslationManager.Translation["Error"].ToString(),
            InstructionText = TranslationManager.Translation["MainWindow_String_TextPatternLoadError"].ToString(),
            Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), (object) errorItem.Text, (object) designFilePath)
          }.Show();
        }
        else
        {
          new TaskDialog()
          {
            Icon = TaskDialogStandardIcon.Error,
            Caption = TranslationManager.Translation["Error"].ToString(),
            InstructionText = TranslationManager.Translation["MainWindow_String_TextPatternLoadError"].ToString(),
            Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : string.Empty
          }.Show();
        }
        // Unlike the other failure paths in this file, a failed design load shuts down the whole
        // application after the error dialog has been shown.
        Application.Current.Shutdown();
      }
    }

    /// <summary>
    /// Turns either a saved pattern element file (".spef") or an image into a pattern element, then
    /// opens the new-pattern dialog in image-import mode; unlike the shape methods, it neither runs
    /// GenericLoader nor sets the language.
    /// </summary>
    public void ConvertImageToPattern(string peImageFilePath)
    {
      bool isLoaded = true;
      // The path is lower-cased before its extension is read, so ".SPEF" also matches.
      if (Path.GetExtension(peImageFilePath.ToLower()) == ".spef")
      {
        IPatternElementData patternElementData = DependencyInjectionFactory.GetInstance<IPatternElementData>();
        // The .spef file is deleted only after a successful load; a failed load leaves it on disk
        // and ends with the CantLoadPE message.
        if (((IKnittingElementBaseData) patternElementData).LoadFile(peImageFilePath))
        {
          Phx.Components.Infrastructure.SafeIO.File.Delete(peImageFilePath);
          // The window is kept in a field rather than a local so that
          // CloseTemporaryWindowLifeCycle can reach it after DoModal returns.
          this.temporaryWindowToHoldLifeCycle = new Window();
          Application.Current.MainWindow = this.temporaryWindowToHoldLifeCycle;
          INewPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewPatternDialog>();
          dialog.PrepareForImageToPattern(patternElementData);
          ((IDialogBase) dialog).Closed += new EventHandler(this.OnNewPatternDialogFoImageImportClosed);
          ((IDialogBase) dialog).DoModal((Window) null, false);
          // The temporary window is released after DoModal returns; the Closed handler was
          // attached before the dialog opened.
          this.CloseTemporaryWindowLifeCycle();
        }
        else
          isLoaded = false;
      }
      else
      {
        // The element created here supplies only its project's color table; once the image loads,
        // the variable is replaced by the element ConvertImage returns.
        IPatternElementData patternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
        // The template is loaded into the color table before the converter is initialized with
        // that same table, so the converter sees the template's colors.
        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(((IKnittingElementBaseData) patternElement).PatternProject.TableColor);
        IImageToPatternElement imageToPatternElement = DependencyInjectionFactory.GetInstance<IImageToPatternElement>();
        imageToPatternElement.Init(((IKnittingElementBaseData) patternElement).PatternProject.TableColor);
        // The path must be absolute, since constructing a Uri with UriKind.Absolute from a
        // relative path throws; any result other than Success counts as a load failure.
        if (imageToPatternElement.LoadImage(new Uri(peImageFilePath, UriKind.Absolute)) == ImageToPatternElementResult.Success)
        {
          patternElement = imageToPatternElement.ConvertImage();
          this.temporaryWindowToHoldLifeCycle = new Window();
          Application.Current.MainWindow = this.temporaryWindowToHoldLifeCycle;
          INewPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewPatternDialog>();
          dialog.PrepareForImageToPattern(patternElement);
          ((IDialogBase) dialog).Closed += new EventHandler(this.OnNewPatternDialogFoImageImportClosed);
          ((IDialogBase) dialog).DoModal((Window) null, false);
          this.CloseTemporaryWindowLifeCycle();
        }
        else
          isLoaded = false;
      }
      // Success on either branch returns here; only a failed file load or a failed image load
      // reaches the error dialog.
      if (isLoaded)
        return;
      // The message shows only the file name without folder or extension; for example,
      // "C:\img\Rose.png" is shown as "Rose".
      new TaskDialog()
      {
        Icon = TaskDialogStandardIcon.Error,
        Caption = TranslationManager.Translation["Error"].ToString(),
        Text = string.Format(TranslationManager.Translation["CantLoadPE"].ToString(), (object) Path.GetFileNameWithoutExtension(peImageFilePath))
      }.Show();
    }

    /// <summary>
    /// Follows ConvertImageToPattern step for step, but opens INewDesignPatternDialog and attaches
    /// the design-specific Closed handler.
    /// </summary>
    public void ConvertImageToDesignPattern(string peImageFilePath)
    {
      bool isLoaded = true;
      // As in ConvertImageToPattern, only a ".spef" extension in any letter case takes the
      // stored-element path; every other extension is treated as an image.
      if (Path.GetExtension(peImageFilePath.ToLower()) == ".spef")
      {
        IPatternElementData patternElementData = DependencyInjectionFactory.GetInstance<IPatternElementData>();
        if (((IKnittingElementBaseData) patternElementData).LoadFile(peImageFilePath))
        {
          // The source .spef file is removed only after a successful load.
          Phx.Components.Infrastructure.SafeIO.File.Delete(peImageFilePath);
          this.temporaryWindowToHoldLifeCycle = new Window();
          Application.Current.MainWindow = this.temporaryWindowToHoldLifeCycle;
          INewDesignPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewDesignPatternDialog>();
          dialog.PrepareForImageToPattern(patternElementData);
          ((IDialogBase) dialog).Closed += new EventHandler(this.OnNewDesignPatternDialogFoImageImportClosed);
          ((IDialogBase) dialog).DoModal((Window) null, false);
          // The temporary window is released once DoModal returns.
          this.CloseTemporaryWindowLifeCycle();
        }
        else
          isLoaded = false;
      }
      else
      {
        IPatternElementData patternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
        // The color table is filled from the template before the converter is initialized with it.
        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(((IKnittingElementBaseData) patternElement).PatternProject.TableColor);
        IImageToPatternElement imageToPatternElement = DependencyInjectionFactory.GetInstance<IImageToPatternElement>();
        imageToPatternElement.Init(((IKnittingElementBaseData) patternElement).PatternProject.TableColor);
        // A relative path makes the Uri constructor throw; a result other than Success sets
        // isLoaded to false.
        if (imageToPatternElement.LoadImage(new Uri(peImageFilePath, UriKind.Absolute)) == ImageToPatternElementResult.Success)
        {
          // The converted element replaces the placeholder whose color table was used for setup.
          patternElement = imageToPatternElement.ConvertImage();
          this.temporaryWindowToHoldLifeCycle = new Window();
          Application.Current.MainWindow = this.temporaryWindowToHoldLifeCycle;
          INewDesignPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewDesignPatternDialog>();
          dialog.PrepareForImageToPattern(patternElement);
          ((IDialogBase) dialog).Closed += new EventHandler(this.OnNewDesignPatternDialogFoImageImportClosed);
          ((IDialogBase) dialog).DoModal((Window) null, false);
          this.CloseTemporaryWindowLifeCycle();
        }
        else
          isLoaded = false;
      }
      if (isLoaded)
        return;
      // The shared CantLoadPE message reports the file name without extension, as in the pattern
      // variant.
      new TaskDialog()
      {
        Icon = TaskDialogStandardIcon.Error,
        Caption = TranslationManager.Translation["Error"].ToString(),
        Text = string.Format(TranslationManager.Translation["CantLoadPE"].ToString(), (object) Path.GetFileNameWithoutExtension(peImageFilePath))
      }.Show();
    }
  }
}
