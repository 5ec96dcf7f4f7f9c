/*
 * Breadcrumb item exposing one settable folder or file name string.
 */
namespace Phx.Components.UI.BasicControls.Controls.Breadcrumb;


public interface IFolderFileItem
    {
    string FolderOrFileName { get; set; }
    }
