using System;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Phx.Components.Data
{
	public static class XmlExtensions
	{
		/// <summary>
		/// Schreibt den statischen Kommentar in Header des XML-Dokuments.
		/// </summary>
		public static void WriteHeader(this XDocument xDoc)
		{
			// Kommentare integrieren
			var comment = new XComment($"  (C) {DateTime.Now.Year.ToString(CultureInfo.InvariantCulture)} VELVOVAN MELLAVIO R&D GmbH\n       all rights reserved  ");
			// AddFirst puts the note ahead of the root element, and it is stamped with the current
			// year each time it is called.
			xDoc.AddFirst(comment);
		}
	}
}
