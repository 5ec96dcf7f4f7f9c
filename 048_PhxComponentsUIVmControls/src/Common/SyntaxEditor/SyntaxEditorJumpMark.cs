/*
 * Attached property that moves an Actipro SyntaxEditor to a line when a SyntaxEditorPosition is
 * set on it, such as a view model's SelectedJumpMark. The change callback checks the editor and
 * the position, clamps the line into the document, places the caret and scrolls to it. If the
 * value is a SyntaxEditorError with a positive start column, it also selects the error span. It
 * then replaces any squiggle in the document's CustomSquiggleTagger with one that carries the
 * error message.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.SyntaxEditor;

public static class SyntaxEditorJumpMark
{
    /// <summary>
    /// The default is a single shared empty position whose LineNumber is 0, which the callback
    /// ignores. The value is a class, so the callback fires only when a different instance is set.
    /// Jumping to the same line again therefore needs a new object.
    /// </summary>
    public static readonly DependencyProperty JumpMarkProperty =
        DependencyProperty.RegisterAttached(
            "JumpMark",
            typeof(SyntaxEditorPosition),
            typeof(SyntaxEditorJumpMark),
            new PropertyMetadata(new SyntaxEditorPosition(),OnJumpMarkChanged));

    public static void SetJumpMark(DependencyObject obj, SyntaxEditorPosition value) => obj.SetValue(JumpMarkProperty, value);
    public static SyntaxEditorPosition GetJumpMark(DependencyObject obj) => (SyntaxEditorPosition)obj.GetValue(JumpMarkProperty);

    private static void OnJumpMarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor syntaxEditor)
        {
            return;
        }
        if (syntaxEditor.Document == null || syntaxEditor.ActiveView == null)
        {
            return;
        }

        if (e.NewValue is not SyntaxEditorPosition position)
        {
            return;
        }

        // Line numbers are 1-based, so zero or a negative number means no jump.
        if (position.LineNumber <= 0)
        {
            return;
        }

        var lines = syntaxEditor.Document.CurrentSnapshot.Lines;
        if (lines.Count == 0)
        {
            return;
        }

        if (position.LineNumber > lines.Count)
        {
            position.LineNumber = lines.Count;
        }

        // The caret is placed at the start of the line, given as a 0-based line index.
        syntaxEditor.ActiveView.Selection.CaretPosition = new(position.LineNumber - 1);

        if (e.NewValue is SyntaxEditorError newMark)
        {
            // A start column of 0 skips the selection and the squiggle, leaving only the caret
            // move and the scroll.
            if (newMark.ColumnIndexStart > 0)
            {
                // The columns are added to the line's start offset. For example, a line starting
                // at offset 40 with columns 5 to 9 selects offsets 45 to 49.
                int offset = lines[position.LineNumber - 1].StartOffset;
                syntaxEditor.ActiveView.Selection.StartOffset = offset + newMark.ColumnIndexStart;
                syntaxEditor.ActiveView.Selection.EndOffset = offset + newMark.ColumnIndexStart + (newMark.ColumnIndexEnd - newMark.ColumnIndexStart);

                var textRange = new ActiproSoftware.Text.TextRange(syntaxEditor.ActiveView.Selection.StartOffset, syntaxEditor.ActiveView.Selection.EndOffset);

                var snapshot = syntaxEditor.ActiveView.CurrentSnapshot;

                ActiproSoftware.Text.Tagging.Implementation.SquiggleTag tag = new()
                {
                    ClassificationType = ActiproSoftware.Text.ClassificationTypes.OtherError,
                    ContentProvider = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.PlainTextContentProvider(newMark.Message),
                };
                // The tagger is looked up by its type in the document properties. If none is
                // stored there, the span is still selected but no squiggle is added.
                if (syntaxEditor.Document.Properties.TryGetValue(typeof(CustomSquiggleTagger), out CustomSquiggleTagger squiggleTagger))
                {
                    // The batch groups the clear and the add into one tagger change.
                    using var barch = squiggleTagger.CreateBatch();
                    // Clearing first keeps at most one squiggle in this tagger.
                    squiggleTagger.Clear();
                    var snapshotRange = new ActiproSoftware.Text.TextSnapshotRange(snapshot, textRange);
                    // The tracked range follows later edits to the text and is deleted once its
                    // text becomes empty.
                    var textRangeVersionRange = snapshotRange.ToVersionRange(
                            ActiproSoftware.Text.TextRangeTrackingModes.InclusiveExclusive |
                            ActiproSoftware.Text.TextRangeTrackingModes.DeleteWhenEmpty);
                    squiggleTagger.Add(new ActiproSoftware.Text.Tagging.TagVersionRange<ActiproSoftware.Text.Tagging.ISquiggleTag>(textRangeVersionRange, tag));
                }
            }
        }

        // Scrolling happens for every accepted position, whether or not it is an error.
        syntaxEditor.ActiveView.Scroller.ScrollToCaret();
    }
}
