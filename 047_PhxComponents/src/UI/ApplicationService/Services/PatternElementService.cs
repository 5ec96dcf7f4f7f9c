/*
 * Creates, opens, refreshes and imports pattern elements for the application service. The four
 * creation methods look up a default element in the repository provider by a constant template id,
 * copy it, give it a new identity, a numbered translated name, an empty file path and new history.
 * The two general creators fall back to an empty 50 by 50 element when no template is found, while
 * the MC jacquard creators return null instead. Opening resolves a key to a local view model and
 * either reuses the element already shown in a raster view as a floating editor or edits a copy
 * held in the edit-mode collection. Importing loads a file, rejects fabric-type mismatches and
 * duplicate ids, then hands the element to LocalizePatternElement, which uses
 * ValidateNameForPatternElement to keep names unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Translation;
using Point = System.Windows.Point;
using ApplicationService = Phx.Components.UI.ApplicationService.ApplicationService;
using Size = System.Windows.Size;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.ApplicationService.Services
{
  /// <summary>
  /// Holds only the application service reference; every other service is resolved from
  /// DependencyInjectionFactory inside each call, so no state is shared between calls.
  /// </summary>
  internal class PatternElementService : IPatternElementService
  {
    public PatternElementService(ApplicationService applicationService)
    {
      ApplicationService = applicationService;
    }

    /// <summary>
    /// Gets the application service.
    /// </summary>
    public ApplicationService ApplicationService { get; }

    /// <summary>
    /// Builds a standalone element that is not added to any project collection; the caller decides
    /// where it goes.
    /// </summary>
    public IPatternElementData CreateNewPatternElement(FabricType fabricType, KnittingTechnology knittingTechnology)
    {
      IPatternElementData result = null;
      IRepositoryProvider repositoryService = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

      Guid templateGuid;

      // Template choice: FullyFashion with AllNeedles takes DefaultPatternElementId, FullyFashion
      // with any other technology takes DefaultPatternElement1x1Id, and every other fabric type
      // takes DefaultPatternElementKwId.
      if (fabricType == FabricType.FullyFashion)
        templateGuid = knittingTechnology == KnittingTechnology.AllNeedles ? ConstantId.DefaultPatternElementId : ConstantId.DefaultPatternElement1x1Id;
      else
        templateGuid = ConstantId.DefaultPatternElementKwId;

      // An empty template id skips the repository lookup, and the fallback element below is built
      // instead.
      if (templateGuid != Guid.Empty)
      {
        IRepositoryPatternElement rep = repositoryService.GetItem(templateGuid) as IRepositoryPatternElement;
        if (rep != null && rep.PatternElementData != null)
        {
          // The method works on the result of PhxClone, not on the repository element itself, and
          // templates are loaded into it before ChangeIdentity runs.
          result = rep.PatternElementData.PhxClone();
          DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(result);
          result.ChangeIdentity(true);
          // The name is the translated text followed directly by the number from
          // GetIncreasedNextPatternElementNumber with no separator, so a text of "New element" and
          // a number of 7 give "New element7".
          result.MetaData.Name = TranslationManager.Translation["NewPatternElement"].ToString() + DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextPatternElementNumber(); ;
          // The file path is cleared so the new element carries no path over from the template.
          result.MetaData.FilePath = String.Empty;
          result.StateData.UpdateUsedInformation();
          result.MetaData.UpdateNewHistory();
          return result;
        }
      }

      // Fallback when there is no template id or no template data: a fresh container instance
      // whose front and rear default color indices are set to Key16.Empty.
      result = DependencyInjectionFactory.GetInstance<IPatternElementData>();

      // result.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue = Components.Data.PatternData.State.NeedleActionId.FlatCAM;  (other version: NeedleActionId has no FlatCAM/Blank here; the default needle data keeps its own value)
      // result.StateData.DefaultNeedleData.DefaultNeedleActionRearValue = Components.Data.PatternData.State.NeedleActionId.Blank;  (other version: NeedleActionId has no FlatCAM/Blank here; the default needle data keeps its own value)

      result.StateData.DefaultNeedleData.DefaultColorIndexFrontValue = Key16.Empty;
      result.StateData.DefaultNeedleData.DefaultColorIndexRearValue = Key16.Empty;

      // Arguments follow the order needles, rows, as in CreateNewMcJacquardPatternElement, so this
      // gives 50 needles by 50 rows, and templates are loaded only after the grid exists.
      result.CreatePatternElement(50, 50);
      DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(result);
      return result;
    }

    /// <inheritdoc />
    public IPatternElementData CreateNewLocalPatternElement(IPatternProjectData patternProject, FabricType fabricType, KnittingTechnology knittingTechnology)
    {
      // Unlike CreateNewPatternElement, the element comes from the project's own collection, and
      // template content is written into it with CopyTo, so the collection-created object is the
      // one returned on both paths.
      IPatternElementData result = patternProject.PatternElementCollection.CreatePatternElement();
      var templatemanager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
      var repositoryService = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

      Guid templateGuid;

      if (fabricType == FabricType.FullyFashion)
        templateGuid = knittingTechnology == KnittingTechnology.AllNeedles ? ConstantId.DefaultPatternElementId : ConstantId.DefaultPatternElement1x1Id;
      else
        templateGuid = ConstantId.DefaultPatternElementKwId;
      if (templateGuid != Guid.Empty)
      {
        IRepositoryPatternElement rep = repositoryService.GetItem(templateGuid) as IRepositoryPatternElement;
        if (rep != null && rep.PatternElementData != null)
        {
          // The element is given 1 needle by 1 row before the template is copied into it. On this
          // path LoadTemplates is not called; only the fallback below calls it.
          result.CreatePatternElement(1, 1);
          rep.PatternElementData.CopyTo(result);
          result.ChangeIdentity(true);
          result.MetaData.Name = TranslationManager.Translation["NewPatternElement"].ToString() + DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextPatternElementNumber(); ;
          result.MetaData.FilePath = String.Empty;
          result.StateData.UpdateUsedInformation();
          result.MetaData.UpdateNewHistory();
          return result;
        }
      }

      // result.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue = Components.Data.PatternData.State.NeedleActionId.FlatCAM;  (other version: NeedleActionId has no FlatCAM/Blank here; the default needle data keeps its own value)
      // result.StateData.DefaultNeedleData.DefaultNeedleActionRearValue = Components.Data.PatternData.State.NeedleActionId.Blank;  (other version: NeedleActionId has no FlatCAM/Blank here; the default needle data keeps its own value)

      result.StateData.DefaultNeedleData.DefaultColorIndexFrontValue = Key16.Empty;
      result.StateData.DefaultNeedleData.DefaultColorIndexRearValue = Key16.Empty;

      result.CreatePatternElement(50, 50);
      templatemanager.LoadTemplates(result);
      return result;
    }

    /// <inheritdoc />
    public IMcJacquardPatternElementData CreateNewMcJacquardPatternElement()
    {
      // Always uses DefaultPatternElementId as its template, whatever the fabric type, and has no
      // fallback: a missing repository item or missing element data returns null.
      IMcJacquardPatternElementData result;
      var elementTemplate = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(ConstantId.DefaultPatternElementId) as IRepositoryPatternElement;
      if (elementTemplate != null)
      {
        if(elementTemplate.PatternElementData != null)
        {
          result = DependencyInjectionFactory.GetInstance<IMcJacquardPatternElementData>();
          // The grid is sized from the template's needle and row counts before CopyContent copies
          // the template state into it, with false as its second argument.
          result.CreatePatternElement(elementTemplate.PatternElementData.StateData.NrOfNeedles, elementTemplate.PatternElementData.StateData.NrOfRows);
          elementTemplate.PatternElementData.StateData.CopyContent(result.StateData, false);
          DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(result);
          result.ChangeIdentity(true);
          result.MetaData.Name = TranslationManager.Translation["NewPatternElement"].ToString() + DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextPatternElementNumber(); ;
          result.MetaData.FilePath = String.Empty;
        }
        else
          return null;
      }
      else
        return null;
      // Reached only when both template checks succeed. Used information and history are updated
      // after the name and path are set.
      result.StateData.UpdateUsedInformation();
      result.MetaData.UpdateNewHistory();
      return result;
    }

    /// <inheritdoc />
    public IMcJacquardPatternElementData CreateNewLocalMcJacquardPatternElement(IPatternProjectData patternProject)
    {
      // The element is created by the collection's CreateMcJacquardPatternElement before the
      // template is checked, so a missing template returns null after that call has already run.
      IMcJacquardPatternElementData result = patternProject.PatternElementCollection.CreateMcJacquardPatternElement();
      var elementTemplate = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(ConstantId.DefaultPatternElementId) as IRepositoryPatternElement;
      if (elementTemplate != null)
      {
        if(elementTemplate.PatternElementData != null)
        {
          result.CreatePatternElement(1, 1);
          elementTemplate.PatternElementData.CopyTo(result);
          result.ChangeIdentity(true);
          result.MetaData.Name = TranslationManager.Translation["NewPatternElement"].ToString() + DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextPatternElementNumber(); ;
          result.MetaData.FilePath = String.Empty;
        }
        else
          return null;
      }
      else
        return null;
      result.StateData.UpdateUsedInformation();
      result.MetaData.UpdateNewHistory();
      return result;
    }

    /// <inheritdoc />
    public IDocumentWindowViewModelBase OpenViewForPatternElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset = null)
    {
      // Returns null when no parameter can be built; otherwise the parameter goes to the view
      // manager of the IApplicationService resolved from the container.
      OpenRasterViewPatternElementParameter parameter = GetOpenViewForPatternElement(patternProjectData, key, offset);
      if (parameter == null)
        return null;
      return DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenView(parameter);
    }

    /// <inheritdoc />
    public OpenRasterViewPatternElementParameter GetOpenViewForPatternElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset = null)
    {
      // The key is resolved through the project's view model, and an unknown key returns null.
      IPatternElementLocalViewModel patternElementLocalViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData).PatternElementCollectionViewModel.GetPatternElementLocalViewModel(key);
      if (patternElementLocalViewModel == null)
        return null;

      // Already open in raster view => Only open a floating editor
      if (patternElementLocalViewModel.IsOpenInRasterView)
      {
        // The floating editor gets the state data of the element in the project collection itself,
        // not a copy of it.
        IPatternElementData patternElement = patternProjectData.PatternElementCollection.PatternElements.FirstOrDefault(itm => itm.Key.Equals(key));
        if (patternElement != null)
          return new OpenRasterViewPatternElementParameter
          {
            StateData = patternElement.StateData,
            PatternElementLocalViewModel = patternElementLocalViewModel,
            Offset = offset,
            OpenFloating = true,
          };

        // Returns null when the view model reports an open raster view but the collection holds no
        // element with this key.
        return null;
      }
      // Open it in edit project
      IPatternElementData editPatternElement = patternProjectData.PatternElementCollectionInEditMode.CreateCopyOfPatternElement(patternElementLocalViewModel.PatternElementData);
      if (editPatternElement == null)
        return null;

      return new OpenRasterViewPatternElementParameter
      {
        StateData = editPatternElement.StateData,
        PatternElementLocalViewModel = patternElementLocalViewModel,
        Offset = offset,
        OpenFloating = false,
      };
    }

    /// <summary>
    /// Updates the pattern element.
    /// </summary>
    /// <param name="pe">The pattern element.</param>
    /// <param name="patternProjectDataViewModel">The pattern project data viewmodel.</param>
    /// <returns>Returns <c>true</c> if the updating works otherwise <c>false</c>.</returns>
    public bool UpdatePatternElement(IPatternElementData pe, IPatternProjectDataViewModel patternProjectDataViewModel)
    {
      // Looks up the repository item by the element's Id and follows a repository link to its
      // target, so linked and direct items are handled the same way.
      IRepositoryItemBase rep = patternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(pe.Id);

      IRepositoryLink re = rep as IRepositoryLink;
      if (re != null)
        rep = re.TargetItem;

      IRepositoryPatternElement pee = rep as IRepositoryPatternElement;
      // Only an out-of-date element whose repository item is a pattern element with data gets
      // updated; every other case returns false and changes nothing.
      if (pee != null && pe.MetaData.IsOutOfDate && pee.PatternElementData != null)
      {
        // Localization runs between PauseTransaction and ResumeTransaction, and Apply with
        // CloseAndApply is called only after transactions have resumed.
        TransactionManagerInstance.PauseTransaction();
        IPatternElementData localizedPatternElement;
        DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(pee.PatternElementData, patternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection, out localizedPatternElement, false);
        // The localized element takes over the key of pe, the element being updated.
        localizedPatternElement.Key = pe.Key;
        TransactionManagerInstance.ResumeTransaction();
        return DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(localizedPatternElement, true, ApplyMode.CloseAndApply);
      }
      return false;
    }

    /// <summary>
    /// Localizes with the last argument set to true, whereas UpdatePatternElement passes false. The
    /// post-processing below runs only when the localizer hands back the same object it was given.
    /// </summary>
    public IPatternElementData LocalizePatternElement(IPatternElementData delocalizedPatternElement, IPatternElementCollection patternElementCollection)
    {
      // Elements from General or Csd sources become Module elements once they are placed in a
      // project.
      // other version: the sources General/Csd/Module (PatternElementSource) are no values here
      // if (delocalizedPatternElement.MetaData.Source == PatternElementSource.General || delocalizedPatternElement.MetaData.Source == PatternElementSource.Csd)
        // delocalizedPatternElement.MetaData.Source = PatternElementSource.Module;

      var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

      localizer.LocalizePatternElement(delocalizedPatternElement, patternElementCollection, out IPatternElementData patternElementData, true);
      if (delocalizedPatternElement == patternElementData)
      {
        localizer.LocalizeFormDataTablesToPatternElement(patternElementData, delocalizedPatternElement, patternElementData);
        // The incoming name is made unique against the names already in the collection.
        patternElementData.MetaData.Name = ValidateNameForPatternElement(delocalizedPatternElement.MetaData.Name, patternElementCollection);
        if(patternElementCollection.PatternElements.Any())
        {
          // Places the element after all existing ones. For example, sort indices 2, 5 and 3 give
          // 6. An empty collection leaves the loaded index as it is, and a maximum of 65535 wraps
          // to 0 in the ushort addition when the code runs unchecked.
          patternElementData.MetaData.SortIndexForToolWindowsInProject = patternElementCollection.PatternElements.Max(x => x.MetaData.SortIndexForToolWindowsInProject);
          patternElementData.MetaData.SortIndexForToolWindowsInProject += (ushort)1;
        }

        foreach (var row in patternElementData.StateData.Rows)
        {
          var transparencyData = row.GetOrDefault<Components.Data.PatternData.State.INeedleDataTransparency>(Components.Data.PatternData.State.NeedleDataKind.Transparency);
          // other version: partial transparency (NeedleTransparency PartialTransparent/Opaque) is no value here
          // if(transparencyData.Occurrences.Any(needleTransparency => needleTransparency == Components.Data.PatternData.State.NeedleTransparency.PartialTransparent))
          // {
            // var transparencyDataWriteable = transparencyData.GetWriteable();
            // // Partial transparency is replaced by opaque for every needle in the row.
            // transparencyDataWriteable.Replace(Components.Data.PatternData.State.NeedleTransparency.PartialTransparent, Components.Data.PatternData.State.NeedleTransparency.Opaque);
            // row.Set(Components.Data.PatternData.State.NeedleDataKind.Transparency, transparencyDataWriteable);
          // }

          foreach (var kind in row.UsedControlData)
          {
            // Removes each control data kind of a row whose wrapper is the default, so only
            // non-default control data stays in the rows.
            if (row.IsDefaultControlDataWrapper(kind))
              row.Remove(kind);
          }
        }
      }
      return patternElementData;
    }

    /// <summary>
    /// Returns the localized element, or null after showing an error box for each rejection. Only a
    /// load failure also calls Cleanup on the new instance.
    /// </summary>
    public IPatternElementData ImportPatternElementFile(string file, IPatternElementCollection patternElementCollection)
    {
      IPatternElementData patternElementData = DependencyInjectionFactory.GetInstance<IPatternElementData>();
      if (!patternElementData.LoadFile(file))
      {
        PhxMessageBox.Show(TranslationManager.Translation["PatternElementList_MsgBox_LoadFailed"].ToString(), TranslationManager.Translation["Error"].ToString(),
          MessageBoxButton.OK, MessageBoxImage.Error);
        patternElementData.Cleanup();
        return null;
      }

      // Check fabric type of imported file
      if (patternElementData.MetaData.FabricType != patternElementCollection.PatternProject.FabricType)
      {
        // An element whose fabric type differs from the project's fabric type is rejected.
        MessageBox.Show(TranslationManager.Translation["InvalidFabricTypeForLoading"].ToString(), TranslationManager.Translation["Error"].ToString(),
          MessageBoxButton.OK, MessageBoxImage.Error);
        return null;
      }

      if (false /* patternElementCollection.PatternProject.ProjectKind == PatternProjectKind.DesignProject: other version, no such member here */
        && patternElementData.PatternProject.ModuleCollection.ModuleRegionHosts.Any(module => false /* ((IRegionizedModuleData)module.Module).ModuleType == ModuleTypes.RaschelJacquard: other version, no such member here */))
      {
        PhxMessageBox.Show(TranslationManager.Translation["ComponentControls_MsgBox_ErrorPastePatternElement_NoJacquardSymbolModulesInDesignProject"].ToString(),
          TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        return null;
      }

      // Duplicates are found by Id, not by name, and the rejected element's name is resolved with
      // GetTextByGID for the message.
      if (patternElementCollection.PatternElements.Any(pe => pe.Id == patternElementData.Id))
      {
        // Die Patternelement Datei kann nicht importiert werden, weil ein Patternelmenent mit der gleichen ID bereits existiert.

        PhxMessageBox.Show(String.Format(TranslationManager.Translation["VmControls_ImportFileMessageBox_ElementAlreadyExists"].ToString(), TranslationManager.GetTextByGID(patternElementData.MetaData.Name)), TranslationManager.Translation["Error"].ToString(),
          MessageBoxButton.OK, MessageBoxImage.Error);
        return null;
      }
      // Localization runs inside a WeakTransactionUnit tagged PatternElementCollection_Add, which
      // is disposed once the result has been produced.
      using (new WeakTransactionUnit(TransactionId.PatternElementCollection_Add))
        return LocalizePatternElement(patternElementData, patternElementCollection);
    }

    /// <summary>
    /// Returns the name unchanged if no element uses it. Otherwise it appends " (n)" with the
    /// smallest free n counting up from 1, so with "A" and "A (1)" both taken, "A" becomes "A (2)".
    /// </summary>
    private static string ValidateNameForPatternElement(string originalName, IPatternElementCollection patternElementCollection)
    {
      // Use the default name if the name is null or empty.
      if (String.IsNullOrEmpty(originalName))
      {
        originalName = TranslationManager.Translation["PatternElementDefaultName"].ToString();

        // The literal name is used when the translation for the default name is also null or
        // empty.
        if (String.IsNullOrEmpty(originalName))
          originalName = "PatternElement";
      }

      int i = 0;
      var patternElementNames = patternElementCollection.PatternElements.Select(itm => itm.MetaData.Name).ToList();
      string newName = originalName;
      // The suffix is always added to the original name, never to the last candidate, so a taken
      // "A (1)" turns into "A (1) (1)". Name comparison is case-sensitive, since List.Contains
      // uses string equality.
      while (patternElementNames.Contains(newName))
      {
        ++i;
        newName = originalName + " (" + i + ")";
      }
      return newName;
    }
  }
}
