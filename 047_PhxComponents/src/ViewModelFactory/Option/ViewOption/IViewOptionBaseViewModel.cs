/*
 * Shared view option settings: identity, scroll offset, zoom, floating size and state, last
 * container and a read-only modified flag; every view properties enum here opens with the first
 * seven.
 */
using Phx.Components.Data;
using System;
using System.Windows;

namespace Phx.Components.ViewModelFactory.Option.ViewOption
{
  public interface IViewOptionBaseViewModel : IOptionBase
  {
    Guid Id { get; }
    Guid SerializationId { get; }
		Position<double> ScrollViewerOrNeedlePositionOffset { get; set; }
    double Zoom { get; set; }
    Size InitialFloatingSize { get; set; }
    bool OpenFloating { get; set; }
		String LastDisplayContainer { get; set; }
    bool IsModified { get; }
  }
}
