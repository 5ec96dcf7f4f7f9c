using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using Phx.Framework;

namespace System.Xml.Linq
{
    /// <summary>
    /// The managed half of <see cref="YElement"/>: a handle on a System.Xml.Linq element. The handle
    /// lives in the shared-pointer block that YElement.cs reads (see <see cref="NativeCaller"/>), so
    /// an element iterator can move a child handle on to the next child.
    /// </summary>
    public partial class YElement
    {
        /// <summary>
        /// What <see cref="VersionAttribute"/> returns when the version attribute is missing or broken.
        /// </summary>
        public const int VersionError = -1;

        /// <summary>
        /// What the kind iterators return at their end.
        /// </summary>
        public const XmlKind EmptyXmlKind = XmlKind.None;

        /// <summary>
        /// A document's root: it holds the document's top element, and saves only its content.
        /// </summary>
        public YElement()
            : this(NewDocumentRoot())
        {
        }

        public YElement(XName name)
            : this(new XElement(name))
        {
        }

        /// <summary>
        /// An element holding <paramref name="content"/> (a text, a child or a sequence of them).
        /// </summary>
        public YElement(XName name, object content)
            : this(new XElement(name))
        {
            Add(content);
        }

        public YElement(XmlKind name)
            : this(new XElement(XmlKinds.NameOf(name)))
        {
        }

        internal unsafe YElement(XElement element)
        {
            m_NativeElement = new SharedPointerHolder();
            m_NativeElement.m_pSharedPtr = NativeCaller.phx.NewSharedPtr(element);
        }

        private static XElement NewDocumentRoot()
        {
            var root = new XElement("YDocument");
            root.AddAnnotation(new YDocumentRoot());
            return root;
        }

        /// <summary>
        /// The element this handle points at now.
        /// </summary>
        internal unsafe XElement X
        {
            get
            {
                XElement element = NativeCaller.phx.Element(*(long*)m_NativeElement.m_pSharedPtr);
                GC.KeepAlive(this);
                return element;
            }
        }

        internal override XNode XNode => X;

        public XName Name => X.Name;

        /// <summary>
        /// The kind of this element's name.
        /// </summary>
        public XmlKind XmlKind => XmlKinds.Of(X.Name.LocalName);

        public static YElement Load(Stream stream)
        {
            return new YElement(XElement.Load(stream));
        }

        public override string ToString()
        {
            XElement element = X;
            if (element.Annotation<YDocumentRoot>() == null)
            {
                return element.ToString();
            }

            var text = new System.Text.StringBuilder();
            foreach (XNode node in element.Nodes())
            {
                text.Append(node.ToString());
            }

            return text.ToString();
        }

        public void SetAttributeValue(string attribName, string attribValue)
        {
            X.SetAttributeValue(attribName, attribValue);
        }

        // A kind names its attribute by the name it stands for, so an alias such as
        // XmlKind.VersionAttribute writes "v".
        public void SetAttributeValue(XmlKind attribName, object attribValue) => SetAttributeValue((object)XmlKinds.NameOf(attribName), attribValue);

        public void SetAttributeValue(XmlKind attribName, string attribValue) => SetAttributeValue(XmlKinds.NameOf(attribName), attribValue);

        public void SetAttributeValue(XmlKind attribName, ulong attribValue) => SetAttributeValue((object)XmlKinds.NameOf(attribName), attribValue);

        public void SetAttributeValue(XmlKind attribName, uint attribValue) => SetAttributeValue((object)XmlKinds.NameOf(attribName), attribValue);

        public void SetAttributeValue(XmlKind attribName, int attribValue) => SetAttributeValue((object)XmlKinds.NameOf(attribName), attribValue);

        public void SetAttributeValue(XmlKind attribName, long attribValue) => SetAttributeValue((object)XmlKinds.NameOf(attribName), attribValue);

        public void SetAttributeValue(XmlKind attribName, double attribValue) => SetAttributeValue((object)XmlKinds.NameOf(attribName), attribValue);

        /// <summary>
        /// The integer value of the version attribute named <paramref name="attribName"/> (an older
        /// name than "v"), or <see cref="VersionError"/> when it is missing or no integer.
        /// </summary>
        public int ParseVersionAttribute(object attribName)
        {
            XAttribute attribute = X.Attribute(attribName.ToString());
            return attribute != null && int.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int version) ? version : VersionError;
        }

        public void SetVersionAttributeValue(int version)
        {
            SetAttributeValue("v", version);
        }

        public YAttribute Attribute(XName name)
        {
            XAttribute attribute = X.Attribute(name);
            return attribute == null ? null : new YAttribute(attribute);
        }

        public YAttribute[] Attributes()
        {
            var attributes = new List<YAttribute>();
            for (XAttribute attribute = X.FirstAttribute; attribute != null; attribute = attribute.NextAttribute)
            {
                attributes.Add(new YAttribute(attribute));
            }

            return attributes.ToArray();
        }

