using System;
using System.Security;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Overlay;

namespace Phx.Components.Native
{
    // ===========================================================================================
    //
    // This is the pendant to MergedOverlayNativeState and is needed, so the user of type libraries can manipulate data
    // without getting in touch with native code, which is not possible.
    //
    // This class manages a native object pointer to a native MergedOverlayNativeState. The pointer is created on calling
    // Create() and deleted on disposal.
    //
    // ===========================================================================================


    internal partial class MergedOverlayNativeState : Data.PatternData.State.IMergedOverlayNativeState, IDisposable
    {

        #region Private fields

        /// <summary>
        /// Stays null until Create is called; reading NrOfNeedles before then dereferences null.
        /// </summary>
        private unsafe CMergedOverlayNativeState* pNativeState;

        #endregion


        #region Interface methods

        /// <summary>
        /// Creates a new CMergedOverlayNativeState for the given number of needles and rows
        /// </summary>
        public virtual unsafe void Create(int nrOfNeedles, int nrOfRows)
        {
            // Calling Create again overwrites the pointer without releasing the earlier native
            // state.
            this.pNativeState = NewNativeState(nrOfNeedles, nrOfRows);
        }

        #endregion

        #region Ineterface properties

        public virtual unsafe int NrOfNeedles
        {
            get
            {
                // Reads the first four bytes of the native state as the needle count, so that
                // field must stay first in the native layout.
                return *(int*)this.pNativeState;
            }
        }

        public virtual unsafe int NrOfRows
        {
            get
            {
                return NativeModule.GetNrOfRows(this.pNativeState);
            }
        }

        #endregion

        #region Native state

        private unsafe CMergedOverlayNativeState* NewNativeState(int nrOfNeedles, int nrOfRows)
        {
            return NativeModule.CreateMergedOverlayNativeState(nrOfNeedles, nrOfRows);
        }

        /// <summary>
        /// The pointer is destroyed, freed with its struct size (16 bytes) and then nulled, so a
        /// second call does nothing.
        /// </summary>
        private unsafe void ReleaseNativeState()
        {
            if (this.pNativeState != null)
            {
                NativeModule.DestroyMergedOverlayNativeState(this.pNativeState);
                NativeModule.Delete(this.pNativeState, 16uL);

                this.pNativeState = null;
            }
        }

        #endregion

        /// <summary>
        /// Native state is released only on explicit Dispose; there is no finalizer, so an
        /// undisposed instance leaves it allocated.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNativeState();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
       
    }

}
