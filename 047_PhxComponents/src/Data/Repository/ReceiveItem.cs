using System;
using System.Collections.Generic;
using System.Threading;

namespace Phx.Components.Data.Repository
{
    /// <summary>
    /// Item for event and response handling
    /// </summary>
    internal class ReceiveItem : IDisposable
    {
        /// <summary>
        /// Manual reset: once set, it stays set for any later wait.
        /// </summary>
        public ManualResetEvent CompletionEvent { get; } = new ManualResetEvent(false);
        /// <summary>
        /// Holds every part of a response, in arrival order.
        /// </summary>
        public List<Telegram> ReceivedTelegrams { get; } = new List<Telegram>();

        protected bool isDisposed;

        #region IDisposable

        /// <summary>
        /// Dispose the instance.
        /// </summary>
        /// <seealso cref="M:System.IDisposable.Dispose"/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable

        //--- Public, Private and Protected Functions ------------------------------------------------------------------------

        #region disposing implementation

        /// <summary>
        /// Dispose the instance. 
        /// Implementation of the disposing pattern.
        /// </summary>
        /// <param name="disposing">True, if called by Dispose</param>
        private void Dispose(bool disposing)
        {
            // Do disposing only once
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // The wait handle is released only on explicit Dispose.
                    this.CompletionEvent.Dispose();
                }

                // This code shall always be the last code in the if block
                // Do not dispose multiple times
                this.isDisposed = true;
            }
 
        }

        #endregion disposing implementation
    }
}
