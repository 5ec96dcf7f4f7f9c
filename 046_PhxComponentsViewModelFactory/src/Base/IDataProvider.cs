/*
 * Declares events for export-ability and read-only changes, plus an error-setting call.
 */
using System;

namespace Phx.Components.ViewModelFactory.Base;

public interface IDataProvider
{
    public event EventHandler CanExportChanged;
    public event EventHandler ReadOnlyChanged;

    public void SetErrors();
}
