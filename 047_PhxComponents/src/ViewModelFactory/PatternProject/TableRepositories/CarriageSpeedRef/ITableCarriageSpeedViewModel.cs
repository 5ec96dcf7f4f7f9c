using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.UI.BasicControls.Validation;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    /// <summary>
    /// View model of a <see cref="ITableCarriageSpeed"/>
    /// </summary>
    public interface ITableCarriageSpeedViewModel : ITableRefParameterBaseViewModel<ITableRefCarriageSpeed, ITableItemRefCarriageSpeed, ITableItemCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed, ITableItemNodeCarriageSpeedViewModel>
    {
        /// <summary>
        /// Will be raised if something inside of the <see cref="ITableItemRefCarriageSpeed"/> changed.
        /// </summary>
        event EventHandler<EventArgs<ITableItemCarriageSpeedViewModel, TableItemRefCarriageSpeedProperties>> ItemChanged;

        /// <summary>
        /// Gets the validation of the <see cref="TableItemRefCarriageSpeed.Index"/>.
        /// </summary>
        Validator IndexDirectValidation { get; }
    }
}
