using System.Runtime.InteropServices;
using System.Threading;

namespace Online
{
    internal sealed partial class _DOnlineEvents_EventProvider
    {
        /// <summary>
        /// Ends every connection this provider still holds when it is collected without Dispose.
        /// </summary>
        ~_DOnlineEvents_EventProvider()
        {
            ReleaseConnections();
        }

        /// <summary>
        /// Unadvises every sink helper still in the list and releases the connection point, under
        /// the same lock as the adds and removes. Errors of the COM side are ignored: the
        /// provider is going away.
        /// </summary>
        private void ReleaseConnections()
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _DOnlineEvents_SinkHelper sinkHelper = (_DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }

                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
