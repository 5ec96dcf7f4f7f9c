using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Phx.Components.Business
{
    [Guid("9E9E80BE-28BC-4EAB-867D-C9DFFD1A7F5D")]
    public interface IUpdate : IDisposable
    {
        /// <summary>
        /// Reports download progress as an int value.
        /// </summary>
        event EventHandler<System.EventArgs<int>> DownloadProgressChanged;
        /// <summary>
        /// Raised when a download ends; the bool carries the outcome.
        /// </summary>
        event EventHandler<System.EventArgs<bool>> DownloadProgressCompleted;

        string ApplicationName { get; }
        string CompanyName { get; }
        DateTime Date { get; }
        Guid Id { get; }
        string ApplicationVersion { get; }

        /// <summary>
        /// Gets the path to the location containing the update packages on the file system.
        /// </summary>
        string DownloadsFolder { get; }

        string HostServer { get;}

        IUpdateInformation LoadUpdateInformation();
        /// <summary>
        /// Downloads the update package; CancelDownload stops a running download.
        /// </summary>
        Task Download();
        void CancelDownload();
    }
}
