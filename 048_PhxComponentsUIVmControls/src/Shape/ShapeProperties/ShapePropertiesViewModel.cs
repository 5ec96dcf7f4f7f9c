/*
 * Presents a shape collection's properties: its metadata, grading definition, modification
 * history, thumbnail and a flat list of wrappers for every single shape across all shape sizes.
 * The constructor subscribes to the shape-size collection and replays its current contents as an
 * Add. Each size in turn gets a subscription to its single-shape collection, whose contents are
 * replayed the same way, so SingleShapeViewModelCollection follows both levels of nesting.
 * Thumbnail edits are written to MetaDataViewModel.ThumbnailData first and then copied by
 * UpdateThumbnail into the lazily created ThumbnailViewModel. Hotkeys delete or rename the
 * customer field under the mouse pointer.
 */
namespace Phx.Components.UI.VmControls.Shape.ShapeProperties;

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.UI.VmControls.Common.ThumbnailView;
using Phx.Components.UI.VmControls.Shape.ShapeGradingDescription;
using Phx.Components.UI.VmControls.Shape.SingleShapeProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Extensions;

/// <summary>
/// The shape properties view model.
/// </summary>
[HelpTopic(HelpTopicId.ShapeProperties)]
public class ShapePropertiesViewModel : ViewModelBase, IHotkeyInformationPaneViewModel
{
    /// <summary>
    /// Backing field for ThumbnailViewModel; stays null until that property is first read and is
    /// then kept for the view model's lifetime.
    /// </summary>
    private ThumbnailViewModel thumbnailViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="ShapePropertiesViewModel"/> class.
    /// </summary>
    /// <param name="shapeCollectionViewModel">The shape collection view model.</param>
    /// <param name="shapeGradingDescriptionViewModel">The shape grading description view model.</param>
    public ShapePropertiesViewModel(IShapeCollectionViewModel shapeCollectionViewModel, ShapeGradingDescriptionViewModel shapeGradingDescriptionViewModel)
    {
        this.ShapeCollectionViewModel = shapeCollectionViewModel;
        this.ShapeGradingDescriptionViewModel = shapeGradingDescriptionViewModel;

        // Fills the history control with the entries of the collection's metadata modification
        // history.
        this.ModificationHistoryControlViewModel.History.AddRange(this.ShapeCollectionViewModel.MetaDataViewModel.ModificationHistory);

        // The commands must exist before ThumbnailViewModel is first read (through UpdateThumbnail
        // below), because its cached instance takes the command references once; if it were
        // created earlier, it would keep null commands.
        this.ThumbnailBrowseCommand = new ActionCommand(this.OnThumbnailBrowse);
        this.ThumbnailRefreshCommand = new ActionCommand(this.OnThumbnailRefresh);

        // Subscribe first, then replay: passing the whole collection as the item list of a
        // synthetic Add event makes the sizes already present go through the same path as sizes
        // added later.
        this.ShapeCollectionViewModel.ShapeSizeCollection.AddCollectionChanged(this.OnShapeSizeCollectionChanged);
        this.OnShapeSizeCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.ShapeCollectionViewModel.ShapeSizeCollection));

        // Pushes the stored thumbnail data into the thumbnail view model, creating that view model
        // on this first access.
        this.UpdateThumbnail();
    }

    /// <summary>
    /// Gets the modification history view model.
    /// </summary>
    public ModificationHistoryControlViewModel ModificationHistoryControlViewModel { get; } = new ModificationHistoryControlViewModel();

    /// <summary>
    /// Gets the single shape view model collection.
    /// </summary>
    public ObservableCollection<SingleShapeWrapperViewModel> SingleShapeViewModelCollection { get; } = new ObservableCollection<SingleShapeWrapperViewModel>();

    /// <summary>
    /// Gets the shape grading description view model.
    /// </summary>
    public ShapeGradingDescriptionViewModel ShapeGradingDescriptionViewModel { get; }

    /// <summary>
    /// Gets the shape collection view model.
    /// </summary>
    public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    /// <summary>
    /// Gets the grading definition view model.
    /// </summary>
    public IGradingDefinitionViewModel GradingDefinitionViewModel => this.ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel;

    /// <summary>
    /// Gets the thumbnail refresh command.
    /// </summary>
    public ActionCommand ThumbnailRefreshCommand { get; }

    /// <summary>
    /// Gets the thumbnail browse command.
    /// </summary>
    public ActionCommand ThumbnailBrowseCommand { get; }

    /// <summary>
    /// Gets a value indicating whether the shape collection is of a Kw-project.
    /// </summary>
    public bool IsKw => this.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw || false /* other version: this.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KwStud (no such project kind here) */;

    /// <summary>
    ///  Gets the name of the Fabric type.
    /// </summary>
    public string FabricTypeName
    {
        // Only FabricType.Kw maps to the Kw text; any other fabric type is shown with the fully
        // fashioned text, both looked up by key in Translation.
        get
        {
            if (this.ShapeCollectionViewModel.MetaDataViewModel.FabricType == FabricType.Kw)
            {
                return this.Translation["FabricTypeKw"].ToString();
            }
            else
            {
                return this.Translation["FabricTypeFullyFashion"].ToString();
            }
        }
    }

    /// <summary>
    /// Gets the thumbnail view model.
    /// </summary>
    public ThumbnailViewModel ThumbnailViewModel
    {
        get
        {
            // The ??= assignment creates the instance once; its initial ThumbnailData is the
            // metadata value at that moment, and later changes arrive only through
            // UpdateThumbnail.
            return this.thumbnailViewModel ??= new ThumbnailViewModel
            {
                ThumbnailData = this.ShapeCollectionViewModel.MetaDataViewModel.ThumbnailData,
                ThumbnailRefreshCommand = this.ThumbnailRefreshCommand,
                ThumbnailBrowseCommand = this.ThumbnailBrowseCommand,
            };
        }
    }

    /// <summary>
    /// The on language changed.
    /// </summary>
    public override void OnLanguageChanged()
    {
        // Each wrapper gets the language change before the base implementation runs.
        this.SingleShapeViewModelCollection.ForEach(x => x.OnLanguageChanged());

        base.OnLanguageChanged();
    }

    /// <summary>
    /// The on thumb nail browse.
    /// </summary>
    public void OnThumbnailBrowse()
    {
        CommonOpenFileDialog dialog = new CommonOpenFileDialog();
        // The filter label is translated, while the pattern list limits the dialog to the listed
        // image extensions.
        dialog.Filters.Add(new CommonFileDialogFilter(this.Translation["Properties_Pictures"].ToString(), "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif"));

        // Nothing changes unless the user confirms a file.
        if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
        {
            try
            {
                // Loads the chosen file through its absolute path; the properties must be set
                // between BeginInit and EndInit to take effect.
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(dialog.FileName, UriKind.Absolute);
                bitmap.CreateOptions = BitmapCreateOptions.None;
                bitmap.CacheOption = BitmapCacheOption.Default;
                bitmap.EndInit();

                byte[] bitmapData;
                // Whatever the source format, the image is re-encoded as PNG, so a chosen .jpg or
                // .bmp ends up stored as PNG bytes.
                var encoder = new PngBitmapEncoder();

                encoder.Frames.Add(BitmapFrame.Create(bitmap));

                using (var memoryStream = new MemoryStream())
                {
                    encoder.Save(memoryStream);
                    bitmapData = memoryStream.ToArray();
                }

                // The metadata keeps the bytes and the thumbnail view model keeps its own
                // reference, so both assignments are needed for the view to show the new image.
                this.ShapeCollectionViewModel.MetaDataViewModel.ThumbnailData = bitmapData;
                this.UpdateThumbnail();
            }
            catch (NotSupportedException)
            {
                // NotSupportedException comes from an image the decoder cannot read; the user gets
                // a warning message box through the EventAggregator, and the stored thumbnail is
                // left unchanged. Other exceptions are not caught here.
                EventAggregator.Publish(new MessageBoxMessage { Title = this.Translation["NotSupportedImageFormatImageImportMessage"].ToString(), Text = this.Translation["ImageImport_MessageBoxText_NotSupportedImageFormat"].ToString(), Image = MessageBoxMessageImage.Warning }, propertyName: nameof(this.OnThumbnailBrowse));
            }
        }
    }

    /// <summary>
    /// The on thumb nail refresh.
    /// </summary>
    public void OnThumbnailRefresh()
    {
        // Clears the stored thumbnail and passes the null on to the thumbnail view model.
        this.ShapeCollectionViewModel.MetaDataViewModel.ThumbnailData = null;
        this.UpdateThumbnail();
    }

    /// <inheritdoc/>
    public override bool HandleHotKey(KeyEventArgs e)
    {
        // Maps the key event to a configured action for this view model.
        var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

        switch (hotKeyAction)
        {
            case HotkeyActions.ShapePropertiesDeleteCustomerField:
                // Acts on the first customer field reporting the mouse over it; with no such
                // field, the case falls to break and the key goes to the base handler.
                var propertyToRemove = this.GradingDefinitionViewModel.CustomerFields.FirstOrDefault(x => x.IsMouseOver);
                if (propertyToRemove != null)
                {
                    this.GradingDefinitionViewModel.DeleteItemCommand.Execute(propertyToRemove);
                    // Returning true marks the key as handled so the base handler is skipped.
                    return true;
                }

                break;
            case HotkeyActions.ShapePropertiesRenameCustomerField:
                var propertyToRename = this.GradingDefinitionViewModel.CustomerFields.FirstOrDefault(x => x.IsMouseOver);
                if (propertyToRename != null)
                {
                    this.GradingDefinitionViewModel.RenameItemCommand.Execute(propertyToRename);
                    return true;
                }

                break;
        }

        // Reached for any other action, or when no customer field is under the mouse.
        return base.HandleHotKey(e);
    }

    /// <summary>
    /// Only Add and Remove are handled; Replace, Move and Reset change nothing here. For each added
    /// size, subscribes to its single-shape collection and replays its shapes as an Add; for each
    /// removed size, unsubscribes and replays its shapes as a Remove so their wrappers are dropped.
    /// </summary>
    private void OnShapeSizeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (var newItem in e.NewItems.OfType<IShapeSizeDataViewModel>())
                    {
                        newItem.SingleShapeCollection.AddCollectionChanged(this.OnSingleShapeCollectionChanged);
                        this.OnSingleShapeCollectionChanged(
                            newItem,
                            new NotifyCollectionChangedEventArgs(
                                NotifyCollectionChangedAction.Add,
                                newItem.SingleShapeCollection));
                    }
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    foreach (var oldItem in e.OldItems.OfType<IShapeSizeDataViewModel>())
                    {
                        oldItem.SingleShapeCollection.RemoveCollectionChanged(this.OnSingleShapeCollectionChanged);
                        this.OnSingleShapeCollectionChanged(
                            oldItem,
                            new NotifyCollectionChangedEventArgs(
                                NotifyCollectionChangedAction.Remove,
                                oldItem.SingleShapeCollection));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Adds one wrapper per added single shape, and for a removed shape finds its wrapper, cleans
    /// it up and takes it out of the list. As above, only Add and Remove have any effect.
    /// </summary>
    private void OnSingleShapeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (var newItem in e.NewItems.OfType<ISingleShapeDataViewModel>())
                    {
                        var viewModel = new SingleShapeWrapperViewModel(newItem);

                        this.SingleShapeViewModelCollection.Add(viewModel);
                    }
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    foreach (var oldItem in e.OldItems.OfType<ISingleShapeDataViewModel>())
                    {
                        // Matching is by reference on the wrapped data view model, so a wrapper is
                        // found only for the same instance it was created with.
                        var viewModel = this.SingleShapeViewModelCollection.FirstOrDefault(itm => itm.SingleShapeDataViewModel == oldItem);
                        // Cleanup runs before the wrapper leaves the list; the null-conditional
                        // call covers a shape that has no wrapper.
                        viewModel?.Cleanup();
                        this.SingleShapeViewModelCollection.Remove(viewModel);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Reading ThumbnailViewModel here creates it when needed, so this also works as the first
    /// access during construction.
    /// </summary>
    private void UpdateThumbnail()
    {
        this.ThumbnailViewModel.ThumbnailData = this.ShapeCollectionViewModel.MetaDataViewModel.ThumbnailData;
    }
}
