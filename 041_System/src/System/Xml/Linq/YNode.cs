namespace System.Xml.Linq
{
    /// <summary>
    /// A node of a Y tree: an element, a text or a comment, each a handle on a System.Xml.Linq node.
    /// </summary>
    public abstract class YNode
    {
        /// <summary>
        /// Set once the node is disposed.
        /// </summary>
        protected internal bool m_bIsDisposed;

        internal abstract XNode XNode { get; }

        internal static YNode Wrap(XNode node)
        {
            switch (node)
            {
                case XElement element:
                    return new YElement(element);
                case XText text:
                    return new YText(text);
                case XComment comment:
                    return new YComment(comment);
                default:
                    return null;
            }
        }

        public override string ToString()
        {
            return XNode.ToString();
        }
    }

    public class YText : YNode
    {
        private readonly XText m_text;

        public YText(string value)
        {
            m_text = new XText(value ?? "");
        }

        internal YText(XText text)
        {
            m_text = text;
        }

        internal override XNode XNode => m_text;

        public string Value
        {
            get => m_text.Value;
            set => m_text.Value = value ?? "";
        }
    }

    public class YComment : YNode
    {
        private readonly XComment m_comment;

        public YComment(string value)
        {
            m_comment = new XComment(value ?? "");
        }

        internal YComment(XComment comment)
        {
            m_comment = comment;
        }

        internal override XNode XNode => m_comment;

        public string Value
        {
            get => m_comment.Value;
            set => m_comment.Value = value ?? "";
        }
    }

    /// <summary>
    /// An attribute of a <see cref="YElement"/>; setting its value changes the element.
    /// </summary>
    public class YAttribute
    {
        /// <summary>
        /// What the attribute iterator returns after the last attribute.
        /// </summary>
        public const XmlKind EmptyXmlKind = XmlKind.None;

        internal readonly XAttribute m_attribute;

        public YAttribute(XName name, object value)
        {
            m_attribute = new XAttribute(name, value);
        }

        internal YAttribute(XAttribute attribute)
        {
            m_attribute = attribute;
        }

        public XName Name => m_attribute.Name;

        public string Value
        {
            get => m_attribute.Value;
            set => m_attribute.Value = value;
        }

        public override string ToString()
        {
            return m_attribute.ToString();
        }
    }

    /// <summary>
    /// How <see cref="YElement.Save(System.IO.Stream, YElementSaveFormat)"/> writes: Basic writes the
    /// markup without indentation, every other format indented.
    /// </summary>
    public enum YElementSaveFormat
    {
        Standard,
        Basic,
        Default,
        Normal,
        None,
        Indented,
        MergeContent,
    }

    /// <summary>
    /// The byte writer that the element save calls back, one byte a call.
    /// </summary>
    public delegate void Deligate_StreamWriteByte(byte value);
}
