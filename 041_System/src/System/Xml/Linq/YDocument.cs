/*
 * Wraps a single root YElement and forwards saving, string conversion and the debug counters to it
 * or to native code. The static Load and Parse methods build a new document and then replace the
 * constructor's empty root with the loaded element.
 */
using System;
using System.IO;
using System.Xml;

namespace System.Xml.Linq
{
    public partial class YDocument
    {
        /// <summary>
        /// Every document operation goes to this root. The constructor sets a fresh element, and
        /// the Root setter, ReplaceRootElement and the static loaders replace it.
        /// </summary>
        internal YElement m_rootElement;
        public YDocument()
        {
            m_rootElement = new YElement();
        }

        public YElement Root
        {
            get
            {
                return m_rootElement;
            }
            set
            {
                m_rootElement = value;
            }
        }

        public void Save(string path, YElementSaveFormat saveFormat)
        {
            m_rootElement.Save(path, saveFormat);
            // Keeps the document reachable until the root's save has returned.
            GC.KeepAlive(this);
        }

        public void Save(Stream stream, YElementSaveFormat saveFormat)
        {
            m_rootElement.Save(stream, saveFormat);
            GC.KeepAlive(this);
        }

        public static YDocument Load(string path)
        {
            var y = new YDocument();
            y.m_rootElement = YElement.Load(path);
            return y;
        }

        public static YDocument Load(Stream stream)
        {
            var y = new YDocument();
            y.m_rootElement = YElement.Load(stream);
            return y;
        }

        public override string ToString()
        {
            string result = m_rootElement.ToString();
            GC.KeepAlive(this);
            return result;
        }

        public static YDocument Parse(string s)
        {
            var y = new YDocument();
            y.m_rootElement = YElement.Parse(s);
            return y;
        }

        public void ReplaceRootElement(YElement e)
        {
            m_rootElement = e;
        }

        public void AddFirst(YComment c)
        {
        }

        public static int DbgGetAttribCounter()
        {
            return Phx.Framework.NativeCaller.phx.YDOCUMENT_DbgGetAttribCounter();
        }
        public static int DbgGetNodeCounter()
        {
            return Phx.Framework.NativeCaller.phx.YDOCUMENT_DbgGetNodeCounter();
        }
        public static int DbgGetHeapType()
        {
            return -1;
        }
    }

}
