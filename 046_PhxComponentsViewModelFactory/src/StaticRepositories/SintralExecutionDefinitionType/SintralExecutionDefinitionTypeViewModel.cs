/*
 * Holds the fixed list of execution-definition items offered for selection, built in the
 * constructor from four explicitly named values.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;

public class SintralExecutionDefinitionTypeViewModel :
    StaticRepository<ISintralExecutionDefinitionTypeItemViewModel, Data.PatternData.Tables.SintralExecutionDefinitionType>,
    ISintralExecutionDefinitionTypeViewModel
{
    public SintralExecutionDefinitionTypeViewModel()
    {
        // The list is filled in a local and assigned to InternalItems in one step, so the property
        // receives a complete collection. The order here is the display order: Undefined,
        // BeforeStroke, AfterStroke, BeforeSystem. A new enum member appears only if a line is
        // added.
        var types = new AsyncObservableCollection<ISintralExecutionDefinitionTypeItemViewModel>();
        types.Add(this.CreateNewItem(Data.PatternData.Tables.SintralExecutionDefinitionType.Undefined));
        types.Add(this.CreateNewItem(Data.PatternData.Tables.SintralExecutionDefinitionType.BeforeStroke));
        types.Add(this.CreateNewItem(Data.PatternData.Tables.SintralExecutionDefinitionType.AfterStroke));
        types.Add(this.CreateNewItem(Data.PatternData.Tables.SintralExecutionDefinitionType.BeforeSystem));
        this.InternalItems = types;
    }
    internal sealed override ISintralExecutionDefinitionTypeItemViewModel CreateNewItem(Data.PatternData.Tables.SintralExecutionDefinitionType value)
    {
        return new SintralExecutionDefinitionTypeItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
    }
}
