/*
 * Keeps a list of raster display entries and the Guid of the current one, and saves and loads both
 * as XML. The constructor seeds five user-defined entries with fixed Ids. Load and AddEntry match
 * entries by Id, so a saved entry with one of those Ids updates the seeded entry instead of adding
 * a second one. Items is the writable list and Collection is a read-only view over it, so both
 * show the same entries. Only user-defined entries are saved or taken back by Load, and Load then
 * makes sure CurrentEntry names an existing entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

public class RasterViewDisplayParameterOptionViewModel : BindingBase, IRasterViewDisplayParameterOptionViewModel
{
    private readonly UiWeakEvent changedEvent = new UiWeakEvent();
    /// <summary>
    /// Guid of the selected entry; Load and UseValues keep it pointing at an entry in Items where
    /// they can.
    /// </summary>
    private Guid currentEntry;

    public ObservableCollection<IRasterViewDisplayParameterEntryViewModel> Items { get; } = new ObservableCollection<IRasterViewDisplayParameterEntryViewModel>();

    public RasterViewDisplayParameterOptionViewModel()
    {
        // The read-only view wraps Items, so adds and removes on Items show up in Collection and
        // in its change notifications.
        Collection = new ReadOnlyObservableCollection<IRasterViewDisplayParameterEntryViewModel>(Items);

        // The initializer assignments run through the setters, so each seeded entry raises Changed
        // for IsUserDefined before anything can subscribe.
        Items.Add(new RasterViewDisplayParameterEntryViewModel
        {
            // Foreground = RasterViewImageForegroundMode.ForegroundOriginal, (other version: no such foreground mode here)
            // Background = RasterImageBackgroundMode.ClearTrnsparent, (other version: no such background mode here)
            IsUserDefined = true,
            Id = SymbolViewDisplayParameterDefaultOption.UserDefinitionId1
        });

        Items.Add(new RasterViewDisplayParameterEntryViewModel
        {
            // Foreground = RasterViewImageForegroundMode.ForegroundOriginal, (other version: no such foreground mode here)
            // Background = RasterImageBackgroundMode.BlackIsTransparent, (other version: no such background mode here)
            IsUserDefined = true,
            Id = SymbolViewDisplayParameterDefaultOption.UserDefinitionId2
        });

        Items.Add(new RasterViewDisplayParameterEntryViewModel
        {
            // Foreground = RasterViewImageForegroundMode.ForegroundOriginal, (other version: no such foreground mode here)
            // Background = RasterImageBackgroundMode.BlackIsTransparent, (other version: no such background mode here)
            IsUserDefined = true,
            Id = SymbolViewDisplayParameterDefaultOption.UserDefinitionId3
        });

        Items.Add(new RasterViewDisplayParameterEntryViewModel
        {
            // Foreground = RasterViewImageForegroundMode.ForegroundOriginal, (other version: no such foreground mode here)
            // Background = RasterImageBackgroundMode.BlackIsTransparent, (other version: no such background mode here)
            IsUserDefined = true,
            Id = SymbolViewDisplayParameterDefaultOption.UserDefinitionId4
        });

        Items.Add(new RasterViewDisplayParameterEntryViewModel
        {
            // Foreground = RasterViewImageForegroundMode.ForegroundOriginal, (other version: no such foreground mode here)
            // Background = RasterImageBackgroundMode.BlackIsTransparent, (other version: no such background mode here)
            IsUserDefined = true,
            Id = SymbolViewDisplayParameterDefaultOption.UserDefinitionId5
        });
    }

    public Guid CurrentEntry
    {
        get => currentEntry;
        set
        {
            if (CurrentEntry != value)
            {
                currentEntry = value;
                FireChangedEvent(RasterViewDisplayParameterOptionProperties.CurrentEntry);
                OnAutoPropertyChanged();
            }
        }
    }

    public ReadOnlyObservableCollection<IRasterViewDisplayParameterEntryViewModel> Collection { get; }

    /// <summary>
    /// Adds newEntry and returns true unless an entry with the same Id exists. In that case it
    /// copies background, foreground and middle-horizontal onto the existing entry, leaves that
    /// entry's IsUserDefined and the entry object itself in place, and returns false.
    /// </summary>
    public bool AddEntry(IRasterViewDisplayParameterEntryViewModel newEntry)
    {
        if (Items.Any(i => i.Id == newEntry.Id))
        {
            // override configuration
            var existing = Items.FirstOrDefault(i => i.Id == newEntry.Id);

            if (existing != null)
            {
                existing.Background = newEntry.Background;
                existing.Foreground = newEntry.Foreground;
                existing.MiddleHorizontal = newEntry.MiddleHorizontal;
            }

            return false;
        }

        Items.Add(newEntry);
        return true;
    }

    /// <summary>
    /// Creates an entry with a fresh Guid but does not add it; AddEntry puts it into Items.
    /// </summary>
    public IRasterViewDisplayParameterEntryViewModel CreateNewEntry() => new RasterViewDisplayParameterEntryViewModel();

    /// <summary>
    /// Returns true whether or not entryToRemove was in Items.
    /// </summary>
    public bool RemoveEntry(IRasterViewDisplayParameterEntryViewModel entryToRemove)
    {
        Items.Remove(entryToRemove);
        return true;
    }

    public event EventHandler<EventArgs<RasterViewDisplayParameterOptionProperties>> Changed
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    /// <summary>
    /// Writes version 1, the current Guid and one Item child per user-defined entry. OfType skips
    /// entries of other IRasterViewDisplayParameterEntryViewModel implementations. Items are
    /// appended after any children targetElement already has.
    /// </summary>
    public XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 1);
        targetElement.SetAttributeValue(nameof(CurrentEntry), CurrentEntry);

        foreach (var itm in Items.OfType<RasterViewDisplayParameterEntryViewModel>())
        {
            if (itm.IsUserDefined)
            {
                targetElement.Add(itm.Save(new XElement("Item")));
            }
        }

        return targetElement;
    }

    /// <summary>
    /// Returns false without changes for a missing or unknown Version. Items are read before
    /// CurrentEntry, so a current Guid that names a loaded entry is found by the check below.
    /// </summary>
    public bool Load(XElement node)
    {
        var versionAttribute = node.Attribute("Version");

        if (versionAttribute != null)
        {
            switch (versionAttribute.Value)
            {
                case "1":
                    foreach (var element in node.Elements())
                    {
                        if (element.Name.LocalName == "Item")
                        {
                            var entry = new RasterViewDisplayParameterEntryViewModel();

                            // An Item whose own Load fails, or that is not user-defined, is
                            // dropped.
                            if (entry.Load(element) && entry.IsUserDefined)
                            {
                                // only add user defined.
                                AddEntry(entry);
                            }
                        }
                    }

                    foreach (var attribute in node.Attributes())
                    {
                        if (string.IsNullOrEmpty(attribute.Value))
                        {
                            continue;
                        }

                        if (!Enum.TryParse(attribute.Name.LocalName, out RasterViewDisplayParameterOptionProperties parameter))
                        {
                            continue;
                        }

                        switch (parameter)
                        {
                            case RasterViewDisplayParameterOptionProperties.CurrentEntry:
                            {
                                // Guid.Parse throws FormatException on text that is not a Guid.
                                // The field is set directly, so no Changed event is raised here.
                                var guid = Guid.Parse(attribute.Value);
                                currentEntry = guid;
                                break;
                            }
                        }
                    }

                    // Default to the first entry that is not user defined
                    if (!Collection.All(itm => itm.Id != CurrentEntry))
                    {
                        // Some entry already carries the current Guid, so the selection is kept;
                        // the result is true whenever Items holds an entry.
                        return Items.Any();
                    }

                    // Fallback when CurrentEntry names no entry. With only the five seeded
                    // entries, all user-defined, no match is found, so the first seeded entry
                    // becomes current through the setter, which raises Changed.
                    var existing = Collection.FirstOrDefault(itm => !itm.IsUserDefined);

                    if (existing != null)
                    {
                        CurrentEntry = existing.Id;
                    }
                    else
                    {
                        var first = Collection.FirstOrDefault();

                        if (first != null)
                        {
                            CurrentEntry = first.Id;
                        }
                    }

                    // True whenever at least one entry exists, which the seeded entries give an
                    // instance whose entries have not been removed.
                    return Items.Any();

                default:
                    return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Copies background, foreground and middle-horizontal from each source entry onto the entry
    /// here with the same Id, through their setters. Source entries with no match are not added,
    /// and no entries are removed.
    /// </summary>
    internal void UseValues(IRasterViewDisplayParameterOptionViewModel source)
    {
        foreach (var itm in source.Collection)
        {
            var existing = Collection.FirstOrDefault(i => i.Id == itm.Id);

            if (existing != null)
            {
                existing.Background = itm.Background;
                existing.Foreground = itm.Foreground;
                existing.MiddleHorizontal = itm.MiddleHorizontal;
            }
        }

        // CurrentEntry is taken from source only when it names an entry here; otherwise the
        // current selection stays.
        var currentItem = Collection.FirstOrDefault(col => col.Id == source.CurrentEntry);

        if (currentItem != null)
        {
            CurrentEntry = source.CurrentEntry;
        }
    }

    /// <summary>
    /// Raises Changed only; like the entries, this option sets no modified flag.
    /// </summary>
    private void FireChangedEvent(RasterViewDisplayParameterOptionProperties property) => changedEvent.FireEvent(this, new
        EventArgs<RasterViewDisplayParameterOptionProperties>(property));
}
