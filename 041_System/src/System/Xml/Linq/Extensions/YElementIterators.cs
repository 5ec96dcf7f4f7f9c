using System.Collections.Generic;

namespace System.Xml.Linq.Extensions
{
    /// <summary>
    /// The attribute and element iterators of a <see cref="YElement"/> as sequences.
    /// </summary>
    public static class YElementIterators
    {
        /// <summary>
        /// Walks the element's attributes with its attribute iterator, so that
        /// <see cref="YElement.AttribIteratorValue(out string)"/> reads the attribute at hand too.
        /// </summary>
        public static IEnumerable<YAttributeIteration> AttribIterator(this YElement element)
        {
            for (XmlKind kind = element.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = element.AttribIteratorXmlKindNext())
            {
                yield return new YAttributeIteration(element, kind);
            }
        }

        /// <summary>
        /// The child elements, each with a handle of its own.
        /// </summary>
        public static IEnumerable<YElement> ElementIterator(this YElement element)
        {
            foreach (XElement child in element.X.Elements())
            {
                yield return new YElement(child);
            }
        }

        /// <summary>
        /// The child elements' names, with <paramref name="current"/> standing on the child whose name
        /// was given last (the element iterator's handle, moved on to the next child at each step).
        /// </summary>
        public static IEnumerable<string> ElementIterator(this YElement element, out YElement current)
        {
            XmlKind first = element.ElementIteratorXmlKindFirst(out current);
            return ElementNames(element, first, current);
        }

        private static IEnumerable<string> ElementNames(YElement element, XmlKind first, YElement current)
        {
            for (XmlKind kind = first; kind != XmlKind.None; kind = element.ElementIteratorXmlKindNext(current))
            {
                yield return current.Name.LocalName;
            }
        }
    }

    /// <summary>
    /// The attribute that <see cref="YElementIterators.AttribIterator"/> stands on; as a string it is the
    /// attribute's name.
    /// </summary>
    public readonly struct YAttributeIteration
    {
        private readonly YElement m_element;

        internal YAttributeIteration(YElement element, XmlKind kind)
        {
            m_element = element;
            XmlKind = kind;
        }

        public XmlKind XmlKind { get; }

        public XName Name => m_element.AttribIteratorName;

        public bool Value(out string value) => m_element.AttribIteratorValue(out value);

        public bool Value<T>(out T value) => m_element.AttribIteratorValue(out value);

        public static implicit operator string(YAttributeIteration attribute) => attribute.m_element.AttribIteratorName;

        public override string ToString() => m_element.AttribIteratorName;
    }
}
