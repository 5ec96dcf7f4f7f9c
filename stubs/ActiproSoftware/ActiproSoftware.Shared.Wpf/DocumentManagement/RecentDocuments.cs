// Stand-in for ActiproSoftware.Windows.DocumentManagement: the recent documents list (documents by
// location, newest first, pinned ones kept) with its XML form.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace ActiproSoftware.Windows.DocumentManagement
{
    public interface IDocumentReference
    {
        Uri Location { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        bool IsPinnedRecentDocument { get; set; }
        DateTime LastOpenedDateTime { get; set; }
        ImageSource ImageSourceLarge { get; set; }
        ImageSource ImageSourceSmall { get; set; }
        object Tag { get; set; }
    }

    public class DocumentReference : DependencyObject, IDocumentReference
    {
        public DocumentReference()
        {
        }

        public DocumentReference(Uri location)
        {
            Location = location;
            Name = System.IO.Path.GetFileName(location.LocalPath);
        }

        /// <summary>
        /// These are plain properties in this stub and raise no change notice, whereas Actipro's
        /// document reference uses dependency properties, so a binding here does not see a value
        /// set later.
        /// </summary>
        public Uri Location { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsPinnedRecentDocument { get; set; }

        public DateTime LastOpenedDateTime { get; set; }

        public ImageSource ImageSourceLarge { get; set; }

        public ImageSource ImageSourceSmall { get; set; }

        public object Tag { get; set; }
    }

    public class RecentDocumentManager
    {
        public ActiproSoftware.Windows.DeferrableObservableCollection<IDocumentReference> Documents { get; } = new ActiproSoftware.Windows.DeferrableObservableCollection<IDocumentReference>();

        public int MaxFilteredDocumentCount { get; set; } = 10;

        /// <summary>Pinned documents first, then the others newest first, at most MaxFilteredDocumentCount.</summary>
        public ReadOnlyCollection<IDocumentReference> FilteredDocuments =>
            Documents.OrderByDescending(d => d.IsPinnedRecentDocument).ThenByDescending(d => d.LastOpenedDateTime)
                .Take(MaxFilteredDocumentCount).ToList().AsReadOnly();

        /// <summary>The document of the location (added if new), moved up as just opened.</summary>
        public IDocumentReference NotifyDocumentOpened(Uri location)
        {
            var document = Documents.FirstOrDefault(d => d.Location == location) ?? new DocumentReference(location);
            NotifyDocumentOpened(document);
            return document;
        }

        /// <summary>As NotifyDocumentOpened(location), the document shown under the given name.</summary>
        public IDocumentReference NotifyDocumentOpened(Uri location, string name)
        {
            var document = NotifyDocumentOpened(location);
            document.Name = name;
            return document;
        }

        /// <summary>Adds the document, or moves the one of the same location up as just opened.</summary>
        public void NotifyDocumentOpened(IDocumentReference document)
        {
            var existing = Documents.FirstOrDefault(d => d.Location == document.Location);
            if (existing != null) Documents.Remove(existing);
            document.LastOpenedDateTime = DateTime.Now;
            Documents.Insert(0, document);
        }

        public string Serialize()
        {
            var root = new XElement("RecentDocuments",
                Documents.Select(d => new XElement("Document",
                    new XAttribute("Location", d.Location?.ToString() ?? string.Empty),
                    new XAttribute("Name", d.Name ?? string.Empty),
                    new XAttribute("Description", d.Description ?? string.Empty),
                    new XAttribute("IsPinned", d.IsPinnedRecentDocument),
                    new XAttribute("LastOpened", d.LastOpenedDateTime.ToString("o")))));
            return root.ToString();
        }

        public void Deserialize(string data)
        {
            Documents.Clear();
            if (string.IsNullOrEmpty(data)) return;
            foreach (var element in XElement.Parse(data).Elements("Document"))
            {
                var location = (string)element.Attribute("Location");
                Documents.Add(new DocumentReference
                {
                    Location = string.IsNullOrEmpty(location) ? null : new Uri(location),
                    Name = (string)element.Attribute("Name"),
                    Description = (string)element.Attribute("Description"),
                    IsPinnedRecentDocument = (bool?)element.Attribute("IsPinned") ?? false,
                    LastOpenedDateTime = (DateTime?)element.Attribute("LastOpened") ?? DateTime.MinValue,
                });
            }
        }
    }
}
