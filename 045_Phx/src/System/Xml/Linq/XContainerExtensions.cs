namespace System.Xml.Linq
{
    /// <summary>
    /// Xml extensions to provider additional functionality to XContainer and XDocument classes
    /// </summary>
    public static class XContainerExtensions
    {
        /// <summary>
        /// Return the first children element
        /// </summary>
        /// <param name="xDoc">Xml container e.g XDocument</param>
        /// <returns>Return the first element or null.</returns>
        public static XElement? FirstElement(this XContainer xDoc)
        {
            XNode? node = xDoc.FirstNode;
            // Skips comments, text, processing instructions and similar nodes before the first
            // element.
            while (node is not null && node.NodeType != XmlNodeType.Element)
            {
                node = node.NextNode;
            }

            // Returns null when the container holds no element at all.
            return node as XElement;
        }
    }
}
