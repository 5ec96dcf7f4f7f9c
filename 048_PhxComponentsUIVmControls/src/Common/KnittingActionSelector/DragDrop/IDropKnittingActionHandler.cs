using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.DragDrop;

/// <summary>
/// Drop handling contract for <see cref="IDropKnittingActionHandler"/>
/// </summary>
internal interface IDropKnittingActionHandler
{
    /// <summary>
    /// Drops elements
    /// </summary>
    /// <param name="dragEventArgs"><see cref="DragEventArgs"/> holding passed data</param>
    bool DropElements(DragEventArgs dragEventArgs);

    /// <summary>
    /// Gets knitting element types
    /// </summary>
    /// <returns>A set of <see cref="ModuleTypes"/></returns>
    IList<ModuleTypes> GetAllowedKnittingElementTypes();

    /// <summary>
    /// Gets a bool if element can be localized
    /// </summary>
    bool GetCanLocalizeElements();

    /// <summary>
    /// Gets a bool if Colorarrangements are shown
    /// </summary>
    bool GetShowColorArrangements();

    /// <summary>
    /// Gets a bool if patternelements are shown
    /// </summary>
    bool GetShowPatternElements();

    /// <summary>
    /// Gets a bool if drop is supported
    /// </summary>
    bool GetSupportDrop();
}
