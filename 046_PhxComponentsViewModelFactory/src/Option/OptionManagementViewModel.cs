/*
 * Keeps a saved window layout for each file or repository item opened in one of several editor
 * window kinds, and stores these layouts as XML through a layout file manager keyed by option
 * type. A Load call first loads the layout configuration for the matching window type. It then
 * reads that option type's saved entries into a temporary cache and takes the entry whose FileId
 * matches, or builds a new one from the current layout configuration, and keeps it as
 * CurrentOptionViewModel. SaveBeforeClose maps the current window type back to an option type,
 * rereads the saved entries, puts the current option first, trims the list and writes it back. The
 * cache is cleared at the end of every load and save, so only CurrentOptionViewModel carries state
 * between calls, and a load must come before any save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option
{
  public class OptionManagementViewModel : RepositoryBindingBase, IOptionManagementViewModel
  {
    /// <summary>
    /// Root element names for the saved XML, one per option type; the file and repository variants
    /// of an element kind get different roots, so SaveOptionCache writes them as separate
    /// documents.
    /// </summary>
    private const string PatternFilesElementName = "PatternFilesOption";
    private const string McJacquardFilesElementName = "McJacquardFilesOption";
    private const string KwPatternFilesElementName = "KwPatternFilesOption";
    private const string DesignPatternFilesElementName = "DesignPatternFilesOption";
    private const string KnittingElementFilesElementName = "KnittingElementFilesOption";
    private const string KnittingElementRepositoryElementName = "KnittingElementRepositoryOption";
    private const string PatternElementFilesElementName = "PatternElementFilesOption";
    private const string PatternElementRepositoryElementName = "PatternElementRepositoryOption";
    private const string ColorArrangeElementFilesElementName = "ColorArrangeElementFilesOption";
    private const string ColorArrangeElementRepositoryElementName = "ColorArrangeElementRepositoryOption";
    private const string KnittingArrangeElementFilesElementName = "KnittingArrangeElementFilesOption";
    private const string KnittingArrangeElementRepositoryElementName = "KnittingArrangeElementRepositoryOption";
    private const string LineShapeElementName = "LineShapeFilesOption";
    private const string GradingShapeElementName = "GradingShapeFilesOption";
    /// <summary>
    /// Name of the child element that wraps each saved file option under the root.
    /// </summary>
    private const string FileElementName = "FileOption";
    private const string LineShapeKwElementName = "LineShapeKwFilesOption";

    /// <summary>
    /// Upper bound on saved options per option type; SaveOptionCache drops entries past this index
    /// after putting the current option at the front, so the least recently saved ones go first.
    /// </summary>
    private const int FileOptionCacheSize = 30;
    /// <summary>
    /// Working list that LoadOptionCache replaces and that LoadOption and SaveOptionCache clear
    /// when they finish, so it is empty between calls.
    /// </summary>
    private List<FileOptionBaseViewModel> fileOptionCache = new();

    /// <summary>
    /// Creates the layout, default view and general option models once; the getter-only properties
    /// below keep these instances for the object's lifetime.
    /// </summary>
    public OptionManagementViewModel()
    {
      LayoutOptionViewModel = new Layout.LayoutOptionViewModel();
      DefaultViewSettingsViewModel = new DefaultViewSettingsViewModel();
      GeneralOptionViewModel = new GeneralOptionViewModel();
    }

    /// <summary>
    /// Null until the first LoadOption call. SaveLayoutConfiguration and SaveBeforeClose
    /// dereference it without a check, so they need a prior load.
    /// </summary>
    private FileOptionBaseViewModel CurrentOptionViewModel { get; set; }

    public IDefaultViewSettingsViewModel DefaultViewSettingsViewModel { get; }

    /// <summary>
    /// This cast cannot fail, because the constructor always assigns the concrete
    /// DefaultViewSettingsViewModel.
    /// </summary>
    public DefaultViewSettingsViewModel DefaultViewSettingsViewModelInternal =>
      (DefaultViewSettingsViewModel)DefaultViewSettingsViewModel;

    public IGeneralOptionViewModel GeneralOptionViewModel { get; }

    public ILayoutConfigurationViewModel LayoutConfigurationViewModel =>
      LayoutOptionViewModel.ConfigurationViewModel;

    private LayoutOptionViewModel LayoutOptionViewModel { get; }

    /// <summary>
    /// Each public loader passes its own option type to LoadOption and casts the result with "as".
    /// A created or cached option of another class therefore yields null rather than an exception.
    /// </summary>
    public IGradingShapeOptionViewModel LoadGradingShapeOptionViewModel(PatternProjectDataViewModel parentViewModel,
      Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.GradingShape, fileId) as IGradingShapeOptionViewModel;
    }

    public PatternOptionViewModel LoadPatternFileOption(PatternProjectDataViewModel parentViewModel, Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.Pattern, fileId) as PatternOptionViewModel;
    }

    public KwPatternOptionViewModel LoadKwPatternFileOption(PatternProjectDataViewModel parentViewModel, Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.KwPattern, fileId) as KwPatternOptionViewModel;
    }

    public McJacquardOptionViewModel LoadMcJacquardFileOption(PatternProjectDataViewModel parentViewModel, Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.McJacquard, fileId) as McJacquardOptionViewModel;
    }

    public DesignPatternOptionViewModel LoadDesignPatternFileOption(PatternProjectDataViewModel parentViewModel,
      Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.DesignPattern, fileId) as DesignPatternOptionViewModel;
    }



    /// <summary>
    /// The knitting element type is passed on to LoadOption, which sets it only on an option it
    /// creates new. An option found in the saved entries keeps whatever its Load produced.
    /// </summary>
    public IKnittingElementOptionViewModel LoadKnittingElementFileOption(PatternProjectDataViewModel parentViewModel,
      Guid fileId, KnittingElementTypes knittingElementType)
    {
      return LoadOption(parentViewModel, OptionType.KnittingElement, fileId, knittingElementType) as
        IKnittingElementOptionViewModel;
    }

    /// <summary>
    /// The repository guid serves as the FileId key, matched the same way as a file id. Repository
    /// entries are read and written under the repository option type, apart from the entries for
    /// files.
    /// </summary>
    public IKnittingElementOptionViewModel
      LoadKnittingElementRepositoryOption(PatternProjectDataViewModel parentViewModel,
        Guid repositoryGuid, KnittingElementTypes knittingElementType)
    {
      return LoadOption(parentViewModel, OptionType.KnittingElementRepository, repositoryGuid, knittingElementType) as
        IKnittingElementOptionViewModel;
    }

    public IPatternElementOptionViewModel LoadPatternElementFileOption(PatternProjectDataViewModel parentViewModel,
      Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.PatternElement, fileId) as IPatternElementOptionViewModel;
    }

    public IPatternElementOptionViewModel LoadPatternElementRepositoryOption(PatternProjectDataViewModel parentViewModel,
      Guid repositoryGuid)
    {
      return LoadOption(parentViewModel, OptionType.PatternElementRepository, repositoryGuid) as
        IPatternElementOptionViewModel;
    }

    public IColorArrangeElementOptionViewModel
      LoadColorArrangementFileOption(PatternProjectDataViewModel parentViewModel,
        Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.ColorArrangeElement, fileId) as
        IColorArrangeElementOptionViewModel;
    }

    public IColorArrangeElementOptionViewModel
      LoadColorArrangementRepositoryOption(PatternProjectDataViewModel parentViewModel,
        Guid repositoryGuid)
    {
      return LoadOption(parentViewModel, OptionType.ColorArrangeElementRepository, repositoryGuid) as
        IColorArrangeElementOptionViewModel;
    }

    public IKnittingArrangeElementOptionViewModel
      LoadKnittingArrangementFileOption(PatternProjectDataViewModel parentViewModel,
        Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.KnittingArrangeElement, fileId) as
        IKnittingArrangeElementOptionViewModel;
    }

    public IKnittingArrangeElementOptionViewModel
      LoadKnittingArrangementRepositoryOption(PatternProjectDataViewModel parentViewModel,
        Guid repositoryGuid)
    {
      return LoadOption(parentViewModel, OptionType.KnittingArrangeElementRepository, repositoryGuid) as
        IKnittingArrangeElementOptionViewModel;
    }

    public ILineShapeOptionViewModel LoadLineShapeOptionViewModel(PatternProjectDataViewModel parentViewModel,
      Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.LineShape, fileId) as ILineShapeOptionViewModel;
    }

    public ILineShapeKwOptionViewModel LoadLineShapeKwOptionViewModel(PatternProjectDataViewModel parentViewModel,
      Guid fileId)
    {
      return LoadOption(parentViewModel, OptionType.LineShapeKw, fileId) as ILineShapeKwOptionViewModel;
    }

    /// <summary>
    /// Saves the layout configuration of the window type held by the current option, without
    /// touching the per-file entries.
    /// </summary>
    public void SaveLayoutConfiguration()
    {
      LayoutOptionViewModel.SaveConfiguration(CurrentOptionViewModel.MainWindowType);
    }

    /// <summary>
    /// Stores the given window state string on the current option, saves the layout configuration,
    /// then picks the option type under which SaveOptionCache writes the per-file entries. For the
    /// four element kinds the flag chooses the repository variant. For example, a KnittingElement
    /// window with isRepositoryItem true is saved as KnittingElementRepository, under the
    /// KnittingElementRepositoryOption root.
    /// </summary>
    public void SaveBeforeClose(string positionSizeAndWindowsState, bool isRepositoryItem)
    {
      CurrentOptionViewModel.MainWindowPositionSizeAndWindowsState = positionSizeAndWindowsState;
      LayoutOptionViewModel.SaveConfiguration(CurrentOptionViewModel.MainWindowType);
      // Pattern is the fallback for any window type the switch below does not list.
      var optionType = OptionType.Pattern;
      switch (CurrentOptionViewModel.MainWindowType)
      {
        case MainWindowType.Pattern:
          optionType = OptionType.Pattern;
          break;
        case MainWindowType.KwPattern:
          optionType = OptionType.KwPattern;
          break;
        case MainWindowType.DesignPattern:
          optionType = OptionType.DesignPattern;
          break;
        case MainWindowType.McJacquard:
          optionType = OptionType.McJacquard;
          break;

        case MainWindowType.KnittingElement:
          optionType = isRepositoryItem ? OptionType.KnittingElementRepository : OptionType.KnittingElement;
          break;
        case MainWindowType.ColorArrangeElement:
          optionType = isRepositoryItem ? OptionType.ColorArrangeElementRepository : OptionType.ColorArrangeElement;
          break;
        case MainWindowType.KnittingArrangeElement:
          optionType = isRepositoryItem ? OptionType.KnittingArrangeElementRepository : OptionType.KnittingArrangeElement;
          break;
        case MainWindowType.PatternElement:
          optionType = isRepositoryItem ? OptionType.PatternElementRepository : OptionType.PatternElement;
          break;
        case MainWindowType.LineShape:
          optionType = OptionType.LineShape;
          break;
        case MainWindowType.LineShapeKw:
          optionType = OptionType.LineShapeKw;
          break;
        case MainWindowType.GradingShape:
          optionType = OptionType.GradingShape;
          break;
      }

      SaveOptionCache(optionType);
    }



    /// <summary>
    /// Every type-specific LoadDefault helper only calls LoadDefaultLayoutOption. The DesignPattern
    /// branch in LoadOption calls LoadDefaultLayoutOption directly.
    /// </summary>
    private void LoadDefaultGradingShapeOption(
      GradingShapeOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    private void LoadDefaultKnittingElementOption(
      KnittingElementOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    /// <summary>
    /// Takes the layout, view configuration and window state from the configuration currently
    /// loaded in the layout option model. LoadOption loads that configuration for the right window
    /// type before it calls here. IsLayoutDefault marks the option as seeded from this
    /// configuration and not read from a saved entry.
    /// </summary>
    private void LoadDefaultLayoutOption(FileOptionBaseViewModel optionViewModel)
    {
      optionViewModel.LayoutConfiguration = LayoutOptionViewModel.ConfigurationViewModel.CurrentConfigurationViewModel.Layout;
      optionViewModel.ViewConfiguration = LayoutOptionViewModel.ConfigurationViewModel.CurrentConfigurationViewModel.ViewConfiguration;
      optionViewModel.MainWindowPositionSizeAndWindowsState = LayoutOptionViewModel.ConfigurationViewModel.CurrentConfigurationViewModel.MainWindowPositionSizeAndWindowsState;
      optionViewModel.IsLayoutDefault = true;
    }

    private void LoadDefaultLineShapeOption(
      LineShapeOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    private void LoadDefaultKwLineShapeOption(
      LineShapeKwOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    private void LoadDefaultPatternElementOption(PatternElementOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    private void LoadDefaultColorArrangeElementOption(ColorArrangeElementOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    private void LoadDefaultKnittingArrangeElementOption(KnittingArrangeElementOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    private void LoadDefaultPatternOption(PatternOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    private void LoadDefaultKwPatternOption(
      KwPatternOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    private void LoadDefaultMcJacquardOption(
      McJacquardOptionViewModel optionViewModel)
    {
      LoadDefaultLayoutOption(optionViewModel);
    }

    /// <summary>
    /// Returns the option for one file or repository item and makes it current. A saved entry with
    /// the same id is reused, and otherwise a new option with the default layout is built.
    /// knittingElementType defaults to the enum's default value and matters only for the knitting
    /// element types.
    /// </summary>
    private FileOptionBaseViewModel LoadOption(PatternProjectDataViewModel patternProjectDataViewModel,
      OptionType optionType, Guid id, KnittingElementTypes knittingElementType = default)
    {
      // The configuration has to be loaded before the default layout is applied, because
      // LoadDefaultLayoutOption reads CurrentConfigurationViewModel. File and repository variants
      // share one window type, so they share one configuration.
      switch (optionType)
      {
        case OptionType.Pattern:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.Pattern);
          break;
        case OptionType.KwPattern:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.KwPattern);
          break;
        case OptionType.McJacquard:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.McJacquard);
          break;
        case OptionType.DesignPattern:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.DesignPattern);
          break;
        case OptionType.KnittingElement:
        case OptionType.KnittingElementRepository:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.KnittingElement);
          break;
        case OptionType.PatternElement:
        case OptionType.PatternElementRepository:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.PatternElement);
          break;
        case OptionType.ColorArrangeElement:
        case OptionType.ColorArrangeElementRepository:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.ColorArrangeElement);
          break;
        case OptionType.KnittingArrangeElement:
        case OptionType.KnittingArrangeElementRepository:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.KnittingArrangeElement);
          break;
        case OptionType.LineShape:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.LineShape);
          break;
        case OptionType.LineShapeKw:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.LineShapeKw);
          break;
        case OptionType.GradingShape:
          LayoutOptionViewModel.LoadConfiguration(MainWindowType.GradingShape);
          break;

      }

      // Fills the cache with the saved entries for this exact option type, so a repository id is
      // looked up only among repository entries.
      LoadOptionCache(optionType);
      // SaveOptionCache writes the most recent option first. If an id were still stored more than
      // once, FirstOrDefault would pick the newest copy.
      var fileOptionViewModel = fileOptionCache.FirstOrDefault(itm => itm.FileId == id);
      if (fileOptionViewModel != null)
      {
        CurrentOptionViewModel = fileOptionViewModel;
        // Saved entries are built with parameterless constructors in LoadOptionCache, so the
        // parent and this manager must be attached before the option is used.
        CurrentOptionViewModel.ParentViewModel = patternProjectDataViewModel;
        CurrentOptionViewModel.OptionManagementViewModel = this;
      }
      else
      {
        // No saved entry for this id: build an option of the matching class, tag it with the id
        // and seed its layout from the configuration loaded above.
        switch (optionType)
        {
          case OptionType.Pattern:
            {
              var option = new PatternOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultPatternOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.KwPattern:
            {
              var option = new KwPatternOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultKwPatternOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.McJacquard:
            {
              var option = new McJacquardOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultMcJacquardOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.DesignPattern:
            {
              var option = new DesignPatternOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultLayoutOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.KnittingElement:
          case OptionType.KnittingElementRepository:
            {
              var option = new KnittingElementOptionViewModel(patternProjectDataViewModel, this) { FileId = id, KnittingElementType = knittingElementType };
              LoadDefaultKnittingElementOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.PatternElement:
          case OptionType.PatternElementRepository:
            {
              var option = new PatternElementOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultPatternElementOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.ColorArrangeElement:
          case OptionType.ColorArrangeElementRepository:
            {
              var option = new ColorArrangeElementOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultColorArrangeElementOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.KnittingArrangeElement:
          case OptionType.KnittingArrangeElementRepository:
            {
              var option = new KnittingArrangeElementOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultKnittingArrangeElementOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.LineShape:
            {
              var option = new LineShapeOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultLineShapeOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.LineShapeKw:
            {
              var option = new LineShapeKwOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultKwLineShapeOption(option);
              CurrentOptionViewModel = option;
              break;
            }

          case OptionType.GradingShape:
            {
              var option = new GradingShapeOptionViewModel(patternProjectDataViewModel, this) { FileId = id };
              LoadDefaultGradingShapeOption(option);
              CurrentOptionViewModel = option;
              break;
            }
        }
      }

      // The cache is cleared here. The returned option stays reachable only through
      // CurrentOptionViewModel, which SaveBeforeClose later writes back.
      fileOptionCache.Clear();
      return CurrentOptionViewModel;
    }

    /// <summary>
    /// Parses the saved document for one option type into fresh option models, one per child of the
    /// root. A child whose Load returns false is left out, so entries that fail to parse are
    /// dropped from the next save.
    /// </summary>
    private void LoadOptionCache(OptionType optionType)
    {
      var fileOptionViewModelList = new List<FileOptionBaseViewModel>();
      var doc = Layout.LoadSaveHelper.LayoutFileManager.LoadLayoutFile(optionType);
      // With no document or no root the method returns without assigning, so the cache keeps its
      // earlier contents, which are empty after the previous clear.
      if (doc?.Root == null)
      {
        return;
      }
      foreach (var element in doc.Root.Elements())
      {
        switch (optionType)
        {
          case OptionType.Pattern:
            var patternViewModel = new PatternOptionViewModel();
            if (patternViewModel.Load(element))
            {
              fileOptionViewModelList.Add(patternViewModel);
            }
            break;

          case OptionType.KwPattern:
            var kwPatternViewModel = new KwPatternOptionViewModel();
            if (kwPatternViewModel.Load(element))
            {
              fileOptionViewModelList.Add(kwPatternViewModel);
            }
            break;

          case OptionType.McJacquard:
            var mcJacquardViewModel = new McJacquardOptionViewModel();
            if (mcJacquardViewModel.Load(element))
            {
              fileOptionViewModelList.Add(mcJacquardViewModel);
            }
            break;

          case OptionType.DesignPattern:
            var designPatternViewModel = new DesignPatternOptionViewModel();
            if (designPatternViewModel.Load(element))
            {
              fileOptionViewModelList.Add(designPatternViewModel);
            }
            break;

          // File and repository variants are read into the same model class; only the option type,
          // and so the document read, differs.
          case OptionType.KnittingElement:
          case OptionType.KnittingElementRepository:
            var knittingElementFileViewModel = new KnittingElementOptionViewModel();
            if (knittingElementFileViewModel.Load(element))
            {
              fileOptionViewModelList.Add(knittingElementFileViewModel);
            }

            break;

          case OptionType.PatternElement:
          case OptionType.PatternElementRepository:
            var patternElementFileViewModel = new PatternElementOptionViewModel();
            if (patternElementFileViewModel.Load(element))
            {
              fileOptionViewModelList.Add(patternElementFileViewModel);
            }

            break;

          case OptionType.ColorArrangeElement:
          case OptionType.ColorArrangeElementRepository:
            var colorArrangeElementFileViewModel = new ColorArrangeElementOptionViewModel();
            if (colorArrangeElementFileViewModel.Load(element))
            {
              fileOptionViewModelList.Add(colorArrangeElementFileViewModel);
            }

            break;

          case OptionType.KnittingArrangeElement:
          case OptionType.KnittingArrangeElementRepository:
            var knittingArrangeElementFileViewModel = new KnittingArrangeElementOptionViewModel();
            if (knittingArrangeElementFileViewModel.Load(element))
            {
              fileOptionViewModelList.Add(knittingArrangeElementFileViewModel);
            }

            break;

          case OptionType.LineShape:
            var lineShapeOptionViewModel = new LineShapeOptionViewModel();
            if (lineShapeOptionViewModel.Load(element))
            {
              fileOptionViewModelList.Add(lineShapeOptionViewModel);
            }

            break;

          case OptionType.LineShapeKw:
            var lineShapeKwOptionViewModel = new LineShapeKwOptionViewModel();
            if (lineShapeKwOptionViewModel.Load(element))
            {
              fileOptionViewModelList.Add(lineShapeKwOptionViewModel);
            }

            break;

          case OptionType.GradingShape:
            var gradingShapeOptionViewModel = new GradingShapeOptionViewModel();
            if (gradingShapeOptionViewModel.Load(element))
            {
              fileOptionViewModelList.Add(gradingShapeOptionViewModel);
            }

            break;
        }
      }
      // The whole cache is replaced with the parsed list.
      fileOptionCache = fileOptionViewModelList;
    }

    /// <summary>
    /// Merges the current option into the saved entries for one option type and writes them back.
    /// It must reread first, because the cache is empty between calls and a write without the other
    /// files' entries would drop them.
    /// </summary>
    private void SaveOptionCache(OptionType optionType)
    {
      LoadOptionCache(optionType);
      // RemoveOldViewOption is applied to the current option before it is stored.
      CurrentOptionViewModel.RemoveOldViewOption();
      // Inserting at index 0 keeps the list ordered newest first, which the trim below depends on.
      fileOptionCache.Insert(0, CurrentOptionViewModel);
      // With 30 entries already saved, the insert makes 31 and index 30, the oldest, is removed.
      // The trim runs before duplicates are removed, so the written list can end up with fewer
      // than 30 entries.
      while (fileOptionCache.Count > FileOptionCacheSize)
      {
        fileOptionCache.RemoveAt(FileOptionCacheSize);
      }

      // docElement stays null for an option type the switch does not list. In that case nothing is
      // written, but the cache is still cleared.
      XElement docElement = null;
      switch (optionType)
      {
        case OptionType.Pattern:
          docElement = new XElement(PatternFilesElementName);
          break;
        case OptionType.KwPattern:
          docElement = new XElement(KwPatternFilesElementName);
          break;
        case OptionType.DesignPattern:
          docElement = new XElement(DesignPatternFilesElementName);
          break;
        case OptionType.McJacquard:
          docElement = new XElement(McJacquardFilesElementName);
          break;
        case OptionType.KnittingElement:
          docElement = new XElement(KnittingElementFilesElementName);
          break;
        case OptionType.KnittingElementRepository:
          docElement = new XElement(KnittingElementRepositoryElementName);
          break;
        case OptionType.PatternElement:
          docElement = new XElement(PatternElementFilesElementName);
          break;
        case OptionType.PatternElementRepository:
          docElement = new XElement(PatternElementRepositoryElementName);
          break;
        case OptionType.ColorArrangeElement:
          docElement = new XElement(ColorArrangeElementFilesElementName);
          break;
        case OptionType.ColorArrangeElementRepository:
          docElement = new XElement(ColorArrangeElementRepositoryElementName);
          break;
        case OptionType.KnittingArrangeElement:
          docElement = new XElement(KnittingArrangeElementFilesElementName);
          break;
        case OptionType.KnittingArrangeElementRepository:
          docElement = new XElement(KnittingArrangeElementRepositoryElementName);
          break;
        case OptionType.LineShape:
          docElement = new XElement(LineShapeElementName);
          break;
        case OptionType.LineShapeKw:
          docElement = new XElement(LineShapeKwElementName);
          break;
        case OptionType.GradingShape:
          docElement = new XElement(GradingShapeElementName);
          break;
      }

      if (docElement != null)
      {
        // If the current file was already saved, for example at index 4, it now sits at index 0
        // and at index 5. Each repeated FileId has its last, older copy removed, so the fresh copy
        // at the front is kept.
        var removeViewModels = fileOptionCache.GroupBy(itm => itm.FileId).Where(itm => itm.Count() > 1);
        foreach (var viewModels in removeViewModels)
        {
          fileOptionCache.Remove(viewModels.Last());
        }
        foreach (var viewModel in fileOptionCache)
        {
          // Each option writes itself into a new FileOption element. The list order, newest first,
          // becomes the document order that LoadOptionCache reads back.
          docElement.Add(viewModel.Save(new XElement(FileElementName)));
        }

        var doc = new XDocument();
        doc.Add(docElement);
        // The rebuilt document replaces the saved layout file for this option type through the
        // layout file manager.
        Layout.LoadSaveHelper.LayoutFileManager.SaveLayoutFile(optionType, doc);
      }
      // Cleared so no option models stay referenced between calls; CurrentOptionViewModel is
      // untouched.
      fileOptionCache.Clear();
    }

    /// <summary>
    /// There is nothing to release; the options are written back only through SaveBeforeClose.
    /// </summary>
    public override void Cleanup()
    {
    }

    /// <summary>
    /// Passes the language change on to the symbol view tooltip option. The outer cast holds
    /// because the constructor assigns the concrete GeneralOptionViewModel.
    /// </summary>
    public override void ChangeLanguage()
    {
      ((SymbolViewToolTipOptionViewModel)((GeneralOptionViewModel)GeneralOptionViewModel)
        .SymbolViewToolTipOptionViewModel).ChangeLanguage();
    }
  }
}
