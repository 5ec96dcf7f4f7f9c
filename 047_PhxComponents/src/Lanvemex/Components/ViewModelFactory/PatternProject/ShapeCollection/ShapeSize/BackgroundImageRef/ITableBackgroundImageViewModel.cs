/*
 * Background image table view model, typed over background image table and item data and item view
 * models, without the untyped table base.
 */
#nullable enable

using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;

public interface ITableBackgroundImageViewModel : ITableRefBaseViewModel<
    ITableRefBackgroundImage, ITableItemRefBackgroundImage, ITableItemBackgroundImageViewModel>
{
    #region events

    /// <summary>
    /// Carries both the changed item and which property changed.
    /// </summary>
    event EventHandler<EventArgs<ITableItemBackgroundImageViewModel, TableItemRefBackgroundImageProperties>>?
        ItemChanged;

    #endregion
}
