namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;

using System;
using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;


/// <summary>
/// The type interface of a <see cref="ITableItemRefYarn"/>.
/// </summary>
public interface ITableItemYarnViewModel
    : ITableItemRefBaseViewModel<ITableItemRefYarn>
{
    #region properties

    /// <summary>
    /// A string that describes the item.<para/>
    /// <see langword="Display Name: "/>Description<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    [NotNull]
    string Description { get; set; }

    /// <summary>
    /// A shortened form of the description for narrow displays; read-only, so it changes only
    /// through the description and is not raised separately by the item change event. Its value
    /// always follows the description.
    /// </summary>
    string ShortDescription { get; }

    /// <summary>
    /// The color of this element.
    /// </summary>
    [NotNull]
    DataColor ItemColor { get; set; }

    /// <summary>
    /// The number of the yarn.<para/>
    /// <see langword="Display Name: "/>Yarn No.<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    [NotNull]
    string YarnNumber { get; set; }

    /// <summary>
    /// The unit of yarn quality measure.<para/>
    /// <see langword="Display Name: "/>Unit F/G<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    YarnQualityUnit QualityUnit { get; set; }

    /// <summary>
    /// The quality measure of the yarn.<para/>
    /// <see langword="Display Name: "/>Quality<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    double Quality { get; set; }

    /// <summary>
    /// Number of threads in one yarn.<para/>
    /// <see langword="Display Name: "/>Threads in yarn<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    int ThreadsInYarn { get; set; }

    /// <summary>
    /// The image to use for representing a thread of this yarn.<para/>
    /// <see langword="Display Name: "/>Picture Yarn (OP)<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    Key16 ImageKey { get; set; }

    /// <summary>
    /// The vendor of this yarn.<para/>
    /// <see langword="Display Name: "/>Vendor<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    [NotNull]
    string Vendor { get; set; }

    /// <summary>
    /// The producer of this yarn.<para/>
    /// <see langword="Display Name: "/>Producer<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    [NotNull]
    string Producer { get; set; }

    /// <summary>
    /// The composition of this yarn.<para/>
    /// <see langword="Display Name: "/>Composition<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    [NotNull]
    string Composition { get; set; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="Quality"/>.
    /// </summary>
    ushort ValueRangeMaximumQuality { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="Quality"/>.
    /// </summary>
    ushort ValueRangeMinimumQuality { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="ThreadsInYarn"/>.
    /// </summary>
    ushort ValueRangeMaximumThreadsInYarn { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="ThreadsInYarn"/>.
    /// </summary>
    ushort ValueRangeMinimumThreadsInYarn { get; }

    #endregion properties

    #region events

    /// <summary>
    /// An event that is done if any value of the item has changed.<br/>
    /// Inherited by several interfaces as base interface for action.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefYarnProperties>>? ItemChanged;

    #endregion events
}
