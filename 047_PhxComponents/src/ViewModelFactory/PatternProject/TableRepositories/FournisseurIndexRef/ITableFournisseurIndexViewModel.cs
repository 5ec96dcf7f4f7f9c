using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base;
using System.Linq;
using System.Windows.Media;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;

/// <summary>
/// The contract of TableFournisseurIndexViewModel, as its callers use it.
/// </summary>
public interface ITableFournisseurIndexViewModel : ITableRefBaseViewModel<ITableRefFournisseurIndex, ITableItemRefFournisseurIndex, ITableItemFournisseurIndexViewModel>
{
}
