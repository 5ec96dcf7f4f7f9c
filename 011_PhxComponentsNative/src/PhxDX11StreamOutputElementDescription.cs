/*
 * Describes one stream-output declaration entry: the output stream, the shader semantic name and
 * index, the components taken from it (startComponent and componentCount), and the output slot it
 * is written to. ToDirectX copies these values one to one into a Direct3D 11
 * StreamOutputDeclarationEntry.
 */
using System;

using Phx.Components.Native.DirectX.Direct3D11;

namespace Phx.Components.Native
{
    public class PhxDX11StreamOutputElementDescription
    {
        internal UInt32 stream;
        internal string semanticName;
        internal UInt32 semanticIndex;
        internal Byte startComponent;
        internal Byte componentCount;
        internal Byte outputSlot;

        public PhxDX11StreamOutputElementDescription(UInt32 stream, string semanticName,
                            UInt32 semanticIndex, Byte startComponent, Byte componentCount,
                            Byte outputSlot)
        {
            this.stream         = stream;
            this.semanticName   = semanticName;
            this.semanticIndex  = semanticIndex;
            this.startComponent = startComponent;
            this.componentCount = componentCount;
            this.outputSlot     = outputSlot;
        }

        /// <summary>
        /// Field-for-field conversion with no validation, so values reach Direct3D unchanged.
        /// </summary>
        internal StreamOutputDeclarationEntry ToDirectX()
        {
            return new StreamOutputDeclarationEntry
            {
                StreamIndex    = stream,
                SemanticName   = semanticName,
                SemanticIndex  = semanticIndex,
                StartComponent = startComponent,
                ComponentCount = componentCount,
                OutputSlot     = outputSlot
            };
        }
    }
}
