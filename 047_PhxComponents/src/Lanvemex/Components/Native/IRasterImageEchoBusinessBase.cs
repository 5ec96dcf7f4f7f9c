/*
 * Defines the non-rendering half of an echo. Drawing attributes, insert mode, needle bed type and
 * target state are set through SetDrawingAttributes, and CalculateEchoForRasterImage returns an
 * IRasterImageEchoProxy that IRasterImage.UpdateEcho accepts. The Nd, Nd bar and Cd interfaces
 * derived from it add their drawing objects.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native
{
    /// <summary>
    /// Base interface to calculate all actions which are not rendering.
    /// </summary>
    [Guid("0D95DF97-F005-4084-A236-89D8C500F2A8")]
    public interface IRasterImageEchoBusinessBase : IDisposable
    {
        event EventHandler<int> HitPointRasterCreated;
        [NotNull]
        IDictionaryDrawingAttributes DrawingAttributes { get; }

        void SetDrawingAttributes(IDictionaryDrawingAttributes attributes, IDrawingAttributeInsertMode insertMode,
            InsertNeedleBedType needleBedType,
            IStateDataBase targetState);

        IRasterImageEchoProxy CalculateEchoForRasterImage(InsertExtensionMode insertExtensionMode,
            IDrawingAttributeInsertMode insertMode, int horizontalStateOffset);

    }
}
