/*
 * Wraps one customer field, its name and value, for data binding: the setters raise change
 * notifications only when a value actually changes. Renames and value edits are passed on to the
 * injected field service.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

public class CustomerFieldItemViewModel : ViewModelBase, ICustomerFieldItemViewModel
{
    private bool isRenamingActive;
    private bool isLastItem;
    private string fieldName = string.Empty;
    private string value = string.Empty;

    public CustomerFieldItemViewModel(string fieldName, string value, bool isLastItem, ICustomerFieldService fieldService)
    {
        // The service must be assigned first, because the FieldName and Value setters below call
        // it. A non-empty name or value passed here therefore already reaches the service during
        // construction.
        FieldService = fieldService;
        FieldName = fieldName;
        Value = value;
        IsLastItem = isLastItem;
    }

    /// <summary>
    /// Unlike the other properties, this one raises no change notification.
    /// </summary>
    public bool IsMouseOver { get; set; }

    public bool IsLastItem
    {
        get => isLastItem;
        set
        {
            if (IsLastItem != value)
            {
                isLastItem = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public ICustomerFieldService FieldService { get; }

    public string FieldName
    {
        get => fieldName;
        set
        {
            if (fieldName != value)
            {
                // The rename is sent while the field still holds the old name, so the service
                // receives both the old and the new name.
                FieldService.RenameCustomerField(FieldName, value);
                fieldName = value;
                OnAutoPropertyChanged();
            }
        }
    }


    public string Value
    {
        get => value;
        set
        {
            if (this.value != value)
            {
                this.value = value;
                // The value is stored before this call, so Value already returns the new value,
                // keyed by the current FieldName.
                FieldService.SetCustomerField(FieldName, Value);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsRenamingActive
    {
        get => isRenamingActive;
        set
        {
            if (IsRenamingActive != value)
            {
                isRenamingActive = value;
                OnAutoPropertyChanged();
            }
        }
    }
}
