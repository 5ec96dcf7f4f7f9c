/*
 * Mirrors color arrangement data by needle bed side or over the vertical axis; both methods return
 * void, so any result is a change to the object passed in.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Business
{
    [Guid("C5CC21D2-7C54-4EAD-8256-BAE88B1BEF89")]
    public interface ICAMirroring
    {
        void MirrorNeedleBedSide(IColorArrangementData colorArrangementData);

        void MirrorOverVerticalAxis(
            IColorArrangementData colorArrangementData
        );
    }
}
