/*
 * Couples a breadcrumb folder view and a combo box of knitting actions into one selector and keeps
 * the shown folder and the selected key-or-id in step. Most settings are only forwarded to the
 * helper owned by the combo box view model; the type filters and root also go to the breadcrumb.
 * Changes run both ways: setting KeyOrId moves the breadcrumb to the matching folder and then
 * writes the helper, while a folder picked in the breadcrumb resets the helper's selection and may
 * open the drop-down. Three private flags stop these paths from feeding back into each other.
 * Cleanup detaches both child event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Compatibility;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Breadcrumb;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.DragDrop;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector;

public class KnittingActionSelectorViewModel : ViewModelBase, IDropKnittingActionHandler
{
    /// <summary>
    /// While set, OnSelectionChanged raises nothing. UpdateBreadcrumb sets it for the duration of a
    /// programmatic breadcrumb move.
    /// </summary>
    private bool                                           blockSelectionChanged;
    /// <summary>
    /// While set, OnSelectedFolderChanged returns at once. SetFolderId and DropElements set it, and
    /// the module branches of UpdateBreadcrumb and OnSelectionChanged clear it.
    /// </summary>
    private bool                                           blockFolderSelectionChanged;
    /// <summary>
    /// Suppresses one drop-down opening in OnSelectedFolderChanged. That handler clears it, and so
    /// do the callers that set it once their update is done.
    /// </summary>
    private bool                                           doNotOpenComboBox;
    private bool                                           isBreadcrumbVisible = true;
    /// <summary>
    /// Both children are built over the same project data, and their change events are wired here;
    /// Cleanup removes exactly these two subscriptions.
    /// </summary>
    public  KnittingActionSelectorViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        PatternProjectDataViewModel = patternProjectDataViewModel;
        OpenKeExplorerCommand       = new ActionCommand(OnOpenKeExplorerCommandExecute);

        KnittingActionBreadcrumbViewModel               = new KnittingActionBreadcrumbViewModel(PatternProjectDataViewModel);
        KnittingActionBreadcrumbViewModel.SelectedFolderChanged += OnSelectedFolderChanged;

        KnittingActionComboBoxViewModel                 = new KnittingActionComboBoxViewModel(PatternProjectDataViewModel);
        KnittingActionComboBoxViewModel.SelectedKnittingElementChanged += OnSelectedKeChanged;
    }
    #region Helper Forwards

    /// <summary>
    /// The properties in this region only read and write the setting of the same name on the combo
    /// box helper; the breadcrumb never receives them.
    /// </summary>
    public bool                                       ShowEmptyEntry
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowEmptyEntry;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowEmptyEntry = value;
    }

    public bool                                       CanLocalizeElements
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.CanLocalizeElements;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.CanLocalizeElements = value;
    }
    
    public bool                                       ShowOnlyLocalKnittingElements
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowOnlyLocalKnittingElements;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowOnlyLocalKnittingElements = value;
    }

    public string                                     EmptyEntryTextResource
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.EmptyEntryTextResource;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.EmptyEntryTextResource = value;
    }

    public bool                                       ShowPatternElements
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowPatternElements;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowPatternElements = value;
    }

    public bool                                       ShowColorArrangements
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowColorArrangements;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowColorArrangements = value;
    }
    #endregion
    public IPatternProjectDataViewModel               PatternProjectDataViewModel  { get; }
    /// <summary>
    /// When true, a local module is shown in its ordinary folder rather than the local module
    /// folder. The flag is also passed to the helper each time KeyOrId is set.
    /// </summary>
    public bool                                       IsPatternElementSelectedInitially
    {
        get;
        set;
    }

    /// <summary>
    /// Passed to the helper together with the key-or-id in the KeyOrId setter.
    /// </summary>
    public bool                                       IsColorArrangementSelectedInitially
    {
        get;
        set;
    }

    /// <summary>
    /// When true, OnSelectionChanged raises SelectionChanged but does not move the breadcrumb to
    /// the selected module's folder.
    /// </summary>
    public bool                                       IsUsedInSearchAndReplace
    {
        get;
        set;
    }

    /// <summary>
    /// The setter writes the same list to the helper and the breadcrumb, so the item list and the
    /// folder tree filter alike; the getter reads only the helper's copy.
    /// </summary>
    public IList<Data.PatternData.KnittingElements.ModuleSubTypes> AllowedKnittingElementSubTypes
    {
        get =>KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.AllowedKnittingElementSubTypes;
        set
        {
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.AllowedKnittingElementSubTypes = value;
            KnittingActionBreadcrumbViewModel.AllowedKnittingElementSubTypes = value;
        }
    }

    /// <summary>
    /// Like the sub-type list, the value is stored in both children, and the getter reads only the
    /// helper's copy.
    /// </summary>
    public IList<Data.PatternData.KnittingElements.ModuleTypes> AllowedKnittingElementTypes
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.AllowedKnittingElementTypes;
        set
        {
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.AllowedKnittingElementTypes = value;
            KnittingActionBreadcrumbViewModel.AllowedKnittingElementTypes = value;
        }
    }

    /// <summary>
    /// Takes the segment after the last '/' of CurrentFolderPath and parses it as a Guid. The path
    /// must therefore end in a Guid segment; a trailing '/' leaves an empty last segment, which the
    /// Guid constructor rejects.
    /// </summary>
    public Guid                                       CurrentFolderId
    {
        get
        {
            return new Guid((from folder in CurrentFolderPath.Split('/') select folder).Last());
        }
    }


    public string                                     CurrentFolderPath
    {
        get => KnittingActionBreadcrumbViewModel.CurrentFolderPath;
        set => KnittingActionBreadcrumbViewModel.CurrentFolderPath = value;
    }
    
    /// <summary>
    /// Returns the 64x64 thumbnail of the selected knitting element, pattern element or color
    /// arrangement entry. No selection, any other type, or a type whose object is not the matching
    /// class gives null.
    /// </summary>
    public byte[]                                     CurrentThumbnail
    {
        get
        {
            if (KnittingActionComboBoxViewModel != null &&
                SelectedKnittingActionItemViewModel != null)
            {
                switch (SelectedKnittingActionItemViewModel.Type)
                {
                    case KnittingActionSelectionItemType.KnittingElement:
                        if (SelectedKnittingActionItemViewModel is KnittingElementSelectionItemViewModel knittingElementSelectionItemViewModel)
                        {
                            return knittingElementSelectionItemViewModel.ModuleViewModelBase.ThumbnailViewModel.ThumbnailStream64X64;
                        }
                        break;
                    case KnittingActionSelectionItemType.PatternElement:
                        if (SelectedKnittingActionItemViewModel is PatternElementSelectionItemViewModel patternElementSelectionItemViewModel)
                        {
                            return patternElementSelectionItemViewModel.PatternElementViewModelBase.ThumbnailViewModel.ThumbnailStream64X64;
                        }
                        break;
                    case KnittingActionSelectionItemType.ColorArrangement:
                        if (SelectedKnittingActionItemViewModel is ColorArrangementSelectionItemViewModel colorArrangementSelectionItemViewModel)
                        {
                            return colorArrangementSelectionItemViewModel.ColorArrangementViewModelBase.ThumbnailViewModel.ThumbnailStream64X64;
                        }
                        break;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Only needle action entries carry an indicator icon. Every other case returns an empty string
    /// rather than null.
    /// </summary>
    public string                                     CurrentIndicatorIconResource
    {
        get
        {
            if (KnittingActionComboBoxViewModel       != null &&
                SelectedKnittingActionItemViewModel   != null &&
                SelectedKnittingActionItemViewModel.Type == KnittingActionSelectionItemType.NeedleAction)
            {
                if (SelectedKnittingActionItemViewModel is NeedleActionSelectionItemViewModel needleActionSelectionItemViewModel)
                {
                    return needleActionSelectionItemViewModel.NeedleActionRepositoryViewModel.IndicatorIconResource;
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// The setter updates the helper first and then asks the breadcrumb to display the folder. It
    /// is private, so outside callers go through SetFolderId and its flags.
    /// </summary>
    public Guid                                       FolderId
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId;
        private set
        {
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = value;
            KnittingActionBreadcrumbViewModel.DisplayFolder(value);
        }
    }

    /// <summary>
    /// With initial false, both the drop-down opening and breadcrumb folder events are suppressed
    /// while the folder is set. doNotOpenComboBox is always cleared afterwards, but
    /// blockFolderSelectionChanged stays set unless unblockFolderSelectionAfterUpdate is true. For
    /// example, SetFolderId(id, false) leaves folder events ignored after it returns, while
    /// SetFolderId(id, false, true) blocks them only during the update.
    /// </summary>
    public void SetFolderId(Guid folderId, bool initial = true, bool unblockFolderSelectionAfterUpdate = false)
    {
        if (!initial)
        {
            doNotOpenComboBox = true;
        }

        if (!initial)
        {
            blockFolderSelectionChanged = true;
        }

        // The flags set above are in place for any SelectedFolderChanged raised while the
        // breadcrumb displays the folder.
        FolderId = folderId;
        
        
        doNotOpenComboBox = false;

        if (unblockFolderSelectionAfterUpdate)
        {
            blockFolderSelectionChanged = false;
        }
    }

    public bool                                       IsAutomaticAllowed
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.IsAutomaticAllowed;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.IsAutomaticAllowed = value;
    }

    public bool                                       ShowLocalElements
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowLocalElements;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowLocalElements = value;
    }

    /// <summary>
    /// The setter raises change notification, so a bound breadcrumb shows or hides at once.
    /// </summary>
    public bool                                       IsBreadcrumbVisible
    {
        get => isBreadcrumbVisible;
        set
        {
            isBreadcrumbVisible = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// True only when a key-or-id exists and holds an id rather than a key. Null gives false.
    /// </summary>
    public bool                                       IsKnittingElementFromDataBase
    {
        get
        {
            var keyOrId = KeyOrId;
            if (keyOrId.HasValue)
            {
                return keyOrId.Value.IsId;
            }

            return false;
        }
    }

    /// <summary>
    /// Moves the breadcrumb to match a key-or-id. An id is displayed as a folder directly. A key is
    /// looked up in the repository, and if it resolves to a module, the module's folder is shown; a
    /// local module goes to the local module folder unless IsPatternElementSelectedInitially is
    /// true. A key that is not a module, and a null value, leave the breadcrumb alone.
    /// SelectionChanged is muted throughout.
    /// </summary>
    private void UpdateBreadcrumb(Data.PatternData.UnionKeKeyOrId? value)
    {
        blockSelectionChanged = doNotOpenComboBox = true;
        if (value.HasValue)
        {
            if (value.Value.IsId)
            {
                KnittingActionBreadcrumbViewModel.DisplayFolder(value.Value.Id);
            }
            else
            {
                if (PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(value.Value) is IModuleViewModelBase moduleViewModelBase)
                {
                    if (moduleViewModelBase.IsFirmware && !moduleViewModelBase.IsLocalElement)
                    {
                        // Each branch clears blockFolderSelectionChanged before displaying, so a
                        // folder event raised by the display is processed with doNotOpenComboBox
                        // already set. A non-local firmware module ends up in the same folder as
                        // the fallback branch.
                        blockFolderSelectionChanged = false;
                        KnittingActionBreadcrumbViewModel.DisplayFolder(moduleViewModelBase.ModuleData.Id);
                    }
                    else if (moduleViewModelBase.IsLocalElement && !IsPatternElementSelectedInitially)
                    {
                        blockFolderSelectionChanged = false;
                        KnittingActionBreadcrumbViewModel.DisplayLocalModuleFolder(moduleViewModelBase.ModuleData.Id);
                    }
                    else
                    {
                        blockFolderSelectionChanged = false;
                        KnittingActionBreadcrumbViewModel.DisplayFolder(moduleViewModelBase.ModuleData.Id);
                    }
                }
            }
        }
        // Only the selection mute is lifted here. doNotOpenComboBox stays true until the caller or
        // the next processed folder event clears it.
        blockSelectionChanged = false;
    }

    /// <summary>
    /// Reads the helper's key-or-id. Setting a different value moves the breadcrumb first, then
    /// stores the value in the helper with the two initial-selection flags, re-allows opening the
    /// drop-down and notifies the selection, thumbnail and icon bindings. An equal value does
    /// nothing.
    /// </summary>
    public Data.PatternData.UnionKeKeyOrId?           KeyOrId
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId;
        set
        {
            var oldValue = KeyOrId;
            if (oldValue != value)
            {
                // Because the breadcrumb moves before the helper is written, any key-or-id that
                // OnSelectedFolderChanged stores during this move is overwritten by the value
                // stored next.
                UpdateBreadcrumb(value);
                
                KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(value, IsPatternElementSelectedInitially, IsColorArrangementSelectedInitially);
                doNotOpenComboBox = false;
                OnPropertyChanged(() => SelectedKnittingActionItemViewModel);
                OnPropertyChanged(() => CurrentThumbnail);
                OnPropertyChanged(()=> CurrentIndicatorIconResource);
            }
        }
    }

    /// <summary>
    /// The breadcrumb has a public setter; Cleanup checks it for null before detaching.
    /// </summary>
    public KnittingActionBreadcrumbViewModel          KnittingActionBreadcrumbViewModel    { get; set; }
    public KnittingActionComboBoxViewModel            KnittingActionComboBoxViewModel      { get; }
    /// <summary>
    /// Used by LoadFolder as the folder to fall back to when the current key-or-id is empty.
    /// </summary>
    public Guid                                       LastDataBaseFolder
    {
        get => KnittingActionBreadcrumbViewModel.LastDataBaseFolder;
        set => KnittingActionBreadcrumbViewModel.LastDataBaseFolder = value;
    }

    public ActionCommand                              OpenKeExplorerCommand                { get; }

    /// <summary>
    /// Null while the helper has no selected action. The CurrentThumbnail and
    /// CurrentIndicatorIconResource getters test for that.
    /// </summary>
    [CanBeNull]
    public KnittingActionSelectionItemViewModel       SelectedKnittingActionItemViewModel
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SelectedKnittingAction;
    }

    /// <summary>
    /// Carries the helper's key-or-id at the time of raising, which may be null; it is not raised
    /// while blockSelectionChanged is set.
    /// </summary>
    public event EventHandler<Data.PatternData.UnionKeKeyOrId?> SelectionChanged;
    
    /// <summary>
    /// The setter gives the breadcrumb and the helper's change-directory entry the same root value.
    /// </summary>
    public Guid                                       VisibleRootId
    {
        get => KnittingActionBreadcrumbViewModel.VisibleRootId;
        set
        {
            KnittingActionBreadcrumbViewModel.VisibleRootId = value;
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ChangeDirectoryVisibleRootId = value;
        }
    }

    public bool                                       SetDefaultVariant
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetDefaultVariant;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetDefaultVariant = value;
    }

    public Data.PatternData.KnittingTechnology        DefaultKnittingTechnology
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKnittingTechnology;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKnittingTechnology = value;
    }

    public Data.PatternData.MirrorKind                DefaultMirrorKind
    {
        get => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultMirrorKind;
        set => KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultMirrorKind = value;
    }

    /// <summary>
    /// Raised at the end of every folder change that OnSelectedFolderChanged processes, and not
    /// when that handler is blocked.
    /// </summary>
    public event EventHandler                         FolderChanged;

    /// <summary>
    /// Detaching the handlers before cleaning the children keeps them from calling back into this
    /// object during or after cleanup.
    /// </summary>
    public override void Cleanup()           
    {
        base.Cleanup();

        if (KnittingActionBreadcrumbViewModel != null)
        {
            KnittingActionBreadcrumbViewModel.SelectedFolderChanged -= OnSelectedFolderChanged;
            KnittingActionBreadcrumbViewModel.Cleanup();
        }

        if (KnittingActionComboBoxViewModel != null)
        {
            KnittingActionComboBoxViewModel.SelectedKnittingElementChanged -= OnSelectedKeChanged;
            KnittingActionComboBoxViewModel.Cleanup();
        }
    }

    /// <summary>
    /// Acts only when a key-or-id exists and is empty: the helper is then pointed at
    /// LastDataBaseFolder as an id, with both initial flags false, and the breadcrumb shows that
    /// folder. A null or non-empty key-or-id leaves everything as is.
    /// </summary>
    public void LoadFolder()                 
    {
        var keyOrId = KeyOrId;
        if (keyOrId.HasValue)
        {
            if (keyOrId.Value.IsEmpty)
            {
                KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(new Data.PatternData.UnionKeKeyOrId(LastDataBaseFolder), false, false);
                KnittingActionBreadcrumbViewModel.DisplayFolder(LastDataBaseFolder);
            }
        }
    }

    /// <summary>
    /// Both children are updated before the base class handles the language change.
    /// </summary>
    public override void OnLanguageChanged() 
    {
        KnittingActionComboBoxViewModel.OnLanguageChanged();
        KnittingActionBreadcrumbViewModel.OnLanguageChanged();
        base.OnLanguageChanged();
    }

    public          void                              OnViewLoaded()                  
    {
        // Raises change notification for every property, so bindings re-read the values that are
        // forwarded to the children.
        OnAllPropertiesChanged();
    }
    /// <summary>
    /// Starts the explorer for the project's kind, then asks it to select the current id when the
    /// key-or-id is a non-empty id; in every other case it selects the helper's current folder.
    /// When InterProcessData is null, only the process start happens.
    /// </summary>
    private void OnOpenKeExplorerCommandExecute()      
    {
        if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue &&
            !KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value.IsEmpty)
        {
            if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value.IsId)
            {
                var id = KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value.IsEmpty
                    ? Guid.Empty : KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value.Id;

                ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
                InterProcessData?.SetSelectionInKnitExplorer(id);
            }
            else
            {
                ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
                InterProcessData?.SetSelectionInKnitExplorer(KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId);
            }
        }
        else
        {
            ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
            InterProcessData?.SetSelectionInKnitExplorer(KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId);
        }
    }
    #region Drag/Drop
    /// <summary>
    /// Lets the combo box handle the drop. On success the breadcrumb is moved to the new
    /// selection's folder with its folder event detached, so the move cannot reset that selection;
    /// then the flags are cleared and the bindings notified. A failed drop changes nothing here.
    /// </summary>
    public bool                                       DropElements(DragEventArgs dragEventArgs)
    {
        var retVal = KnittingActionComboBoxViewModel.DropElements(dragEventArgs);
        if (retVal)
        {
            // UpdateBreadcrumb clears this flag in its module branches, so detaching the handler
            // is what keeps folder events out during the update.
            blockFolderSelectionChanged = true;
            KnittingActionBreadcrumbViewModel.SelectedFolderChanged -= OnSelectedFolderChanged;
            // The finally block reattaches the handler even if the breadcrumb update throws, so
            // later folder picks are still handled.
            try
            {
                UpdateBreadcrumb(KeyOrId);
            }
            finally
            {
                KnittingActionBreadcrumbViewModel.SelectedFolderChanged += OnSelectedFolderChanged;
            }
            blockFolderSelectionChanged = false;
            doNotOpenComboBox = false;
            OnPropertyChanged(() => SelectedKnittingActionItemViewModel);
            OnPropertyChanged(() => CurrentThumbnail);
            OnPropertyChanged(() => CurrentIndicatorIconResource);
        }
        return retVal;
    }

    /// <summary>
    /// These getters return the current settings unchanged; GetSupportDrop asks the combo box view
    /// model.
    /// </summary>
    public IList<Data.PatternData.KnittingElements.ModuleTypes> GetAllowedKnittingElementTypes() => AllowedKnittingElementTypes;

    public bool GetCanLocalizeElements()
    {
        return CanLocalizeElements;
    }

    public bool GetShowColorArrangements()
    {
        return ShowColorArrangements;
    }

    public bool GetShowPatternElements()
    {
        return ShowPatternElements;
    }

    public bool GetSupportDrop()
    {
        return KnittingActionComboBoxViewModel.GetSupportDrop();
    }
    #endregion
    /// <summary>
    /// Handles a folder picked in the breadcrumb unless blockFolderSelectionChanged is set. For a
    /// real folder, the helper's selection is cleared and its folder set, and the first item may
    /// become selected. Without one (a null item or no folder view model), the helper gets a
    /// Guid.Empty id. Either way SelectionChanged may fire, the drop-down may open, FolderChanged
    /// is raised and the bindings are refreshed.
    /// </summary>
    public void                                       OnSelectedFolderChanged(object sender, [CanBeNull] FolderItem folderItem)
    {
        if (blockFolderSelectionChanged)
        {
            return;
        }
        var changeDirectory = true;
        if (folderItem != null &&
            folderItem.FolderViewModel != null)
        {
            changeDirectory = false;
            IKnittingActionFolderViewModel folderViewModel = folderItem.FolderViewModel;
            // The parameterless call clears the selection before the folder changes, so what the
            // helper holds afterwards comes from the new folder.
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId();
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = folderViewModel.Id;
            var firstOrDefault                          = KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KnittingActionItems.FirstOrDefault();
            if (firstOrDefault != null)
            {
                if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
                {
                    // A key survives the folder change. Any other value is replaced by the first
                    // listed item's key-or-id, and a null value leaves nothing selected.
                    if (!KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value.IsKey)
                    {
                        KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(firstOrDefault.KeyOrId, false);
                    }
                }
            }
            OnSelectionChanged();
        }
        // Reached only when folderItem or its FolderViewModel is null; the helper then stores an
        // id of Guid.Empty.
        if (changeDirectory)
        {
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(new Data.PatternData.UnionKeKeyOrId(Guid.Empty));
            OnSelectionChanged();
        }

        // doNotOpenComboBox is consumed here: when set it is only cleared, so it suppresses
        // exactly one opening. The drop-down opens only if the list has items and the current
        // folder holds elements. With an empty list the flag is left as it is.
        if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KnittingActionItems.Any())
        {
            if (!doNotOpenComboBox)
            {
                if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.CurrentFolder.Elements.Any())
                {
                    KnittingActionComboBoxViewModel.IsDropDownOpen = true;
                }
            }
            else
            {
                doNotOpenComboBox = false;
            }
        }

        FolderChanged?.Invoke(this, EventArgs.Empty);

        OnPropertyChanged(()=>SelectedKnittingActionItemViewModel);
        OnPropertyChanged(() => CurrentThumbnail);
        OnPropertyChanged(()=> CurrentIndicatorIconResource);
    }

    /// <summary>
    /// Bindings are refreshed before SelectionChanged is raised, so subscribers reading the
    /// thumbnail or icon see the new selection.
    /// </summary>
    private void OnSelectedKeChanged(object sender, EventArgs e)
    {
        OnPropertyChanged(()=>SelectedKnittingActionItemViewModel);
        OnPropertyChanged(() => CurrentThumbnail);
        OnPropertyChanged(()=> CurrentIndicatorIconResource);
        OnSelectionChanged();
    }

    /// <summary>
    /// Does nothing without subscribers or while blockSelectionChanged is set. Otherwise, outside
    /// search-and-replace use, the breadcrumb follows a module selection to its folder the same way
    /// UpdateBreadcrumb does. Subscribers then receive the helper's key-or-id, possibly null.
    /// </summary>
    private void OnSelectionChanged()
    {
        if (SelectionChanged != null && !blockSelectionChanged)
        {
            var keyOrId = KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId;
            if (keyOrId.HasValue && !IsUsedInSearchAndReplace)
            {
                // Only keys and ids that resolve to a module move the breadcrumb; anything else
                // still raises the event below.
                if (PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(keyOrId.Value) is IModuleViewModelBase moduleViewModelBase)
                {
                    if (moduleViewModelBase.IsFirmware && !moduleViewModelBase.IsLocalElement)
                    {
                        blockFolderSelectionChanged = false;
                        KnittingActionBreadcrumbViewModel.DisplayFolder(moduleViewModelBase.ModuleData.Id);
                    }
                    else if (moduleViewModelBase.IsLocalElement && !IsPatternElementSelectedInitially)
                    {
                        blockFolderSelectionChanged = false;
                        KnittingActionBreadcrumbViewModel.DisplayLocalModuleFolder(moduleViewModelBase.ModuleData.Id);
                    }
                    else
                    {
                        blockFolderSelectionChanged = false;
                        KnittingActionBreadcrumbViewModel.DisplayFolder(moduleViewModelBase.ModuleData.Id);
                    }
                }
            }
            SelectionChanged(this, keyOrId);
        }
    }
}
