// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor: the editor control (its document and
// active view with selection, caret and scroller), highlighting styles and their registry, and the
// quick info providers.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor")]

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>A place in the text by line and character (both 0-based).</summary>
    public readonly struct TextPosition
    {
        public TextPosition(int line, int character = 0)
        {
            Line = line;
            Character = character;
        }

        public int Line { get; }

        public int Character { get; }
    }

    public class EditorViewSelection
    {
        private readonly EditorView view;

        internal EditorViewSelection(EditorView view) => this.view = view;

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        /// <summary>Setting the caret collapses the selection to the start of that place.</summary>
        public TextPosition CaretPosition
        {
            get
            {
                var lines = view.CurrentSnapshot.Lines;
                for (var i = lines.Count - 1; i >= 0; i--)
                    if (lines[i].StartOffset <= EndOffset) return new TextPosition(i, EndOffset - lines[i].StartOffset);
                return new TextPosition(0);
            }
            set
            {
                var lines = view.CurrentSnapshot.Lines;
                var line = Math.Max(0, Math.Min(value.Line, lines.Count - 1));
                var offset = lines.Count == 0 ? 0 : lines[line].StartOffset + Math.Min(value.Character, lines[line].Text.Length);
                StartOffset = EndOffset = offset;
            }
        }
    }

    public class EditorViewScroller
    {
        private readonly EditorView view;

        internal EditorViewScroller(EditorView view) => this.view = view;

        /// <summary>The first line shown.</summary>
        public int FirstVisibleLine { get; private set; }

        /// <summary>
        /// In this stub, only the caret's line is recorded as the first visible line and nothing
        /// moves on screen, unlike Actipro, where the view scrolls so the caret comes into sight.
        /// </summary>
        public void ScrollToCaret() => FirstVisibleLine = view.Selection.CaretPosition.Line;
    }

    public class EditorView
    {
        private readonly SyntaxEditor editor;

        internal EditorView(SyntaxEditor editor)
        {
            this.editor = editor;
            Selection = new EditorViewSelection(this);
            Scroller = new EditorViewScroller(this);
        }

        public EditorViewSelection Selection { get; }

        public EditorViewScroller Scroller { get; }

        public ITextSnapshot CurrentSnapshot => editor.Document?.CurrentSnapshot;

        public IHighlightingStyleRegistry HighlightingStyleRegistry { get; } = new HighlightingStyleRegistry();
    }

    /// <summary>
    /// This stub has no template or text view, so it shows and edits nothing, unlike Actipro's
    /// editor, which renders and edits its document.
    /// </summary>
    public class SyntaxEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register(nameof(Document), typeof(ICodeDocument), typeof(SyntaxEditor));

        public SyntaxEditor()
        {
            ActiveView = new EditorView(this);
        }

        public ICodeDocument Document
        {
            get => (ICodeDocument)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public EditorView ActiveView { get; }

        public IHighlightingStyleRegistry HighlightingStyleRegistry { get; set; } = Highlighting.AmbientHighlightingStyleRegistry.Instance;
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
    public interface IHighlightingStyle
    {
        Color? Foreground { get; set; }
        Color? BorderColor { get; set; }
    }

    /// <summary>The highlighting style of each classification type, also found by the type's key.</summary>
    public interface IHighlightingStyleRegistry
    {
        IClassificationType this[string key] { get; }
        IHighlightingStyle this[IClassificationType classificationType] { get; }
        void Register(IClassificationType classificationType, IHighlightingStyle style);
    }

    public class HighlightingStyleRegistry : IHighlightingStyleRegistry
    {
        private readonly Dictionary<string, (IClassificationType Type, IHighlightingStyle Style)> styles = new Dictionary<string, (IClassificationType, IHighlightingStyle)>();

        public IClassificationType this[string key] => styles.TryGetValue(key, out var entry) ? entry.Type : null;

        public IHighlightingStyle this[IClassificationType classificationType]
        {
            get
            {
                if (classificationType == null) return null;
                if (!styles.TryGetValue(classificationType.Key, out var entry))
                {
                    entry = (classificationType, new Implementation.HighlightingStyle());
                    styles[classificationType.Key] = entry;
                }
                return entry.Style;
            }
        }

        public void Register(IClassificationType classificationType, IHighlightingStyle style) => styles[classificationType.Key] = (classificationType, style);
    }

    /// <summary>The registry shared by all editors.</summary>
    public sealed class AmbientHighlightingStyleRegistry : HighlightingStyleRegistry
    {
        public static AmbientHighlightingStyleRegistry Instance { get; } = new AmbientHighlightingStyleRegistry();
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation
{
    public class HighlightingStyle : IHighlightingStyle
    {
        public HighlightingStyle()
        {
        }

        public HighlightingStyle(Color foreground)
        {
            Foreground = foreground;
        }

        public Color? Foreground { get; set; }

        public Color? BorderColor { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    /// <summary>Quick info content that is plain text.</summary>
    public class PlainTextContentProvider
    {
        public PlainTextContentProvider(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public object GetContent() => Text;
    }

    /// <summary>The quick info provider for squiggles; no quick info is shown by the stand-in.</summary>
    public class SquiggleTagQuickInfoProvider
    {
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Members { internal static class NamespaceMarker { } }
