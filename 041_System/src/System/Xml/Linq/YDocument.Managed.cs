using System.IO;

namespace System.Xml.Linq
{
    public partial class YDocument
    {
        /// <summary>
        /// Asks for the XML declaration at the top of the saved document.
        /// </summary>
        public void WriteHeader()
        {
            YDocumentRoot root = m_rootElement.X.Annotation<YDocumentRoot>();
            if (root != null)
            {
                root.WriteHeader = true;
            }
        }

        public void Save(string path)
        {
            Save(path, YElementSaveFormat.Standard);
        }

        public void Save(Stream stream)
        {
            Save(stream, YElementSaveFormat.Standard);
        }
    }
}
