#region Using statements
// Framework
using System;

#endregion

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        #region PrivateType
        /// <summary>
        /// Flags enum: each error is a distinct power of two, so several failures can be OR-ed into
        /// one value and tested bitwise.
        /// </summary>
        [Flags]
        private enum EWorkError
        {
            /// <summary>
            /// Zero means no bit set, so success only when no error was recorded.
            /// </summary>
            ESuccess = 0,
            ECheckBorderError = 1,         // The border test is fail.
            EKeError = 2,                  // Ke Error.
            ERegionizedKeError = 4,        // Regionized Ke Error.
            EKeAuxNeedleBedError = 8,      // Ke's auxilary needle bed error .
            EMaxRackingError = 16,          // Racking value is too large.
            ETileValidError = 32,
            EPlaitError = 64,             // plaited error.
            EIgnore = 128,
            EMinRackingUnderflow = 256,
            ETileCountZero = 512,
            ENeedleCountZero = 1024,

        }
        #endregion
    }
}
