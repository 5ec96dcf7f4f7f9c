/*
 * Backs one pattern-element slot of the search-and-replace dialog. The constructor flags make it
 * the search slot, the exchange slot or the replace slot. It keeps a list of selectable pattern
 * elements that starts with a default entry. That entry also holds a temporary element, made by
 * editing a copy, pasting from the clipboard or taking the document selection. Each selection
 * assignment, and each change to one of the six match options, hands the selected element's data
 * and a fresh PatternElementOptions to the parent's search-and-replace business object and then
 * refreshes the validation flag. Editing opens a floating raster view, and its closing event
 * copies the edited element back into the default entry.
 */
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Windows.Threading;
using Phx.Components.UI.ApplicationService;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.PatternProject.Documents.KnittingPattern.Raster;

#nullable enable

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;

public partial class SearchAndReplacePatternElementOptionViewModel : BindingBase, ICleanup
{
    /// <summary>
    /// Backing field set from outside through CanExecuteNewPatternElementOutOfSelection; the
    /// new-from-selection command's can-execute callback only reads it.
    /// </summary>
    private bool canExecuteNewPatternElementOutOfSelection;

    /// <summary>
    /// Five match options start enabled and the second stitch length option starts disabled;
    /// UpdateSearchAndReplaceBusiness copies all six into each PatternElementOptions it builds.
    /// </summary>
    private bool _isOptionColor = true;
    private bool _isOptionNeedleAction = true;
    private bool _isOptionShapeForm = true;
    private bool _isOptionNotSunken = true;
    private bool _isOptionStitchLength = true;
    private bool isOptionStitchLengthSecond;
    private bool isOptionStitchLengthSecondAvailable;
    /// <summary>
    /// True while the default entry is selected and holds element data; recomputed in the
    /// SelectedPatternElementLocalViewModel setter and cleared by ResetTemporaryPatternElement.
    /// </summary>
    private bool isTemporaryPatternElement;

    private IPatternElementLocalViewModel? selectedPatternElementLocalViewModel;
    private bool _isValidPatternElement;


    /// <summary>
    /// Starts with only the default entry, added in the constructor; further items arrive and leave
    /// only through OnPatternElementItemsChanged.
    /// </summary>
    public ObservableCollection<IPatternElementLocalViewModel> PatternElementItems { get; } = [];

