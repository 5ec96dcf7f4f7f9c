/*
 * Holds read-only display data for one texture, copied from a BitmapCpp when the item is created.
 * When the bitmap has no thumbnail, a bundled fabric image is loaded instead, so Thumbnail is
 * never left null by the constructor.
 */
using System;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.FabricView.ViewModels;

public class TextureViewModel : BindingBase
{
    public TextureViewModel(TextureManagementViewModel parentViewModel, BitmapCpp bitmap)
    {
        ParentViewModel = parentViewModel;
        Index = bitmap.Index;
        FilePath = bitmap.FileName;


        ShortFilePath = bitmap.ShortFilePath;
        Height = bitmap.Height;
        Width = bitmap.Width;
        Thumbnail = bitmap.Thumbnail;


        if (Thumbnail == null)
        {
            Thumbnail = ImageLibrary.LoadBitmap("Resources/Images/fabric.png");
        }

    }

    public TextureManagementViewModel ParentViewModel { get; }

    public System.Windows.Media.ImageSource Thumbnail { get; }

    public int Width { get; }

    public int Height { get; }

    public string FilePath { get; }

    public string ShortFilePath { get; }

    public int Index { get; }
}
