// Stand-in for ActiproSoftware.Text: the document text model (documents, snapshots and their lines,
// text ranges, classification types, languages with their services) the editor works on.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ActiproSoftware.Text
{
    public interface IClassificationType
    {
        string Key { get; }
    }

    internal sealed class ClassificationType : IClassificationType
    {
        public ClassificationType(string key) => Key = key;

        public string Key { get; }

        public override string ToString() => Key;
    }

    public static class ClassificationTypes
    {
        public static IClassificationType OtherError { get; } = new ClassificationType("OtherError");
    }

    public interface ISyntaxLanguage
    {
        string Key { get; }
        void RegisterService(object service);
        T GetService<T>() where T : class;
    }

    public interface ITextSnapshotLine
    {
        int Index { get; }
        int StartOffset { get; }
        string Text { get; }
    }

    public interface ITextSnapshot
    {
        string Text { get; }
        ReadOnlyCollection<ITextSnapshotLine> Lines { get; }
    }

    public interface ICodeDocument
    {
        string Text { get; }
        ITextSnapshot CurrentSnapshot { get; }
        ISyntaxLanguage Language { get; set; }
        PropertyDictionary Properties { get; }
    }

    /// <summary>Values kept on a document by key.</summary>
    public class PropertyDictionary : Dictionary<object, object>
    {
        public bool TryGetValue<T>(object key, out T value)
        {
            if (base.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }
    }

    public readonly struct TextRange
    {
        public TextRange(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; }

        public int EndOffset { get; }

        public int Length => EndOffset - StartOffset;
    }

    [Flags]
    public enum TextRangeTrackingModes
    {
        Default = 0,
        ExpandFirstEdge = 1,
        ExpandLastEdge = 2,
        InclusiveExclusive = ExpandFirstEdge,
        DeleteWhenEmpty = 4,
    }

    /// <summary>A range of a snapshot, kept with how it follows later edits.</summary>
    public interface ITextVersionRange
    {
        TextRange Range { get; }
        TextRangeTrackingModes TrackingModes { get; }
    }

    internal sealed class TextVersionRange : ITextVersionRange
    {
        public TextVersionRange(TextRange range, TextRangeTrackingModes modes)
        {
            Range = range;
            TrackingModes = modes;
        }

        public TextRange Range { get; }

        public TextRangeTrackingModes TrackingModes { get; }
    }

    public readonly struct TextSnapshotRange
    {
        public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange)
        {
            Snapshot = snapshot;
            TextRange = textRange;
        }

        public ITextSnapshot Snapshot { get; }

        public TextRange TextRange { get; }

        public string Text => Snapshot.Text.Substring(TextRange.StartOffset, TextRange.Length);

        /// <summary>
        /// The offsets stay exactly as given and never move with later edits in this stub, unlike
        /// Actipro, where a version range follows text changes by its tracking modes.
        /// </summary>
        public ITextVersionRange ToVersionRange(TextRangeTrackingModes trackingModes) => new TextVersionRange(TextRange, trackingModes);
    }

    /// <summary>The text of a document at one time, split into lines.</summary>
    internal sealed class TextSnapshot : ITextSnapshot
    {
        public TextSnapshot(string text)
        {
            Text = text ?? string.Empty;
            var lines = new List<ITextSnapshotLine>();
            var start = 0;
            for (var i = 0; i <= Text.Length; i++)
            {
                if (i < Text.Length && Text[i] != '\n') continue;
                var end = i > start && Text[i - 1] == '\r' ? i - 1 : i;
                lines.Add(new Line(lines.Count, start, Text.Substring(start, end - start)));
                start = i + 1;
            }
            Lines = lines.AsReadOnly();
        }

        public string Text { get; }

        public ReadOnlyCollection<ITextSnapshotLine> Lines { get; }

        private sealed class Line : ITextSnapshotLine
        {
            public Line(int index, int startOffset, string text)
            {
                Index = index;
                StartOffset = startOffset;
                Text = text;
            }

            public int Index { get; }
            public int StartOffset { get; }
            public string Text { get; }
        }
    }
}

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>A language: its key and the services registered on it.</summary>
    public class SyntaxLanguage : ISyntaxLanguage
    {
        private readonly List<object> services = new List<object>();

        public SyntaxLanguage(string key)
        {
            Key = key;
        }

        public static ISyntaxLanguage PlainText => new SyntaxLanguage("PlainText");

        public string Key { get; }

        public void RegisterService(object service) => services.Add(service);

        public T GetService<T>() where T : class => services.OfType<T>().LastOrDefault();
    }

    /// <summary>A document holding text, a language, a file name and properties.</summary>
    public class EditorDocument : ICodeDocument
    {
        private ITextSnapshot snapshot = new TextSnapshot(string.Empty);
        private ISyntaxLanguage language = SyntaxLanguage.PlainText;

        public string FileName { get; set; }

        public string Text => snapshot.Text;

        public ITextSnapshot CurrentSnapshot => snapshot;

        public PropertyDictionary Properties { get; } = new PropertyDictionary();

        public ISyntaxLanguage Language
        {
            get => language;
            set => language = value ?? SyntaxLanguage.PlainText;
        }

        /// <summary>
        /// In this stub, only the snapshot is replaced: no change event is raised and nothing is
        /// kept for undo, unlike Actipro's SetText, which raises the document's text change events.
        /// </summary>
        public void SetText(string text) => snapshot = new TextSnapshot(text);
    }

    /// <summary>Reads a language definition (.langdef XML); the language takes the definition's Key.</summary>
    public class SyntaxLanguageDefinitionSerializer
    {
        /// <summary>
        /// Only the root element's Key attribute is read, with "Custom" when it is absent. No
        /// lexer, classification types or highlighting styles are built, unlike Actipro, whose
        /// loaded language classifies and colours text by the definition.
        /// </summary>
        public ISyntaxLanguage LoadFromStream(System.IO.Stream stream)
        {
            var root = System.Xml.Linq.XElement.Load(stream);
            return new SyntaxLanguage((string)root.Attribute("Key") ?? "Custom");
        }
    }

    /// <summary>Makes the tagger of type T for a document, once per document (kept in its properties).</summary>
    public class CodeDocumentTaggerProvider<T> where T : class
    {
        private readonly Type taggerType;

        public CodeDocumentTaggerProvider(Type taggerType)
        {
            this.taggerType = taggerType;
        }

        public T GetTagger(ICodeDocument document)
        {
            if (document.Properties.TryGetValue(taggerType, out T tagger)) return tagger;
            tagger = (T)Activator.CreateInstance(taggerType, document);
            document.Properties[taggerType] = tagger;
            return tagger;
        }
    }
}

