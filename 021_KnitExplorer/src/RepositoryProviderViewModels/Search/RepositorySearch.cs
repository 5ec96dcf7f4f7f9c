/*
 * Runs a filtered search below the provider's active directory and collects the matches into
 * RepositoryItems, which a view can bind to. StartSearch cancels any running search and decides
 * whether a new one is needed. It then rebuilds the date ranges and walks the directory tree
 * through Search on a background task. Each item must first pass CheckItemCharacteristic, which
 * tests type, module, size and date filters. It must then match the search text on its name,
 * description or author. Clearing and adding results happen under a lock on RepositoryItems,
 * because the walk runs off the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace KnitExplorer.RepositoryProviderViewModels.Search
{
  public class RepositorySearch : IDisposable
  {
    private readonly RepositoryProviderViewModel providerViewModel;

    /// <summary>
    /// Filled by the background search; every Clear and Add on it is done under a lock on the
    /// collection itself.
    /// </summary>
    public AsyncObservableCollection<RepositoryItemBaseViewModel> RepositoryItems { get; } = new AsyncObservableCollection<RepositoryItemBaseViewModel>();

    public RepositorySearch(RepositoryProviderViewModel providerViewModel) { this.providerViewModel = providerViewModel; }

    public void Dispose()
    {
      // Disposes the current options and drops the reference, so a later Cancel or StartSearch
      // finds no active search.
      this.ActiveSearch?.Dispose();
      this.ActiveSearch = null;
    }

    public RepositoryProviderViewModel ProviderViewModel => providerViewModel;

    /// <summary>
    /// Options of the latest search; StartSearch replaces them, while Cancel and Dispose set them
    /// to null.
    /// </summary>
    public RepositorySearchOptions ActiveSearch { get; private set; }

    internal void StartSearch(RepositorySearchOptions searchOptions)
    {
      if(ProviderViewModel?.ActiveDirectory != null)
      {
        // Captured before the options are replaced, so a search whose text went from something to
        // empty still runs and refreshes the list instead of leaving old matches.
        string oldSearchString = ActiveSearch?.SearchString ?? string.Empty;
        // Cancelling first lets the running task see its token and stop adding items before the
        // list is cleared again.
        ActiveSearch?.CancelSearch();

        bool sameOptions = false;

        if(ActiveSearch != null)
        {
          // Compared before ActiveSearch is overwritten; resubmitting equal options reruns the
          // search.
          sameOptions = ActiveSearch.Compare(searchOptions);
        }

        ActiveSearch = searchOptions;

        // Nothing runs when the text is empty, no filter is set, the previous text was empty and
        // the options differ; the current list then stays as it is.
        if(ActiveSearch.SearchString.Length > 0 || oldSearchString.Length > 0 || sameOptions ||
           ActiveSearch.RepositoryType.HasValue ||
           ActiveSearch.ModuleType != ModuleTypes.Undefined ||
           ActiveSearch.ModuleSubType != ModuleSubTypes.Undefined ||
           ActiveSearch.ObjectSize.HasValue ||
           ActiveSearch.LastModifyPeriod.HasValue ||
           ActiveSearch.DateCreatedPeriod.HasValue)
        {
          // Recorded here because Search follows folder links only when the search began in a
          // quick access directory.
          ActiveSearch.IsQuickAccessSearch = ProviderViewModel.ActiveDirectory.UiDirectoryKind == ExplorerDirectoryKind.QuickAccess;
          ProviderViewModel.StatusBarElementCountText = this.ProviderViewModel.Translation["KnitExplorer_StatusBar_TextSearchIsExecuted"].ToString();
          // Must run before the task starts: CheckItemCharacteristic reads the shared date ranges,
          // which are computed relative to the current time.
          UpdatePeriodRangeDefinitions();

          // Passing the token means a search cancelled before its task starts never runs; once
          // running, Search polls the token itself.
          Task.Run(() =>
          {
            ProviderViewModel.ResetSelectedItems();

            lock(RepositoryItems)
            {
              RepositoryItems.Clear();
            }

            // Read inside the task, so this is the directory that is active when the task starts.
            RepositoryDirectoryViewModel directory = ProviderViewModel.ActiveDirectory;
            this.Search(directory, searchOptions, searchOptions.CancellationToken);

            // Skipped for a cancelled search, so that a newer search's status text is not
            // overwritten.
            if(!searchOptions.CancellationToken.IsCancellationRequested)
            {
              this.ProviderViewModel.StatusBarElementCountText = this.RepositoryItems.Any() ? $"{this.RepositoryItems.Count} {this.ProviderViewModel.Translation["KnitExplorer_StatusBar_TextSearchResult"]}" : $"0 {this.ProviderViewModel.Translation["KnitExplorer_StatusBar_TextSearchResult"]}";
            }

            // The task that used the options disposes them once the walk ends.
            searchOptions.Dispose();
          }, searchOptions.CancellationToken);
        }
      }
    }

    internal void RestartSearch(RepositorySearchOptions searchOptions)
    {
      if(providerViewModel?.ActiveDirectory != null)
      {
        lock(this.RepositoryItems)
        {
          this.RepositoryItems.Clear();
        }

        ActiveSearch = searchOptions;
        Task.Run(() =>
        {
        });
      }
    }

    internal void Cancel()
    {
      // Found items stay in RepositoryItems until DiscardSearchResult or a new search clears them.
      this.ActiveSearch?.CancelSearch();
      this.ActiveSearch = null;
    }

    internal void DiscardSearchResult()
    {
      lock(RepositoryItems)
      {
        RepositoryItems.Clear();
      }
    }

    /// <summary>
    /// Depth-first walk: items of this directory first, then each sub directory in tree order,
    /// then, for quick access folders, the targets of folder links. Cancellation is checked before
    /// each item and each directory, so a stop takes effect within one item.
    /// </summary>
    private void Search(RepositoryDirectoryViewModel directory, RepositorySearchOptions searchOptions, CancellationToken token)
    {
      // ToArray takes a snapshot, so the loop is not disturbed if the directory's items change
      // while the search runs.
      foreach(RepositoryItemBaseViewModel item in directory.RepositoryItems.ToArray())
      {
        if(token.IsCancellationRequested)
        {
          break;
        }

        // With SearchForLinks set, only link items are considered at all.
        if(searchOptions.SearchForLinks && item.RepositoryItemType != RepositoryItemType.Link)
        {
          continue;
        }

        RepositoryItemBaseViewModel itemFound = null;

        RepositoryItemBaseViewModel itemFoundDirect = null;

        // For a link, the filters are tested against its target, but the link itself is what gets
        // added. The text is matched against the link's own name, description and author.
        if(item is RepositoryLinkViewModel itemLink)
        {
          CheckForLoadedMetaData(itemLink.LinkTargetViewModel);
          itemFoundDirect = this.CheckItemCharacteristic(searchOptions, itemLink.LinkTargetViewModel) != null ? item : null;
        }
        else
        {
          CheckForLoadedMetaData(item);
          itemFoundDirect = this.CheckItemCharacteristic(searchOptions, item);
        }

        if(itemFoundDirect != null)
        {
          // The first matching field wins; an empty search string accepts an item that passed the
          // filters.
          if(searchOptions.SearchOnName && SearchStringFound(item.DisplayName, searchOptions.SearchString))
          {
            itemFound = itemFoundDirect;
          }
          else if(searchOptions.SearchOnDescription && !string.IsNullOrEmpty(item.Description) && SearchStringFound(item.Description, searchOptions.SearchString))
          {
            itemFound = itemFoundDirect;
          }
          else if(searchOptions.SearchOnAuthor && !string.IsNullOrEmpty(item.Author) && SearchStringFound(item.Author, searchOptions.SearchString))
          {
            itemFound = itemFoundDirect;
          }
          else if(string.IsNullOrEmpty(searchOptions.SearchString))
          {
            itemFound = itemFoundDirect;
          }
        }

        // add found item if any
        if(itemFound != null && !token.IsCancellationRequested)
        {
          lock(RepositoryItems)
          {
            RepositoryItems.Add(itemFound);
          }

          // add some delay to show search in action
          Thread.Sleep(25);
        }
      }

      // Sub directories, and the folder links below, are searched only when SubDirectoriesAlso is
      // chosen.
      if(searchOptions.DirectorySearchOption == DirectorySearchOption.SubDirectoriesAlso && !token.IsCancellationRequested)
      {
        // then look in sub directories
        foreach(RepositoryDirectoryViewModel subDirectory in directory.TreeViewItems.OfType<RepositoryDirectoryViewModel>())
        {
          if(token.IsCancellationRequested)
          {
            break;
          }

          Search(subDirectory, searchOptions, token);
        }

        // look also in links for sub directories
        if(directory.UiDirectoryKind == ExplorerDirectoryKind.QuickAccess && searchOptions.IsQuickAccessSearch)
        {
          // The cast yields null for a link whose target is not a directory; such entries are
          // skipped below.
          IEnumerable<RepositoryDirectoryViewModel> linkFolderViewModels = directory.TreeViewItems.OfType<RepositoryLinkViewModel>().Where(d => d.IsFolderLink).Select(d => d.LinkTargetViewModel as RepositoryDirectoryViewModel);

          foreach(RepositoryDirectoryViewModel linkedDirectory in linkFolderViewModels)
          {
            if(token.IsCancellationRequested)
            {
              break;
            }

            if(linkedDirectory != null)
            {
              Search(linkedDirectory, searchOptions, token);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the item when it passes every filter that is set, otherwise null; a null item gives
    /// null. Filters left at null or Undefined are not tested.
    /// </summary>
    private RepositoryItemBaseViewModel CheckItemCharacteristic(RepositorySearchOptions searchOptions, RepositoryItemBaseViewModel itemToCheck)
    {
      if(itemToCheck == null)
      {
        return null;
      }

      if(searchOptions.RepositoryType != null && searchOptions.RepositoryType != itemToCheck.RepositoryItemType)
      {
        return null;
      }

      if(searchOptions.ModuleType != ModuleTypes.Undefined && searchOptions.ModuleType != itemToCheck.BaseModuleType)
      {
        return null;
      }

      if(searchOptions.ModuleSubType != ModuleSubTypes.Undefined && searchOptions.ModuleSubType != itemToCheck.BaseModuleSubType)
      {
        return null;
      }

      // Items without a size pass the size filter. Ranges include the lower bound and exclude the
      // upper: with Small (10, 50), a row height of 49 passes, while 50 is rejected and falls into
      // Medium.
      if(searchOptions.ObjectSize != null && itemToCheck.ObjectSize != null)
      {
        if(itemToCheck.ObjectSize.TechnicRowHeight < SizeRangeDefinitions[(ObjectSizeSearchOption)searchOptions.ObjectSize].Item1 ||
           itemToCheck.ObjectSize.TechnicRowHeight >= SizeRangeDefinitions[(ObjectSizeSearchOption)searchOptions.ObjectSize].Item2)
        {
          return null;
        }
      }

      if(searchOptions.LastModifyPeriod != null)
      {
        // A date equal to DateTime.MinValue counts as unknown and is excluded whenever a period is
        // set. Item1 is the later bound and Item2 the earlier, so the date must lie between them
        // inclusive. For Yesterday that runs from the start of yesterday to the start of today.
        if(itemToCheck.DateLastModify.CompareTo(DateTime.MinValue) == 0 ||
           itemToCheck.DateLastModify.CompareTo(periodRangeDefinitions[(PeriodSearchOption)searchOptions.LastModifyPeriod].Item1) > 0 ||
           itemToCheck.DateLastModify.CompareTo(periodRangeDefinitions[(PeriodSearchOption)searchOptions.LastModifyPeriod].Item2) < 0)
        {
          return null;
        }
      }

      if(searchOptions.DateCreatedPeriod != null)
      {
        // Same test as above, applied to the creation date.
        if(itemToCheck.DateCreated.CompareTo(DateTime.MinValue) == 0 ||
           itemToCheck.DateCreated.CompareTo(periodRangeDefinitions[(PeriodSearchOption)searchOptions.DateCreatedPeriod].Item1) > 0 ||
           itemToCheck.DateCreated.CompareTo(periodRangeDefinitions[(PeriodSearchOption)searchOptions.DateCreatedPeriod].Item2) < 0)
        {
          return null;
        }
      }

      return itemToCheck;
    }

    /// <summary>
    /// The function checks for the specific item that is being checked whether its metadata have been loaded
    /// if this is not the case the function tries to load the metadata.
    /// </summary>
    private bool CheckForLoadedMetaData(RepositoryItemBaseViewModel itemToCheck)
    {
      if(itemToCheck != null)
      {
        // Returns the AreMetaDataLoaded flag of the item's concrete view model for the listed
        // types. It returns false if the item is not of the expected class, and true for null
        // items and for every other type.
        switch(itemToCheck.RepositoryItemType)
        {
          case RepositoryItemType.KnittingElement:
            return (itemToCheck as RepositoryKnittingElementViewModel)?.AreMetaDataLoaded ?? false;
          case RepositoryItemType.PatternElement:
            return (itemToCheck as RepositoryPatternElementViewModel)?.AreMetaDataLoaded ?? false;
          case RepositoryItemType.ColorArrangement:
            return (itemToCheck as RepositoryColorArrangementViewModel)?.AreMetaDataLoaded ?? false;
          case RepositoryItemType.ModuleArrangement:
            return (itemToCheck as RepositoryKnittingArrangeElementViewModel)?.AreMetaDataLoaded ?? false;
          case RepositoryItemType.YarnType:
            return (itemToCheck as RepositoryYarnTypeViewModel)?.AreMetaDataLoaded ?? false;
          case RepositoryItemType.YarnTexture:
            return (itemToCheck as RepositoryYarnTextureViewModel)?.AreMetaDataLoaded ?? false;
          case RepositoryItemType.Machine:
            return (itemToCheck as RepositoryMachineViewModel)?.AreMetaDataLoaded ?? false;
          case RepositoryItemType.LineShape:
            return (itemToCheck as RepositoryLineShapeViewModel)?.AreMetaDataLoaded ?? false;
          case RepositoryItemType.GradingShape:
            return (itemToCheck as RepositoryGradingShapeViewModel)?.AreMetaDataLoaded ?? false;
        }
      }

      return true;
    }

    #region Utility functions

    /// <summary>
    /// Row-height bands used by the size filter; Giant is open-ended up to int.MaxValue.
    /// </summary>
    private static readonly Dictionary<ObjectSizeSearchOption, Tuple<int, int>> SizeRangeDefinitions = new Dictionary<ObjectSizeSearchOption, Tuple<int, int>>
    {
      { ObjectSizeSearchOption.Tiny, new Tuple<int, int>(0, 10) },
      { ObjectSizeSearchOption.Small, new Tuple<int, int>(10, 50) },
      { ObjectSizeSearchOption.Medium, new Tuple<int, int>(50, 100) },
      { ObjectSizeSearchOption.Large, new Tuple<int, int>(100, 200) },
      { ObjectSizeSearchOption.Huge, new Tuple<int, int>(200, 300) },
      { ObjectSizeSearchOption.Giant, new Tuple<int, int>(300, int.MaxValue) }
    };

    /// <summary>
    /// Wildcards: after escaping, ? becomes . and * becomes .*, so "ab*c" becomes "ab.*c". The
    /// regex is unanchored, so it matches anywhere in the text, and an empty search string matches
    /// any text.
    /// </summary>
    private bool SearchStringFound(string text, string searchString, bool ignoreCase = true)
    {
      // Create regex based in search string
      // Replace * and ?
      searchString = Regex.Escape(searchString); // first escape original string
      searchString = searchString.Replace("\\?", ".");
      searchString = searchString.Replace("\\*", ".*");

      Regex regex = ignoreCase ? new Regex(searchString, RegexOptions.IgnoreCase) : new Regex(searchString);

      return regex.IsMatch(text);
    }

    /// <summary>
    /// Shared by all instances and rebuilt by each StartSearch; each entry holds the latest bound
    /// first and the earliest second.
    /// </summary>
    private static Dictionary<PeriodSearchOption, Tuple<DateTime, DateTime>> periodRangeDefinitions;

    private void UpdatePeriodRangeDefinitions()
    {
      DateTime date = DateTime.Now;

      DateTime startToday = date.Subtract(date.TimeOfDay);
      // Weeks start on Sunday, since DayOfWeek counts from Sunday as 0: on a Wednesday, three days
      // are subtracted from the start of today.
      DateTime startWeek = startToday.Subtract(TimeSpan.FromDays((int) date.DayOfWeek));
      DateTime startPreviousWeek = startWeek.Subtract(TimeSpan.FromDays(7));
      DateTime startMonth = new DateTime(date.Year, date.Month, 1);
      // In month 1 the previous month is month 12 of the previous year.
      DateTime startPreviousMonth = new DateTime(date.Month > 1 ? date.Year : date.Year - 1, date.Month > 1 ? date.Month - 1 : 12, 1);
      DateTime startYear = new DateTime(date.Year, 1, 1);
      DateTime startPreviousYear = new DateTime(date.Year - 1, 1, 1);

      // Current periods run from their start up to now; previous periods run from the previous
      // start to the current start.
      periodRangeDefinitions = new Dictionary<PeriodSearchOption, Tuple<DateTime, DateTime>>
      {
        { PeriodSearchOption.Today, new Tuple<DateTime, DateTime>(date, startToday) },
        { PeriodSearchOption.Yesterday, new Tuple<DateTime, DateTime>(startToday, startToday.Subtract(TimeSpan.FromDays(1))) },
        { PeriodSearchOption.ThisWeek, new Tuple<DateTime, DateTime>(date, startWeek) },
        { PeriodSearchOption.LastWeek, new Tuple<DateTime, DateTime>(startWeek, startPreviousWeek) },
        { PeriodSearchOption.ThisMonth, new Tuple<DateTime, DateTime>(date, startMonth) },
        { PeriodSearchOption.LastMonth, new Tuple<DateTime, DateTime>(startMonth, startPreviousMonth) },
        { PeriodSearchOption.ThisYear, new Tuple<DateTime, DateTime>(date, startYear) },
        { PeriodSearchOption.LastYear, new Tuple<DateTime, DateTime>(startYear, startPreviousYear) }
      };
    }

    #endregion
  }
}
