using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// IPatternElementCollectionViewModel implementation
/// </summary>
/// <seealso cref="Phx.Components.ViewModelFactory.Base.RepositoryBindingBase" />
/// <seealso cref="Phx.Components.ViewModelFactory.PatternProject.IPatternElementCollectionViewModel" />
public class PatternElementCollectionViewModel : RepositoryBindingBase
    , IPatternElementCollectionViewModel
{
    /// <summary>Initializes a new instance of the <see cref="PatternElementCollectionViewModel" /> class.</summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="patternElementCollection">The pattern element collection.</param>
    /// <param name="patternElementCollectionInEditMode">The pattern element collection in edit mode.</param>
    /// <returns>A new instance of the <see cref="PatternElementCollectionViewModel" /> class.</returns>
    public PatternElementCollectionViewModel(PatternProjectDataViewModel parentViewModel, IPatternElementCollection patternElementCollection, IPatternElementCollectionInEditMode patternElementCollectionInEditMode)
    {
        this.ParentViewModel = parentViewModel;
        this.PatternElementCollection = patternElementCollection;
        this.PatternElementCollectionInEditMode = patternElementCollectionInEditMode;

        // Every internal list is wrapped in a read-only view, so callers see additions and
        // removals but can change the lists only through this class.
        this.InternalItems = new AsyncObservableCollection<IPatternElementLocalViewModel>();
        this.Collection = new ReadOnlyObservableCollection<IPatternElementLocalViewModel>(this.InternalItems);
        this.InEditModeInternalItems = new AsyncObservableCollection<IPatternElementLocalTemporaryViewModel>();
        this.InEditModeCollection = new ReadOnlyObservableCollection<IPatternElementLocalTemporaryViewModel>(this.InEditModeInternalItems);
        this.InEditModeMcJacquardInternalItems = new AsyncObservableCollection<IPatternElementMcJacquardLocalTemporaryViewModel>();
        this.InEditModeMcJacquardCollection = new ReadOnlyObservableCollection<IPatternElementMcJacquardLocalTemporaryViewModel>(this.InEditModeMcJacquardInternalItems);

        // Existing elements are replayed through the Add handler, so the initial fill and later
        // additions build view models the same way; sender is null for these replays.
        foreach (IPatternElementData itm in this.PatternElementCollection.PatternElements)
        {
            this.OnCollectionChanged(null, new EventArgs<PatternElementsCollectionChangeType, IPatternElementData>(PatternElementsCollectionChangeType.Added, itm));
        }

        // The subscription comes after the replay; an element added in between would be missed,
        // and subscribing first could add one element twice.
        this.PatternElementCollection.CollectionChanged += this.OnCollectionChanged;

        // Edit-mode elements get the same replay-then-subscribe treatment, filling the edit-mode
        // lists.
        foreach (IPatternElementData itm in this.PatternElementCollectionInEditMode.PatternElements)
        {
            this.OnInEditModeCollectionChanged(null, new EventArgs<PatternElementCollectionInEditModeChangeType, IPatternElementData>(PatternElementCollectionInEditModeChangeType.Added, itm));
        }

        this.PatternElementCollectionInEditMode.CollectionChanged += this.OnInEditModeCollectionChanged;

        // The flags are computed only after both lists are filled, because they walk
        // InternalItems.
        this.InitUsedFlags();
        this.InitReferencedFlags();
    }

    /// <summary>Gets the pattern element collection in edit mode.</summary>
    /// <returns>The pattern element collection in edit mode.</returns>
    public IPatternElementCollectionInEditMode PatternElementCollectionInEditMode { get; }

    /// <summary>Gets the Pattern element collection.</summary>
    /// <returns>The Pattern element collection.</returns>
    public ReadOnlyObservableCollection<IPatternElementLocalViewModel> Collection { get; }

    /// <summary>Gets the pattern knitting element internal items.</summary>
    /// <returns>The pattern knitting element internal items.</returns>
    public AsyncObservableCollection<IPatternElementLocalViewModel> InternalItems { get; }

    /// <summary>Gets the pattern knitting element internal items.</summary>
    /// <returns>The pattern knitting element internal items.</returns>
    public AsyncObservableCollection<IPatternElementLocalTemporaryViewModel> InEditModeInternalItems { get; }

    /// <summary>Gets the Pattern element collection in edit mode.</summary>
    /// <returns>The Pattern element collection in edit mode.</returns>
    public ReadOnlyObservableCollection<IPatternElementLocalTemporaryViewModel> InEditModeCollection { get; }

    /// <summary>Gets the pattern knitting element internal items.</summary>
    /// <returns>The pattern knitting element internal items.</returns>
    public AsyncObservableCollection<IPatternElementMcJacquardLocalTemporaryViewModel> InEditModeMcJacquardInternalItems { get; }

    /// <summary>Gets the Pattern element collection in edit mode.</summary>
    /// <returns>The Pattern element collection in edit mode.</returns>
    public ReadOnlyObservableCollection<IPatternElementMcJacquardLocalTemporaryViewModel> InEditModeMcJacquardCollection { get; }

    /// <summary>Gets the parent viewModel.</summary>
    /// <returns>The parent viewModel.</returns>
    public PatternProjectDataViewModel ParentViewModel { get; }

    /// <summary>Gets the pattern element collection.</summary>
    /// <returns>The pattern element collection.</returns>
    public IPatternElementCollection PatternElementCollection { get; }

    /// <summary>Gets the (readonly) viewModel for the PatternProject.</summary>
    /// <returns>The (readonly) viewModel for the PatternProject.</returns>
    public IPatternProjectDataViewModel PatternProjectDataViewModel
    {
        get
        {
            return this.ParentViewModel;
        }
    }

    /// <summary>Gets the pattern element in edit mode view model.</summary>
    /// <param name="patternElementData">The pattern element data.</param>
    /// <returns>The pattern element in edit mode view model.</returns>
    public IPatternElementLocalViewModel GetPatternElementInEditModeViewModel(IPatternElementData patternElementData)
    {
        // Lookup is by reference equality of the data object; null comes back when no edit-mode
        // view model wraps it.
        return (from itm in this.InEditModeCollection
                where itm.PatternElementData == patternElementData
                select itm).FirstOrDefault();
    }

    /// <summary>Creates the pattern element unmanaged view model.</summary>
    /// <param name="patternElementData">The pattern element data.</param>
    /// <returns>The pattern element unmanaged view model.</returns>
    public IPatternElementLocalTemporaryViewModel CreatePatternElementUnmanagedViewModel(IPatternElementData patternElementData)
    {
        // The result is not added to any list; the caller owns it and must hand it to
        // CleanupUnmanagedPatternElementViewModel.
        return new PatternElementLocalTemporaryViewModel(this, patternElementData);
    }

    /// <summary>Gets the pattern element MC jacquard local in edit mode view model.</summary>
    /// <param name="mcJacquardPatternElementData">The mc jacquard pattern element data.</param>
    /// <returns>The pattern element MC jacquard local in edit mode view model.</returns>
    public IPatternElementMcJacquardLocalTemporaryViewModel GetPatternElementMcJacquardLocalInEditModeViewModel(IMcJacquardPatternElementData mcJacquardPatternElementData)
    {
        // MC jacquard edit-mode view models sit in their own list and are never found through
        // InEditModeCollection.
        return (from itm in this.InEditModeMcJacquardCollection
                where itm.PatternElementData == mcJacquardPatternElementData
                select itm).FirstOrDefault();
    }

    /// <summary>Creates the pattern element MC jacquard unmanaged view model.</summary>
    /// <param name="patternElementData">The pattern element data.</param>
    /// <returns>The pattern element MC jacquard unmanaged view model.</returns>
    public IPatternElementMcJacquardLocalTemporaryViewModel CreatePatternElementMcJacquardUnmanagedViewModel(IMcJacquardPatternElementData patternElementData)
    {
        // Unlisted view model owned by the caller, released through the MC jacquard cleanup
        // overload.
        return new PatternElementMcJacquardLocalTemporaryViewModel(this, patternElementData);
    }

    /// <summary>Adds the pattern element, with the given data, to the model.</summary>
    /// <param name="patternElementData">A IPatternElement object.</param>
    /// <returns><c>true</c> if the PatternElement was added, and <c>false</c> otherwise.</returns>
    public bool AddPatternElement(IPatternElementData patternElementData)
    {
        // Only the model is changed here; the view model appears through the CollectionChanged
        // handler.
        return this.PatternElementCollection.AddPatternElement(patternElementData);
    }

    /// <summary>Removes the pattern element, with the given data, from the model.</summary>
    /// <param name="patternElementData">A observable pattern element object.</param>
    public void RemovePatternElement(IPatternElementData patternElementData)
    {
        // The view model is removed and cleaned up later, in the Remove branch of the collection
        // handler.
        this.PatternElementCollection.RemovePatternElement(patternElementData);
    }

    /// <summary>Gets the PatternElement view model associated with the data.</summary>
    /// <param name="patternElementData">A pattern element data object.</param>
    /// <returns>The local patternElement view model.</returns>
    public IPatternElementLocalViewModel GetPatternElementLocalViewModel(IPatternElementData patternElementData)
    {
        return (from itm in this.Collection
                where itm.PatternElementData == patternElementData
                select itm).FirstOrDefault();
    }

    /// <summary>Gets the pattern element MC jacquard local view model.</summary>
    /// <param name="mcJacquardPatternElementData">The mc jacquard pattern element data.</param>
    /// <returns>The pattern element local view model with cast.</returns>
    public IPatternElementMcJacquardLocalViewModel GetPatternElementMcJacquardLocalViewModel(IMcJacquardPatternElementData mcJacquardPatternElementData)
    {
        // The cast yields null both when no match exists and when the match is not an MC jacquard
        // view model.
        return (from itm in this.Collection
                where itm.PatternElementData == mcJacquardPatternElementData
                select itm).FirstOrDefault() as IPatternElementMcJacquardLocalViewModel;
    }

    /// <summary>Gets the PatternElement view model associated with the data.</summary>
    /// <param name="key">A object representing the key of the element to return.</param>
    /// <returns>The local patternElement view model.</returns>
    public IPatternElementLocalViewModel GetPatternElementLocalViewModel(Key16 key)
    {
        // Matches on the raw Key value, not on the data reference as the other overload does.
        return (from itm in this.Collection
                where itm.Key.Key == key.Key
                select itm).FirstOrDefault();
    }

    /// <summary>Cleanups the unmanaged pattern element view model.</summary>
    /// <param name="patternElementLocalViewModel">The pattern element local view model.</param>
    public void CleanupUnmanagedPatternElementViewModel(IPatternElementLocalTemporaryViewModel patternElementLocalViewModel)
    {
        // Other implementations of the interface are left alone and get no cleanup.
        if (patternElementLocalViewModel is not PatternElementLocalTemporaryViewModel patternElementLocalTemporaryViewModel)
        {
            return;
        }

        _ = this.InEditModeCollection.Contains(patternElementLocalTemporaryViewModel);
        patternElementLocalTemporaryViewModel.Cleanup();
    }

    /// <summary>Cleanups the unmanaged pattern element view model.</summary>
    /// <param name="patternElementMcJacquardLocalTemporaryViewModel">The pattern element MC jacquard local view model.</param>
    public void CleanupUnmanagedPatternElementViewModel(IPatternElementMcJacquardLocalTemporaryViewModel patternElementMcJacquardLocalTemporaryViewModel)
    {
        // Only this concrete MC jacquard type is cleaned up; anything else is ignored.
        if (patternElementMcJacquardLocalTemporaryViewModel is not PatternElementMcJacquardLocalTemporaryViewModel patternElementMcJacquardLocalTemporaryViewModel2)
        {
            return;
        }

        _ = this.InEditModeMcJacquardCollection.Contains(patternElementMcJacquardLocalTemporaryViewModel2);
        patternElementMcJacquardLocalTemporaryViewModel2.Cleanup();
    }

    /// <summary>Does the cleanup.</summary>
    public override void Cleanup()
    {
        // Unsubscribing comes first, so no add or remove can land in the lists while their items
        // are being cleaned up.
        this.PatternElementCollection.CollectionChanged -= this.OnCollectionChanged;
        this.PatternElementCollectionInEditMode.CollectionChanged -= this.OnInEditModeCollectionChanged;

        // Items are cleaned but not removed from the lists.
        this.InternalItems.OfType<PatternElementLocalViewModel>().ForEach(delegate (PatternElementLocalViewModel itm)
        {
            itm.Cleanup();
        });

        this.InEditModeInternalItems.OfType<PatternElementLocalTemporaryViewModel>().ForEach(delegate (PatternElementLocalTemporaryViewModel itm)
        {
            itm.Cleanup();
        });

        this.InEditModeMcJacquardInternalItems.OfType<PatternElementMcJacquardLocalTemporaryViewModel>().ForEach(delegate (PatternElementMcJacquardLocalTemporaryViewModel itm)
        {
            itm.Cleanup();
        });
    }

    /// <summary>The change language.</summary>
    public override void ChangeLanguage()
    {
        this.InternalItems.OfType<PatternElementLocalViewModel>().ForEach(delegate (PatternElementLocalViewModel itm)
        {
            itm.ChangeLanguage();
        });

        this.InEditModeInternalItems.OfType<PatternElementLocalTemporaryViewModel>().ForEach(delegate (PatternElementLocalTemporaryViewModel itm)
        {
            itm.ChangeLanguage();
        });

        this.InEditModeMcJacquardInternalItems.OfType<PatternElementMcJacquardLocalTemporaryViewModel>().ForEach(delegate (PatternElementMcJacquardLocalTemporaryViewModel itm)
        {
            itm.ChangeLanguage();
        });

        // Translation is raised after all children have switched language.
        this.OnPropertyChanged(() => this.Translation);
    }

    /// <summary>Inits the used flags.</summary>
    internal void InitUsedFlags()
    {
        // The UsedInformationViewModel must be the concrete type, or the cast throws.
        foreach (PatternElementLocalViewModel vm in this.InternalItems.OfType<PatternElementLocalViewModel>())
        {
            ((UsedInformationViewModel)this.PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel).UpdatePatternElementStatus(vm);
        }
    }

    /// <summary>Inits the referenced flags.</summary>
    internal void InitReferencedFlags()
    {
        // Same rule: StatusViewModel must be the concrete StatusViewModel.
        foreach (PatternElementLocalViewModel vm in this.InternalItems.OfType<PatternElementLocalViewModel>())
        {
            ((StatusViewModel)this.PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel.UpdatePatternElementStatus(vm);
        }
    }

    /// <summary>Called when [imt in edit mode collection changed].</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{PatternElementCollectionInEditModeChangeType, IPatternKnittingElement}" /> instance containing the event data.</param>
    private void OnInEditModeCollectionChanged(object sender, EventArgs<PatternElementCollectionInEditModeChangeType, IPatternElementData> e)
    {
        PatternElementCollectionInEditModeChangeType atype = e.FirstArgument;
        switch (atype)
        {
            case PatternElementCollectionInEditModeChangeType.Added:
            {
                // The runtime type of the data decides the target list; MC jacquard data never
                // goes to InEditModeInternalItems.
                if (e.SecondArgument is IMcJacquardPatternElementData mcJacquardPatternKnittingElement)
                {
                    PatternElementMcJacquardLocalTemporaryViewModel itm = new PatternElementMcJacquardLocalTemporaryViewModel(this, mcJacquardPatternKnittingElement);
                    // The add is marshalled to the UI thread, since the change may be raised off
                    // it.
                    Factory.AddSyncToUiThread(this.InEditModeMcJacquardInternalItems, itm);
                }
                else
                {
                    PatternElementLocalTemporaryViewModel itm2 = new PatternElementLocalTemporaryViewModel(this, e.SecondArgument);
                    Factory.AddSyncToUiThread(this.InEditModeInternalItems, itm2);
                }

                break;
            }
            case PatternElementCollectionInEditModeChangeType.Removed:
            {
                IPatternElementData itm3 = e.SecondArgument;
                if (itm3 is IMcJacquardPatternElementData mcJacquardPatternKnittingElement2)
                {
                    IPatternElementMcJacquardLocalTemporaryViewModel itm4 = (from itm in this.InEditModeMcJacquardInternalItems
                                                                             where itm.PatternElementData == mcJacquardPatternKnittingElement2
                                                                             select itm).FirstOrDefault();

                    // A removal for data that has no view model is ignored.
                    if (itm4 != null)
                    {
                        ((PatternElementMcJacquardLocalTemporaryViewModel)itm4).Cleanup();
                        // Cleanup comes before removal, so the view model has detached from its
                        // data before it leaves the list.
                        Factory.RemoveSyncToUiThread(this.InEditModeMcJacquardInternalItems, itm4);
                    }
                }
                else
                {
                    // Matching is by data reference; another object with the same key is not
                    // found.
                    IPatternElementLocalTemporaryViewModel itm5 = (from itm in this.InEditModeInternalItems
                                                                   where itm.PatternElementData == e.SecondArgument
                                                                   select itm).FirstOrDefault();

                    if (itm5 != null)
                    {
                        ((PatternElementLocalTemporaryViewModel)itm5).Cleanup();
                        Factory.RemoveSyncToUiThread(this.InEditModeInternalItems, itm5);
                    }
                }

                break;
            }
        }
    }

    /// <summary>Called when [IPatternElement collection changed].</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{PatternElementsCollectionChangeType, IPatternKnittingElement}" /> instance containing the event data.</param>
    private void OnCollectionChanged(object sender, EventArgs<PatternElementsCollectionChangeType, IPatternElementData> e)
    {
        PatternElementsCollectionChangeType atype = e.FirstArgument;
        switch (atype)
        {
            case PatternElementsCollectionChangeType.Added:
            {
                PatternElementLocalViewModel itm;
                // MC jacquard data gets the subtype so its jacquard properties can be bound; both
                // kinds share InternalItems.
                if (e.SecondArgument is IMcJacquardPatternElementData mcJacquardPatternKnittingElement)
                {
                    itm = new PatternElementMcJacquardLocalViewModel(this, mcJacquardPatternKnittingElement);
                }
                else
                {
                    itm = new PatternElementLocalViewModel(this, e.SecondArgument);
                }

                Factory.AddSyncToUiThread(this.InternalItems, itm);
                break;
            }
            case PatternElementsCollectionChangeType.Removed:
            {
                IPatternElementData itm2 = e.SecondArgument;
                if (itm2 is IMcJacquardPatternElementData mcJacquardPatternKnittingElement2)
                {
                    PatternElementMcJacquardLocalViewModel itm3 = (from itm in this.InternalItems.OfType<PatternElementMcJacquardLocalViewModel>()
                                                                   where itm.PatternElementData == mcJacquardPatternKnittingElement2
                                                                   select itm).FirstOrDefault();

                    // Missing view models are tolerated, but the status update below still runs.
                    if (itm3 != null)
                    {
                        itm3.Cleanup();
                        Factory.RemoveSyncToUiThread(this.InternalItems, itm3);
                    }

                    ((StatusViewModel)this.ParentViewModel.StatusViewModel).HandleRemovePatternElement(e.SecondArgument);
                }
                else
                {
                    PatternElementLocalViewModel itm4 = (from itm in this.InternalItems.OfType<PatternElementLocalViewModel>()
                                                         where itm.PatternElementData == e.SecondArgument
                                                         select itm).FirstOrDefault();

                    if (itm4 != null)
                    {
                        itm4.Cleanup();
                        Factory.RemoveSyncToUiThread(this.InternalItems, itm4);
                    }

                    ((StatusViewModel)this.ParentViewModel.StatusViewModel).HandleRemovePatternElement(e.SecondArgument);
                }

                break;
            }
            // A data change is matched by key, not reference, because the incoming object can be a
            // new instance for the same element.
            case PatternElementsCollectionChangeType.Exchanged:
            {
                IPatternElementData itm5 = e.SecondArgument;
                if (itm5 is IMcJacquardPatternElementData mcJacquardPatternKnittingElement)
                {
                    PatternElementMcJacquardLocalViewModel itm6 = (from itm in this.InternalItems.OfType<PatternElementMcJacquardLocalViewModel>()
                                                                   where itm.PatternElementData.Key.Equals(mcJacquardPatternKnittingElement.Key)
                                                                   select itm).FirstOrDefault();

                    if (itm6 != null)
                    {
                        // The existing view model is kept and given the new data object instead of
                        // being rebuilt.
                        itm6.ExchangeData(e.SecondArgument);
                    }
                }
                else
                {
                    // Key equality is used here as well, unlike the Remove branch, which compares
                    // references.
                    PatternElementLocalViewModel itm7 = (from itm in this.InternalItems.OfType<PatternElementLocalViewModel>()
                                                         where itm.PatternElementData.Key.Equals(e.SecondArgument.Key)
                                                         select itm).FirstOrDefault();

                    if (itm7 != null)
                    {
                        itm7.ExchangeData(e.SecondArgument);
                    }
                }

                break;
            }
        }
    }
}
