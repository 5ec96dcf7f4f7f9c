using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;

/// <summary>
/// Contract for a single YarnToColorAssignment item.
/// </summary>
public interface ITableItemYarnToColorAssignmentViewModel :
    ITableItemRefBaseViewModel<ITableItemRefYarnToColorAssignment>
{
    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefYarnToColorAssignmentProperties>> ItemChanged;

    /// <summary>
    /// Gets the main index.
    /// </summary>
    ushort MainIndex { get; }

    /// <summary>
    /// Gets the sub index.
    /// </summary>
    ushort SubIndex { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is sub item.
    /// </summary>
    bool IsSubItem { get; }

    /// <summary>
    /// Gets or sets the yarn key.
    /// </summary>
    /// <value>The yarn key.</value>
    Key16 YarnKey { get; set; }

    /// <summary>
    /// Gets or sets the thread count.
    /// </summary>
    /// <value>The thread count.</value>
    ushort ThreadCount { get; set; }

    /// <summary>
    /// Gets the color view model.
    /// </summary>
    /// <value>The color view model.</value>
    ITableItemColorViewModel ColorItemViewModel { get; }

    /// <summary>
    /// Gets the yarn view model.
    /// </summary>
    /// <value>The yarn view model.</value>
    ITableItemYarnViewModel YarnViewModel { get; }

    /// <summary>
    /// Gets a value indicating whether this instance has sub items.
    /// </summary>
    /// <value><c>true</c> if this instance has sub items; otherwise, <c>false</c>.</value>
    bool HasSubItems { get; }

    /// <summary>
    /// Gets the sub items.
    /// </summary>
    /// <value>The sub items.</value>
    IEnumerable<ITableItemYarnToColorAssignmentViewModel> SubItems { get; }

    /// <summary>
    /// Gets or sets the yarn reference key.
    /// </summary>
    /// <value>The yarn reference key.</value>
    YarnKey YarnReferenceKey { get; set; }

    /// <summary>
    /// Gets the yarn element view model.
    /// </summary>
    /// <value>The yarn element view model.</value>
    IYarnElementViewModel YarnElementViewModel { get; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>The description.</value>
    string Description { [NotNull] get; set; }
}
