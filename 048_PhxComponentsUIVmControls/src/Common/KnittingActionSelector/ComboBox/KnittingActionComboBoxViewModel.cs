using System;
using System.Collections.Generic;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.DragDrop;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;

/// <summary>
/// View model of the knitting action combo box. The list, the folder, the selection and the drop
/// handling are those of its <see cref="KnittingActionSelectorHelper"/>, which callers set up
/// through the property; this class adds the drop-down state of the box.
/// </summary>
public class KnittingActionComboBoxViewModel : ViewModelBase, IDropKnittingActionHandler
{
    private bool isDropDownOpen;

    public KnittingActionComboBoxViewModel([NotNull] IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        KnittingActionSelectorHelper = new KnittingActionSelectorHelper(patternProjectDataViewModel);
    }

    public KnittingActionSelectorHelper KnittingActionSelectorHelper { get; }

    /// <summary>
    /// Whether the drop-down list is open; the selector opens it after the user changed the folder.
    /// </summary>
    public bool IsDropDownOpen
    {
        get => isDropDownOpen;
        set
        {
            if (isDropDownOpen != value)
            {
                isDropDownOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Raised when the selected knitting element changes, by the user, by a drop or by SetKeyOrId.
    /// </summary>
    public event EventHandler SelectedKnittingElementChanged
    {
        add => KnittingActionSelectorHelper.SelectedKnittingElementChanged += value;
        remove => KnittingActionSelectorHelper.SelectedKnittingElementChanged -= value;
    }

    public override void Cleanup()
    {
        KnittingActionSelectorHelper.Cleanup();
        base.Cleanup();
    }

    public override void OnLanguageChanged()
    {
        KnittingActionSelectorHelper.OnLanguageChanged();
        base.OnLanguageChanged();
    }

    #region Drag/Drop

    public bool DropElements(DragEventArgs dragEventArgs) => KnittingActionSelectorHelper.DropElements(dragEventArgs);

    public IList<ModuleTypes> GetAllowedKnittingElementTypes() => KnittingActionSelectorHelper.GetAllowedKnittingElementTypes();

    public bool GetCanLocalizeElements() => KnittingActionSelectorHelper.GetCanLocalizeElements();

    public bool GetShowColorArrangements() => KnittingActionSelectorHelper.GetShowColorArrangements();

    public bool GetShowPatternElements() => KnittingActionSelectorHelper.GetShowPatternElements();

    public bool GetSupportDrop() => KnittingActionSelectorHelper.GetSupportDrop();

    #endregion
}
