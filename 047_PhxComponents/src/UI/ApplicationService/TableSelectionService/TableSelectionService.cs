using System;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.ApplicationService.TableSelectionService
{
    /// <summary>
    /// Table selection service (written from ITableSelectionService; no file held it). Nothing
    /// calls HighlightRow and it names no table, so its work is not known.
    /// </summary>
    internal class TableSelectionService : ITableSelectionService
    {
        public TableSelectionService(IApplicationService applicationService)
        {
            this.ApplicationService = applicationService;
        }

        public IApplicationService ApplicationService { get; }

        public void HighlightRow()
        {
            throw new NotSupportedException("HighlightRow: no caller shows which table it works on.");
        }
    }
}
