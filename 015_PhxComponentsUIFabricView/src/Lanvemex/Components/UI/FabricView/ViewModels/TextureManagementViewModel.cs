/*
 * Manages the list of stitch textures behind a StitchTextureOptionViewModel. One
 * ObservableCollection backs two views, both sorted by Index. TextureListCollectionView hides
 * entries with a negative Index, while SelectionTextureListCollectionView shows everything,
 * including the "No Texture" placeholder with Index -1, which sorts first. The add command opens a
 * file dialog for PNG, JPG or BMP images, and the remove command takes an item out of the shared
 * collection, so both views update together.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.FabricView.ViewModels;

public class TextureManagementViewModel : BindingBase
{
    public TextureManagementViewModel(StitchTextureOptionViewModel optionViewModel)
    {
        ParentViewModel = optionViewModel;
        TextureCollection = new ObservableCollection<TextureViewModel>();
        // The placeholder uses Index -1 so that the filter keeps it out of the management list
        // while the selection list still offers it as the first choice.
        TextureViewModel newPlaceHolderTexture = new TextureViewModel(this, new BitmapCpp {Index=-1, FileName = "No Texture", Width = -1, Height = -1, Thumbnail = null});
        TextureCollection.Add(newPlaceHolderTexture);
        
        TextureViewModel dummyItem = null;
        TextureListCollectionView = new ListCollectionView(TextureCollection);
        // The null dummyItem only gives the lambda a typed expression, so Property.NameOf can name
        // the Index property for sorting.
        TextureListCollectionView.SortDescriptions.Add(new SortDescription(propertyName: Property.NameOf(()=>dummyItem.Index), ListSortDirection.Ascending));
        TextureListCollectionView.Filter = TextureFilter;

        SelectionTextureListCollectionView = new ListCollectionView(TextureCollection);
        SelectionTextureListCollectionView.SortDescriptions.Add(new SortDescription(propertyName: Property.NameOf(()=>dummyItem.Index), ListSortDirection.Ascending));

        AddNewTextureCommand = new ActionCommand(OnAddNewTextureCommandExecute);
        RemoveTextureCommand = new ActionCommand<TextureViewModel>(OnRemoveTextureCommandExecute);
    }

    public ListCollectionView SelectionTextureListCollectionView { get; }
    public ActionCommand<TextureViewModel> RemoveTextureCommand { get; }

    public ActionCommand AddNewTextureCommand { get; set; }
    public ListCollectionView TextureListCollectionView { get; }

    public ObservableCollection<TextureViewModel> TextureCollection { get; }

    public StitchTextureOptionViewModel ParentViewModel { get; }

    public void LoadBitmaps()
    {
    }

    /// <summary>
    /// Accepts only TextureViewModel items with Index 0 or higher. Any other object, null, or the
    /// -1 placeholder is hidden.
    /// </summary>
    private bool TextureFilter(object obj)
    {
        var textureModel = obj as TextureViewModel;
        if (textureModel != null && textureModel.Index >= 0)
            return true;

        return false;
    }

    /// <summary>
    /// A null argument is ignored. The command itself does not exclude the placeholder; only the
    /// filtered view keeps it from being shown there.
    /// </summary>
    private void OnRemoveTextureCommandExecute(TextureViewModel textureViewModel)
    {
        if (textureViewModel != null)
        {
            TextureCollection.Remove(textureViewModel);
        }
    }

    private void OnAddNewTextureCommandExecute()
    {
        var filePickerDialog = new CommonOpenFileDialog();

        filePickerDialog.Filters.Add(new CommonFileDialogFilter("PNG", ".png"));
        filePickerDialog.Filters.Add(new CommonFileDialogFilter("JPG", ".jpg"));
        filePickerDialog.Filters.Add(new CommonFileDialogFilter("BMP", ".bmp"));

        filePickerDialog.DefaultExtension = ".png";

        // Any result other than Cancel is treated as a chosen file.
        if (filePickerDialog.ShowDialog() != CommonFileDialogResult.Cancel)
        {
            string fileName = filePickerDialog.FileName;
            // The selected filter's extension is appended only when the name has neither a
            // directory nor an extension, that is, when it equals its own extension-less file
            // name.
            if (fileName == Path.GetFileNameWithoutExtension(fileName))
                fileName += filePickerDialog.Filters[filePickerDialog.SelectedFileTypeIndex].Extensions?.ToString();
        }

        filePickerDialog.Dispose();
    }
}
