/*
 * Keeps a ribbon collapsed at startup and relabels the entries of its own context menu each time
 * that menu opens. The constructor hooks the menu handler, and OnInitialized then collapses the
 * ribbon. Derived views can attach OnSelectedTabChanged to mirror tab selection onto each tab's
 * IsSelected property. When a ribbon menu opens, the handler looks at each menu item's
 * CommandParameter. If that button's command supplies UI text, the item takes the command's label;
 * if the button has no command, the label comes from a translation chosen by the button's Key.
 */
using System;
using System.Linq;
using ActiproSoftware.Windows.Controls.Bars;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Translation;

namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// Base view for <see cref="Ribbon"/>.
/// </summary>
public class RibbonBaseView : ActiproSoftware.Windows.Controls.Bars.Ribbon
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RibbonBaseView"/> class.
    /// </summary>
    public RibbonBaseView()
    {
        // Subscribed in the constructor, so every instance relabels its menus from the very first
        // time one opens.
        MenuOpening += RibbonView_OnMenuOpening;
    }

    /// <summary>
    /// Event for the selected <see cref="Tab"/> changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Origin change event.</param>
    protected void OnSelectedTabChanged(object sender, TabPropertyChangedRoutedEventArgs e)
    {
        // SetCurrentValue is used instead of a plain assignment so that bindings or styles on
        // IsSelected stay in place; the null checks cover a change with no previous tab or no new
        // tab.
        e.OldValue?.SetCurrentValue(Tab.IsSelectedProperty, false);
        // The old tab is cleared before the new one is set, so afterwards only the newly selected
        // tab reports itself as selected.
        e.NewValue?.SetCurrentValue(Tab.IsSelectedProperty, true);
    }

    /// <inheritdoc/>
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        // This runs after the base initialization, by which point markup values have been applied,
        // so the ribbon starts minimized whatever the XAML says.
        IsMinimized = true;
    }

    private void RibbonView_OnMenuOpening(object sender, BarMenuEventArgs e)
    {
        // Only the ribbon's own menu is handled; menus of any other kind open with their labels
        // untouched.
        if (e.Kind != BarMenuKind.Ribbon)
        {
            return;
        }

        // OfType skips separators and any other entries that are not BarMenuItem, so only items
        // with a Label are visited.
        var items = e.Menu.Items.OfType<BarMenuItem>();
        foreach (var barMenuItem in items)
        {
            // A WPF button whose command implements IRibbonCommandUIProvider supplies its label
            // directly; the continue keeps the later branches from overwriting it.
            if (barMenuItem.CommandParameter is System.Windows.Controls.Primitives.ButtonBase { Command: IRibbonCommandUIProvider commandUIProvider1 })
            {
                barMenuItem.Label = commandUIProvider1.Label;
                continue;
            }

            // A button without a command has no provider to ask, so its label is chosen from the
            // translation table by its Key.
            if (barMenuItem.CommandParameter is System.Windows.Controls.Primitives.ButtonBase { Command: null } barButtonBaseParameter)
            {
                // Only a BarButton carries a Key; any other button without a command keeps its
                // label.
                switch ((barMenuItem.CommandParameter as BarButton)?.Key)
                {
                    case "DatabaseExplorerCommand":
                        barMenuItem.Label = TranslationManager.Translation["KnitExplorStartRibbonCommand"].ToString();
                        break;
                    // For example, a BarButton with Key "LoadCommand" and no command gets the text
                    // stored under the translation key "Load".
                    case "LoadCommand":
                        barMenuItem.Label = TranslationManager.Translation["Load"].ToString();
                        break;
                    case "SaveCommand":
                        barMenuItem.Label = TranslationManager.Translation["Save"].ToString();
                        break;
                    case "OpenCommand":
                        barMenuItem.Label = TranslationManager.Translation["OpenDocument"].ToString();
                        break;
                    case "OpenArgyleDialogCommand":
                        barMenuItem.Label = TranslationManager.Translation["MainWindow_Ribbon_OpenArgyleDialog_Label"].ToString();
                        break;
                    case "CreateSintralFromTechnicCommand":
                        barMenuItem.Label = TranslationManager.Translation["CreateSintralMode_CreateSintral"].ToString();
                        break;
                    case "NewPatternQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["CreateNewPattern"].ToString();
                        break;
                    case "ShowPatternConfigurationCommand":
                        barMenuItem.Label = TranslationManager.Translation["ShowPatternConfigurationRibbonCommand"].ToString();
                        break;
                    case "ShowYcViewCommand":
                        barMenuItem.Label = TranslationManager.Translation["MainWindowYcView_Title"].ToString();
                        break;
                    case "StartTechnicalProcessCommand":
                        barMenuItem.Label = TranslationManager.Translation["TechnicalProcessMode_TechnicProcessing"].ToString();
                        break;
                    case "NewKnittingElementQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["CreateNewKnittingElement"].ToString();
                        break;
                    case "NewKwPatternQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["NewKwPatternCommand_Label"].ToString();
                        break;
                    // This key shares the translation entry used by
                    // NewKwPatternQuickAccessCommand, so both menu items show the same text.
                    case "NewMcJacquardQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["NewKwPatternCommand_Label"].ToString();
                        break;
                    case "NewDesignPatternQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["NewDesignPatternCommand_Label"].ToString();
                        break;
                    case "PrintCommand":
                        barMenuItem.Label = TranslationManager.Translation["PrintGradingShape"].ToString();
                        break;
                    case "NewGradingShapeQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["CreateNewGradingShape"].ToString();
                        break;
                    case "NewShapeQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["CreateNewShape"].ToString();
                        break;
                    case "ShowShapeLineDetailsViewCommand":
                        barMenuItem.Label = TranslationManager.Translation["ShowShapeLineDetailsViewCommand"].ToString();
                        break;
                    case "ShowShapeElementPropertiesCommand":
                        barMenuItem.Label = TranslationManager.Translation["TypeNameShapeEditorTextBoxDrop"].ToString();
                        break;
                    case "ShowShapeMarkPropertiesCommand":
                        barMenuItem.Label = TranslationManager.Translation["MarkingsTabTitle_ShapeEditor"].ToString();
                        break;
                    case "ShowShapeLineAttributesCommand":
                        barMenuItem.Label = TranslationManager.Translation["ToolWindowShapeLineAttributes"].ToString();
                        break;
                    case "ShowTableStitchLengthCommand":
                        barMenuItem.Label = TranslationManager.Translation["ShowStitchlengthColorsRibbonCommand"].ToString();
                        break;
                    case "ShowTableStitchDensityCommand":
                        barMenuItem.Label = TranslationManager.Translation["ShowShapeMeasureStitchDensity"].ToString();
                        break;
                    case "ShowKnittingRangeQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["ShowShapeMeasureKnittingKind"].ToString();
                        break;
                    case "NewShapeKwQuickAccessCommand":
                        barMenuItem.Label = TranslationManager.Translation["CreateNewShapeKw"].ToString();
                        break;
                }

                // The continue runs whether or not a case matched, so an unknown Key leaves the
                // item's current label and the popup-button checks below are skipped.
                continue;
            }

            // Popup buttons are tested only after the ButtonBase branches, so they are reached
            // only when the parameter is not a WPF ButtonBase matched above; a command that
            // provides UI text again supplies the label.
            if (barMenuItem.CommandParameter is ActiproSoftware.Windows.Controls.Bars.Primitives.BarPopupButtonBase { Command: IRibbonCommandUIProvider commandUiProvider2 })
            {
                barMenuItem.Label = commandUiProvider2.Label;
                continue;
            }

            // Anything that is not a popup button without a command, including a null
            // CommandParameter, is left unchanged.
            if (barMenuItem.CommandParameter is not ActiproSoftware.Windows.Controls.Bars.Primitives.BarPopupButtonBase { Command: null } barPopupButtonBaseParameter)
            {
                continue;
            }

            // The parameter is cast to BarPopupButton to read its Key; only the Redo and Undo keys
            // are translated, and any other key keeps its label.
            switch (((BarPopupButton)barMenuItem.CommandParameter).Key)
            {
                case "RedoCommand":
                    barMenuItem.Label = TranslationManager.Translation["Redo"].ToString();
                    break;
                case "UndoCommand":
                    barMenuItem.Label = TranslationManager.Translation["Undo"].ToString();
                    break;
            }
        }
    }
}
