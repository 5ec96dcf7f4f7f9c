// Stands in for the native XML engine of the phx runtime library (its YELEMENT_*, YDOCUMENT_* and
// shared-pointer exports), which the first commit does not contain. YElement.cs and YDocument.cs
// call these functions with the handle stored in the first 8 bytes of an element's shared-pointer
// block; here that handle is a GCHandle of a System.Xml.Linq.XElement, and each call does its work
// on that element, so what is saved loads back.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

using Util = Phx.Framework.Util;

namespace Phx.Framework
{
    public static class NativeCaller
    {
        public static unsafe class std
        {
            /// <summary>
            /// Releases the element reference held at the start of a shared-pointer block.
            /// </summary>
            public static void ReleaseSharedPtr(Util.std.NativeNode* node)
            {
                if (node == null || node->Handle == 0)
                {
                    return;
                }

                GCHandle.FromIntPtr((IntPtr)node->Handle).Free();
                node->Handle = 0;
                Interlocked.Decrement(ref phx.s_liveHandles);
            }

            /// <summary>
            /// Frees a block made by <see cref="phx.NewSharedPtr"/>.
            /// </summary>
            public static void Delete(void* block, ulong size)
            {
                NativeMemory.Free(block);
            }
        }

        public static unsafe class phx
        {
            internal static int s_liveHandles;

            [ThreadStatic]
            private static char[] s_nameBuffer;

            [ThreadStatic]
            private static GCHandle s_nameBufferHandle;

            /// <summary>
            /// A new shared-pointer block that refers to <paramref name="element"/>.
            /// </summary>
            internal static Util.std.DataBlock* NewSharedPtr(XElement element)
            {
                var block = (Util.std.DataBlock*)NativeMemory.AllocZeroed((nuint)sizeof(Util.std.DataBlock));
                block->Handle = (long)GCHandle.ToIntPtr(GCHandle.Alloc(element));
                Interlocked.Increment(ref s_liveHandles);
                return block;
            }

            /// <summary>
            /// Points an existing block at another element (an element iterator moving on).
            /// </summary>
            internal static void Relink(Util.std.DataBlock* block, XElement element)
            {
                GCHandle handle = GCHandle.FromIntPtr((IntPtr)block->Handle);
                handle.Target = element;
            }

            internal static XElement Element(long handle)
            {
                return (XElement)GCHandle.FromIntPtr((IntPtr)handle).Target;
            }

            public static bool YELEMENT_hasAttributes(long handle)
            {
                return Element(handle).HasAttributes;
            }

            public static bool YELEMENT_hasElements(long handle)
            {
                return Element(handle).HasElements;
            }

