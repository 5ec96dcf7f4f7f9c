/*
 * Implements the export and create commands of the explorer's command helper. For export, a
 * repository item view model is matched by its concrete type to decide three things: whether it
 * holds data to export, which file name and extension it gets, and which save call writes it. The
 * three export helpers cover the same nine item types in the same order, so a type added to one
 * needs a case in the other two. For creation, can-execute checks look at the provider view
 * model's active directory and whether the machine folder is active. The matching execute methods
 * hand new directories, yarn types, yarn textures built from an image and machines built in a
 * dialog to that active directory, using the shared Translation and InterProcessData for messages
 * and the last used image folder.
 */
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.MachineCreation;
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
    public partial class KnitExplorerCommands : Phx.Components.UI.BasicControls.BaseClasses.BindingBase
    {
        #region exportElements
        /// <summary>
        /// Prüft, ob für das Element Daten zum Exportieren vorhanden sind.
        /// </summary>
        private bool CanExportElement(RepositoryItemBaseViewModel repositoryItemBaseViewModel)
        {
            // Matches the item by its concrete view model type, and the first matching case wins.
            // Any other item type, or one whose data property is null, cannot be exported.
            switch (repositoryItemBaseViewModel)
            {
                case RepositoryColorArrangementViewModel colorArrangement:
                    return colorArrangement.ColorArrangeElementData != null;
                case RepositoryKnittingArrangeElementViewModel knittingArrangeElement:
                    return knittingArrangeElement.ModuleArrangeElementData != null;
                case RepositoryKnittingElementViewModel knittingElement:
                    return knittingElement.ModuleData != null;
                case RepositoryPatternElementViewModel patternElement:
                    return patternElement.PatternElementData != null;
                case RepositoryYarnTextureViewModel yarnTexture:
                    return yarnTexture.YarnTextureData != null;
                case RepositoryYarnTypeViewModel yarnType:
                    return yarnType.YarnTypeData != null;
                case RepositoryMachineViewModel machine:
                    return machine.MachineData != null;
                case RepositoryLineShapeViewModel lineShape:
                    return lineShape.ShapeData != null;
                case RepositoryGradingShapeViewModel gradingShape:
                    return gradingShape.ShapeData != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Erzeugt den Dateinamen für den Export eines Elements.
        /// </summary>
        private string BuildFileName(string directoryName, RepositoryItemBaseViewModel repositoryItemBaseViewModel)
        {
            // The directory is concatenated directly with the name, so directoryName must already
            // end with a path separator. For example, "D:\Out\" with a knitting element yields
            // "D:\Out\" plus the converted name plus ".smf". Each data property is read without a
            // null check, so callers are expected to have passed CanExportElement first.
            switch (repositoryItemBaseViewModel)
            {
                case RepositoryColorArrangementViewModel colorArrangement:
                {
                    IColorArrangementData colorArrangementData = colorArrangement.ColorArrangeElementData;
                    // The metadata is cast to IKnittingElementMetaBaseData to reach Name, and the
                    // same cast is used for the other three knitting element kinds.
                    return directoryName + ((IKnittingElementMetaBaseData)colorArrangementData.MetaData).Name.MakeWindowsFileSystemCompatibleFilename() + ".scaf";
                }
                case RepositoryKnittingArrangeElementViewModel knittingArrangeElement:
                {
                    IModuleArrangementData moduleArrangementData = knittingArrangeElement.ModuleArrangeElementData;
                    return directoryName + ((IKnittingElementMetaBaseData)moduleArrangementData.MetaData).Name.MakeWindowsFileSystemCompatibleFilename() + ".smaf";
                }
                case RepositoryKnittingElementViewModel knittingElement:
                {
                    IModuleData moduleData = knittingElement.ModuleData;
                    return directoryName + ((IKnittingElementMetaBaseData)moduleData.MetaData).Name.MakeWindowsFileSystemCompatibleFilename() + ".smf";
                }
                case RepositoryPatternElementViewModel patternElement:
                {
                    IPatternElementData patternElementData = patternElement.PatternElementData;
                    return directoryName + ((IKnittingElementMetaBaseData)patternElementData.MetaData).Name.MakeWindowsFileSystemCompatibleFilename() + ".spef";
                }
                case RepositoryYarnTextureViewModel yarnTexture:
                {
                    IYarnTextureData yarnTextureData = yarnTexture.YarnTextureData;
                    return directoryName + ((IYarnBaseElementData)yarnTextureData).MetaData.Name.MakeWindowsFileSystemCompatibleFilename() + ".sytf";
                }
                case RepositoryYarnTypeViewModel yarnType:
                {
                    IYarnTypeData yarnTypeData = yarnType.YarnTypeData;
                    return directoryName + ((IYarnBaseElementData)yarnTypeData).MetaData.Name.MakeWindowsFileSystemCompatibleFilename() + ".syf";
                }
                case RepositoryMachineViewModel machine:
                {
                    IMachineData machineData = machine.MachineData;
                    // Machines are named after the type name in their base attributes, not a
                    // metadata name, so two machines with the same type name map to the same file
                    // path.
                    return directoryName + machineData.Attrib.BaseData.TypeName.MakeWindowsFileSystemCompatibleFilename() + ".smd";
                }
                case RepositoryLineShapeViewModel lineShape:
                {
                    IShapeCollection shapeData = lineShape.ShapeData;
                    return directoryName + shapeData.MetaData.Name.MakeWindowsFileSystemCompatibleFilename() + ".slsf";
                }
                case RepositoryGradingShapeViewModel gradingShape:
                {
                    IShapeCollectionGrading shapeData = gradingShape.ShapeData;
                    // The grading collection is cast to IShapeCollection to reach its metadata,
                    // just as the export below casts it to save it.
                    return directoryName + ((IShapeCollection)shapeData).MetaData.Name.MakeWindowsFileSystemCompatibleFilename() + ".sgsf";
                }
                default:
                    // An empty string marks an unsupported item type; ExportElement returns false
                    // for the same types.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Exportiert ein Element in die angegebene Datei.
        /// </summary>
        private bool ExportElement(string fileName, IStorageSchema storageSchema, RepositoryItemBaseViewModel repositoryItemBaseViewModel)
        {
            // Resolved once up front, even though only the four knitting element kinds use it to
            // load templates.
            var templateManager = Phx.DependencyInjectionFactory.GetInstance<ITemplateManager>();

            switch (repositoryItemBaseViewModel)
            {
                case RepositoryColorArrangementViewModel colorArrangement:
                {
                    IColorArrangementData colorArrangementData = colorArrangement.ColorArrangeElementData;
                    var metaData = (IKnittingElementMetaBaseData)colorArrangementData.MetaData;
                    // Clears the firmware flag on the element's metadata before saving. It is not
                    // set back afterwards, so the element in memory keeps IsFirmware false after
                    // an export.
                    if (metaData.IsFirmware)
                        metaData.IsFirmware = false;
                    // Templates are loaded into the element before SaveFile is called, so saving
                    // sees them. The other knitting element kinds follow the same order.
                    templateManager.LoadTemplates(colorArrangementData);
                    return ((IKnittingElementBaseData)colorArrangementData).SaveFile(fileName, storageSchema, false);
                }
                case RepositoryKnittingArrangeElementViewModel knittingArrangeElement:
                {
                    IModuleArrangementData moduleArrangementData = knittingArrangeElement.ModuleArrangeElementData;
                    var metaData = (IKnittingElementMetaBaseData)moduleArrangementData.MetaData;
                    if (metaData.IsFirmware)
                        metaData.IsFirmware = false;
                    templateManager.LoadTemplates(moduleArrangementData);
                    return ((IKnittingElementBaseData)moduleArrangementData).SaveFile(fileName, storageSchema, false);
                }
                case RepositoryKnittingElementViewModel knittingElement:
                {
                    IModuleData moduleData = knittingElement.ModuleData;
                    var metaData = (IKnittingElementMetaBaseData)moduleData.MetaData;
                    if (metaData.IsFirmware)
                        metaData.IsFirmware = false;
                    templateManager.LoadTemplates(moduleData);
                    return ((IKnittingElementBaseData)moduleData).SaveFile(fileName, storageSchema, false);
                }
                case RepositoryPatternElementViewModel patternElement:
                {
                    IPatternElementData patternElementData = patternElement.PatternElementData;
                    var metaData = (IKnittingElementMetaBaseData)patternElementData.MetaData;
                    if (metaData.IsFirmware)
                        metaData.IsFirmware = false;
                    // Pattern elements use the template overload with an extra nullable byte,
                    // passed here as null.
                    templateManager.LoadTemplates(patternElementData, default(byte?));
                    return ((IKnittingElementBaseData)patternElementData).SaveFile(fileName, storageSchema, false);
                }
                case RepositoryYarnTextureViewModel yarnTexture:
                {
                    // Yarn textures and yarn types skip template loading. They save through their
                    // IYarnBaseElementData interface after the same firmware flag reset.
                    var yarnTextureData = (IYarnBaseElementData)yarnTexture.YarnTextureData;
                    if (yarnTextureData.MetaData.IsFirmware)
                        yarnTextureData.MetaData.IsFirmware = false;
                    return yarnTextureData.SaveFile(fileName, storageSchema, false);
                }
                case RepositoryYarnTypeViewModel yarnType:
                {
                    var yarnTypeData = (IYarnBaseElementData)yarnType.YarnTypeData;
                    if (yarnTypeData.MetaData.IsFirmware)
                        yarnTypeData.MetaData.IsFirmware = false;
                    return yarnTypeData.SaveFile(fileName, storageSchema, false);
                }
                case RepositoryMachineViewModel machine:
                    // Machine data is saved by file name only, without the storage schema, and its
                    // metadata is left untouched.
                    return machine.MachineData.SaveFile(fileName);
                case RepositoryLineShapeViewModel lineShape:
                    // Shape collections save with the schema but without the third argument that
                    // the element kinds above pass as false.
                    return lineShape.ShapeData.SaveFile(fileName, storageSchema);
                case RepositoryGradingShapeViewModel gradingShape:
                    return ((IShapeCollection)gradingShape.ShapeData).SaveFile(fileName, storageSchema);
                default:
                    // An unsupported type is reported as a failed export.
                    return false;
            }
        }
        #endregion

        #region userCreateCommands
        /// <summary>
        /// Das Command zum Erzeugen von Verzeichnissen
        /// </summary>
        private bool OnCreateNewDirectoryCommandCanExecute(object obj)
        {
            if (false /* other version: providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Cloud (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline ||
                    providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                    return false;
            }

            // Creating a directory needs an active directory that is neither the quick access view
            // nor the recycle bin. With no active directory the command is disabled.
            return providerViewModel.ActiveDirectory != null
                && providerViewModel.ActiveDirectory.UiDirectoryKind != ExplorerDirectoryKind.QuickAccess
                && providerViewModel.ActiveDirectory.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin;
        }

        /// <summary>
        /// Neues Verzeichnis im Repository erstellen.
        /// </summary>
        private void OnCreateNewDirectoryCommandExecute()
        {
            // The current override cursor, which may be null, is kept so it can be put back after
            // the wait cursor.
            var oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            // The new directory gets a fresh Guid. With no active directory nothing is created,
            // but the cursor is still restored.
            providerViewModel.ActiveDirectory?.AddDirectory(Guid.NewGuid(), true);
            Mouse.OverrideCursor = oldCursor;
        }

        /// <summary>
        /// Das Command zum Erzeugen von KnittingElementen
        /// </summary>
        private bool OnCreateNewKnittingElementCommandCanExecute(object obj)
        {
            // Knitting elements cannot be created in design mode or while the machine folder is
            // active.
            if (MainWindowKnitExplorerViewModel.IsDesign || providerViewModel.IsMachineFolder())
                return false;

            if (false /* other version: providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Cloud (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline ||
                    providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                    return false;
            }

            var activeDirectory = providerViewModel.ActiveDirectory;
            // Only an active directory whose IsSubDirectory is true accepts new elements, so a
            // missing one disables the command. The yarn, shape and machine checks below end the
            // same way.
            return activeDirectory != null && activeDirectory.IsSubDirectory;
        }

        /// <summary>
        /// Das Command zum Erzeugen von YarnType.
        /// </summary>
        private bool OnCreateYarnTypeElementCommandCanExecute(object obj)
        {
            // Unlike the knitting element check, yarn creation does not depend on design mode; it
            // is only kept out of the machine folder.
            if (providerViewModel.IsMachineFolder())
                return false;

            // Nur beschreibbare Verzeichnisse.
            if (false /* other version: providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Cloud (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline ||
                    providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                    return false;
            }

            var activeDirectory = providerViewModel.ActiveDirectory;
            return activeDirectory != null && activeDirectory.IsSubDirectory;
        }

        /// <summary>
        /// Das Command zum Erzeugen von YarnTexture.
        /// </summary>
        private bool OnCreateYarnTextureElementCommandCanExecute(object obj)
        {
            if (providerViewModel.IsMachineFolder())
                return false;

            // Nur beschreibbare Verzeichnisse.
            if (false /* other version: providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Cloud (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline ||
                    providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                    return false;
            }

            var activeDirectory = providerViewModel.ActiveDirectory;
            return activeDirectory != null && activeDirectory.IsSubDirectory;
        }

        /// <summary>
        /// Das Command zum Erzeugen von Machine.
        /// </summary>
        private bool OnCreateMachineCommandCanExecute(object obj)
        {
            // Nur beschreibbare Verzeichnisse.
            if (false /* other version: providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Cloud (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline ||
                    providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                    return false;
            }

            // This is the reverse of the other create checks: machines can only be created while
            // the machine folder is active.
            if (!providerViewModel.IsMachineFolder())
                return false;

            var activeDirectory = providerViewModel.ActiveDirectory;
            return activeDirectory != null && activeDirectory.IsSubDirectory;
        }

        /// <summary>
        /// Das Command zum Erzeugen von Shape.
        /// </summary>
        private bool OnCreateLineShapeCommandCanExecute(object obj)
        {
            // Line shapes follow the same rule as the yarn elements, and grading shapes below
            // repeat it.
            if (providerViewModel.IsMachineFolder())
                return false;

            // Nur beschreibbare Verzeichnisse.
            if (false /* other version: providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Cloud (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline ||
                    providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                    return false;
            }

            var activeDirectory = providerViewModel.ActiveDirectory;
            return activeDirectory != null && activeDirectory.IsSubDirectory;
        }

        /// <summary>
        /// Das Command zum Erzeugen von Shape.
        /// </summary>
        private bool OnCreateGradingShapeCommandCanExecute(object obj)
        {
            if (providerViewModel.IsMachineFolder())
                return false;

            // Nur beschreibbare Verzeichnisse.
            if (false /* other version: providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Cloud (no such repository kind here) */)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline ||
                    providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                    return false;
            }

            var activeDirectory = providerViewModel.ActiveDirectory;
            return activeDirectory != null && activeDirectory.IsSubDirectory;
        }

        /// <summary>
        /// Zugehöriges Command zum Erstellen eines YarnType.
        /// </summary>
        private void OnCreateYarnTypeElementCommandExecute()
        {
            // Creating and placing the new yarn type is left to the active directory; with none,
            // nothing happens.
            providerViewModel.ActiveDirectory?.CreateNewYarnType();
        }

        /// <summary>
        /// Zugehöriges Command zum Erstellen eines YarnTexture aus einem Bild.
        /// </summary>
        private void OnCreateYarnTextureElementCommandExecute()
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();

            // Only the listed image extensions are offered, and the filter caption comes from the
            // translation table.
            dialog.Filters.Add(new CommonFileDialogFilter(Translation["Properties_Pictures"].ToString(), "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif"));
            // The dialog opens in the folder of the last image import, as stored by the setter at
            // the end of this method.
            dialog.InitialDirectory = this.InterProcessData.GetLastDirectoryForCreateYarnFromImage();

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // A file that no longer exists ends the command early, without storing its folder
                // as the last one used.
                if (!File.Exists(dialog.FileName))
                    return;

                IFileImportResult importResult;

                // das Einlesen der Datei übernimmt hier der in interface definierte C-Code DLL Zugriff
                importResult = Phx.DependencyInjectionFactory.GetInstance<IYarnNativeCache>().LoadImageFromFile(dialog.FileName);

                // abort is set only by the size check, so both a failed import and a rejected size
                // end without creating a texture.
                var abort = false;
                // erst nach eigentlicher Maximalgroessenpruefung, 1024 ist aktuelle maximale Yarn Kolbenbreite
                if (importResult.Success)
                {
                    // Both limits are strict. A width of 1024 with a height of 16384 passes, while
                    // a width of 1025 or a height of 16385 shows the error and creates nothing.
                    if ((importResult.Height > 16384u) || (importResult.Width > 1024u))
                    {
                        abort = true;
                        var title = Translation["Error"].ToString();
                        PhxMessageBox.Show(Translation["YarnImageImport_ImageToBig"].ToString(), title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                // A failed import creates nothing and shows no message here.
                if (importResult.Success && !abort)
                {
                    providerViewModel.ActiveDirectory?.CreateNewYarnTexture(importResult);
                }

                // The folder is stored whether or not a texture was created. GetDirectoryName
                // returns null for a root path, which is stored as an empty string.
                this.InterProcessData.SetLastDirectoryForCreateYarnFromImage(Path.GetDirectoryName(dialog.FileName) ?? string.Empty);
            }
        }

        /// <summary>
        /// Zugehöriges Command zum Erstellen einer Machine.
        /// </summary>
        private void OnCreateMachineCommandExecute()
        {
            // The creation dialog is resolved from the dependency container each time the command
            // runs.
            IMachineCreationFromKnitExplorerDialog machineCreationDialog = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.UI.Dialogs.Pattern.MachineCreation.IMachineCreationFromKnitExplorerDialog>();

            // Der Dialog wird sonst verdeckt
            machineCreationDialog.Topmost = true;
            // Blocks until the dialog closes; only the OK exit state leads to a machine being
            // added.
            machineCreationDialog.DoModal(null, false);
            if (machineCreationDialog.ExitState == Phx.Components.UI.BasicControls.Enums.DialogExitState.OK)
            {
                // Before the machine is added, three steps run on the dialog's MachineData. First,
                // the template manager creates the items of its TableYc. Next, presets are set
                // from the machine-defined descriptions. Last, the table's machine-dependent data
                // is updated.
                Phx.DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(machineCreationDialog.MachineData.Attrib.BaseData.TableYc, true);
                var machineDataDependency = Phx.DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                // The presets come from the carrier descriptions the machine itself defines and
                // are written into that same TableYc.
                YarnCarrierDescription.SetTechnicYarnPresets(
                    YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(machineCreationDialog.MachineData, false),
                    machineCreationDialog.MachineData.Attrib.BaseData.TableYc);
                machineDataDependency.UpdateYcTableMachineDependentDataForOwnMachine(machineCreationDialog.MachineData);

                // ActiveDirectory is used without a null check here. This relies on the
                // can-execute check, which requires an active directory. Cleanup below runs
                // whatever the dialog's exit state.
                providerViewModel.ActiveDirectory.AddMachine(machineCreationDialog.MachineData);
            }

            // clean up
            machineCreationDialog.Cleanup();
        }
        #endregion
    }
}
