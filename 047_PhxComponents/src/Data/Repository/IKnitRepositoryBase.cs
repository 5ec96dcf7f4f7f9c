using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace Phx.Components.Data.Repository
{
  public interface IKnitRepositoryBase : IDisposable
  {
    /// <summary>
    /// Occurs when the index of the repository or an element changed.
    /// </summary>
    event EventHandler<EventArgs<Telegram>> IpcRepositoryDataChanged;

    /// <summary>
    /// Gets the instance id of the repository.
    /// </summary>
    Guid InstanzeId { get; }

    /// <summary>
    /// Both execute methods are marked NotNull, so they hand back a task rather than null even on
    /// failure.
    /// </summary>
    [NotNull]
    Task<Telegram> ExecuteSingle([NotNull] Telegram commandTelegram);

    /// <summary>
    /// ExecuteMany returns an array of telegrams for one command, suited to commands answered by
    /// several responses.
    /// </summary>
    [NotNull]
    Task<Telegram[]> ExecuteMany([NotNull] Telegram commandTelegram);

    /// <summary>
    /// Nullable, so null is distinct from zero days and means no value has been set.
    /// </summary>
    int? DaysOfChangeLog { get; set; }
  }
}