            public static bool YELEMENT_hasElementsOrAttributesExceptV(long handle)
            {
                XElement element = Element(handle);
                if (element.HasElements)
                {
                    return true;
                }

                for (XAttribute attribute = element.FirstAttribute; attribute != null; attribute = attribute.NextAttribute)
                {
                    if (attribute.Name.LocalName != "v")
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// The value of the version attribute "v", or -1 when it is missing or no integer.
            /// </summary>
            public static int YELEMENT_versionAttribute(long handle)
            {
                XAttribute attribute = Element(handle).Attribute("v");
                if (attribute != null && int.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int version))
                {
                    return version;
                }

                return -1;
            }

            /// <summary>
            /// Writes the element as markup through <paramref name="writeByte"/>, one byte a call. A
            /// document's root (see <see cref="YDocument"/>) writes its content, with the XML
            /// declaration when the document asked for a header. The basic format is not indented.
            /// </summary>
            public static bool YELEMENT_save(long handle, void* writeByte, bool isBasicFormat)
            {
                XElement element = Element(handle);
                var root = element.Annotation<YDocumentRoot>();
                int elementCount = 0;
                if (root != null)
                {
                    foreach (XElement _ in element.Elements())
                    {
                        elementCount++;
                    }
                }

                var settings = new XmlWriterSettings
                {
                    Indent = !isBasicFormat,
                    Encoding = new UTF8Encoding(false),
                    OmitXmlDeclaration = root == null || !root.WriteHeader || elementCount != 1,
                    ConformanceLevel = root == null || elementCount == 1 ? ConformanceLevel.Document : ConformanceLevel.Fragment,
                };

                var buffer = new MemoryStream();
                using (XmlWriter writer = XmlWriter.Create(buffer, settings))
                {
                    if (root == null)
                    {
                        element.WriteTo(writer);
                    }
                    else
                    {
                        foreach (XNode node in element.Nodes())
                        {
                            node.WriteTo(writer);
                        }
                    }
                }

                var write = Marshal.GetDelegateForFunctionPointer<Deligate_StreamWriteByte>((IntPtr)writeByte);
                byte[] bytes = buffer.GetBuffer();
                for (int i = 0; i < buffer.Length; i++)
                {
                    write(bytes[i]);
                }

                return true;
            }

            public static bool YELEMENT_attribIteratorFirst(long handle)
            {
                XElement element = Element(handle);
                return Cursor(element).Move(element.FirstAttribute);
            }

            public static bool YELEMENT_attribIteratorNext(long handle)
            {
                AttributeCursor cursor = Cursor(Element(handle));
                return cursor.Move(cursor.Current?.NextAttribute);
            }

            public static int YELEMENT_attribIteratorXmlKindFirst(long handle)
            {
                return YELEMENT_attribIteratorFirst(handle) ? (int)XmlKinds.Of(Cursor(Element(handle)).Current.Name.LocalName) : (int)XmlKind.None;
            }

            public static int YELEMENT_attribIteratorXmlKindNext(long handle)
            {
                return YELEMENT_attribIteratorNext(handle) ? (int)XmlKinds.Of(Cursor(Element(handle)).Current.Name.LocalName) : (int)XmlKind.None;
            }

            /// <summary>
            /// The name of the iterator's current attribute as a zero-terminated string, valid until the
            /// next call on this thread; an empty string when the iterator stands on no attribute.
            /// </summary>
            public static char* YELEMENT_attribIteratorName(long handle)
            {
                string name = Cursor(Element(handle)).Current?.Name.LocalName ?? "";
                if (s_nameBuffer == null || s_nameBuffer.Length <= name.Length)
                {
                    if (s_nameBufferHandle.IsAllocated)
                    {
                        s_nameBufferHandle.Free();
                    }

                    s_nameBuffer = new char[Math.Max(64, name.Length + 1)];
                    s_nameBufferHandle = GCHandle.Alloc(s_nameBuffer, GCHandleType.Pinned);
                }

                name.CopyTo(0, s_nameBuffer, 0, name.Length);
                s_nameBuffer[name.Length] = '\0';
                return (char*)s_nameBufferHandle.AddrOfPinnedObject();
            }

            /// <summary>
            /// The byte length of the array encoded (base64) in the element's value, or -1 when the
            /// value is no such encoding.
            /// </summary>
            public static int YELEMENT_decodeValueGetArrayLen(long handle)
            {
                byte[] bytes = DecodeValueBytes(Element(handle));
                return bytes == null ? -1 : bytes.Length;
            }

            internal static byte[] DecodeValueBytes(XElement element)
            {
                try
                {
                    return Convert.FromBase64String(element.Value);
                }
                catch (FormatException)
                {
                    return null;
                }
            }

            /// <summary>
            /// The number of element handles alive.
            /// </summary>
            public static int YDOCUMENT_DbgGetNodeCounter()
            {
                return Volatile.Read(ref s_liveHandles);
            }

            /// <summary>
            /// Attributes live inside their elements here and have no allocation of their own to count.
            /// </summary>
            public static int YDOCUMENT_DbgGetAttribCounter()
            {
                return 0;
            }

            private static AttributeCursor Cursor(XElement element)
            {
                var cursor = element.Annotation<AttributeCursor>();
                if (cursor == null)
                {
                    cursor = new AttributeCursor();
                    element.AddAnnotation(cursor);
                }

                return cursor;
            }

            /// <summary>
            /// The attribute iterator's position, kept with the element as the native engine keeps it.
            /// </summary>
            private sealed class AttributeCursor
            {
                public XAttribute Current;

                public bool Move(XAttribute to)
                {
                    Current = to;
                    return to != null;
                }
            }

            internal static XAttribute CurrentAttribute(XElement element)
            {
                return element.Annotation<AttributeCursor>()?.Current;
            }
        }
    }
}
