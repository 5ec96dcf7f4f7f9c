/*
 * Wraps a native XML element. SharedPointerHolder owns a pointer to a native block and frees it
 * once, under a static lock, whether through Dispose or the finalizer. YElement reads the first 8
 * bytes of that block as the handle it passes to each phx native call. String and file input
 * become a stream for Load(Stream), with strings encoded as UTF-8, and saving gives native code a
 * callback to the stream's WriteByte. Child and text access go through DescendantsNodesInternal
 * with a depth, and the DecodeValue overloads send each array type to its own decoder.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Phx.Framework.Util;

namespace System.Xml.Linq
{
    /// <summary>
    /// Owns one native block pointer, where null means there is nothing to release. Both Dispose
    /// and the finalizer end in Unlink, which clears the pointer, so the block is released at most
    /// once.
    /// </summary>
    internal class SharedPointerHolder : IDisposable
    {
        public unsafe std.DataBlock* m_pSharedPtr;
        /// <summary>
        /// Only CoreDispose sets this, after Unlink. The finalizer path leaves it false, but
        /// Unlink's null check still stops a second release.
        /// </summary>
        public volatile bool m_isDisposed;

        /// <summary>
        /// Static, so it is shared by every holder: Unlink calls on all holders run one at a time,
        /// and two Unlink calls on the same holder cannot both see the old pointer.
        /// </summary>
        private static object m_lockObj = new Object();

        internal unsafe SharedPointerHolder()
        {
            m_pSharedPtr = null;
            m_isDisposed = false;
        }

        ~SharedPointerHolder()
        {
            Dispose(false);
        }

        private unsafe void CoreDispose()
        {
            if (!m_isDisposed)
            {
                Unlink(true);
                m_isDisposed = true;
            }
        }

        private unsafe void CoreDisposeReverse()
        {
            this.Unlink(true);
        }

        /// <summary>
        /// Under the lock, it releases the shared pointer held in the block, then frees the block,
        /// then clears the field. A later call finds null and returns at once.
        /// </summary>
        public unsafe void Unlink([MarshalAs(UnmanagedType.U1)] bool UseBugfixQueue)
        {
            lock (m_lockObj)
            {
                std.DataBlock* pSv = m_pSharedPtr;
                if (pSv == null)
                {
                    return;
                }

                // The block is passed to the native release as a node pointer. The release has to
                // come before Delete, because Delete frees the memory it reads.
                std.NativeNode* pNode = (std.NativeNode*)pSv;
                Phx.Framework.NativeCaller.std.ReleaseSharedPtr(pNode);

                Phx.Framework.NativeCaller.std.Delete((void*)pSv, 16uL);
                // Cleared inside the lock, so a later or concurrent Unlink sees null and does
                // nothing.
                m_pSharedPtr = null;
            }
        }


        /// <summary>
        /// Explicit disposal goes through CoreDispose, which records the disposal. The finalizer
        /// goes through CoreDisposeReverse, which unlinks without setting the flag. Both end in
        /// Unlink.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CoreDispose();
                return;
            }

            // nativen zeiger loeschen, dafuer sind wir sicher hier und jetzt verantwortlich.
            CoreDisposeReverse();
        }


        /// <summary>
        /// Finalization is suppressed after the release, so the finalizer thread does not walk the
        /// release path again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

    }


    public partial class YElement : YNode, IDisposable
    {
        /// <summary>
        /// Holds this element's native block. Every native query dereferences the block's start as
        /// a 64-bit handle, so the holder must not have been unlinked when these members run.
        /// </summary>
        internal readonly SharedPointerHolder m_NativeElement;

        /// <summary>
        /// Explicit disposal marks the element disposed and, through the finally, disposes the
        /// holder even if that step throws, which frees the native block. Finalization calls
        /// CoreDisposeReverse, which does nothing here, and leaves the block to the holder's own
        /// finalizer.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    CoreDispose();
                }
                finally
                {
                    ((IDisposable)m_NativeElement).Dispose();
                }
            }
            else
            {
                CoreDisposeReverse();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the YNode base flag once and does not touch native memory.
        /// </summary>
        private void CoreDispose()
        {
            if (!base.m_bIsDisposed)
            {
                base.m_bIsDisposed = true;
            }
        }

        private void CoreDisposeReverse()
        {
        }

        public string ToString(SaveOptions dummy)
        {
            return ToString();
        }

        /// <summary>
        /// Builds a one-line preview: the tag name, then each attribute as name=value followed by a
        /// space, then either "/&gt;" when there are no child elements or "&gt; ... &lt;/name&gt;"
        /// when there are. Values are not quoted. Example: element a with x=1 and a child element
        /// gives "&lt;a x=1 &gt; ... &lt;/a&gt;", and a bare element a gives "&lt;a /&gt;".
        /// </summary>
        public unsafe string ToDebugString()
        {
            // A normal GCHandle keeps this element reachable across the native calls below. It is
            // freed just before returning.
            var handle = GCHandle.Alloc(this);

            string path2 = " ";
            string path = "<" + Name.LocalName + path2;

            bool hasAttributes = Phx.Framework.NativeCaller.phx.YELEMENT_hasAttributes(*(long*)m_NativeElement.m_pSharedPtr);
            // Keeps this element, and through it the holder whose finalizer frees the block, alive
            // until the native call that used its handle has returned.
            GC.KeepAlive(this);
            if (hasAttributes)
            {
                unsafe
                {
                    YAttribute[] attributes = Attributes();
                    int i = 0;
                    if (attributes.Length > 0)
                    {
                        // The Length check before the do-while stops an empty attribute array from
                        // indexing element 0.
                        do
                        {
                            string str8 = " ";
                            string value = attributes[i].Value;
                            string str7 = "=";
                            string path3 = attributes[i].Name + str7 + value;
                            path = path + path3 + str8;
                        } while (++i < attributes.Length);
                    }
                }
            }

            bool hasElements = Phx.Framework.NativeCaller.phx.YELEMENT_hasElements(*(long*)m_NativeElement.m_pSharedPtr);
            GC.KeepAlive(this);
            if (!hasElements)
            {
                path += "/>";
            }
            else
            {
                string str = ">";
                string path4 = "> ... </" + Name.LocalName;
                path += path4 + str;
            }

            handle.Free();
            GC.KeepAlive(this);
            return path;
        }

        /// <summary>
        /// The getter joins, in order, the values of the text nodes found at depth 1, the depth
        /// Nodes() uses. Text nested inside child elements is not read. Example: text children "ab"
        /// and "c" give "abc". When there are no text nodes, nothing is appended.
        /// </summary>
        public unsafe string Value
        {
            get
            {
                var handle = GCHandle.Alloc(this);

                string joinedText = "";
                uint start = 1;

                foreach (var node in DescendantsNodesInternal((start)))
                {
                    if (!(node is YText yText))
                    {
                        continue;
                    }

                    joinedText += yText.Value;
                }

                handle.Free();
                GC.KeepAlive(this);
                return joinedText;
            }

            // The first text node gets the whole new value, and every later one is set to an empty
            // string, so the joined getter result then equals the new value. When there is no text
            // node at depth 1, a new YText holding the value is added.
            set
            {
                bool hasTextChild = false;
                foreach (var node in DescendantsNodesInternal(1))
                {
                    if (!(node is YText yText))
                    {

                        continue;
                    }

                    yText.Value = value;
                    value = "";

                    hasTextChild = true;
                }

                if (!hasTextChild)
                {
                    Add(new YText(value));
                }
            }
        }

        /// <summary>
        /// uint.MaxValue is the depth for an unbounded walk of the subtree, as against 1 in Nodes
        /// and Value.
        /// </summary>
        public List<YElement> Descendants()
        {
            return DescendantsElementsInternal(uint.MaxValue, "");
        }

        public List<YNode> DescendantNodes()
        {
            return DescendantsNodesInternal(uint.MaxValue);
        }


        // 1 level
        public List<YNode> Nodes()
        {
            return DescendantsNodesInternal(uint.Parse("1"));
        }

        public int VersionAttribute()
        {
            unsafe
            {
                int result = Phx.Framework.NativeCaller.phx.YELEMENT_versionAttribute(*(long*)m_NativeElement.m_pSharedPtr);
                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// Each overload turns the name and value into strings and forwards them to
        /// SetAttributeValue. A null name or value throws NullReferenceException here. The integer
        /// overloads format with the current culture.
        /// </summary>
        public void SetAttributeValue(object attribName, object attribValue)
        {
            string value = attribValue.ToString();
            string attributeName = attribName.ToString();
            SetAttributeValue(attributeName, value);
            GC.KeepAlive(this);
        }

        public void SetAttributeValue(object attribName, ulong attribValue)
        {
            string value = attribValue.ToString();
            string attributeName = attribName.ToString();
            SetAttributeValue(attributeName, value);
            GC.KeepAlive(this);
        }

        public void SetAttributeValue(object attribName, uint attribValue)
        {
            string value = attribValue.ToString();

            string attributeName = attribName.ToString();
            SetAttributeValue(attributeName, value);
            GC.KeepAlive(this);
        }

        public void SetAttributeValue(object attribName, int attribValue)
        {
            string value = attribValue.ToString();
            string attributeName = attribName.ToString();
            SetAttributeValue(attributeName, value);
            GC.KeepAlive(this);
        }

        public void SetAttributeValue(object attribName, long attribValue)
        {
            string value = attribValue.ToString();
            string attributeName = attribName.ToString();
            SetAttributeValue(attributeName, value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only this overload formats with the invariant culture, so 1.5 is written as "1.5"
        /// whatever the machine's decimal separator.
        /// </summary>
        public void SetAttributeValue(object attribName, double attribValue)
        {
            string value = attribValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            string attributeName = attribName.ToString();
            SetAttributeValue(attributeName, value);
            GC.KeepAlive(this);
        }

        [Obsolete("Wird entfernt")]
        public void Save(string path)
        {
            // FileMode.Create creates the file or truncates an existing one. FileShare.Read lets
            // other readers open it during the write.
            var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            Save(fileStream, YElementSaveFormat.Standard);
            fileStream.Flush();
            fileStream.Close();
            GC.KeepAlive(this);
        }

        public void Save(string path, YElementSaveFormat saveFormat)
        {
            var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            Save(fileStream, saveFormat);
            fileStream.Flush();
            fileStream.Close();
            GC.KeepAlive(this);
        }

        [Obsolete("Wird entfernt")]
        public void Save(Stream stream)
        {
            Save(stream, YElementSaveFormat.Standard);
        }

        /// <summary>
        /// Native code writes the serialized element byte by byte through a function pointer to
        /// stream.WriteByte. The delegate is held by a GCHandle so it cannot be collected while
        /// native code may call it. Basic format passes true, and every other format passes false.
        /// A false native result throws.
        /// </summary>
        public unsafe void Save(Stream stream, YElementSaveFormat saveFormat)
        {
            var handle1 = GCHandle.Alloc(this);
            var deligate_StreamWriteByte = new Deligate_StreamWriteByte(stream.WriteByte);
            var handle2 = GCHandle.Alloc(deligate_StreamWriteByte);

            var functionPointerForDelegate = Marshal.GetFunctionPointerForDelegate<Deligate_StreamWriteByte>(deligate_StreamWriteByte);
            void* pfB = functionPointerForDelegate.ToPointer();

            bool isBasicFormat = saveFormat == YElementSaveFormat.Basic;

            if (!Phx.Framework.NativeCaller.phx.YELEMENT_save(*(long*)m_NativeElement.m_pSharedPtr, pfB, isBasicFormat))
            {
                throw new Exception("YElement::Save Error");
            }

            handle1.Free();
            handle2.Free();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The file is opened read-only with read sharing and closed after loading.
        /// </summary>
        public static YElement Load(string path)
        {
            var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            var book = Load(fileStream);
            fileStream.Close();

            return book;
        }

        /// <summary>
        /// The string is encoded as UTF-8 bytes and loaded like a stream, so parsing and file
        /// loading share one path.
        /// </summary>
        public static YElement Parse(String s)
        {
            var dataStream = new MemoryStream(Encoding.UTF8.GetBytes(s));
            YElement e = Load(dataStream);

            dataStream.Close();

            return e;
        }

        /// <summary>
        /// Only XmlException is caught and reported as false with a null result. Any other
        /// exception from Load still propagates.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool TryParseYElement(string sData, out YElement result)
        {
            bool success = true;

            MemoryStream dataStream = null;
            try
            {
                dataStream = new MemoryStream(Encoding.UTF8.GetBytes(sData));

                result = Load(dataStream);
            }
            catch (XmlException)
            {
                result = null;
                success = false;
            }

            if (dataStream != null)
            {
                dataStream.Close();
            }

            return success;
        }

        /// <summary>
        /// Copies the XElement by serializing it to text and parsing that into a new YElement,
        /// which is then added. Later changes to x do not reach the copy.
        /// </summary>
        public void AddXElement(XElement x)
        {
            YElement yElement = YElement.Parse(x.ToString());
            Add(yElement);
        }


        public bool HasAttributes
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                unsafe
                {
                    var hasAttr = Phx.Framework.NativeCaller.phx.YELEMENT_hasAttributes(*(long*)m_NativeElement.m_pSharedPtr);
                    GC.KeepAlive(this);
                    return hasAttr;
                }
            }
        }

        public bool HasElementsOrAttributesExceptV
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                unsafe
                {
                    var result = Phx.Framework.NativeCaller.phx.YELEMENT_hasElementsOrAttributesExceptV(*(long*)m_NativeElement.m_pSharedPtr);
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        public bool HasElements
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                unsafe
                {
                    var result = Phx.Framework.NativeCaller.phx.YELEMENT_hasElements(*(long*)m_NativeElement.m_pSharedPtr);
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        /// <summary>
        /// Converts through a text round trip with ToString and XElement.Parse, so the result is
        /// independent of the native element.
        /// </summary>
        public XElement ToXElement()
        {
            XElement result = XElement.Parse(ToString());
            GC.KeepAlive(this);
            return result;
        }

        protected List<YElement> DescendantsElementsInternal(uint iDeep)
        {
            return DescendantsElementsInternal(iDeep, "");
        }

        /// <summary>
        /// Self-assignment returns without linking. Otherwise this holder is linked to the other
        /// element's block.
        /// </summary>
        private unsafe YElement op_Assign(YElement rhs)
        {
            if ((object)this == (object)rhs)
            {
                return this;
            }

            m_NativeElement.LinkSharedPtr(rhs.m_NativeElement.m_pSharedPtr);
            GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// First and Next take only this element's handle, so any iteration position they keep is
        /// held on the native side for this element, not by the caller.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool AttribIteratorFirst()
        {
            bool result = Phx.Framework.NativeCaller.phx.YELEMENT_attribIteratorFirst(*(long*)m_NativeElement.m_pSharedPtr);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool AttribIteratorNext()
        {
            bool result = Phx.Framework.NativeCaller.phx.YELEMENT_attribIteratorNext(*(long*)m_NativeElement.m_pSharedPtr);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The native int is cast to XmlKind without a range check.
        /// </summary>
        public unsafe XmlKind AttribIteratorXmlKindFirst()
        {
            int kind = Phx.Framework.NativeCaller.phx.YELEMENT_attribIteratorXmlKindFirst(*(long*)m_NativeElement.m_pSharedPtr);
            GC.KeepAlive(this);
            return (XmlKind)kind;
        }

        public unsafe XmlKind AttribIteratorXmlKindNext()
        {
            int kind = Phx.Framework.NativeCaller.phx.YELEMENT_attribIteratorXmlKindNext(*(long*)m_NativeElement.m_pSharedPtr);
            GC.KeepAlive(this);
            return (XmlKind)kind;
        }

        /// <summary>
        /// The string(char*) constructor copies the native zero-terminated text into a new managed
        /// string.
        /// </summary>
        public unsafe string AttribIteratorName
        {
            get
            {
                string name = new string(Phx.Framework.NativeCaller.phx.YELEMENT_attribIteratorName(*(long*)m_NativeElement.m_pSharedPtr));
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>
        /// Overload resolution picks the decoder by array element type. Each overload passes arr
        /// and setOccurances unchanged to its decoder and returns that decoder's result.
        /// </summary>
        public int DecodeValue(Phx.Components.Data.PatternData.State.FormPieceSeparationFlags[] arr, HashSet<Phx.Components.Data.PatternData.State.FormPieceSeparationFlags> setOccurances)
        {
            return DecodeFormPieceSeparationFlags(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.SystemModificationKind[] arr, HashSet<Phx.Components.Data.PatternData.State.SystemModificationKind> setOccurances)
        {
            return DecodeSystemModificationKind(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.WarpRotationKind[] arr, HashSet<Phx.Components.Data.PatternData.State.WarpRotationKind> setOccurances)
        {
            return DecodeWarpRotationKind(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.DeleteFlags[] arr, HashSet<Phx.Components.Data.PatternData.State.DeleteFlags> setOccurances)
        {
            return DecodeDeleteFlags(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.OldFormFlags[] arr, HashSet<Phx.Components.Data.PatternData.OldFormFlags> setOccurances)
        {
            return DecodeOldFormFlags(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.KwLayer[] arr, HashSet<Phx.Components.Data.PatternData.State.KwLayer> setOccurances)
        {
            return DecodeKwLayer(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.FormFlags[] arr, HashSet<Phx.Components.Data.PatternData.FormFlags> setOccurances)
        {
            return DecodeFormFlags(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.SelectionKind[] arr, HashSet<Phx.Components.Data.PatternData.State.SelectionKind> setOccurances)
        {
            return DecodeSelectionKind(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.NeedleAllocationId[] arr, HashSet<Phx.Components.Data.PatternData.State.NeedleAllocationId> setOccurances)
        {
            return DecodeNeedleAllocationId(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.ExpandFlags[] arr, HashSet<Phx.Components.Data.PatternData.State.ExpandFlags> setOccurances)
        {
            return DecodeExpandFlags(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.StitchLengthSecondKind[] arr, HashSet<Phx.Components.Data.PatternData.State.StitchLengthSecondKind> setOccurances)
        {
            return DecodeStitchLengthSecondKind(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.NeedleRangeMark[] arr, HashSet<Phx.Components.Data.PatternData.State.NeedleRangeMark> setOccurances)
        {
            return DecodeNeedleRangeMark(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.NeedleTransparency[] arr, HashSet<Phx.Components.Data.PatternData.State.NeedleTransparency> setOccurances)
        {
            return DecodeNeedleTransparency(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.NeedleActionId[] arr, HashSet<Phx.Components.Data.PatternData.State.NeedleActionId> setOccurances)
        {
            return DecodeNeedleActionId(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.PatternData.State.SymbolId[] arr, HashSet<Phx.Components.Data.PatternData.State.SymbolId> setOccurances)
        {
            return DecodeSymbolId(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.FKey32[] arr, HashSet<Phx.Components.Data.FKey32> setOccurances)
        {
            return DecodeFKey32(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.JKey16[] arr, HashSet<Phx.Components.Data.JKey16> setOccurances)
        {
            return DecodeJKey16(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.KeKey16[] arr, HashSet<Phx.Components.Data.KeKey16> setOccurances)
        {
            return DecodeKeKey16(arr, setOccurances);
        }

        public int DecodeValue(Phx.Components.Data.Key16[] arr, HashSet<Phx.Components.Data.Key16> setOccurances)
        {
            return DecodeKey16(arr, setOccurances);
        }

        public int DecodeValue(uint[] arr, HashSet<uint> setOccurances)
        {
            return DecodeUInt32(arr, setOccurances);
        }

        public int DecodeValue(int[] arr, HashSet<int> setOccurances)
        {
            return DecodeInt32(arr, setOccurances);
        }

        public int DecodeValue(ushort[] arr, HashSet<ushort> setOccurances)
        {
            return DecodeUInt16(arr, setOccurances);
        }

        public int DecodeValue(short[] arr, HashSet<short> setOccurances)
        {
            return DecodeInt16(arr, setOccurances);
        }

        public int DecodeValue(byte[] arr, HashSet<byte> setOccurances)
        {
            return DecodeByte(arr, setOccurances);
        }

        /// <summary>
        /// Turns the native byte length into an element count by integer division, so 10 bytes of
        /// 4-byte elements give 2. A negative native result is returned as is, without dividing. A
        /// zero element size throws DivideByZeroException when the length is non-negative.
        /// </summary>
        public unsafe int DecodeValueGetArrayLen(int iSizeOfArrayDataElement)
        {
            int byteLength = Phx.Framework.NativeCaller.phx.YELEMENT_decodeValueGetArrayLen(*(long*)m_NativeElement.m_pSharedPtr);
            GC.KeepAlive(this);

            int result;
            if (byteLength >= 0)
            {
                result = byteLength / iSizeOfArrayDataElement;
            }
            else
            {
                result = byteLength;
            }

            return result;
        }
    }
}
