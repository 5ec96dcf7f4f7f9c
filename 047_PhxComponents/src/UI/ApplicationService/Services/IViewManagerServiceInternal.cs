/*
 * Exposes only the CurrentDocumentChanged event, whose arguments carry an
 * IDocumentWindowViewModelBase.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.UI.ApplicationService.Services;

public interface IViewManagerServiceInternal
   {
   event EventHandler<EventArgs<IDocumentWindowViewModelBase>> CurrentDocumentChanged;
}
