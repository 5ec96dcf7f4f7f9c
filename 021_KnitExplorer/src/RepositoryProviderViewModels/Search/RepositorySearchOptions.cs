/*
 * Holds the bindable state of a repository search and turns each option change into new searches
 * on the owning RepositorySearch. Every notifying setter raises PropertyChanged, which the
 * instance handles itself in SearchOptionsChanged: it starts searches through ExecuteSearch, then
 * syncs the removable filter items in SearchFilterCollection for the type, size and date options.
 * ExecuteSearch hands the controller shallow clones, each given its own CancellationTokenSource,
 * so a running search keeps its own snapshot of the options and can be cancelled separately.
 * Deactivating the search resets the options under the canExecuteSearch gate, so the reset itself
 * starts no search.
 */
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace KnitExplorer.RepositoryProviderViewModels.Search
{
    /// <summary>
    /// Item type, module type and module subtype are kept mutually exclusive by their setters:
    /// setting any one of them to a concrete value clears the other two.
    /// </summary>
    public class RepositorySearchOptions : BindingBase, IPhxCloneable<RepositorySearchOptions>, IDisposable
    {
        /// <summary>
        /// These initial values match the ones ResetOptions restores.
        /// </summary>
        private string searchString = String.Empty;
        private bool isSearchActive;
        private DirectorySearchOption directorySearchOption = DirectorySearchOption.SubDirectoriesAlso;
        private bool searchOnName = true;
        private bool searchOnDescription = false;
        private bool searchOnAuthor = false;
        private RepositoryItemType? repositoryType;
        private PeriodSearchOption? lastModifyPeriod;
        private PeriodSearchOption? dateCreatedPeriod;
        private ObjectSizeSearchOption? objectSize;
        private ModuleTypes moduleType;
        private ModuleSubTypes moduleSubType;
        private bool searchForLinks = false;
        /// <summary>
        /// Shared by reference with every clone, since PhxClone copies fields shallowly;
        /// UpdateFilter keeps at most one item per FilterSearchOption kind in it.
        /// </summary>
        private readonly ObservableCollection<RepositorySearchFilterItem> searchFilterCollection = new ObservableCollection<RepositorySearchFilterItem>();
        private RepositorySearch repositorySearch;
        /// <summary>
        /// False only while ResetOptions runs; it blocks both IsSearchActive changes and the search
        /// started by SearchOptionsChanged, so the many setter calls of a reset start nothing.
        /// </summary>
        private bool canExecuteSearch = true;
        /// <summary>
        /// Assigned only on clones made in ExecuteSearch; the live instance keeps null here, so
        /// CancelSearch and Dispose do nothing on it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public RepositorySearchOptions(RepositorySearch repositorySearch)
        {
            this.repositorySearch = repositorySearch;
            // The instance listens to its own notifications; this subscription is what makes every
            // option change start a search.
            PropertyChanged += SearchOptionsChanged;
        }

        public void Dispose()
        {
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = null;
        }

        /// <summary>
        /// Exposed without a setter over a readonly field, so bindings can hold the same collection
        /// for the object's whole life.
        /// </summary>
        public ObservableCollection<RepositorySearchFilterItem> SearchFilterCollection 
        {
            get { return searchFilterCollection; }
        }

        public string SearchString 
        { 
            get { return searchString; }
            set
            {
                if(searchString != value)
                {
                    string oldString = searchString;
                    searchString = value;
                    // For non-null strings that differ, at least one is non-empty, so any edit,
                    // including clearing the text, asks to activate the search; value must not be
                    // null because Length is read on it.
                    if(searchString.Length > 0 || oldString.Length > 0)
                    {
                        IsSearchActive = true;
                    }
                    OnAutoPropertyChanged(nameof(SearchString));
                }
            }
        }

        public bool IsSearchActive
        {
            get { return isSearchActive; }
            set
            {
                // Ignored while ResetOptions runs, so the SearchString reset inside it cannot
                // switch the search back on.
                if (isSearchActive != value && canExecuteSearch)
                {
                    isSearchActive = value;
                    // Deactivating first resets the options and cancels the running search, so by
                    // the time IsSearchActive is announced the options are already back to their
                    // defaults.
                    if(!isSearchActive)
                    {
                        ResetOptions();
                        repositorySearch.Cancel();
                    }
                    OnAutoPropertyChanged(nameof(IsSearchActive));
                    
                    // SearchOptionsChanged skips this property's notification, so toggling it only
                    // selects or deselects the search view and never starts a search by itself.
                    if (isSearchActive == true)
                    {
                        repositorySearch.ProviderViewModel.SelectSearch();
                    }
                    else
                    {
                        // Deselecting also drops the result held by the controller.
                        repositorySearch.ProviderViewModel.DeselectSearch();
                        repositorySearch.DiscardSearchResult();
                    }
                }
            }
        }

        public DirectorySearchOption DirectorySearchOption 
        { 
            get { return directorySearchOption; }
            set
            {
                if(directorySearchOption != value)
                {
                    directorySearchOption = value;
                    OnAutoPropertyChanged(nameof(DirectorySearchOption));
                }
            }
        }

        public bool SearchOnName 
        { 
            get { return searchOnName; }
            set
            {
                if(searchOnName != value)
                {
                    searchOnName = value;
                    OnAutoPropertyChanged(nameof(SearchOnName));
                }
            }
        }

        public bool SearchOnDescription
        {
            get { return searchOnDescription; }
            set
            {
                if(searchOnDescription != value)
                {
                    searchOnDescription = value;
                    OnAutoPropertyChanged(nameof(SearchOnDescription));
                }
            }
        }

        public bool SearchOnAuthor
        {
            get { return searchOnAuthor; }
            set
            {
                if(searchOnAuthor != value)
                {
                    searchOnAuthor = value;
                    OnAutoPropertyChanged(nameof(SearchOnAuthor));
                }
            }
        }

        public RepositoryItemType? RepositoryType 
        {
            get { return repositoryType; }
            set
            {
                if(repositoryType != value)
                {
                    repositoryType = value;
                    // Picking a concrete item type clears both module fields; setting null leaves
                    // them alone, which is what stops the mutual clearing from recursing.
                    if (repositoryType.HasValue)
                    {
                        if (false) // other version: repositoryType == RepositoryItemType.PatternData || repositoryType == RepositoryItemType.PhvData (no such item types here)
                        {
                            DateCreatedPeriod = null;
                            LastModifyPeriod = null;
                            ObjectSize = null;
                        }
                        ModuleType = ModuleTypes.Undefined;
                        ModuleSubType = ModuleSubTypes.Undefined;
                    }
                    // Nested setter calls above notify first, so their searches and filter updates
                    // run before this property's own.
                    OnAutoPropertyChanged(nameof(RepositoryType));
                    // HasDateAndSizeEntry is re-announced on each type change so bindings re-read
                    // it.
                    OnPropertyChanged(() => HasDateAndSizeEntry);
                }
            }
        }

        public PeriodSearchOption? LastModifyPeriod 
        {
            get { return lastModifyPeriod; }
            set
            {
                if(lastModifyPeriod != value)
                {
                    lastModifyPeriod = value;
                    OnAutoPropertyChanged(nameof(LastModifyPeriod));
                }
            }
        }

        public PeriodSearchOption? DateCreatedPeriod 
        {
            get { return dateCreatedPeriod; }
            set 
            {
                if(dateCreatedPeriod != value)
                {
                    dateCreatedPeriod = value;
                    OnAutoPropertyChanged(nameof(DateCreatedPeriod));
                }
            }
        }

        public ObjectSizeSearchOption? ObjectSize 
        {
            get { return objectSize; }
            set
            {
                if(objectSize != value)
                {
                    objectSize = value;
                    OnAutoPropertyChanged(nameof(ObjectSize));
                }
            }
        }

        public ModuleTypes ModuleType 
        {
            get { return moduleType; }
            set
            {
                if(moduleType != value)
                {
                    moduleType = value;
                    // Example: with RepositoryType set, choosing a module type nulls
                    // RepositoryType, whose setter then clears nothing because it got null, and
                    // ModuleSubType is set to Undefined, which likewise clears nothing further.
                    if(moduleType != ModuleTypes.Undefined)
                    {
                        RepositoryType = null;
                        ModuleSubType = ModuleSubTypes.Undefined;
                    }
                    OnAutoPropertyChanged(nameof(ModuleType));
                    OnPropertyChanged(() => HasDateAndSizeEntry);
                }
            }
        }

        public ModuleSubTypes ModuleSubType 
        {
            get { return moduleSubType; }
            set
            {
                if(moduleSubType != value)
                {
                    moduleSubType = value;
                    // Mirror of ModuleType: a concrete subtype clears both the item type and the
                    // module type.
                    if(moduleSubType != ModuleSubTypes.Undefined)
                    {
                        RepositoryType = null;
                        ModuleType = ModuleTypes.Undefined;
                    }
                    OnAutoPropertyChanged(nameof(ModuleSubType));
                    OnPropertyChanged(() => HasDateAndSizeEntry);
                }
            }
        }

        public bool HasDateAndSizeEntry
        {
            get
            {
                return true; // other version: repositoryType != RepositoryItemType.PatternData && repositoryType != RepositoryItemType.PhvData (no such item types here)

            }
        }

        public bool SearchForLinks
        {
            get { return searchForLinks; }
            set
            {
                if(searchForLinks != value)
                {
                    searchForLinks = value;
                    OnAutoPropertyChanged(nameof(SearchForLinks));
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no notification, so setting it starts no search; it still
        /// counts in Compare and is cleared by ResetOptions.
        /// </summary>
        public bool IsQuickAccessSearch { get; set; }

        public CancellationToken CancellationToken 
        { 
            // Only instances given a source by ExecuteSearch can supply a token; on the live
            // instance the field is null.
            get { return cancellationTokenSource.Token; }
        }

        public RepositorySearchOptions PhxClone()
        {
            // MemberwiseClone is shallow: the clone shares SearchFilterCollection and the current
            // CancellationTokenSource reference with this instance.
            var result = (RepositorySearchOptions)this.MemberwiseClone();
            // The clone carries no controller reference; only the live instance talks to the
            // RepositorySearch.
            result.repositorySearch = null;
            return result;
        }

        public void ResetOptions()
        {
            // Closing the gate first means none of the setter notifications below start a search
            // or run UpdateFilter, which is why the filter collection is cleared directly at the
            // end.
            this.canExecuteSearch = false;
            this.SearchString = String.Empty;
            this.DirectorySearchOption = DirectorySearchOption.SubDirectoriesAlso;
            this.SearchOnName = true;
            this.SearchOnAuthor = false;
            this.SearchOnDescription = false;
            this.RepositoryType = null;
            this.ModuleType = ModuleTypes.Undefined;
            this.ModuleSubType = ModuleSubTypes.Undefined;
            this.LastModifyPeriod = null;
            this.DateCreatedPeriod = null;
            this.ObjectSize = null;
            // SearchForLinks is not among the values set here and keeps its current setting.
            this.IsQuickAccessSearch = false;
            this.searchFilterCollection.Clear();
            // Reopening the gate raises no notification; the next option change is the first to
            // start a search.
            this.canExecuteSearch = true;
        }

        /// <summary>
        /// Returns true when the options differ, not when they match; the first differing field
        /// ends the check. SearchFilterCollection is compared by reference, so a clone made by
        /// PhxClone always matches this instance on that field.
        /// </summary>
        public bool Compare(RepositorySearchOptions optionsToCompare)
        {
            if (this.SearchString != optionsToCompare.SearchString)
                return true;
            if (this.DirectorySearchOption != optionsToCompare.DirectorySearchOption)
                return true;
            if (this.SearchOnName != optionsToCompare.SearchOnName)
                return true;
            if (this.SearchOnAuthor != optionsToCompare.SearchOnAuthor)
                return true;
            if (this.SearchOnDescription != optionsToCompare.SearchOnDescription)
                return true;
            if (this.RepositoryType != optionsToCompare.RepositoryType)
                return true;
            if (this.ModuleType != optionsToCompare.ModuleType)
                return true;
            if (this.ModuleSubType != optionsToCompare.ModuleSubType)
                return true;
            if (this.LastModifyPeriod != optionsToCompare.LastModifyPeriod)
                return true;
            if (this.DateCreatedPeriod != optionsToCompare.DateCreatedPeriod)
                return true;
            if (this.ObjectSize != optionsToCompare.ObjectSize)
                return true;
            if (this.IsQuickAccessSearch != optionsToCompare.IsQuickAccessSearch)
                return true;
            if (this.SearchForLinks != optionsToCompare.SearchForLinks)
                return true;
            if (this.SearchFilterCollection != optionsToCompare.SearchFilterCollection)
                return true;
            return false;
        }
        /// <summary>
        /// Starts three searches, each on its own clone with a fresh CancellationTokenSource; only
        /// the first clone has SearchOnName turned off. The clones are taken before UpdateFilter
        /// runs but share its collection.
        /// </summary>
        internal void ExecuteSearch()
        {
            // WasSearchImproved returns false, so this restart path is not taken and every call
            // starts new searches.
            if(WasSearchImproved())
            {
                repositorySearch.RestartSearch(this.PhxClone());
                return;
            }
            var cloneOptions = this.PhxClone();
            // Replaces the source reference copied from this instance, so cancelling one search's
            // token does not touch another's.
            cloneOptions.cancellationTokenSource = new CancellationTokenSource();
            cloneOptions.searchOnName = false;
            repositorySearch.StartSearch(cloneOptions);
            cloneOptions = this.PhxClone();
            cloneOptions.cancellationTokenSource = new CancellationTokenSource();
            repositorySearch.StartSearch(cloneOptions);
            cloneOptions = this.PhxClone();
            cloneOptions.cancellationTokenSource = new CancellationTokenSource();
            repositorySearch.StartSearch(cloneOptions);
        }

        /// <summary>
        /// Cancels only the source held by this instance; on the live options it is null and the
        /// call does nothing.
        /// </summary>
        internal void CancelSearch()
        {
            cancellationTokenSource?.Cancel();
        }
        
        private void SearchOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipping IsSearchActive keeps activation and deactivation from launching a search;
            // the null check covers instances without a controller, such as clones.
            if(repositorySearch != null && canExecuteSearch && e.PropertyName != nameof(IsSearchActive))
            {
                this.ExecuteSearch();
                // Runs after ExecuteSearch; the clones passed to the searches share this
                // collection, so the update is visible through them too.
                UpdateFilter(e.PropertyName);
            }
        }

        private bool WasSearchImproved()
        {
            return false;
        }

        /// <summary>
        /// Keeps one removable filter item per set option: an existing item is updated in place,
        /// removed when its option is cleared, or added when the option is first set. Each new item
        /// gets a callback that clears its option; that clearing raises a change which comes back
        /// here and removes the item. Property names without a case, such as SearchString, leave
        /// the collection unchanged.
        /// </summary>
        private void UpdateFilter(String propertyName)
        {
            switch(propertyName)
            {
                case nameof(RepositoryType):
                    {
                        // FirstOrDefault finds the single item of this kind, since an item is
                        // added only when none exists yet.
                        var filterItem = searchFilterCollection.FirstOrDefault(d => d.SearchOption == FilterSearchOption.RepositoryItemType);
                        if (filterItem != null)
                        {
                            if (RepositoryType.HasValue)
                            {
                                filterItem.OptionValue = RepositoryType.Value;
                            }
                            else
                            {
                                searchFilterCollection.Remove(filterItem);
                            }
                        }
                        else if (RepositoryType.HasValue)
                        {
                            // Example: choosing an item type adds one item; choosing another type
                            // updates that item's OptionValue; setting null, from the UI or
                            // through this callback, removes it.
                            searchFilterCollection.Add(new RepositorySearchFilterItem(FilterSearchOption.RepositoryItemType, RepositoryType.Value, (() => { RepositoryType = null; })));
                        }
                    }
                    break;
                case nameof(ModuleType):
                    {
                        var filterItem = searchFilterCollection.FirstOrDefault(d => d.SearchOption == FilterSearchOption.KnittingElementType);
                        if (filterItem != null)
                        {
                            if (ModuleType != ModuleTypes.Undefined)
                            {
                                filterItem.OptionValue = ModuleType;
                            }
                            else
                            {
                                searchFilterCollection.Remove(filterItem);
                            }
                        }
                        else if (ModuleType != ModuleTypes.Undefined)
                        {
                            searchFilterCollection.Add(new RepositorySearchFilterItem(FilterSearchOption.KnittingElementType, ModuleType, (() => { ModuleType = ModuleTypes.Undefined; })));
                        }
                    }
                    break;
                case nameof(ModuleSubType):
                    {
                        var filterItem = searchFilterCollection.FirstOrDefault(d => d.SearchOption == FilterSearchOption.KnittingElementSubType);
                        if (filterItem != null)
                        {
                            if (ModuleSubType != ModuleSubTypes.Undefined)
                            {
                                filterItem.OptionValue = ModuleSubType;
                            }
                            else
                            {
                                searchFilterCollection.Remove(filterItem);
                            }
                        }
                        else if (ModuleSubType != ModuleSubTypes.Undefined)
                        {
                            searchFilterCollection.Add(new RepositorySearchFilterItem(FilterSearchOption.KnittingElementSubType, ModuleSubType, (() => { ModuleSubType = ModuleSubTypes.Undefined; })));
                        }
                    }
                    break;
                case nameof(ObjectSize):
                    {
                        var filterItem = searchFilterCollection.FirstOrDefault(d => d.SearchOption == FilterSearchOption.ObjectSize);
                        if (filterItem != null)
                        {
                            // ObjectSize is checked against null rather than with HasValue; for a
                            // nullable value both tests mean the same.
                            if (ObjectSize != null)
                            {
                                filterItem.OptionValue = ObjectSize.Value;
                            }
                            else
                            {
                                searchFilterCollection.Remove(filterItem);
                            }
                        }
                        else if (ObjectSize != null)
                        {
                            searchFilterCollection.Add(new RepositorySearchFilterItem(FilterSearchOption.ObjectSize, ObjectSize.Value, (() => { ObjectSize = null; })));
                        }
                    }
                    break;
                case nameof(LastModifyPeriod):
                    {
                        var filterItem = searchFilterCollection.FirstOrDefault(d => d.SearchOption == FilterSearchOption.LastModified);
                        if (filterItem != null)
                        {
                            if (LastModifyPeriod.HasValue)
                            {
                                filterItem.OptionValue = LastModifyPeriod.Value;
                            }
                            else
                            {
                                searchFilterCollection.Remove(filterItem);
                            }
                        }
                        else if (LastModifyPeriod.HasValue)
                        {
                            searchFilterCollection.Add(new RepositorySearchFilterItem(FilterSearchOption.LastModified, LastModifyPeriod.Value, (() => { LastModifyPeriod = null; })));
                        }
                    }
                    break;
                case nameof(DateCreatedPeriod):
                    {
                        var filterItem = searchFilterCollection.FirstOrDefault(d => d.SearchOption == FilterSearchOption.DateCreated);
                        if (filterItem != null)
                        {
                            if (DateCreatedPeriod.HasValue)
                            {
                                filterItem.OptionValue = DateCreatedPeriod.Value;
                            }
                            else
                            {
                                searchFilterCollection.Remove(filterItem);
                            }
                        }
                        else if (DateCreatedPeriod.HasValue)
                        {
                            // Same pattern as the other cases; the callback sets DateCreatedPeriod
                            // to null, whose notification removes this item on the next pass.
                            searchFilterCollection.Add(new RepositorySearchFilterItem(FilterSearchOption.DateCreated, DateCreatedPeriod.Value, (() => { DateCreatedPeriod = null; })));
                        }
                    }
                    break;
            }
        }
    }
}
