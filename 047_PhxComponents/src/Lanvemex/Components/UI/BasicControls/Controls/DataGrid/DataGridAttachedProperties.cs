using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid;

/// <summary>
/// Helper class including attached DataGrid properties
/// </summary>
public class DataGridAttachedProperties
{
    #region Constants and Statics

    /// <summary>
    /// Indicates if the row is highlighted
    /// </summary>
    public static readonly DependencyProperty IsHighlightRowProperty =
        DependencyProperty.RegisterAttached("IsHighlightRow",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    /// <summary>
    /// Indicates if these properties are used in a DataGridCell for the elements outside of a grid cell
    /// </summary>
    public static readonly DependencyProperty IsDragBackgroundProperty =
        DependencyProperty.RegisterAttached("IsDragBackground",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    /// <summary>
    /// Indicates that the object is a child of a datagrid cell
    /// </summary>
    public static readonly DependencyProperty IsDataGridChildProperty =
        DependencyProperty.RegisterAttached("IsDataGridChild",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new UIPropertyMetadata(false));

    /// <summary>
    /// Used for dragging indicator in DataGridCell item user control
    /// </summary>
    public static readonly DependencyProperty DraggingDirectionProperty =
        DependencyProperty.RegisterAttached("DraggingDirection",
                                            typeof (ExpandDirection),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(null));

    /// <summary>
    /// Can a column be dragged into a channel 
    /// </summary>
    public static readonly DependencyProperty AllowDropProperty =
        DependencyProperty.RegisterAttached("AllowDrop",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new UIPropertyMetadata(false));

    /// <summary>
    /// Indicates if columns is be tried to define by it defaultvalue 
    /// </summary>
    public static readonly DependencyProperty CanDefineByDefaultProperty =
        DependencyProperty.RegisterAttached("CanDefineByDefault",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    /// <summary>
    /// Indicates if every column inside a group should display the was attached header name
    /// </summary>
    public static readonly DependencyProperty ShowColumnGroupNamesProperty =
        DependencyProperty.RegisterAttached("ShowColumnGroupNames",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    /// <summary>
    /// Indicates if the attached column header group should be ignored
    /// </summary>
    public static readonly DependencyProperty ShowOnlyColumnsProperty =
        DependencyProperty.RegisterAttached("ShowOnlyColumns",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    /// <summary>
    /// Indicates if default row should be displayed
    /// </summary>
    public static readonly DependencyProperty ShowDefaultRowProperty =
        DependencyProperty.RegisterAttached("ShowDefaultRow",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    /// <summary>
    /// Used in DataGridAttachedProperties for every element that it would like to display the attached column header name
    /// </summary>
    public static readonly DependencyProperty ColumnHeaderHeaderNameProperty =
        DependencyProperty.RegisterAttached("ColumnHeaderHeaderName",
                                            typeof (string),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="HeaderIconHeight"/> attached property.
    /// </summary>
    public static readonly DependencyProperty HeaderIconHeightProperty =
        DependencyProperty.RegisterAttached("HeaderIconHeight",
                                            typeof (double),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(0.0));

    /// <summary>
    /// The resource used for the column header icons. Can be any type of image
    /// </summary>
    public static readonly DependencyProperty HeaderIconResourceProperty =
        DependencyProperty.RegisterAttached("HeaderIconResource",
                                            typeof (string),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(null));

    /// <summary>
    /// The resource of an optional icon rendered on top of <see cref="HeaderIconResource"/> 
    /// </summary>
    public static readonly DependencyProperty HeaderAdditionalIconResourceProperty =
        DependencyProperty.RegisterAttached("HeaderAdditionalIconResource",
            typeof (string),
            typeof (DataGridAttachedProperties),
            new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="HeaderIconWidth"/> attached property.
    /// </summary>
    public static readonly DependencyProperty HeaderIconWidthProperty =
        DependencyProperty.RegisterAttached("HeaderIconWidth",
                                            typeof (double),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(0.0));

    /// <summary>
    /// Indicates if an element inside the cell should be readonly
    /// </summary>
    public static readonly DependencyProperty IsCellReadOnlyProperty =
        DependencyProperty.RegisterAttached("IsCellReadOnly",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new UIPropertyMetadata((object) false));

    /// <summary>
    /// Indicates if the elements is the default value
    /// </summary>
    public static readonly DependencyProperty IsCellDefaultValueProperty =
        DependencyProperty.RegisterAttached("IsCellDefaultValue",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(true));

    /// <summary>
    /// Indicates if all column elements should be highlite if mouse is over headers
    /// </summary>
    public static readonly DependencyProperty IsMouseOverHighLightProperty =
        DependencyProperty.RegisterAttached("IsMouseOverHighLight",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    /// <summary>
    /// Indicates if IsRowHeaderContentBindingPath is already set
    /// </summary>
    public static readonly DependencyProperty IsRowHeaderContentBindingPathSetProperty =
        DependencyProperty.RegisterAttached("IsRowHeaderContentBindingPathSet",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata((object) false));

    /// <summary>
    /// Sets or gets if the row should be displayed as subline
    /// </summary>
    public static readonly DependencyProperty ShowRowAsSublineProperty =
        DependencyProperty.RegisterAttached("ShowRowAsSubline",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new FrameworkPropertyMetadata((object) false,
                                                                          FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// Identifies the <see cref="ContentTemplateSelector"/> attached property.
    /// </summary>
    public static readonly DependencyProperty ContentTemplateSelectorProperty =
        DependencyProperty.RegisterAttached("ContentTemplateSelector",
                                            typeof (DataTemplateSelector),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="ContentTemplate"/> attached property.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public static readonly DependencyProperty ContentTemplateProperty =
        DependencyProperty.RegisterAttached("ContentTemplate",
                                            typeof (DataTemplate),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="ShowPencilIcon"/> attached property.
    /// </summary>
    public static readonly DependencyProperty ShowPencilIconProperty =
        DependencyProperty.RegisterAttached("ShowPencilIcon",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    /// <summary>
    /// Identifies the <see cref="IgnoreThemeForHeaderIcons"/> attached property.
    /// </summary>
    public static readonly DependencyProperty IgnoreThemeForHeaderIconsProperty =
        DependencyProperty.RegisterAttached("IgnoreThemeForHeaderIcons",
                                            typeof (bool),
                                            typeof (DataGridAttachedProperties),
                                            new PropertyMetadata(false));

    #endregion

    #region Properties

    /// <summary>
    /// Determines whether the group names shall be displayed.
    /// </summary>
    /// <returns>
    /// true if the group names shall be displayed; otherwise, false.
    /// </returns>
    /// <param name="obj">Element from which to read the attached property.</param>
    public static bool GetShowColumnGroupNames(DependencyObject obj) => 
        (bool) obj.GetValue(ShowColumnGroupNamesProperty);

    /// <summary>
    /// Sets the property if the column group names should be displayed.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    public static void SetShowColumnGroupNames(DependencyObject obj, bool value) =>
        obj.SetValue(ShowColumnGroupNamesProperty, value);

    /// <summary>
    /// Determines whether on the columns itself shall be displayed.
    /// </summary>
    /// <param name="obj">Element from which to read the attached property.</param>
    /// <returns>
    ///   <c>true</c> if only the columns shall be displayed; otherwise, <c>false</c>.
    /// </returns>
    public static bool GetShowOnlyColumns(DependencyObject obj) =>
        (bool) obj.GetValue(ShowOnlyColumnsProperty);

    /// <summary>
    /// Sets the property if only the columns shall be displayed.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    [UsedImplicitly]
    public static void SetShowOnlyColumns(DependencyObject obj, bool value) =>
        obj.SetValue(ShowOnlyColumnsProperty, value);

    /// <summary>
    /// Determines whether the default row shall be shown at all.
    /// </summary>
    /// <param name="obj">Element from which to read the attached property.</param>
    /// <returns>
    ///   <c>true</c> if the default row shall be shown; otherwise, <c>false</c>.
    /// </returns>
    public static bool GetShowDefaultRow(DependencyObject obj) =>
        (bool) obj.GetValue(ShowDefaultRowProperty);

    /// <summary>
    /// Sets the property if the default row shall be shown.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    public static void SetShowDefaultRow(DependencyObject obj, bool value) =>
        obj.SetValue(ShowDefaultRowProperty, value);

    /// <summary>
    /// Determines whether the row shall be highlighted.
    /// </summary>
    /// <param name="obj">Element from which to read the attached property.</param>
    /// <returns>
    ///   <c>true</c> if the row is highlighted; otherwise, <c>false</c>.
    /// </returns>
    public static bool GetIsHighlightRow(DependencyObject obj) =>
        (bool) obj.GetValue(IsHighlightRowProperty);

    /// <summary>
    /// Sets the property if the row shall be highlighted.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    public static void SetIsHighlightRow(DependencyObject obj, bool value) =>
        obj.SetValue(IsHighlightRowProperty, value);

    /// <summary>
    /// Determines whether the pencil icon shall be shown.
    /// </summary>
    /// <param name="obj">Element from which to read the attached property.</param>
    /// <returns>
    ///   <c>true</c> if the pencil icon shall be shown; otherwise, <c>false</c>.
    /// </returns>
    public static bool GetShowPencilIcon(DependencyObject obj) =>
        (bool) obj.GetValue(ShowPencilIconProperty);

    /// <summary>
    /// Sets the property if the pencil icon shall be shown.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    public static void SetPencilIcon(DependencyObject obj, bool value) =>
        obj.SetValue(ShowPencilIconProperty, value);

    /// <summary>
    /// Determines whether the header icons use the default theme color or will show the original coloring.
    /// </summary>
    /// <param name="obj">Element from which to read the attached property.</param>
    /// <returns>
    ///   <c>true</c> if the header icons will not change theme color; otherwise, <c>false</c>.
    /// </returns>
    public static bool GetIgnoreThemeForHeaderIcons(DependencyObject obj) =>
        (bool) obj.GetValue(IgnoreThemeForHeaderIconsProperty);

    /// <summary>
    /// Sets the property <see cref="IgnoreThemeForHeaderIconsProperty"/> for the headers.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    public static void SetIgnoreThemeForHeaderIcons(DependencyObject obj, bool value) =>
        obj.SetValue(IgnoreThemeForHeaderIconsProperty, value);

    /// <summary>
    /// Gets the content template.
    /// </summary>
    /// <param name="obj">Element from which to read the attached property.</param>
    /// <returns>
    /// The value of the <see cref="ContentTemplateProperty"/> property.
    /// </returns>
    public static DataTemplate GetContentTemplate(DependencyObject obj) =>
        (DataTemplate) obj.GetValue(ContentTemplateProperty);

    /// <summary>
    /// Sets the content template.
    /// </summary>
    /// <param name="obj">Element to which to write the attached property.</param>
    /// <param name="value">The property value to set.</param>
    public static void SetContentTemplate(DependencyObject obj, DataTemplate value) =>
        obj.SetValue(ContentTemplateProperty, value);

    /// <summary>
    /// Gets the content template selector.
    /// </summary>
    /// <param name="obj">Element from which to read the attached property.</param>
    /// <returns>
    /// The value of the <see cref="ContentTemplateSelectorProperty"/> property.
    /// </returns>
    public static DataTemplateSelector GetContentTemplateSelector(DependencyObject obj) =>
        (DataTemplateSelector) obj.GetValue(ContentTemplateSelectorProperty);

    /// <summary>
    /// Sets the content template selector.
    /// </summary>
    /// <param name="obj">Element to which to write the attached property.</param>
    /// <param name="value">The property value to set.</param>
    public static void SetContentTemplateSelector(DependencyObject obj, DataTemplateSelector value) =>
        obj.SetValue(ContentTemplateSelectorProperty, value);

    /// <summary>
    /// Determines whether the row is shown as subline.
    /// </summary>
    /// <param name="obj">Element from which to read the attached property.</param>
    /// <returns>
    /// The type for the <paramref name="obj"/>'s <see cref="ShowRowAsSublineProperty"/> property.
    /// </returns>
    public static bool GetShowRowAsSubline(DependencyObject obj) =>
        (bool) obj.GetValue(ShowRowAsSublineProperty);

    /// <summary>
    /// Sets whether the row is shown as subline.
    /// </summary>
    /// <param name="obj">Element to which to write the attached property.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    public static void SetShowRowAsSubline(DependencyObject obj, bool value) =>
        obj.SetValue(ShowRowAsSublineProperty, value);

    /// <summary>
    /// Determines if a column can be dropped
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetAllowDrop(DependencyObject obj) =>
        (bool) obj.GetValue(AllowDropProperty);

    /// <summary>
    /// Indicates if the column has a definition for it's defaultvalue
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetCanDefineByDefault(DependencyObject obj) =>
        (bool) obj.GetValue(CanDefineByDefaultProperty);

    /// <summary>
    /// Gets the name of the group which should be created for the column headers
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static string GetColumnHeaderGroupName(DependencyObject obj) =>
        (string) obj.GetValue(ColumnHeaderHeaderNameProperty);

    /// <summary>
    /// Sets the dragging direction
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static ExpandDirection GetDraggingDirection(DependencyObject obj) =>
        (ExpandDirection) obj.GetValue(DraggingDirectionProperty);

    /// <summary>
    /// Identifies the <see cref="HeaderIconHeight"/> attached property.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static double GetHeaderIconHeight(DependencyObject obj) =>
        (double) obj.GetValue(HeaderIconHeightProperty);

    /// <summary>
    /// Identifies the <see cref="HeaderIconResource"/> attached property.
    /// </summary>
    /// <param name="obj">The obj.</param>
    /// <returns>
    /// The type for the <paramref name="obj"/>'s <see cref="HeaderIconResourceProperty"/> property.
    /// </returns>
    public static string GetHeaderIconResource(DependencyObject obj) =>
        (string) obj.GetValue(HeaderIconResourceProperty);

    /// <summary>
    /// Optional icon rendered on top of <see cref="HeaderIconResource"/> 
    /// </summary>
    public static string GetHeaderAdditionalIconResource(DependencyObject obj) =>
        (string)obj.GetValue(HeaderAdditionalIconResourceProperty);

    /// <summary>
    /// Gets the header icon width.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static double GetHeaderIconWidth(DependencyObject obj) =>
        (double) obj.GetValue(HeaderIconWidthProperty);

    /// <summary>
    /// Determines if the cell value has the default value
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetIsCellDefaultValue(DependencyObject obj) =>
        (bool) obj.GetValue(IsCellDefaultValueProperty);

    /// <summary>
    /// Determines if the cell is readonly
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static bool GetIsCellReadOnly(UIElement element) =>
        (bool) element.GetValue(IsCellReadOnlyProperty);

    /// <summary>
    /// Determines if this elements is a child of a datagrid cell
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetIsDataGridChild(DependencyObject obj) =>
        (bool) obj.GetValue(IsDataGridChildProperty);

    /// <summary>
    /// Determines if the backgrund should be in drag-drop view
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetIsDragBackground(DependencyObject obj) =>
        (bool) obj.GetValue(IsDragBackgroundProperty);

    /// <summary>
    /// Determines if the cell should highlight itself if mouse is over other cells
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetIsMouseOverHighLight(DependencyObject obj) =>
        (bool) obj.GetValue(IsMouseOverHighLightProperty);

    /// <summary>
    /// Determines if IsRowHeaderContentBindingPathSetProperty is already set or not
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetIsRowHeaderContentBindingPathSet(DependencyObject obj) =>
        (bool) obj.GetValue(IsRowHeaderContentBindingPathSetProperty);

    /// <summary>
    /// Sets if the column can be dropped
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetAllowDrop(DependencyObject obj, bool value) =>
        obj.SetValue(AllowDropProperty, value);

    /// <summary>
    /// Sets if the column has a definition for it's defaultvalue
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetCanDefineByDefault(DependencyObject obj, bool value) =>
        obj.SetValue(CanDefineByDefaultProperty, value);

    /// <summary>
    /// Sets the name of the group which should be created for the column headers
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetColumnHeaderGroupName(DependencyObject obj, string value) =>
        obj.SetValue(ColumnHeaderHeaderNameProperty, value);

    /// <summary>
    /// Sets the dragging direction
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetDraggingDirection(DependencyObject obj, ExpandDirection value) =>
        obj.SetValue(DraggingDirectionProperty, value);

    /// <summary>
    /// Identifies the <see cref="HeaderIconHeight"/> attached property.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetHeaderIconHeight(DependencyObject obj, double value) =>
        obj.SetValue(HeaderIconHeightProperty, value);

    /// <summary>
    /// Identifies the <see cref="HeaderIconResource"/> attached property.
    /// </summary>
    /// <param name="obj">The obj.</param>
    /// <param name="value"></param>
    // ReSharper disable once UnusedMember.Global
    public static void SetHeaderIconResource(DependencyObject obj, string value) =>
        obj.SetValue(HeaderIconResourceProperty, value);

    /// <summary>
    /// Optional icon rendered on top of <see cref="HeaderIconResource"/> 
    /// </summary>
    public static void SetHeaderAdditionalIconResource(DependencyObject obj, string value) =>
        obj.SetValue(HeaderAdditionalIconResourceProperty, value);

    /// <summary>
    /// Sets the header icon width.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetHeaderIconWidth(DependencyObject obj, double value) =>
        obj.SetValue(HeaderIconWidthProperty, value);

    /// <summary>
    /// Sets the value if the cell contains a default value
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetIsCellDefaultValue(DependencyObject obj, bool value) =>
        obj.SetValue(IsCellDefaultValueProperty, value);

    /// <summary>
    /// Sets the value if the cell is readonly
    /// </summary>
    /// <param name="element"></param>
    /// <param name="value"></param>
    public static void SetIsCellReadOnly(UIElement element, bool value) =>
        element.SetValue(IsCellReadOnlyProperty, value);

    /// <summary>
    /// Sets if this elements is a child of a datagrid cell
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetIsDataGridChild(DependencyObject obj, bool value) =>
        obj.SetValue(IsDataGridChildProperty, value);

    /// <summary>
    /// Sets if the backgrund should be in drag-drop view
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetIsDragBackground(DependencyObject obj, bool value) =>
        obj.SetValue(IsDragBackgroundProperty, value);

    /// <summary>
    /// Sets if the cell should highlight itself if mouse is over other cells
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetIsMouseOverHighLight(DependencyObject obj, bool value) =>
        obj.SetValue(IsMouseOverHighLightProperty, value);

    /// <summary>
    /// Sets or resets if IsRowHeaderColumnBindingPath{Property} is already set or not
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetIsRowHeaderContentBindingPathSet(DependencyObject obj, bool value) =>
        obj.SetValue(IsRowHeaderContentBindingPathSetProperty, value);

    #endregion
}