        /// <summary>
        /// Adds elements, attributes, texts and comments (or sequences of them); null adds nothing.
        /// An element that has no parent yet is added itself, so its handle goes on to change the tree.
        /// </summary>
        public void Add(object content)
        {
            X.Add(Unwrap(content));
        }

        public void Add(params object[] content)
        {
            X.Add(Unwrap(content));
        }

        private static object Unwrap(object content)
        {
            switch (content)
            {
                case null:
                    return null;
                case YNode node:
                    return node.XNode;
                case YAttribute attribute:
                    return attribute.m_attribute;
                case string _:
                    return content;
                case IEnumerable sequence:
                    var items = new List<object>();
                    foreach (object item in sequence)
                    {
                        items.Add(Unwrap(item));
                    }

                    return items;
                default:
                    return content;
            }
        }

        public List<YElement> Elements()
        {
            return DescendantsElementsInternal(1, "");
        }

        public List<YElement> Elements(string name)
        {
            return DescendantsElementsInternal(1, name);
        }

        public YElement[] ElementsAsArray()
        {
            return Elements().ToArray();
        }

        /// <summary>
        /// The nodes down to <paramref name="iDeep"/> levels below this element (1: the children), in
        /// document order.
        /// </summary>
        protected List<YNode> DescendantsNodesInternal(uint iDeep)
        {
            var nodes = new List<YNode>();
            CollectNodes(X, iDeep, nodes);
            return nodes;
        }

        private static void CollectNodes(XElement parent, uint iDeep, List<YNode> nodes)
        {
            foreach (XNode node in parent.Nodes())
            {
                YNode wrapped = YNode.Wrap(node);
                if (wrapped != null)
                {
                    nodes.Add(wrapped);
                }

                if (iDeep > 1 && node is XElement element)
                {
                    CollectNodes(element, iDeep - 1, nodes);
                }
            }
        }

        /// <summary>
        /// The elements down to <paramref name="iDeep"/> levels below this element, only those named
        /// <paramref name="name"/> unless it is empty.
        /// </summary>
        protected List<YElement> DescendantsElementsInternal(uint iDeep, string name)
        {
            var elements = new List<YElement>();
            CollectElements(X, iDeep, name, elements);
            return elements;
        }

        private static void CollectElements(XElement parent, uint iDeep, string name, List<YElement> elements)
        {
            foreach (XElement element in parent.Elements())
            {
                if (string.IsNullOrEmpty(name) || element.Name.LocalName == name)
                {
                    elements.Add(new YElement(element));
                }

                if (iDeep > 1)
                {
                    CollectElements(element, iDeep - 1, name, elements);
                }
            }
        }

        /// <summary>
        /// Starts the iteration over the child elements: the kind of the first child and a handle on it
        /// (null and <see cref="XmlKind.None"/> when there is none).
        /// </summary>
        public XmlKind ElementIteratorXmlKindFirst(out YElement element)
        {
            XElement first = X.FirstNode as XElement ?? NextElement(X.FirstNode);
            if (first == null)
            {
                element = null;
                return XmlKind.None;
            }

            element = new YElement(first);
            return XmlKinds.Of(first.Name.LocalName);
        }

        /// <summary>
        /// Moves the handle <paramref name="element"/> from the iterator on to the next child element
        /// and returns its kind; at the end the handle stays and <see cref="XmlKind.None"/> is returned.
        /// </summary>
        public unsafe XmlKind ElementIteratorXmlKindNext(YElement element)
        {
            XElement next = element == null ? null : NextElement(element.X);
            if (next == null)
            {
                return XmlKind.None;
            }

            NativeCaller.phx.Relink(element.m_NativeElement.m_pSharedPtr, next);
            return XmlKinds.Of(next.Name.LocalName);
        }

