/*
 * Imports an SPF/M1 pattern file into pattern data, holding the results in instance fields. Import
 * opens the file through an injected deflate stream factory, parses it into an XDocument and hands
 * it to ImportInternal. ImportPattern and ImportKnittingElement then read patternCollection or
 * knittingElementDataList from those fields, so each import's result depends on the state this
 * instance carries. Reset clears the per-import working fields but leaves the option flags and
 * metadata dictionaries as they are. The constructor reads the startup options once and creates
 * those dictionaries.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Business.Importers.M1Import
{
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Text;
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Xml;

    using System.Windows;
    using System.Drawing.Imaging;
    using Phx.Components.Data;
    // other version: using Phx.Components.UI.UIRequest.WorkingMode; (no type of it is named here)
    using System.Xml.Linq;

    public partial class ImportSPF : IImportSPF
    {
      const string SPFM1_EXPORT_METADATA_SRC_VISUAL_ROW = "Spfm1Export_SrcVisualRow";

      /// <summary>
      /// Static, so the value is shared by every ImportSPF instance rather than being held per
      /// import.
      /// </summary>
      static private string debugParamStr = null;
      // Switches the per-element trace output on (declared in no piece; as TranslationManager's).
      private static readonly BooleanSwitch traceSwitch = new BooleanSwitch("ImportSPF", string.Empty);
      /// <summary>
      /// Together with importIntoDb, this flag is not touched by Reset, so it keeps whatever value
      /// a previous import left on this instance.
      /// </summary>
      private bool srcFileHasImportIntoDbFileExtension;
      private bool importIntoDb = false;
      /// <summary>
      /// Marker string kept as a literal; the code shown here does not read it.
      /// </summary>
      readonly private string BATCH_EXPORT_COPY_2_DB_MAGIC_STRING = "{cp2db}";
      readonly private string BATCH_EXPORT_PSEUDO_CONTAINER_CHILD_COPY_2_DB_MAGIC_STRING = "{cp2db4pseudoC}";
      private bool m1ImportOption_IgnoreDrawingKeColor;
      private bool m1ImportOption_AlwaysKeepDrawingKeColor;
      /// <summary>
      /// Holds the file version number; Reset does not clear it.
      /// </summary>
      private int spfm1FileVersion;
      /// <summary>
      /// Variables during import
      /// </summary>
      private Phx.Components.Data.PatternData.Pattern.IPatternCollection patternCollection;
      private Phx.Components.Data.PatternData.FabricType fabricType = Phx.Components.Data.PatternData.FabricType.Undefined;
      private Phx.Components.Data.PatternData.State.IStateDataBase currentStateData;
      private Phx.Components.Data.PatternData.KnittingElements.IModuleData currentModuleData;
      private Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData currentColorArrangeElementData;
      private Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementData currentModuleArrangeElementData;
      private Phx.Components.Data.PatternData.KnittingElements.IPatternElementData currentPatternElementData;
      private Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData;
      private Phx.Components.Data.PatternData.State.IRowData currentRow;
      private List<Phx.Components.Data.PatternData.KnittingElements.IModuleData> knittingElementDataList;
      private List<Phx.Components.Data.PatternData.KnittingElements.IPatternElementData> patternElementDataList;
      private List<Phx.Components.Data.PatternData.State.IControlDataYcRw> ycsOfCurrentRow;
      
      /// <summary>
      /// Like the other current* fields, this holds an object that the parsing steps share, rather
      /// than passing it between methods as a parameter.
      /// </summary>
      private Phx.Components.Data.PatternData.KnittingElements.IModuleData dummyModuleDataTransparent;
      private int DBGC = 0;

      // store all table items, we can't used added table-entries, because they are not initialized
      // and TableM1.sintralFunctionCall need absolute table-entry-indices
      // the key is the m1-index of the entry and not the index in this table
      private Dictionary<int, Phx.Components.Data.PatternData.Tables.ITableItemRefRowSintralFunctionCall> tmpTableM1SintralFunctionCall;

      // other version: the parser sections Header, ElementDataManager, CurrentSingle,
      // PatternElementDataManager, CommandDataManager, KnittingElementDataManager, PrinterDataManager,
      // InformationDataManager, ArrayDataManager, BackRowData, IgnoredSection (enum Section, declared
      // here a second time). No piece names them; the readers use the Section of ImportSPF.26.cs.

      private Section currentSection /* other version: = Section.Header */;

      /// <summary>
      /// ASCII encoder; any character outside 7-bit ASCII is replaced when encoding.
      /// </summary>
      readonly Encoding encoder = new ASCIIEncoding();

      /// <summary>
      /// Created once per instance, so every import run on this instance writes to the same log
      /// object.
      /// </summary>
      private ImportLogFile logFile = new ImportLogFile();

      private Phx.Components.Data.Key16 searchRowColorKey = Phx.Components.Data.PatternData.Tables.ColorTableKeyExtension.CreateColorKey(255,204); // local color: index 255, color-index 204 =^ STANDARD_CARRIER

      // MERGE_ONLY
      private Phx.Components.Data.Key16 DefaultKey_StitchLengthFront = new Phx.Components.Data.Key16(0);
      private Phx.Components.Data.Key16 DefaultKey_StitchLengthRear = new Phx.Components.Data.Key16(0);
      private Phx.Components.Data.Key16 DefaultKey_CarriageSpeed = new Phx.Components.Data.Key16(0);

      /// <summary>
      /// Lookup map make it possible to find migrated pattern-keys (formely module key) as reference in the M1 file.
      /// These m1-keys can be found in CycleData, i.e. 
      /// </summary>
      private Dictionary <Key16, Key16> lookupMapTableCycleModuleKey2PatternKey;

      /// <summary>
      /// Reset sets this back to 0 before the next import.
      /// </summary>
      private ushort keyScopeLow;

      /// <summary>
      /// Keyed by ushort, unlike the Key16-keyed lookup map above; Reset does not clear it.
      /// </summary>
      private Dictionary<ushort, Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain> tempTableTakeDown4MergeOnly;

      // ----------------------------------------------------------------------------------------
      // modification: optional database ids
      private SortedDictionary<Key16, ImportedKnittingElementMetaData> listImportedKnittingElementMetaData;
      private SortedDictionary<Key16, ImportedContainerMetaData> listImportedContainerMetaData;
      private SortedDictionary<Key16, ImportedKnittingElementGuidMetaData> listImportedKnittingElementGuidMetaData;
      private SortedDictionary<Key16, ImportedDirMetaData> listImportedDirectoryMetaData;
      private SortedDictionary<Key16, ImportedJaquardMetaData> listImportedJaquardMetaData;
      private SortedDictionary<int, ImportedYcStateData> listImportedYcStateData;
      private ImportedKnittingElementMetaData currentElementImportMetaData;
      // ----------------------------------------------------------------------------------------


      public ImportSPF()
      {
        // Both options are read only here, so a startup argument changed after construction has no
        // effect on this instance.
        this.m1ImportOption_IgnoreDrawingKeColor = Phx.Components.UI.StartupArguments.IsOption(Phx.Components.UI.StartOptions.M1ImportOption_IgnoreDrawingKeColor);
        this.m1ImportOption_AlwaysKeepDrawingKeColor = Phx.Components.UI.StartupArguments.IsOption(Phx.Components.UI.StartOptions.M1ImportOption_AlwaysKeepDrawingKeColor);

        // These six dictionaries are created once and Reset does not clear them, so entries from
        // an earlier import stay when the same instance imports again.
        listImportedKnittingElementMetaData = new SortedDictionary<Key16, ImportedKnittingElementMetaData>();
        listImportedContainerMetaData = new SortedDictionary<Key16, ImportedContainerMetaData>();
        listImportedDirectoryMetaData = new SortedDictionary<Key16, ImportedDirMetaData>();
        listImportedJaquardMetaData = new SortedDictionary<Key16, ImportedJaquardMetaData>();
        listImportedYcStateData = new SortedDictionary<int, ImportedYcStateData>();
        listImportedKnittingElementGuidMetaData = new SortedDictionary<Key16, ImportedKnittingElementGuidMetaData>();
      }

      #region IImportSPF Members

      /// <summary>
      /// Copies the YcState of the first single pattern of order 0 into a new pattern element of
      /// the same needle and row size. The new element gets the next free key and a name built from
      /// it, and is then added to the project. First() throws if the order has no single patterns.
      /// </summary>
      public void TestMethodCallFromUi(Phx.Components.Data.PatternData.State.IStateDataBase state)
      {
        Phx.Components.Data.PatternData.State.IYcStateData srcState = state.PatternProject.PatternCollection.Orders[0].SinglePatterns.First().YcState;

        Phx.Components.Data.PatternData.KnittingElements.IPatternElementData newElement = state.PatternProject.PatternElementCollection.CreatePatternElement();
        newElement.CreatePatternElement(srcState.NrOfNeedles, srcState.NrOfRows);
        newElement.Key = state.PatternProject.PatternElementCollection.GetNextFreeKey();
        newElement.MetaData.Source = Phx.Components.Data.PatternData.KnittingElements.PatternElementSource.Import;
        newElement.MetaData.Name = "_YcState_copy_" + newElement.Key.ToString() + "_";

        // Rows are matched by index, so the new element must have at least NrOfRows rows, which
        // CreatePatternElement above sets up.
        for (int visRowNr=0; visRowNr< srcState.NrOfRows; visRowNr++)
        {
          Phx.Components.Data.PatternData.State.IRowData srcRow = srcState.GetRowByIndex(visRowNr);
          Phx.Components.Data.PatternData.State.IRowData newRow = newElement.StateData.GetRowByIndex(visRowNr);

          // After CopyTo, both row numbers are set explicitly so the copy keeps the source
          // numbering.
          srcRow.CopyTo(newRow, true);
          newRow.VisualRowNumber = srcRow.VisualRowNumber;
          newRow.RowNumber = srcRow.RowNumber;
        }

        Phx.Components.Data.ITemplateManager tempMngr = DependencyInjectionFactory.GetInstance<Phx.Components.Data.ITemplateManager>();

        // Changes are reset once all rows are copied, so the copied rows are not tracked as
        // pending edits.
        newElement.StateData.ResetChanges();

        tempMngr.LoadSpezificTemplate(newElement.PatternProject.TableColor);

        // The Import source set at creation is replaced here, so ParticipantImport is the value
        // the element carries when it is added.
        newElement.MetaData.Source = Phx.Components.Data.PatternData.KnittingElements.PatternElementSource.ParticipantImport;

        state.PatternProject.PatternElementCollection.AddPatternElement(newElement);

      }


      /// <summary>
      /// Creates throwaway objects and calls ToString on several members only so they count as
      /// read; the results are discarded and no state changes.
      /// </summary>
      public void Dummy()
      {
        M1Attributes attribs = new M1Attributes();

        // to avoid warning
        attribs.attribCycleFlags.ToString();
        attribs.attribCycleX.ToString();
        attribs.attribCycleY.ToString();
        attribs.attribGenericDirection.ToString();
        attribs.attribGenericValue2.ToString();
        attribs.attribMaxRackingToTheLeft.ToString();
        attribs.attribMaxRackingToTheRight.ToString();

        ImportedContainerMetaData dummyContainer = new ImportedContainerMetaData();
        dummyContainer.srcContainerGuid.ToString();
        dummyContainer.srcContainerDbRefGuid.ToString();
        
      }


      /// <summary>
      /// The main window is set only when none exists, so an existing window is never replaced. A
      /// Success result that left patternCollection null is reported as InvalidFileType.
      /// </summary>
      public ImportResult ImportPattern(string fileName)
      {
        Window mainWindow = null;
        // Bugfix 15270: Initialize MainWindow because ITemplateManager also uses Application.Current.MainWindow
        if (Application.Current.MainWindow == null)
        {
          Application.Current.MainWindow = mainWindow = new Window();
        }

        ImportResultKind result = Import(fileName);
        if (result == ImportResultKind.Success && patternCollection == null)
        {
          result = ImportResultKind.InvalidFileType;
        }

        return new ImportResult(result, patternCollection);
      }

      /// <summary>
      /// Returns a Task created with its constructor and not started, so the caller must call Start
      /// or nothing runs. Unlike ImportPattern it does not create a main window. The returned
      /// collection is read from the instance field inside the task, after Import has finished.
      /// </summary>
      public System.Threading.Tasks.Task<ImportResult> ImportPatternAsync(string fileName)
      {
        return new System.Threading.Tasks.Task<ImportResult>(() =>
        {
          ImportResultKind result = Import(fileName);
          if (result == ImportResultKind.Success && patternCollection == null)
          {
            result = ImportResultKind.InvalidFileType;
          }

          return new ImportResult(result, patternCollection);
        });
      }

      /// <summary>
      /// On failure only the result kind is returned. On success knittingElementDataList must have
      /// been filled by the import, since ToArray is called on it directly.
      /// </summary>
      public ImportResult ImportKnittingElement(string fileName)
      {
        ImportResultKind result = Import(fileName);
        if (result != ImportResultKind.Success)
        {
          return new ImportResult(result);
        }

        return new ImportResult(result, knittingElementDataList.ToArray());
      }

      /// <summary>
      /// Gives direct access to the shared shape field, which Reset sets to null.
      /// </summary>
      public Phx.Components.Data.PatternData.Shape.IShapeCollection ShapeData
      {
         get
         {
            return shapeData;
         }
         set
         {
            shapeData = value;
         }
      }

      /// <summary>
      /// Clears only the per-import working state and keyScopeLow. The option flags, logFile,
      /// temporary tables and metadata dictionaries are left as they are. Being virtual, it lets
      /// derived classes clear more.
      /// </summary>
      protected virtual void Reset()
      {
         this.knittingElementDataList = null;
         this.patternElementDataList = null;
         this.patternCollection = null;
         this.currentStateData = null;
         this.currentModuleData = null;
         this.currentPatternElementData = null;
         this.shapeData = null;
         this.currentRow = null;
         this.keyScopeLow = 0;
         this.currentColorArrangeElementData = null;
         this.currentModuleArrangeElementData = null;
      }
      #endregion

      private ImportResultKind Import(string fileName)
      {
        // The timer is started and stopped, but its value is not returned or logged here.
        Stopwatch importTimer = new Stopwatch();
        importTimer.Start();

        // The existence check comes before any stream is opened, so a missing path gives
        // FileNotFound instead of an exception.
        if (!File.Exists(fileName))
        {
          return ImportResultKind.FileNotFound;
        }

        // With comments, whitespace-only nodes and processing instructions dropped by the reader,
        // the loaded document holds only content nodes. PreserveWhitespace below therefore has no
        // whitespace nodes left to keep.
        XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
        xmlReaderSettings.IgnoreComments = true;
        xmlReaderSettings.IgnoreWhitespace = true;
        xmlReaderSettings.IgnoreProcessingInstructions = true;

        Phx.Components.Native.NativeExtensions.IM1ImportStreamFactory streamFactory = DependencyInjectionFactory.GetInstance<Phx.Components.Native.NativeExtensions.IM1ImportStreamFactory>();

        Stream fileStream = null;
        try
        {
          fileStream = streamFactory.OpenDeflateStream(fileName);
        }
        catch (IOException ioEx)
        {
          // The factory signals this case with HResult 1001, which is mapped to
          // CryptedVersionUnsupported instead of being thrown.
          if (ioEx.HResult == 1001)
          {
            return ImportResultKind.CryptedVersionUnsupported;
          }

          // Any other IOException is rethrown with the same message and the original as its inner
          // exception.
          throw new IOException(ioEx.Message, ioEx);
        }

        XmlReader xmlReader = XmlReader.Create(fileStream, xmlReaderSettings);
        XDocument doc = XDocument.Load(xmlReader, LoadOptions.PreserveWhitespace);

        // All parsing of the document into pattern data happens in ImportInternal; the file name
        // is passed along with the parsed document.
        ImportResultKind result = this.ImportInternal(doc, fileName);

        // The reader is disposed before the stream it reads from.
        xmlReader.Dispose();
        fileStream.Dispose();

        importTimer.Stop();

        return result;
      }
    }
}
