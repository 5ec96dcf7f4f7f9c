/*
 * Two command handlers differ only in the default name, the dialog header key and whether a Kw
 * collection is built, and both then run NewSetupTemplate. It asks for a name in a modal dialog
 * and fills a fresh pattern collection with machine data from the inter-process store and with
 * templates. It exports that collection to TempStorage as the name plus ".tpl", cleans the
 * collection up and reopens the written file as the editor's current file. The wait cursor is
 * shown only after the dialog closes with OK, and the saved cursor is put back at the end.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Pattern.NewConfigurationTemplate;
using Phx.Components.UserTemplateEditor.View.MainWindow;

namespace Phx.Components.UserTemplateEditor.ViewModel.MainWindow
  {
  /// <summary>
  /// The new setup template commands (no file held their handlers): as a new configuration
  /// template, but the new collection is exported as a setup template (".tpl", every setup item)
  /// and opened from there.
  /// </summary>
  public partial class MainWindowUserTemplateEditorViewModel
    {
    private void OnNewSetupTemplateCommandExecute() => NewSetupTemplate("SetupTemplate", "TemplateEditor_NewSetupTemplate_Command", false);

    private void OnNewKwSetupTemplateCommandExecute() => NewSetupTemplate("SetupTemplateKw", "TemplateEditor_NewKwSetupTemplate_Command", true);

    private void NewSetupTemplate(string setupName, string headerTranslationKey, bool isKw)
      {
      INewConfigurationTemplateDialog dialog = DependencyInjectionFactory.GetInstance<INewConfigurationTemplateDialog>();
      dialog.DialogHeader = Translation[headerTranslationKey].ToString();
      dialog.NameForCreation = setupName;
      dialog.Topmost = true;

      dialog.DoModal(Application.Current.MainWindow);

      // Cancelling returns before the cursor is touched and before any collection is created.
      if (dialog.ExitState != DialogExitState.OK)
        {
        return;
        }

      Cursor oldCursor = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      IPatternCollection newPatternCollection = isKw ? DependencyInjectionFactory.GetInstance<IPatternCollectionKw>() : DependencyInjectionFactory.GetInstance<IPatternCollection>();
      newPatternCollection.MachineData.Init(255, 8, 8, SetupType.Setup2, false, 0, true);

      YElement mcDataNewKnitting = LoadMachineDataYElement(DependencyInjectionFactory.GetInstance<IInterProcessData>().GetNewConfigurationTemplateMcData());
      // A null result leaves the machine data as Init set it.
      if (mcDataNewKnitting != null)
        {
        newPatternCollection.MachineData.Load(mcDataNewKnitting);
        }

      DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(newPatternCollection);

      // The path is built by plain concatenation, so TempStorage must end with a separator:
      // TempStorage Temp\ plus the default name gives Temp\SetupTemplate.tpl.
      string fullFilePath = ApplicationSettings.Directories.TempStorage + dialog.NameForCreation + ".tpl";
      DependencyInjectionFactory.GetInstance<IUserTemplates>().ExportSetupDataTemplate(newPatternCollection.PatternProject, Enum.GetValues<SetupTemplateItem>(), fullFilePath, null);

      newPatternCollection.Cleanup();

      UserTemplateEditorFileViewModel newData = new(fullFilePath);
      // If the written file fails to load, the previous file view model stays in place.
      if (newData.LoadSuccess)
        {
        this.UserTemplateEditorFileViewModel = newData;
        }

      ApplicationName = applicationPrefix + " - " + fullFilePath;
      DisplayText = fullFilePath;

      dialog.Cleanup();

      Mouse.OverrideCursor = oldCursor;

      if (Application.Current.MainWindow is MainWindowUserTemplateEditor userTemplateEditor)
        {
        userTemplateEditor.InvalidateArrange();
        userTemplateEditor.UpdateLayout();
        }
      }
    }
  }
