/*
 * Holds an internal, settable root directory path and has no other members.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.ScImportManager;

namespace CM.Services
{
    public class ServiceBase
    {
        #region Properties

        internal string RootDirectory { get; set; }

        #endregion
    }
}
