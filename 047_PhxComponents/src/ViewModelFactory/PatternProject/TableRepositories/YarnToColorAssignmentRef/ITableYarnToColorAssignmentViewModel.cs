using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;

/// <summary>
/// Contract for a YarnToColorAssignment table reference.
/// </summary>
public interface ITableYarnToColorAssignmentViewModel : ITableRefBaseViewModel<
    ITableRefYarnToColorAssignment, ITableItemRefYarnToColorAssignment, ITableItemYarnToColorAssignmentViewModel>
{
    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<ITableItemYarnToColorAssignmentViewModel, TableItemRefYarnToColorAssignmentProperties>>
        ItemChanged;
}
