namespace Phx.Helper;

using System.Collections.ObjectModel;
using System.IO;

using Phx.Components.UI.BasicControls.BaseClasses;

/// <summary>
/// Class for storing information about how many single patterns are selected and how many single patterns
/// have a higher version than those already on the server.
/// </summary>
public class UploadInfo : BindingBase
{
    private string singlePatternToUploadDescription = string.Empty;
    private string singlePatternToUpdateDescription = string.Empty;

    public UploadInfo()
    {
        // Both collections start empty and non-null, so callers can add items without a null
        // check; replacing a collection through its setter raises no change notification.
        this.FilesToUpload = [];
        this.FilesToUpdate = [];
        // Price starts at zero and, like the other auto-properties, raises no change notification
        // when set.
        this.Price = 0;
    }

    /// <summary>
    /// Gets or sets variable to store the name and the path for the selected pattern file.
    /// </summary>
    public string PatternFileName { get; set; }

    /// <summary>
    /// Gets or sets variable to store the single patterns, for which a file on the server is not existing.
    /// </summary>
    public ObservableCollection<FileInfo> FilesToUpload { get; set; }

    /// <summary>
    /// Gets or sets variable to store the single patterns, whose version on the server is lower than the
    /// version of a newly selected single pattern.
    /// </summary>
    public ObservableCollection<FileInfo> FilesToUpdate { get; set; }

    /// <summary>
    /// Gets or sets variable to store the name and version of the single patterns to upload.
    /// </summary>
    public string SinglePatternToUploadDescription
    {
        get => this.singlePatternToUploadDescription;
        set
        {
            // The field is only overwritten when the value differs, but a change notification is
            // raised on every set, so bindings refresh even when the same text is assigned again.
            if (this.SinglePatternToUploadDescription != value)
            {
                this.singlePatternToUploadDescription = value;
            }

            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets variable to store the name and version of the single patterns to update.
    /// </summary>
    public string SinglePatternToUpdateDescription
    {
        get => this.singlePatternToUpdateDescription;
        set
        {
            // Same rule as the upload description: the notification fires on every assignment,
            // whether or not the value changed.
            if (this.SinglePatternToUpdateDescription != value)
            {
                this.singlePatternToUpdateDescription = value;
            }

            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the price depending on the number of all single patterns
    /// on the server plus the amount of patterns for which files were selected
    /// no matter if the files are new or an update.
    /// </summary>
    public double Price { get; set; }
}
