/*
 * View model for a dialog that edits a sequence of numbered rows, stored as an XML file with the
 * .seqx extension. It also holds three sequence-wide settings: a global comment and two flags.
 * Init or the Load command fills SequenceElements through CollectEntries, and Save or Save As
 * writes everything back with SaveXmlDocument. Setting a sequence-wide property, or adding or
 * removing a row, raises IsModified. IsModified controls whether Save is enabled and whether
 * closing or loading asks to save first. A CollectionChanged handler renumbers the remaining rows
 * after each removal.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using LanvemexMessageBox = Phx.Components.UI.Dialogs.Common.PhxMessageBox;
using Phx.Helper;
using Phx.Translation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xml.Linq;

namespace Phx.ViewModel
{
    public class SequenceEditorDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until a file has been loaded or saved. While it is null, Save asks for a target
        /// path.
        /// </summary>
        private string? filePath;
        private bool isModified;

        private string? globalComment;
        private bool isEayseq;
        private bool isUseYlc5;

        /// <summary>
        /// Column definitions for the data grid, built once by CreateColumns in the constructor.
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; set; } = new();

        /// <summary>
        /// Rows of the sequence. The constructor subscribes to this collection's changes, which
        /// renumbers rows when items are removed.
        /// </summary>
        public ObservableCollection<SequenceElement> SequenceElements { get; set; } = new();

        public SequenceEditorDialogViewModel()
        {
            this.LoadCommand = new ActionRibbonCommand(this.OnLoadCommandExecute) { LabelTranslationKey = "SequenceEditor_Load_Command", ImageSourceSmallKey = "FileOpen16", ImageSourceLargeKey = "FileOpen32" };
            this.SaveCommand = new ActionRibbonCommand(this.OnSaveCommandExecute, this.OnSaveCommandCanExecute) { LabelTranslationKey = "SequenceEditor_Save_Command", ImageSourceSmallKey = "FileSave16", ImageSourceLargeKey = "FileSave32" };
            this.SaveAsCommand = new ActionRibbonCommand(this.OnSaveAsCommandExecute) { LabelTranslationKey = "SequenceEditor_SaveAs_Command", ImageSourceSmallKey = "FileSaveAs16", ImageSourceLargeKey = "FileSaveAs32" };
            this.OnClosingCommand = new ActionCommand<CancelEventArgs>(this.OnClosingCommandExecute);
            this.AddItemCommand = new ActionRibbonCommand(this.OnAddItemCommandExecute, this.OnAddItemCommandCanExecute);
            this.RemoveItemCommand = new ActionRibbonCommand<IList>(this.OnRemoveItemCommandExecute, this.OnRemoveItemCommandCanExecute);

            this.CreateColumns();

            // The handler is attached after the columns are built and before any rows exist, so
            // every later removal is renumbered.
            this.SequenceElements.CollectionChanged += this.SequenceElementsOnCollectionChanged;
        }

        public ActionRibbonCommand AddItemCommand { get; }

        public ActionRibbonCommand<IList> RemoveItemCommand { get; }

        public ActionCommand<CancelEventArgs> OnClosingCommand { get; }

        public ActionRibbonCommand SaveAsCommand { get; }

        public ActionRibbonCommand SaveCommand { get; }

        public ActionRibbonCommand LoadCommand { get; }

        /// <summary>
        /// Like IsEayseq and IsUseYlc5, this setter marks the editor modified only when the value
        /// actually changes. Loading therefore raises IsModified, and callers reset it afterwards.
        /// </summary>
        public string? GlobalComment
        {
            get => this.globalComment;
            set
            {
                if (this.globalComment != value)
                {
                    this.globalComment = value;
                    this.OnAutoPropertyChanged();
                    this.SetIsModified();
                }
            }
        }

        public bool IsEayseq
        {
            get => this.isEayseq;
            set
            {
                if (this.isEayseq != value)
                {
                    this.isEayseq = value;
                    this.OnAutoPropertyChanged();
                    this.SetIsModified();
                }
            }
        }

        public bool IsUseYlc5
        {
            get => this.isUseYlc5;
            set
            {
                if (this.isUseYlc5 != value)
                {
                    this.isUseYlc5 = value;
                    this.OnAutoPropertyChanged();
                    this.SetIsModified();
                }
            }
        }

        /// <summary>
        /// This setter does not touch IsModified. It also raises a change for ApplicationName, so a
        /// bound title follows the current path.
        /// </summary>
        public string? FilePath   
        {
            get => this.filePath;
            set
            {
                if (this.filePath != value)
                {
                    this.filePath = value;
                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.ApplicationName);
                }
            }
        }

        /// <summary>
        /// Gives the translated editor title, plus " - " and the path once FilePath is non-empty.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                if (string.IsNullOrEmpty(this.FilePath))
                    return TranslationManager.Translation["SequenceEditor_Title"].ToString()!;

                return $"{TranslationManager.Translation["SequenceEditor_Title"].ToString()} - {this.FilePath}";
            }
        }

        /// <summary>
        /// Save is enabled only while this is true. The closing and load prompts appear only when
        /// it is true.
        /// </summary>
        public bool IsModified
        {
            get => this.isModified;
            set
            {
                if (this.isModified != value)
                {
                    this.isModified = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Public shortcut that only sets IsModified to true. Every SequenceElement is constructed
        /// with a reference to this view model.
        /// </summary>
        public void SetIsModified()
        {
            this.IsModified = true;
        }

        /// <summary>
        /// Opens an existing file in a fresh editor. CollectEntries does not clear
        /// SequenceElements, so this overload suits a view model that has no rows yet. The flag
        /// reset comes last because the property setters called during loading set IsModified.
        /// </summary>
        public void Init(string fileToLoad)
        {
            this.FilePath = fileToLoad;
            this.CollectEntries(this.FilePath!);
            this.IsModified = false;
        }

        /// <summary>
        /// Starts a new, unsaved sequence with 20 default rows numbered 1 to 20. FilePath stays
        /// null, so the first Save asks for a path.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < 20; i++)
            {
                this.SequenceElements.Add(new SequenceElement(this)
                {
                    Number = i + 1,
                    Name = string.Empty,
                    UseSin = true,
                    UseJac = true,
                    UseSet = true,
                    FactorEnabled = true,
                    Factor = 1,
                    SelectedCycleCounter = "1",
                    Mark = 1,
                    CommandOrder = string.Empty,
                    Comment = string.Empty
                });
            }

            // Cleared so that a freshly created sequence does not prompt for saving.
            this.IsModified = false;
        }

        /// <summary>
        /// Reads the XML at path and appends one row per SeqElem to the existing rows. Missing or
        /// unparsable values fall back to the TryParse defaults: false for booleans and 0 for
        /// integers.
        /// </summary>
        private void CollectEntries(string path)
        {
            XDocument xmlDoc;
            try
            {
                xmlDoc = XDocument.Load(path);
            }
            catch (Exception ex)
            {
                LanvemexMessageBox.Show(TranslationManager.Translation["UserTemplateEditor_Label_CantLoadFile"].ToString());
                Console.WriteLine(ex);
                return;
            }

            // Only a Comment element whose parent is Sequence is taken. This keeps the per-row
            // Comment elements inside SeqElem from being read as the global comment.
            string? globalComment = xmlDoc.Descendants().FirstOrDefault(x => x.Name.LocalName == "Comment" && x.Parent != null && x.Parent.Name == "Sequence")?.Value;
            this.GlobalComment = globalComment;

            // The first EAYSEQ element anywhere in the document is used. Its text must be a bool
            // string such as "true", otherwise the flag is false.
            bool.TryParse(xmlDoc.Descendants().FirstOrDefault(x => x.Name.LocalName == "EAYSEQ")?.Value, out bool eayseq);
            this.IsEayseq = eayseq;

            bool.TryParse(xmlDoc.Descendants().FirstOrDefault(x => x.Name.LocalName == "UseYLC5")?.Value, out bool useYlc5);
            this.IsUseYlc5 = useYlc5;

            // Elements are matched by local name, so the rows are found even if the file uses a
            // namespace.
            var mySequenceElements = xmlDoc.Descendants().Where(x => x.Name.LocalName == "SeqElem");
            foreach (var mySegElem in mySequenceElements)
            {
                // A missing or non-numeric No attribute gives row number 0.
                int.TryParse(mySegElem.Attribute("No")?.Value, out int no);

                string? name = mySegElem.Attribute("Name")?.Value;

                bool.TryParse(mySegElem.Descendants().FirstOrDefault(x => x.Name.LocalName == "Sin")?.Value, out bool sin);
                bool.TryParse(mySegElem.Descendants().FirstOrDefault(x => x.Name.LocalName == "Jac")?.Value, out bool jac);
                bool.TryParse(mySegElem.Descendants().FirstOrDefault(x => x.Name.LocalName == "Set")?.Value, out bool set);

                // The Factor text does two jobs: it holds either a number or the name of a cycle
                // counter, matching how SaveXmlDocument writes it.
                string? factorValue = mySegElem.Descendants().FirstOrDefault(x => x.Name.LocalName == "Factor")?.Value;

                // A numeric Factor enables the factor cell and supplies its value. For example,
                // "5" gives FactorEnabled true and Factor 5, while a counter name gives
                // FactorEnabled false and Factor 0. In both cases the raw text becomes
                // SelectedCycleCounter.
                bool factorEnabled = int.TryParse(factorValue, out int factor);

                int.TryParse(mySegElem.Descendants().FirstOrDefault(x => x.Name.LocalName == "Mark")?.Value, out int mark);

                string? commandOrder = mySegElem.Descendants().FirstOrDefault(x => x.Name.LocalName == "CommandOrder")?.Value;

                string? comment = mySegElem.Descendants().FirstOrDefault(x => x.Name.LocalName == "Comment")?.Value;

                this.SequenceElements.Add(new SequenceElement(this)
                {
                    Number = no,
                    Name = name,
                    UseSin = sin,
                    UseJac = jac,
                    UseSet = set,
                    FactorEnabled = factorEnabled,
                    Factor = factor,
                    SelectedCycleCounter = factorValue,
                    Mark = mark,
                    CommandOrder = commandOrder,
                    Comment = comment
                });
            }
        }

        /// <summary>
        /// Rebuilds the whole document from the current state and overwrites fileName. The root is
        /// Sequence, holding an empty Name, the global comment, both flags, and then one SeqElem
        /// per row in collection order. Boolean values are written as "true" or "false", which the
        /// bool.TryParse calls in CollectEntries read back.
        /// </summary>
        private void SaveXmlDocument(string fileName)
        {
            var xmlDoc = new XDocument();
            var sequence = new XElement("Sequence");
            sequence.Add(new XElement("Name", ""));
            sequence.Add(new XElement("Comment", this.GlobalComment!));
            sequence.Add(new XElement("EAYSEQ", this.IsEayseq));
            sequence.Add(new XElement("UseYLC5", this.IsUseYlc5));

            foreach (var sequenceElement in this.SequenceElements)
            {
                var segElem = new XElement("SeqElem");
                segElem.SetAttributeValue("No", sequenceElement.Number);
                // With a null Name, SetAttributeValue writes no attribute, and loading then yields
                // a null Name.
                segElem.SetAttributeValue("Name", sequenceElement.Name);
                segElem.Add(new XElement("Sin", sequenceElement.UseSin));
                segElem.Add(new XElement("Jac", sequenceElement.UseJac));
                segElem.Add(new XElement("Set", sequenceElement.UseSet));

                // If the selected counter equals the first entry of AllCounterNames, the numeric
                // Factor is written. Otherwise the selected counter's name is written.
                // CollectEntries tells the two cases apart by whether the text parses as an int.
                segElem.Add(sequenceElement.SelectedCycleCounter == sequenceElement.AllCounterNames.First() ? new XElement("Factor", sequenceElement.Factor) : new XElement("Factor", sequenceElement.SelectedCycleCounter));

                segElem.Add(new XElement("Mark", sequenceElement.Mark));
                segElem.Add(new XElement("CommandOrder", sequenceElement.CommandOrder!));
                segElem.Add(new XElement("Comment", sequenceElement.Comment!));
                // Every row is written with Active set to true. CollectEntries does not read this
                // element.
                segElem.Add(new XElement("Active", true));

                sequence.Add(segElem);
            }

            xmlDoc.Add(sequence);
            xmlDoc.Save(fileName);
        }

        /// <summary>
        /// Decides whether the window may close. With unsaved changes the user gets Yes, No or
        /// Cancel. Cancel keeps the window open, and No closes it without saving.
        /// </summary>
        private bool CanCloseMainWindow()
        {
            if (this.IsModified)
            {
                string msg = this.Translation["MainWindow_LanvemexMessageBox_TextDoYouWantToSaveChanges"].ToString()!;
                string caption = this.Translation["MainWindow_LanvemexMessageBox_CaptionSaveChanges"].ToString()!;
                MessageBoxResult result = LanvemexMessageBox.Show(msg, caption, MessageBoxButton.YesNoCancel);

                switch (result)
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        // After a Yes, closing continues only if the save actually cleared
                        // IsModified. If it did not, for example because the save dialog was
                        // dismissed, the window stays open.
                        this.SaveCommand.Execute();

                        if (this.IsModified)
                            return false;

                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Handler for the window's Closing event. Setting e.Cancel keeps the window open.
        /// </summary>
        private void OnClosingCommandExecute(CancelEventArgs e)
        {
            // Focus is moved away first so that a value still being edited in the focused control
            // can reach its binding before IsModified is checked.
            VisualHelperClass.MoveFocusToNextUiElement();

            e.Cancel = !this.CanCloseMainWindow();

            // Cleanup runs only when the close really proceeds.
            if (!e.Cancel)
                this.Cleanup();
        }

        /// <summary>
        /// Saves to FilePath. If no path is known yet, it asks for one first, and dismissing that
        /// dialog leaves the state and IsModified unchanged.
        /// </summary>
        private void OnSaveCommandExecute()
        {
            if (this.FilePath == null)
            {
                var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog();
                dialog.Filters.Add(new Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter(TranslationManager.Translation["SequenceEditor_File"].ToString(), ".seqx"));

                dialog.DefaultExtension = ".seqx";
                dialog.DefaultFileName = string.IsNullOrEmpty(this.FilePath) ? string.Empty : new FileInfo(this.FilePath).Name;

                if (dialog.ShowDialog() != Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                    return;

                this.FilePath = dialog.FileName;
            }

            this.SaveXmlDocument(this.FilePath);
            this.IsModified = false;
        }

        /// <summary>
        /// The Save button is enabled only while there are unsaved changes.
        /// </summary>
        private bool OnSaveCommandCanExecute(object obj)
        {
            return this.IsModified;
        }

        /// <summary>
        /// Always asks for a target path, even when FilePath is set. The current file name is
        /// offered as the default, and the chosen path becomes the new FilePath before writing.
        /// </summary>
        private void OnSaveAsCommandExecute()
        {
            var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog();
            dialog.Filters.Add(new Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter(TranslationManager.Translation["SequenceEditor_File"].ToString(), ".seqx"));
            dialog.DefaultExtension = ".seqx";
            dialog.DefaultFileName = string.IsNullOrEmpty(this.FilePath) ? string.Empty : new FileInfo(this.FilePath).Name;

            if (dialog.ShowDialog() != Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                return;

            this.FilePath = dialog.FileName;
            this.SaveXmlDocument(this.FilePath);
            this.IsModified = false;
        }

        /// <summary>
        /// Replaces the current sequence with one read from a file the user picks. Unsaved changes
        /// trigger a Yes, No or Cancel prompt first: Cancel aborts, Yes runs Save, and No goes
        /// straight on to the file picker.
        /// </summary>
        private void OnLoadCommandExecute()
        {
            if (this.IsModified)
            {
                string msg = this.Translation["MessageBox_SetupEditor_SaveBeforeLoad_Text"].ToString()!;
                string title = this.Translation["MessageBox_SetupEditor_SaveBeforeLoad_Title"].ToString()!;

                MessageBoxResult answerToSaveFirstToCloseWindow = LanvemexMessageBox.Show(msg, title, MessageBoxButton.YesNoCancel);
                switch (answerToSaveFirstToCloseWindow)
                {
                    case MessageBoxResult.Cancel:
                        return;

                    case MessageBoxResult.Yes:
                        this.SaveCommand.Execute();
                        break;
                }
            }

            var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false
            };

            string fileDesc = this.Translation["SequenceEditor_File"].ToString()!;
            dialog.Filters.Add(new Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter(fileDesc, ".seqx"));

            // Only an explicit Cancel result stops the load here.
            if (dialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Cancel)
                return;

            // Clear raises a Reset event rather than Remove, so the renumbering handler does not
            // run while the old rows are discarded.
            this.SequenceElements.Clear();
            this.FilePath = dialog.FileName;
            this.CollectEntries(this.FilePath!);
            // Reset after loading because the property setters used by CollectEntries mark the
            // editor modified.
            this.IsModified = false;
        }

        /// <summary>
        /// Appends a default row numbered one above the last row, or 1 when the list is empty. For
        /// example, rows numbered 1 to 5 get a new row 6. The defaults match those used by Init().
        /// </summary>
        private void OnAddItemCommandExecute()
        {
            int number = 1;
            SequenceElement? lastOrDefault = this.SequenceElements.LastOrDefault();
            if (lastOrDefault != null)
                number = lastOrDefault.Number + 1;

            this.SequenceElements.Add(new SequenceElement(this)
            {
                Number = number,
                Name = string.Empty,
                UseSin = true,
                UseJac = true,
                UseSet = true,
                FactorEnabled = true,
                Factor = 1,
                SelectedCycleCounter = "1",
                Mark = 1,
                CommandOrder = string.Empty,
                Comment = string.Empty
            });
            this.SetIsModified();
        }

        /// <summary>
        /// Adding is allowed only while there are fewer than 32 rows, so this command never pushes
        /// the count past 32. Init and loading are not subject to this check.
        /// </summary>
        private bool OnAddItemCommandCanExecute(object obj)
        {
            return this.SequenceElements.Count < 32;
        }

        /// <summary>
        /// Removes every SequenceElement in the passed list and ignores any other objects it
        /// contains. IsModified is set even when nothing was removed.
        /// </summary>
        private void OnRemoveItemCommandExecute(IList itemToRemove)
        {
            // The list is copied first so that removing rows cannot change the list being
            // iterated, which may be the grid's live selection.
            foreach (var element in itemToRemove.OfType<SequenceElement>().ToList())
            {
                this.SequenceElements.Remove(element);
            }

            this.SetIsModified();
        }

        /// <summary>
        /// The only requirement is a non-null list; an empty list is accepted.
        /// </summary>
        private bool OnRemoveItemCommandCanExecute(IList obj)
        {
            return obj != null;
        }

        /// <summary>
        /// Keeps row numbers contiguous after removals by decrementing every remaining row numbered
        /// above a removed one. Each Remove call raises its own event. For example, removing rows 2
        /// and 4 from 1 to 5 first renumbers 3, 4, 5 to 2, 3, 4. Removing the old row 4, now
        /// numbered 3, then turns the last row into 3, leaving 1, 2, 3. Adds and resets do not
        /// renumber.
        /// </summary>
        private void SequenceElementsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (var elem in e.OldItems.OfType<SequenceElement>())
                    {
                        int oldNo = elem.Number;

                        foreach (var e1 in this.SequenceElements.Where(x => x.Number > oldNo))
                        {
                            e1.Number--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the grid columns in display order. The dummyItem variable is never assigned, and
        /// the lambdas only name SequenceElement properties to use as binding paths.
        /// </summary>
        private void CreateColumns()
        {
            SequenceElement? dummyItem = null;

            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Name)
            {
                Binding = Property.NameOf(() => dummyItem!.Name),
                ColumnProperties =
                {
                    TranslationKey = "SequenceEditor_SeqElemName"
                }
            });

            this.ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(Columns.UseSin)
            {
                Binding = Property.NameOf(() => dummyItem!.UseSin),
                CanBeNull = false,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center
                },
                ColumnProperties = 
                {
                    TranslationKey = "SequenceEditor_UseSin"
                }
            });

            this.ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(Columns.UseJac)
            {
                Binding = Property.NameOf(() => dummyItem!.UseJac),
                CanBeNull = false,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center
                },
                ColumnProperties =
                {
                    TranslationKey = "SequenceEditor_UseJac"
                }
            });

            this.ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(Columns.UseSet)
            {
                Binding = Property.NameOf(() => dummyItem!.UseSet),
                CanBeNull = false,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center
                },
                ColumnProperties =
                {
                    TranslationKey = "SequenceEditor_UseSet"
                }
            });

            // The Method column is a combo box. Its value binds to SelectedCycleCounter and its
            // choices come from each row's AllCounterNames.
            this.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(Columns.Method)
            {
                Binding = Property.NameOf(() => dummyItem!.SelectedCycleCounter),
                ItemsSourceBindingPath = Property.NameOf(() => dummyItem!.AllCounterNames),
                CanBeNull = false,
                ColumnProperties =
                {
                    TranslationKey = "SequenceEditor_Method"
                },
                CellProperties =
                {
                    IsDefaultBinding = new Binding()
                    {
                        Source = false
                    }
                }
            });

            // Factor accepts 1 to 9999, and each row's FactorEnabled controls whether its cell is
            // enabled. That flag is false for rows loaded with a counter name in Factor.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Factor)
            {
                Binding = Property.NameOf(() => dummyItem!.Factor),
                CanBeNull = false,
                MinValue = 1,
                MaxValue = 9999,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem!.FactorEnabled),
                },
                ColumnProperties =
                {
                    TranslationKey = "SequenceEditor_Factor"
                }
            });

            // Mark uses the same 1 to 9999 range, and each row's MarkEnabled controls whether its
            // cell is enabled.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Mark)
            {
                Binding = Property.NameOf(() => dummyItem!.Mark),
                MinValue = 1,
                MaxValue = 9999,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem!.MarkEnabled),
                },
                ColumnProperties =
                {
                    TranslationKey = "SequenceEditor_Mark"
                }
            });

            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.CommandOrder)
            {
                Binding = Property.NameOf(() => dummyItem!.CommandOrder),
                ColumnProperties =
                {
                    TranslationKey = "SequenceEditor_CommandOrder"
                }
            });

            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Comment)
            {
                Binding = Property.NameOf(() => dummyItem!.Comment),
                ColumnProperties =
                {
                    TranslationKey = "SequenceEditor_Comment"
                }
            });
        }
    }
}
