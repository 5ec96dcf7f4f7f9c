/*
 * Holds one customer field's name and value for editing. Each real change to the name or value is
 * written through to the grading definition data, reached via ShapeCollectionViewModel. Every
 * property raises a change notification only when its value actually changes.
 */
namespace Phx.Components.UI.VmControls.Shape;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape.Interfaces;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

/// <summary>
/// The View Model for a customer field.
/// </summary>
public class CustomerFieldViewModel : ViewModelBase
{
    private bool isRenamingActive = false;
    private bool isLastItem = false;
    /// <summary>
    /// Starts empty, so a non-empty name passed to the constructor counts as a change, and its
    /// setter calls RenameCustomerField with an empty old name.
    /// </summary>
    private string fieldName = string.Empty;
    private string value = string.Empty;

    public CustomerFieldViewModel(string fieldName, string value, bool isLastItem, IShapeCollectionViewModel? shapeCollectionViewModel, ICustomerFields parentViewModel)
    {
        // ShapeCollectionViewModel must be assigned before FieldName and Value, because those
        // setters reach the grading data through it.
        this.ShapeCollectionViewModel = shapeCollectionViewModel;
        this.ParentViewModel = parentViewModel;
        this.FieldName = fieldName;
        this.Value = value;
        this.IsLastItem = isLastItem;
    }

    /// <summary>Das ParentViewModel.</summary>
    public ICustomerFields ParentViewModel { get; }

    /// <summary>Flag, das anzeigt, ob der Maus über dem Item ist.</summary>
    public bool IsMouseOver { get; set; } = false;

    /// <summary>
    /// Replacing this instance redirects where later name and value edits are written.
    /// </summary>
    public IShapeCollectionViewModel? ShapeCollectionViewModel { get; set; }

    public bool IsLastItem
    {
        get => this.isLastItem;
        set
        {
            if (this.IsLastItem != value)
            {
                this.isLastItem = value;
                this.OnAutoPropertyChanged(nameof(this.IsLastItem));
            }
        }
    }

    /// <summary>Der Name des Feldes.</summary>
    public string FieldName
    {
        get => this.fieldName;
        set
        {
            if (this.fieldName != value)
            {
                // Runs before the backing field is updated, so this.FieldName still returns the
                // old name and the entry is renamed from old to new.
                this.ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.GradingDefinitionData.RenameCustomerField(this.FieldName, value);
                this.fieldName = value;

                this.OnAutoPropertyChanged(nameof(this.FieldName));
            }
        }
    }

    /// <summary>Der Wert des Feldes.</summary>
    public string Value
    {
        get => this.value;
        set
        {
            if (this.value != value)
            {
                // Assigned first so that this.Value passes the new value, keyed under the current
                // FieldName.
                this.value = value;
                this.ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.GradingDefinitionData.SetCustomerField(this.FieldName, this.Value);
                this.OnAutoPropertyChanged(nameof(this.Value));
            }
        }
    }

    /// <summary>
    /// Unlike FieldName and Value, toggling this only notifies the view and writes no grading data.
    /// </summary>
    public bool IsRenamingActive
    {
        get => this.isRenamingActive;
        set
        {
            if (this.IsRenamingActive != value)
            {
                this.isRenamingActive = value;
                this.OnAutoPropertyChanged(nameof(this.IsRenamingActive));
            }
        }
    }
}