        private static XElement NextElement(XNode node)
        {
            for (XNode next = node?.NextNode; next != null; next = next.NextNode)
            {
                if (next is XElement element)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// The kinds of the attributes, walked with the attribute iterator (so the iterator's value
        /// methods read the attribute at hand).
        /// </summary>
        public IEnumerable<XmlKind> AttribIteratorXmlKindFirstToLast()
        {
            for (XmlKind kind = AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = AttribIteratorXmlKindNext())
            {
                yield return kind;
            }
        }

        /// <summary>
        /// The attributes, walked with the attribute iterator; <see cref="AttribValue(out string)"/> reads
        /// the attribute at hand.
        /// </summary>
        public IEnumerable<XAttribute> AttribsXmlKind()
        {
            for (bool found = AttribIteratorFirst(); found; found = AttribIteratorNext())
            {
                yield return NativeCaller.phx.CurrentAttribute(X);
            }
        }

        /// <summary>
        /// The child elements, each with a handle of its own.
        /// </summary>
        public IEnumerable<YElement> ElementsXmlKind()
        {
            foreach (XElement child in X.Elements())
            {
                yield return new YElement(child);
            }
        }

        /// <summary>
        /// The kinds of the child elements with a handle on each.
        /// </summary>
        public IEnumerable<(XmlKind, YElement)> ElementIteratorXmlKindFirstToLast()
        {
            foreach (XElement child in X.Elements())
            {
                yield return (XmlKinds.Of(child.Name.LocalName), new YElement(child));
            }
        }

        public bool AttribValue(out string value) => AttribIteratorValue(out value);

        public bool AttribValue<T>(out T value) => AttribIteratorValue(out value);

        /// <summary>
        /// The value of the attribute iterator's current attribute; false when it stands on none.
        /// </summary>
        public bool AttribIteratorValue(out string value)
        {
            value = NativeCaller.phx.CurrentAttribute(X)?.Value;
            return value != null;
        }

        /// <summary>
        /// The value of the attribute iterator's current attribute read as <typeparamref name="T"/>:
        /// numbers in the invariant culture, enumerations by name or number, other types through their
        /// TryParse or type converter. False (and the default value) when it stands on no attribute or
        /// the value does not read as <typeparamref name="T"/>.
        /// </summary>
        public bool AttribIteratorValue<T>(out T value)
        {
            string text = NativeCaller.phx.CurrentAttribute(X)?.Value;
            if (text != null && YValueParser.TryParse(text, typeof(T), out object parsed))
            {
                value = (T)parsed;
                return true;
            }

            value = default;
            return false;
        }
    }

    /// <summary>
    /// Marks the element that stands for a document's root; WriteHeader asks for the XML declaration.
    /// </summary>
    internal sealed class YDocumentRoot
    {
        public bool WriteHeader;
    }

    /// <summary>
    /// Reads attribute texts as the types the data contracts keep.
    /// </summary>
    internal static class YValueParser
    {
        private delegate bool Parser(string text, out object value);

        private static readonly ConcurrentDictionary<Type, Parser> s_parsers = new ConcurrentDictionary<Type, Parser>();

        public static bool TryParse(string text, Type type, out object value)
        {
            return s_parsers.GetOrAdd(type, CreateParser)(text, out value);
        }

        private static Parser CreateParser(Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                Parser inner = CreateParser(underlying);
                return (string text, out object value) => inner(text, out value);
            }

            if (type == typeof(string) || type == typeof(object))
            {
                return (string text, out object value) => { value = text; return true; };
            }

            if (type.IsEnum)
            {
                return (string text, out object value) => Enum.TryParse(type, text, false, out value) && value != null;
            }

            if (type == typeof(bool))
            {
                return (string text, out object value) =>
                {
                    bool ok = bool.TryParse(text, out bool result);
                    value = result;
                    return ok;
                };
            }

            TypeCode code = Type.GetTypeCode(type);
            if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
            {
                return (string text, out object value) => TryParseNumber(text, code, out value);
            }

            MethodInfo tryParse = type.GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string), type.MakeByRefType() }, null);
            if (tryParse != null && tryParse.ReturnType == typeof(bool))
            {
                return (string text, out object value) =>
                {
                    object[] arguments = { text, null };
                    bool ok = (bool)tryParse.Invoke(null, arguments);
                    value = arguments[1];
                    return ok;
                };
            }

            TypeConverter converter = TypeDescriptor.GetConverter(type);
            return (string text, out object value) =>
            {
                try
                {
                    value = converter.ConvertFromInvariantString(text);
                    return value != null;
                }
                catch (Exception e) when (e is FormatException || e is NotSupportedException || e is ArgumentException)
                {
                    value = null;
                    return false;
                }
            };
        }

        private static bool TryParseNumber(string text, TypeCode code, out object value)
        {
            const NumberStyles integer = NumberStyles.Integer;
            const NumberStyles real = NumberStyles.Float | NumberStyles.AllowThousands;
            CultureInfo invariant = CultureInfo.InvariantCulture;
            bool ok;
            switch (code)
            {
                case TypeCode.SByte: ok = sbyte.TryParse(text, integer, invariant, out sbyte sb); value = sb; break;
                case TypeCode.Byte: ok = byte.TryParse(text, integer, invariant, out byte b); value = b; break;
                case TypeCode.Int16: ok = short.TryParse(text, integer, invariant, out short s); value = s; break;
                case TypeCode.UInt16: ok = ushort.TryParse(text, integer, invariant, out ushort us); value = us; break;
                case TypeCode.Int32: ok = int.TryParse(text, integer, invariant, out int i); value = i; break;
                case TypeCode.UInt32: ok = uint.TryParse(text, integer, invariant, out uint ui); value = ui; break;
                case TypeCode.Int64: ok = long.TryParse(text, integer, invariant, out long l); value = l; break;
                case TypeCode.UInt64: ok = ulong.TryParse(text, integer, invariant, out ulong ul); value = ul; break;
                case TypeCode.Single: ok = float.TryParse(text, real, invariant, out float f); value = f; break;
                case TypeCode.Double: ok = double.TryParse(text, real, invariant, out double d); value = d; break;
                default: ok = decimal.TryParse(text, real, invariant, out decimal m); value = m; break;
            }

            return ok;
        }
    }
}
