/*
 * Backs a syntax editor for Sintral code passed in as a string instead of loaded from a file. The
 * constructor keeps the text, builds an EditorDocument from it and attaches the
 * "SintralFunction.langdef" language with squiggle tagging and quick-info services, in the same
 * way SyntaxEditorViewModel does for program files. There is no save or cleanup step, so edits
 * live only in Document.
 */
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.IO;
using System.Reflection;

namespace Phx.Components.UI.VmControls.Common.SyntaxEditor;

public class SyntaxTextEditorViewModel : BindingBase
{
    private EditorDocument document;
    private string initialSintralText;
    private SyntaxEditorPosition selectedJumpMark = new();

    public SyntaxTextEditorViewModel(string sintralCode)
    {
        initialSintralText = sintralCode;
        CreateDocument();
    }

    public EditorDocument Document
    {
        get => document;
        set
        {
            if (Document != value)
            {
                document = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public SyntaxEditorPosition SelectedJumpMark
    {
        get => selectedJumpMark;
        set
        {
            // This is a reference comparison, so each new jump needs a new SyntaxEditorPosition
            // instance.
            if (selectedJumpMark != value)
            {
                selectedJumpMark = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public void UpdateHighlightingStyleRegistryCurrentLine(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor)
    {
        editor.HighlightingStyleRegistry = editor.ActiveView.HighlightingStyleRegistry;
        var   classification       = editor.HighlightingStyleRegistry["CurrentLine"];
        editor.HighlightingStyleRegistry[classification].BorderColor = System.Windows.Media.Color.FromRgb(192, 192, 192);
    }

    private void LoadLanguageDefinitionFromResourceStream(string filename)
    {
        // If the resource named "<namespace>.Resources.SintralFunction.langdef" is missing, the
        // language falls back to plain text.
        string resFileName = typeof(SyntaxTextEditorViewModel).Namespace + ".Resources." + filename;
        using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resFileName);
        if (stream != null)
        {
            SyntaxLanguageDefinitionSerializer serializer = new();
            Document.Language = serializer.LoadFromStream(stream);
        }
        else
        {
            Document.Language = ActiproSoftware.Text.Implementation.SyntaxLanguage.PlainText;
        }

        Document.Language.RegisterService(new CodeDocumentTaggerProvider<CustomSquiggleTagger>(typeof(CustomSquiggleTagger)));
        Document.Language.RegisterService(new SquiggleTagQuickInfoProvider());
    }

    private void CreateDocument()
    {
        EditorDocument newDocument = new();

        newDocument.SetText(initialSintralText);
        Document = newDocument;
        // Runs after Document is assigned because the loader sets the language on the Document
        // property.
        LoadLanguageDefinitionFromResourceStream("SintralFunction.langdef");
    }
}