    /// <summary>
    /// isSearchOption picks the search slot; for any other slot isExchange chooses exchange over
    /// replace when UpdateSearchAndReplaceBusiness routes the data.
    /// </summary>
    public SearchAndReplacePatternElementOptionViewModel(SearchAndReplaceViewModel parentViewModel, bool isSearchOption, bool isExchange) : base()
    {
        ParentViewModel = parentViewModel;

        IsSearchOption = isSearchOption;

        IsExchange = isExchange;

        // Added before any other item, so the default entry is the first in the list.
        DefaultPatternElementLocalViewModel = new DefaultPatternElementLocalViewModel();
        PatternElementItems.Add(DefaultPatternElementLocalViewModel);

        if (false /* other version: ParentViewModel.PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.Knit */ ||
            false /* other version: ParentViewModel.PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.Latch */ ||
            false /* other version: ParentViewModel.PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.CoefficientTable */)
        {
            ParentViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.AddCollectionChanged(OnPatternElementItemsChanged);
            OnPatternElementItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ParentViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection));
        }

        // Commands
        PasteCommand = new ActionRibbonCommand(OnPasteCommandExecute, OnPasteCommandCanExecute)
        {
            ImageSourceSmallKey = "Paste16",
        };

        EditCommand = new ActionRibbonCommand(OnEditCommandExecute, OnEditCommandCanExecute)
        {
            ImageSourceSmallKey = "Pencil16",
        };

        NewPatternElementOutOfSelectionCommand = new ActionRibbonCommand(OnNewPatternElementOutOfSelectionCommandExecute, OnNewPatternElementOutOfSelectionCommandCanExecute)
        {
            ImageSourceSmallKey = "CreatePatternElementFromSelection16",
        };

        SaveAsNewPatternElementCommand = new ActionRibbonCommand(OnSaveAsNewPatternElementCommandExecute, OnSaveAsNewPatternElementCommandCanExecute)
        {
            ImageSourceSmallKey = "FileSave16",
        };

        // Enabled only while a temporary element exists; executing it empties the default entry
        // through ResetTemporaryPatternElement.
        ResetPatternElementCommand = new ActionRibbonCommand(OnResetPatternElementCommandExecute, OnResetPatternElementCommandCanExecute)
        {
            ImageSourceSmallKey = "Delete16"
        };
    }

    public ActionRibbonCommand ResetPatternElementCommand { get; }

    public bool CanExecuteNewPatternElementOutOfSelection
    {
        get => canExecuteNewPatternElementOutOfSelection;
        set
        {
            // Notifies only on a real change; the command re-reads this value through its
            // can-execute callback.
            if(CanExecuteNewPatternElementOutOfSelection != value)
            {
                canExecuteNewPatternElementOutOfSelection = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public DefaultPatternElementLocalViewModel DefaultPatternElementLocalViewModel { get; }

    public ActionRibbonCommand EditCommand { get; }


    public bool IsOptionColor
    {
        get => _isOptionColor;
        set
        {
            // Each match option setter pushes the new option set to the business object before
            // raising PropertyChanged, so listeners see a business state that already has the
            // change.
            if(IsOptionColor != value)
            {
                _isOptionColor = value;
                UpdateSearchAndReplaceBusiness();
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsOptionNeedleAction
    {
        get => _isOptionNeedleAction;
        set
        {
            if(IsOptionNeedleAction != value)
            {
                _isOptionNeedleAction = value;
                UpdateSearchAndReplaceBusiness();
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsOptionShapeForm
    {
        get => _isOptionShapeForm;
        set
        {
            if(IsOptionShapeForm != value)
            {
                _isOptionShapeForm = value;
                UpdateSearchAndReplaceBusiness();
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsOptionNotSunken
    {
        get => _isOptionNotSunken;
        set
        {
            if(IsOptionNotSunken != value)
            {
                _isOptionNotSunken = value;
                UpdateSearchAndReplaceBusiness();
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsOptionStitchLength
    {
        get => _isOptionStitchLength;
        set
        {
            if(IsOptionStitchLength != value)
            {
                _isOptionStitchLength = value;
                UpdateSearchAndReplaceBusiness();
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Refreshes what depends on the temporary pattern element after its data changed (written: no
    /// file held it): the validation flag follows the element.
    /// </summary>
    private void UpdatePatternElementProperties()
    {
        this.UpdatePatternElementValidationFlag();
    }

    public void UpdatePatternElementValidationFlag()
    {
        // && binds tighter than ||, so the flag is true when a non-default element is selected or
        // whenever a temporary element exists. Example: default entry selected with no data gives
        // false; after a paste the default entry has data, IsTemporaryPatternElement is true, and
        // the flag becomes true.
        IsValidPatternElement = SelectedPatternElementLocalViewModel != null &&
                                SelectedPatternElementLocalViewModel != DefaultPatternElementLocalViewModel ||
                                IsTemporaryPatternElement;
    }

    public bool IsValidPatternElement
    {
        get => _isValidPatternElement;
        set
        {
            // Equal values return early, so no notification is raised.
            if(value == _isValidPatternElement)
            {
                return;
            }

            _isValidPatternElement = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsOptionStitchLengthSecond
    {
        get => isOptionStitchLengthSecond;
        set
        {
            if(IsOptionStitchLengthSecond != value)
            {
                isOptionStitchLengthSecond = value;
                UpdateSearchAndReplaceBusiness();
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsOptionStitchLengthSecondAvailable
    {
        get => isOptionStitchLengthSecondAvailable;
        // Only stores and notifies; availability is not part of PatternElementOptions, so the
        // business object is not updated here.
        set
        {
            if(IsOptionStitchLengthSecondAvailable != value)
            {
                isOptionStitchLengthSecondAvailable = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSearchOption { get; }

    public bool IsExchange { get; }

    public bool IsTemporaryPatternElement
    {
        get => isTemporaryPatternElement;
        set
        {
            if(IsTemporaryPatternElement != value)
            {
                isTemporaryPatternElement = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public ActionRibbonCommand NewPatternElementOutOfSelectionCommand { get; }

    public SearchAndReplaceViewModel ParentViewModel { get; }

    public ActionRibbonCommand PasteCommand { get; }

    public ActionRibbonCommand SaveAsNewPatternElementCommand { get; }

    public IPatternElementLocalViewModel? SelectedPatternElementLocalViewModel
    {
        get => selectedPatternElementLocalViewModel;
        set
        {
            // The reference check only guards the field write, the temporary-element refresh and
            // the notification.
            if(SelectedPatternElementLocalViewModel != value)
            {
                selectedPatternElementLocalViewModel = value;

                // Update temporary PatternElement
                if(IsTemporaryPatternElement)
                {
                    this.UpdatePatternElementProperties();
                }

                OnAutoPropertyChanged();
            }

            // These steps run even when the same item is assigned again. The edit, paste and
            // selection commands swap the default entry's data and then assign the default entry,
            // so the new data still reaches the business object and the temporary flag. Selecting
            // the default entry while its data is null clears the flag.
            IsTemporaryPatternElement = SelectedPatternElementLocalViewModel == DefaultPatternElementLocalViewModel &&
                                        DefaultPatternElementLocalViewModel.PatternElementData != null;

            UpdateSearchAndReplaceBusiness();
            ParentViewModel.UpdateTrashIconVisibility();
        }
    }

    public void Cleanup()
    {
        // Detaches OnPatternElementItemsChanged from the project's pattern element collection.
        ParentViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.RemoveCollectionChanged(OnPatternElementItemsChanged);
    }

    private bool OnResetPatternElementCommandCanExecute(object obj)
    {
        // Enabled only when the temporary flag is set and the default entry still holds data.
        return IsTemporaryPatternElement && DefaultPatternElementLocalViewModel.PatternElementData != null;
    }

    private void OnResetPatternElementCommandExecute()
    {
        ResetTemporaryPatternElement();
    }

    private void OnDocumentWindowClose(object? sender, EventArgs e)
    {
        // Attached in OnEditCommandExecute to the edit views. When an element is selected, the
        // handler detaches itself from the view that raised it. The edit lock below is cleared in
        // every case, which enables Edit and Paste again.
        if(sender is IDocumentWindowSearchAndReplacePatternElementViewViewModel viewModel
           && SelectedPatternElementLocalViewModel != null)
        {
            viewModel.OnWindowsClosing -= OnDocumentWindowClose;

            // The edited state replaces the default entry's data only when its element Id equals
            // the selected element's Id; otherwise the edits are not taken over.
            if(viewModel.StateData != null
               && SelectedPatternElementLocalViewModel.PatternElementData != null
               && viewModel.StateData.PatternElement.Id == SelectedPatternElementLocalViewModel.PatternElementData.Id)
            {
                // No reselection happens here, so UpdateSearchAndReplaceBusiness is called
                // directly to push the edited element, and the entry gets the edited-element name.
                DefaultPatternElementLocalViewModel.PatternElementData = viewModel.StateData.PatternElement;

                this.UpdatePatternElementProperties();
                UpdateSearchAndReplaceBusiness();
                DefaultPatternElementLocalViewModel.MetaDataViewModel.Name = this.Translation[nameof(Translation.SearchAndReplace_EditedTemporaryPatternElement)].ToString();
            }
        }

        ParentViewModel
            .DialogViewModel
            .IsTemporaryPatternElementOpenedForEditing = false;
    }

    private bool OnEditCommandCanExecute(object obj)
    {
        // Edit is locked while an edit window is open; otherwise it needs a selected element that
        // carries data.
        if (ParentViewModel.DialogViewModel.IsTemporaryPatternElementOpenedForEditing)
        {
            return false;
        }

        return SelectedPatternElementLocalViewModel?.PatternElementData != null;
    }

    private void OnEditCommandExecute()
    {
        // For a non-temporary selection, a copy with a new identity and a translated name goes
        // into the default entry and becomes the selection, so the list element itself is not
        // opened. A null copy leaves the selection unchanged.
        if(!IsTemporaryPatternElement)
        {
            var tempPatternElementData = SelectedPatternElementLocalViewModel!.PatternElementData.CreateCopy();

            if(tempPatternElementData != null)
            {
                // other version: tempPatternElementData.MetaData.Source = PatternElementSource.Local;
                tempPatternElementData.ChangeIdentity();
                tempPatternElementData.MetaData.Name = this.Translation[nameof(Translation.SearchAndReplace_TemporaryPatternElement)].ToString();

                DefaultPatternElementLocalViewModel.PatternElementData = tempPatternElementData;
                SelectedPatternElementLocalViewModel = DefaultPatternElementLocalViewModel;

                this.UpdatePatternElementProperties();
            }
        }
        // Set before the view opens so Edit and Paste stay disabled until OnDocumentWindowClose
        // clears it.
        ParentViewModel.DialogViewModel.IsTemporaryPatternElementOpenedForEditing = true;
        
        var patternElement = SelectedPatternElementLocalViewModel!.PatternElementData;

        // A stand-alone element is replaced by its localized form against the project's collection
        // before it is attached and opened.
        if (patternElement.IsStandAlone)
        {
            // Create a localized version of the PatternElement (relative PatternElementIds)
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(patternElement, ParentViewModel.PatternProjectDataViewModel.PatternProjectData.PatternElementCollection, out var localizedPatternElement, false);
            patternElement = localizedPatternElement;
        }

        patternElement.StateData.ResetChanges();

        // Tags the element with the custom metadata key SearchAndReplacePatternElement set to true
        // before it is attached to the project's collection.
        patternElement.MetaData.SetCustomMetaData("SearchAndReplacePatternElement", new ContextMetaInformation { Value = true });
            
        ParentViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection.AttachPatternElement(patternElement);

        var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
        var viewManagerService = applicationService.ViewManagerService;

        // Opens the element's state data floating, with CanBeSerialized false.
        viewManagerService.OpenView(new OpenSearchAndReplaceRasterViewPatternElementParameter
        {
            StateData = patternElement.StateData,
            OpenFloating = true,
            CanBeSerialized = false,
        });

        // Every search-and-replace view of this state data gets the close handler; each handler
        // detaches only from the view that raised it.
        foreach(var view in applicationService.ViewManagerService.GetSeachAndReplaceViews(patternElement.StateData))
        {
            view.OnWindowsClosing += OnDocumentWindowClose;
        }

        ParentViewModel.GlobalStatus.Reset();
    }

    private bool OnNewPatternElementOutOfSelectionCommandCanExecute(object obj)
    {
        return CanExecuteNewPatternElementOutOfSelection;
    }

    private void OnNewPatternElementOutOfSelectionCommandExecute()
    {
        // ShowTemporaryPatternElementWarning returns true when the user does not answer Yes, so a
        // true result aborts before the temporary element is overwritten.
        if(IsTemporaryPatternElement 
           && DefaultPatternElementLocalViewModel.PatternElementData != null
           && ShowTemporaryPatternElementWarning())
        {
            return;
        }

        // A null result from the document window's selection leaves everything unchanged.
        var patternElementFromSelection = ParentViewModel.DocumentWindowViewModel.CreatePatternElementFromSelection(false).PatternElementData;

        if(patternElementFromSelection != null)
        {
            Mouse.SetCursor(Cursors.Wait);

            // The new element is created in the project's collection, sized to the selection's
            // needle and row counts, and then filled by CopyTo.
            var patternElement = ParentViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection.CreatePatternElement();

            patternElement.CreatePatternElement(patternElementFromSelection.StateData.NrOfNeedles, patternElementFromSelection.StateData.NrOfRows);
            patternElementFromSelection.CopyTo(patternElement);

            // other version: patternElement.MetaData.Source = PatternElementSource.Local;

            DefaultPatternElementLocalViewModel.PatternElementData = patternElement;
            SelectedPatternElementLocalViewModel = DefaultPatternElementLocalViewModel;

            this.UpdatePatternElementProperties();
            UpdateSearchAndReplaceBusiness();

            Mouse.SetCursor(Cursors.Arrow);
        }
    }

    private bool OnPasteCommandCanExecute(object obj)
    {
        // Paste is locked while an edit window is open and otherwise needs clipboard data in the
        // PatternElement format.
        if (ParentViewModel.DialogViewModel.IsTemporaryPatternElementOpenedForEditing)
        {
            return false;
        }

        return Clipboard.ContainsData("PatternElement");
    }

    private void OnPasteCommandExecute()
    {
        // Unlike the selection command, this checks only IsTemporaryPatternElement before warning,
        // not the default entry's data.
        if(IsTemporaryPatternElement 
           && ShowTemporaryPatternElementWarning())
        {
            return;
        }

        var wasError = false;

        // Clipboard data that is not a string is skipped: wasError stays false and no message is
        // shown. A string is parsed, loaded into a fresh element from the dependency container,
        // and a failed load is reported below.
        if(Clipboard.GetData("PatternElement") is string pattern)
        {
            YElement element = YElement.Parse(pattern);
            IPatternElementData? patternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();


            if(!patternElement.PatternProject.Load(element))
            {
                wasError = true;
            }
            else
            {
                // A stand-alone element is swapped for its localized form against the project's
                // collection before it goes into the default entry.
                if(patternElement.IsStandAlone)
                {
                    // Create a localized version of the PatternElement (relative PatternElementIds)
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(patternElement, ParentViewModel.PatternProjectDataViewModel.PatternProjectData.PatternElementCollection, out var localizedPatternElement, false);
                    patternElement = localizedPatternElement;
                }

                DefaultPatternElementLocalViewModel.PatternElementData = patternElement;
                SelectedPatternElementLocalViewModel = DefaultPatternElementLocalViewModel;

                this.UpdatePatternElementProperties();
                UpdateSearchAndReplaceBusiness();
            }
        }

        // Only a failed load reaches this error box; a successful paste has already updated the
        // business object.
        if(wasError)
        {
            var messageText = this.Translation[nameof(Translation.ComponentControls_MsgBox_ErrorPastePatternElement)].ToString();
            var messageTitle = this.Translation[nameof(Translation.Error)].ToString();

            PhxMessageBox.Show(messageText, messageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void OnPatternElementItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Mirrors only Add and Remove; Replace, Move and Reset actions leave PatternElementItems
        // unchanged. OfType drops items that are not IPatternElementLocalViewModel.
        switch(e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if(e.NewItems != null)
                {
                    foreach(var patternElementViewModel in e.NewItems.OfType<IPatternElementLocalViewModel>())
                    {
                        PatternElementItems.Add(patternElementViewModel);
                    }
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                if(e.OldItems != null)
                {
                    foreach(var patternElementViewModel in e.OldItems.OfType<IPatternElementLocalViewModel>())
                    {
                        PatternElementItems.Remove(patternElementViewModel);
                    }
                }
                break;
        }
    }

    private bool OnSaveAsNewPatternElementCommandCanExecute(object obj)
    {
        // Saving needs a selected element with data and an active temporary element.
        return SelectedPatternElementLocalViewModel?.PatternElementData != null && IsTemporaryPatternElement;
    }

    private void OnSaveAsNewPatternElementCommandExecute()
    {
        if(ParentViewModel.PatternProjectDataViewModel != null)
        {
            // The null-forgiving operator relies on the can-execute check above. The clone gets a
            // new identity, a colour derived from its new Id, the fixed name PatternElement and
            // Key16.Empty, and is then localized into the project's collection with the final
            // argument true.
            var newPatternElement = DefaultPatternElementLocalViewModel.PatternElementData!.PhxClone();

            newPatternElement.ChangeIdentity();
            newPatternElement.MetaData.Color = Data.GuidExtensions.ToColor(newPatternElement.Id);
            newPatternElement.MetaData.Name = "PatternElement";

            newPatternElement.Key = Data.Key16.Empty;

            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(newPatternElement, ParentViewModel.PatternProjectDataViewModel.PatternProjectData.PatternElementCollection, out var localizedPatternElement, true);

            // Reset runs before reselecting, so the default entry is already empty when the saved
            // element is looked up.
            ResetTemporaryPatternElement();

            // Looks up the clone's Id among list items that have data; with no match,
            // FirstOrDefault yields null and the selection is cleared.
            SelectedPatternElementLocalViewModel = PatternElementItems
                .Where(itm => itm.PatternElementData != null)
                .FirstOrDefault(itm => itm.PatternElementData.Id == newPatternElement.Id);
        }
    }

    public void ResetTemporaryPatternElement()
    {
        // Clears the name, data and both thumbnails of the default entry, then the temporary flag.
        // If the default entry is still selected, the following update hands null element data to
        // the business object and the validation flag becomes false.
        DefaultPatternElementLocalViewModel.MetaDataViewModel.Name = string.Empty;
        DefaultPatternElementLocalViewModel.PatternElementData = null;
        DefaultPatternElementLocalViewModel.UpdateThumbnail64X64(null);
        DefaultPatternElementLocalViewModel.UpdateThumbnail128X168(null);
        IsTemporaryPatternElement = false;
        UpdateSearchAndReplaceBusiness();
    }
    
    private bool ShowTemporaryPatternElementWarning()
    {
        // Returns true for any answer other than Yes; every caller treats true as abort.
        var messageText = this.Translation[nameof(Translation.SearchAndReplace_TemporaryPatternElement_Warning)].ToString();
        var messageTitle = this.Translation[nameof(Translation.Warning)].ToString();
                
        return MessageBoxResult.Yes != PhxMessageBox.Show(messageText, messageTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
    }

    public void UpdateSearchAndReplaceBusiness()
    {
        // With no selection the business object is left as it is, but the validation flag below is
        // still refreshed.
        if(SelectedPatternElementLocalViewModel != null)
        {
            // Reads the backing fields directly and sends the full option set on every call, not
            // just the option that changed.
            var createOption = new PatternElementOptions
            {
                IsOptionColor = this._isOptionColor,
                IsOptionNeedleAction = this._isOptionNeedleAction,
                IsOptionShapeForm = this._isOptionShapeForm,
                IsOptionNotSunken = this._isOptionNotSunken,
                IsOptionStitchLength = this._isOptionStitchLength,
                IsOptionStitchLengthSecond = this.isOptionStitchLengthSecond
            };

            // The search slot updates the search element and refreshes search items. Otherwise the
            // exchange slot updates the exchange element and its result, and the replace slot
            // updates only the replace element, with no parent refresh.
            if(IsSearchOption)
            {
                ParentViewModel.SearchAndReplaceBusiness.UpdateSearchPatternElement(SelectedPatternElementLocalViewModel.PatternElementData, createOption);
                ParentViewModel.UpdateSearchItemsChanged();
            }
            else
            {
                if(IsExchange)
                {
                    ParentViewModel.SearchAndReplaceBusiness.UpdateExchangePatternElement(SelectedPatternElementLocalViewModel.PatternElementData, createOption);
                    ParentViewModel.UpdateExchangeResultChanged();
                }
                else
                {
                    ParentViewModel.SearchAndReplaceBusiness.UpdateReplacePatternElement(SelectedPatternElementLocalViewModel.PatternElementData, createOption);
                }
            }
        }
       
        // Runs on every call so IsValidPatternElement follows the current selection and temporary
        // state.
        this.UpdatePatternElementValidationFlag();
    }
}