namespace ActiproSoftware.Text.Tagging
{
    public interface ITag
    {
    }

    public interface IClassificationTag : ITag
    {
        IClassificationType ClassificationType { get; }
    }

    public interface ISquiggleTag : IClassificationTag
    {
        object ContentProvider { get; }
    }

    public class TagVersionRange<T> where T : ITag
    {
        public TagVersionRange(ITextVersionRange versionRange, T tag)
        {
            VersionRange = versionRange;
            Tag = tag;
        }

        public ITextVersionRange VersionRange { get; }

        public T Tag { get; }
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    using ActiproSoftware.Text.Tagging;

    public class SquiggleTag : ISquiggleTag
    {
        public IClassificationType ClassificationType { get; set; }

        public object ContentProvider { get; set; }
    }

    /// <summary>A tagger holding a list of tagged ranges of a document; changes made in a batch are announced once.</summary>
    public class CollectionTagger<T> where T : ITag
    {
        private readonly List<TagVersionRange<T>> tags = new List<TagVersionRange<T>>();
        private int batchLevel;

        /// <summary>
        /// The orderings and isForLanguage arguments are ignored here, and the tags are not passed
        /// to any editor, so no squiggles are drawn. Actipro uses the orderings to place the tagger
        /// among the document's other taggers.
        /// </summary>
        public CollectionTagger(string key, IEnumerable<object> orderings, ICodeDocument document, bool isForLanguage)
        {
            Key = key;
            Document = document;
        }

        public string Key { get; }

        public ICodeDocument Document { get; }

        public IReadOnlyList<TagVersionRange<T>> Tags => tags;

        public event EventHandler TagsChanged;

        public IDisposable CreateBatch()
        {
            batchLevel++;
            return new Batch(this);
        }

        public void Add(TagVersionRange<T> tag)
        {
            tags.Add(tag);
            Changed();
        }

        public void Clear()
        {
            tags.Clear();
            Changed();
        }

        private void Changed()
        {
            if (batchLevel == 0) TagsChanged?.Invoke(this, EventArgs.Empty);
        }

        private sealed class Batch : IDisposable
        {
            private CollectionTagger<T> owner;

            public Batch(CollectionTagger<T> owner) => this.owner = owner;

            public void Dispose()
            {
                if (owner == null) return;
                if (--owner.batchLevel == 0) owner.Changed();
                owner = null;
            }
        }
    }
}

namespace ActiproSoftware.Text.Utility { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Text.Parsing { internal static class NamespaceMarker { } }
