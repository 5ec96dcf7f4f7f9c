/*
 * Describes one stored layout: an identifier, layout and view XML, a window state string, a sort
 * index, a name given by a translation key or by the user, a type and a preview image.
 * PreviewImage is read-only, so SetPreviewImage supplies it from raw bytes. ItemChanged carries a
 * LayoutConfigurationItemProperties value.
 */
using Phx.Components.ViewModelFactory.Option.Layout.Enum;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.Layout;

public interface ILayoutConfigurationItemViewModel : INotifyPropertyChanged
{
    Guid Id { get; set; }
    XElement Layout { get; set; }
    XElement ViewConfiguration { get; set; }
    string MainWindowPositionSizeAndWindowsState { get; set; }
    ImageSource PreviewImage { get; }
    void SetPreviewImage(byte[] imageAsByteStream);
    ushort SortIndex { get; set; }
    string TranslationNameKey { get; set; }
    LayoutType Type { get; set; }
    string UserDefinedName { get; set; }
    event EventHandler<EventArgs<LayoutConfigurationItemProperties>> ItemChanged;
}
