using Phx.Framework;
using Phx.Framework.Util;

namespace System.Xml.Linq
{
    internal static class SharedPointerHolderExtensions
    {
        /// <summary>
        /// Makes <paramref name="holder"/> share the element that <paramref name="block"/> points at
        /// (as a copied shared pointer: each holder then owns its own reference).
        /// </summary>
        public static unsafe void LinkSharedPtr(this SharedPointerHolder holder, std.DataBlock* block)
        {
            XElement element = NativeCaller.phx.Element(block->Handle);
            holder.Unlink(true);
            holder.m_pSharedPtr = NativeCaller.phx.NewSharedPtr(element);
        }
    }
}
