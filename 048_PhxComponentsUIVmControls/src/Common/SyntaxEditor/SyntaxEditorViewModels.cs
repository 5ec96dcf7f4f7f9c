/*
 * Backs an editor for a pattern's Sintral program file. On construction it copies the program file
 * from the project's working directory into a new temporary folder. It loads the copy into an
 * EditorDocument and attaches the Sintral language definition together with squiggle tagging and
 * quick-info services. SelectedJumpMark drives caret jumps and error squiggles through
 * SyntaxEditorJumpMark. On Cleanup, if the text differs from what was loaded, the user is asked
 * whether to save. Yes writes the text back to the original file and flags the knit program and
 * pattern as modified.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.IO;
using System.Reflection;
using System.Windows;
using Keyboard = System.Windows.Input.Keyboard;

namespace Phx.Components.UI.VmControls.Common.SyntaxEditor;

/// <summary>
/// Holds the error squiggles added by SyntaxEditorJumpMark. The static constructor registers a red
/// style for the OtherError classification in the ambient registry once, before the first tagger is
/// created.
/// </summary>
public class CustomSquiggleTagger : CollectionTagger<ActiproSoftware.Text.Tagging.ISquiggleTag>
{
    static CustomSquiggleTagger()
    {
        AmbientHighlightingStyleRegistry.Instance.Register(ActiproSoftware.Text.ClassificationTypes.OtherError,
        new ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyle(System.Windows.Media.Colors.Red));
    }

    public CustomSquiggleTagger(ActiproSoftware.Text.ICodeDocument document) : base("ActiproPatternBasedSquiggle", null, document, true) { }
}

/// <summary>
/// The column pair is added to the line's start offset, so both are 0-based character positions
/// within the line.
/// </summary>
public class SyntaxEditorError : SyntaxEditorPosition
{
    /// <summary>The start column index to start</summary>
    public int ColumnIndexStart { get; set; }

    /// <summary>The end column index to end</summary>
    public int ColumnIndexEnd { get; set; }

    /// <summary>The message to display</summary>
    public string Message { get; set; }
}

public class SyntaxEditorPosition
{
    /// <summary>The number of the line to position to, first line is 1</summary>
    public int LineNumber;
}

public class SyntaxEditorViewModel : BindingBase, ICleanup
{
    private EditorDocument document;
    private string sintralFileName;
    private string initialSintralText;
    private SyntaxEditorPosition selectedJumpMark = new(){};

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
            // This is a reference comparison, so setting the same instance again raises no change.
            // A new jump needs a new object.
            if (selectedJumpMark != value)
            {
                selectedJumpMark = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

    public SyntaxEditorViewModel(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        this.SinglePatternDataViewModel = singlePatternDataViewModel;
        CreateDocument();
    }

    /// <summary>
    /// The flags are set only on the first call, so SetModified runs once while the program stays
    /// flagged.
    /// </summary>
    public void ChangeKnitProgramModified()
    {
        if (!this.SinglePatternDataViewModel.KnitProgram.IsKnitProgramModified)
        {
            this.SinglePatternDataViewModel.KnitProgram.IsKnitProgramModified = true;
            this.SinglePatternDataViewModel.SinglePattern.SetModified();
        }
    }

    /// <summary>
    /// Writes to the original path stored by GetFileName, not to the temporary copy being edited,
    /// and replaces that file's content.
    /// </summary>
    public void SaveSintral()
    {
        StreamWriter file = new StreamWriter(sintralFileName,false);
        file.Write(Document.Text);
        file.Close();
    }

    private void LoadLanguageDefinitionFromResourceStream(string filename)
    {
        // For "Sintral.langdef" this gives
        // "Phx.Components.UI.VmControls.Common.SyntaxEditor.Resources.Sintral.langdef". If no such
        // resource exists, the language falls back to plain text.
        string resFileName = typeof(SyntaxEditorViewModel).Namespace + ".Resources." + filename;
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

        // Both services are registered on whichever language was assigned, including the
        // plain-text fallback, so squiggles and their hover messages still work.
        Document.Language.RegisterService(new CodeDocumentTaggerProvider<CustomSquiggleTagger>(typeof(CustomSquiggleTagger)));
        Document.Language.RegisterService(new SquiggleTagQuickInfoProvider());
    }

    private string GetFileName()
    {
        string tempDir, tempFile;

        // The path is a plain concatenation, so the working directory must already end with a
        // separator. The result stays in the field that SaveSintral later writes to.
        sintralFileName = this.SinglePatternDataViewModel.KnitProgram.SintralFileName;
        sintralFileName = this.SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.WorkingDirectory + sintralFileName;
        // GetTempFileName creates an empty file with a unique name. Deleting it and creating a
        // folder with that name gives a unique directory.
        tempDir = Path.GetTempFileName();
        File.Delete(tempDir);
        Directory.CreateDirectory(tempDir);
        // The name is TypeNameSintral, then ".", then the collection name without its extension,
        // then the pattern name and ".sin", made machine compatible.
        string ptnName = this.SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Sintral.TypeNameSintral;
        ptnName += "." + Path.GetFileNameWithoutExtension(this.SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternCollectionMetaDataViewModel.Name);
        ptnName += this.SinglePatternDataViewModel.Name;
        ptnName += ".sin";
        ptnName = StringExtensions.MakeMachineCompatibleFilename(ptnName, false);
        tempFile = tempDir + "\\" + ptnName;
        // Overwrites any existing copy of the same name and throws if the source file does not
        // exist.
        File.Copy(sintralFileName, tempFile, true);
        return tempFile;
    }

    private void CreateDocument()
    {
        string tempfileName;

        // Must run first because it also sets sintralFileName as a side effect.
        tempfileName = GetFileName();

        EditorDocument newDocument = new()
        {
            FileName = tempfileName
        };

        // The loaded text is kept so Cleanup can tell whether anything was edited.
        initialSintralText = File.ReadAllText(tempfileName);
        newDocument.SetText(initialSintralText);
        Document = newDocument;
        // Runs after Document is assigned because the loader reads the Document property.
        LoadLanguageDefinitionFromResourceStream("Sintral.langdef");
    }

    /// <summary>
    /// Called from the control's Loaded handler, once ActiveView exists. It adopts the view's
    /// registry and gives the current-line highlight a light gray border.
    /// </summary>
    public void UpdateHighlightingStyleRegistryCurrentLine(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor)
    {
        editor.HighlightingStyleRegistry = editor.ActiveView.HighlightingStyleRegistry;
        var   classification       = editor.HighlightingStyleRegistry["CurrentLine"];
        editor.HighlightingStyleRegistry[classification].BorderColor = System.Windows.Media.Color.FromRgb(192, 192, 192);
    }

    public void Cleanup()
    {
        // This is an ordinal comparison. If the text is unchanged, no prompt appears and nothing
        // is written.
        if (!string.Equals(initialSintralText, Document.Text))
        {
            string messageText    = Translation["MainWindow_PhxMessageBox_TextDoYouWantToSaveChanges"].ToString();
            string messageCaption = Translation["MainWindow_PhxMessageBox_CaptionSaveChanges"        ].ToString();

            var result = PhxMessageBox.Show(messageText, messageCaption, MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SaveSintral();
                ChangeKnitProgramModified();
            }
        }
    }
}
