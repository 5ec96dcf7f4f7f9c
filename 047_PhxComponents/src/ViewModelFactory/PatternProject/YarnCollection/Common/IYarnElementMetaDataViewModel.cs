/*
 * Declares the editable metadata view model used by yarn elements: name, file path, variant,
 * color, thumbnail, flags for origin and visibility, descriptive texts and a modification history.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

public interface IYarnElementMetaDataViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    string Name { get; set; }
    string FilePath { get; set; }
    long Variant { get; set; }
    IThumbnail Thumbnail { get; }
    DataColor Color { get; set; }

    /// <summary>
    /// Stored as ushort, so the sort position for the project tool windows ranges from 0 to 65535.
    /// </summary>
    ushort SortIndexForToolWindowsInProject
    {
        get;
        set;
    }

    bool IsFirmware { get; set; }
    bool IsFromDb { get; set; }
    bool IsOutOfDate { get; set; }
    bool IsHiddenCps { get; set; }
    bool IsHiddenCpsDesign { get; set; }
    /// <summary>
    /// Get-only and read-only, so the history cannot be edited through this view model.
    /// </summary>
    IReadOnlyList<IModificationHistoryItem> ModificationHistory { get; }
    string Description { get; set; }
    int ShaderVersion { get; set; }
    string Composition { get; set; }
    string Producer { get; set; }
    string Comment { get; set; }
    bool IsUsed { get; set; }
    bool IsReferenced { get; set; }
}
