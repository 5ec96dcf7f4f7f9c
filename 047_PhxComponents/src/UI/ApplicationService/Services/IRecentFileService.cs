/*
 * Contract for a recent-files list: add by Uri, remove by file name, refresh the taskbar.
 */
using System;

namespace Phx.Components.UI.ApplicationService.Services;

public interface IRecentFileService
{
    void Add(Uri location);

    void Remove(string filename);

    void UpdateTaskBar();
}
