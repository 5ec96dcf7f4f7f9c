/*
 * Declares a disposable preview service for a single shape. CreatePreviewPatternElement returns a
 * pattern element directly. Run returns nothing, and PreviewChanged is the member whose arguments
 * carry an IPatternElementData.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Business
{
    [Guid("6180EFFB-9D46-4DE0-B2A1-FF4044AEB23F")]
    public interface IUpdateRasterFormPreviewService : IDisposable
    {
        IPatternElementData CreatePreviewPatternElement(ISingleShapeData sourceSingleShape);

        void Run([NotNull] ISingleShapeData sourceSingleShape);

        event EventHandler<System.EventArgs<IPatternElementData>> PreviewChanged;
    }
}
