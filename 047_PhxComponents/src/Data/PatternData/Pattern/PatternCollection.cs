/*
 * Keeps the orders of a pattern project, each with its single patterns, together with machine
 * data, configuration, single-pattern defaults and collection metadata, and stores all of it as a
 * zip archive built from a working directory. The Create methods make sure the working directory
 * exists, add a history entry, usually add an order with one current single pattern, and mark the
 * project modified. SaveFile writes the project XML, a meta block and a numeric assignment file
 * into the working directory, deletes stale files, zips the rest to a temp file and copies that to
 * the target. LoadFile does the reverse: it unpacks the archive into the working directory and
 * loads the project XML. Save and Load read and write this object's own version 2 node, and state
 * changes reach the project through SetModified and reach listeners through weak events.
 */
using Phx.Components.PatternEngine.Checking;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Machine;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Extensions;
using Phx.Framework;
using Phx.Translation;
using BitmapFrame = System.Windows.Media.Imaging.BitmapFrame;
using Image = System.Drawing.Image;
using Phx.Components.Native;
using PngBitmapEncoder = System.Windows.Media.Imaging.PngBitmapEncoder;
using PngInterlaceOption = System.Windows.Media.Imaging.PngInterlaceOption;

namespace Phx.Components.Data.PatternData.Pattern
{
    /// <summary>
    /// Datencontainer für Pattern
    /// OrderData
    ///     SinglePatternData
    /// PatternMetaData
    /// </summary>
    internal class PatternCollection : IPatternCollection, IDataContract, ICleanup, IModifyEnqueue
    {
        /// <summary>
        /// Subscribers of Changed are kept in a WeakEvent. FireChangeEvent raises it with the
        /// affected property, and only when IsWorkingWithGroups or IsWorkingWithOrders really
        /// changes value.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// Raised with Added by CreateOrder and with Removed by RemoveOrder, so listeners learn
        /// about each order that enters or leaves the list.
        /// </summary>
        private readonly WeakEvent orderItemsCollectionChangedEvent = new WeakEvent();

        /// <summary>
        /// Each order is created by CreateOrder with a key from GetNextFreeOrderKey. Callers see
        /// this list read-only through Orders and SinglePatternsOfAllOrders.
        /// </summary>
        private readonly List<OrderData> orders = new List<OrderData>();
        /// <summary>
        /// The project and the four objects below are built in the constructor with this collection
        /// as their parent and are never replaced, so the properties always return the same
        /// instances.
        /// </summary>
        private readonly PatternProjectData patternProject;
        private readonly PatternCollectionMetaData metaData;
        private readonly MachineData machineData;
        private readonly ConfigurationData configuration;
        private readonly SinglePatternDefaultData singlePatternDefaults;
        /// <summary>
        /// Set by the two import creators and cleared at the start of every SaveFile. WasImported
        /// instead reads the history, so the two can differ after a save.
        /// </summary>
        private bool isImported;

        /// <summary>
        /// Only the child objects are built here. Machine attribute change handling is wired
        /// separately through AttachMachineAttibuteEvents, so the caller must invoke it if
        /// attribute changes should invalidate technic states.
        /// </summary>
        public PatternCollection()
        {
            patternProject = new PatternProjectData(this);

            metaData = new PatternCollectionMetaData(this);

            machineData = new MachineData(this);
            configuration = new ConfigurationData(this);
            singlePatternDefaults = new SinglePatternDefaultData(this);
        }

        /// <summary>
        /// Cleans up every single pattern of every order, then deletes the working directory if it
        /// exists, then unsubscribes the project from EventAggregator. The orders list itself stays
        /// filled.
        /// </summary>
        public void Cleanup()
        {
            foreach (var orderData in orders)
            {
                foreach (var singlePatternData in orderData.SinglePatterns)
                {
                    singlePatternData.Cleanup();
                }
            }

            // Einträge im Verzeichnis entfernen
            if (Directory.Exists(WorkingDirectory)) 
            {
                // The locked delete pairs with the CreateLockedDirectory calls used when the
                // directory is set up in the Create methods, SaveFile and LoadFile.
                DirectoryEx.DeleteLockedDirectory(WorkingDirectory);
            }

            EventAggregator.Unsubscribe(patternProject);
        }

        /// <summary>
        /// The interface views and the internal properties return the same field, so code using
        /// IPatternCollection and internal code share one object graph.
        /// </summary>
        IPatternProjectData IPatternCollection.PatternProject => this.patternProject;
        [JetBrains.Annotations.NotNull]
        internal PatternProjectData PatternProject => this.patternProject;
        IPatternCollectionMetaData IPatternCollection.MetaData => this.metaData;
        [JetBrains.Annotations.NotNull]
        internal PatternCollectionMetaData MetaData => this.metaData;
        IMachineData IPatternCollection.MachineData => this.machineData;

        public event EventHandler<EventArgs<PatternCollectionProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        [JetBrains.Annotations.NotNull]
        internal MachineData MachineData => this.machineData;
        IProjectConfigurationData IPatternCollection.PatternConfiguration => this.configuration;
        internal ConfigurationData PatternConfiguration => this.configuration;
        ISinglePatternDefaultData IPatternCollection.SinglePatternDefaults => this.singlePatternDefaults;
        internal SinglePatternDefaultData SinglePatternDefaults => this.singlePatternDefaults;

        private bool isWorkingWithGroups;

        /// <summary>
        /// The setter checks the old value first, so assigning the same value neither marks the
        /// project modified nor raises Changed.
        /// </summary>
        public bool IsWorkingWithGroups
        {
            get { return isWorkingWithGroups; }
            set
            {
                if (isWorkingWithGroups != value)
                {
                    isWorkingWithGroups = value;
                    SetModified();

                    // SetModified runs before the event, so handlers of Changed already see the
                    // project flagged as modified.
                    FireChangeEvent(PatternCollectionProperties.IsWorkingWithGroups);
                }
            }
        }

        private bool isWorkingWithOrders;

        public bool IsWorkingWithOrders
        {
            get { return isWorkingWithOrders; }
            set
            {
                if (isWorkingWithOrders != value)
                {
                    isWorkingWithOrders = value;
                    SetModified();

                    FireChangeEvent(PatternCollectionProperties.IsWorkingWithOrders);
                }
            }
        }

        /// <summary>
        /// The modified state lives in PatternProjectData. It is set here and cleared by
        /// ResetModify after a successful SaveFile or a normal LoadFile.
        /// </summary>
        public void SetModified()
        {
            PatternProject.SetModified();
        }

        /// <summary>
        /// This and the following Update methods forward the old value, the new value and the
        /// source unchanged to the project. The collection keeps no usage data of its own.
        /// </summary>
        public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
        {
            patternProject.UpdateModuleUsed(oldValue, newValue,source);
        }

        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue,IDataContract source)
        {
           patternProject.UpdateColorArrangementUsed(oldValue,newValue, source);
        }

        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            patternProject.UpdateModuleArrangementUsed(oldValue,newValue, source);
        }

        public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            patternProject.UpdatePatternElementUsed(oldValue, newValue, source);
        }

        public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
        {
            patternProject.UpdateYarnElementUsed(oldValue, newValue, source);
        }

        public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            patternProject.UpdateTableUsed( oldKey, newKey, targetTableKind,source);
        }
        /// <summary>
        /// Steps: ensure the working directory, add a Created history entry, add a new order with
        /// one single pattern of the given size, make that pattern current, and mark the project
        /// modified. Each call adds another order and another Created entry.
        /// </summary>
        public void CreatePattern(int nrOfNeedles, int nrOfRows)
        {
            // Einträge im Verzeichnis anlegen
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            metaData.AddModificationToHistory( new ModificationHistoryItem(ModificationHistoryClassification.Created));

            var order = CreateOrder();
            var sp = ((IOrderData)order).CreateSinglePattern(nrOfNeedles, nrOfRows);
            sp.IsCurrent = true;

            patternProject.SetModified();
        }

        /// <summary>
        /// Takes the same steps as CreatePattern but also returns the new single pattern, so the
        /// caller can work on it directly.
        /// </summary>
        public ISinglePatternData CreateDesignPattern(int nrOfNeedles, int nrOfRows)
        {
            // Einträge im Verzeichnis anlegen
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            metaData.AddModificationToHistory( new ModificationHistoryItem(ModificationHistoryClassification.Created));

            var order = CreateOrder();
            var sp = ((IOrderData)order).CreateSinglePattern(nrOfNeedles, nrOfRows);
            sp.IsCurrent = true;

            patternProject.SetModified();

            return sp;
        }

        /// <summary>
        /// Builds a large test file: it initialises the machine with fixed arguments, creates a
        /// 2500 by 20000 pattern, loads templates, fills every row with random needle actions and
        /// colors, and saves with the latest schema. The file name is appended to targetPath
        /// without a separator, so "out/" gives "out/WorstCase.spf".
        /// </summary>
        public void CreateWorstCaseScenario(string targetPath)
        {
            this.MachineData.Init(255, 8, 8, SetupType.Setup2, false, 0, true);
            this.CreatePattern(2500, 20000);
            // The templates are loaded before the color keys are read below, so TableColor already
            // holds the entries they supply.
            DependencyInjectionFactory.GetInstance<Data.ITemplateManager>().LoadTemplates(this);
            // This is the design state of the single pattern that CreatePattern just added, which
            // is the first pattern of the first order.
            var state = Orders.First().SinglePatterns.First().DesignState;

            var rnd = new Random();
            // Enum.GetValues returns the enum's values sorted by their underlying value. The loop
            // below picks from this array by index.
            var actionNames = Enum.GetValues(typeof(NeedleActionId));

            var colors = patternProject.TableColor.Items.Select(colorItem => colorItem.Key).ToArray();

            foreach (var rowData in state.Rows)
            {
                // Each row array is edited in four steps: get a writeable copy, open its raw
                // array, fill it, close it with true, then Set it back into the row. All three
                // arrays below follow the same sequence.
                var na = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                NeedleActionId[] naArr = na.OpenDirectData();
                for (int i = 0; i < naArr.Length; i++)
                {
                    // Random.Next excludes the upper bound, so only indices 1 to Length-2 are
                    // drawn. With five enum values the loop picks indices 1, 2 or 3.
                    var r = rnd.Next(1, actionNames.Length - 1);
                    naArr[i] = (NeedleActionId)actionNames.GetValue(r)!; // ?? NeedleActionId.KniColor: other version, no such member here (GetValue of an index in range is never null)
                }

                na.CloseDirectData(true);
                rowData.Set(NeedleDataKind.NeedleActionFront, na);

                var ar1 = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var ar1Arr = ar1.OpenDirectData();
                for (int i = 0; i < ar1Arr.Length; i++)
                {
                    // The upper bound is exclusive here as well. With four colors indices 0 to 2
                    // are drawn, with one color Next(0,0) returns 0, and with no colors Next(0,-1)
                    // throws ArgumentOutOfRangeException.
                    var r = rnd.Next(0, colors.Length - 1);
                    ar1Arr[i] = colors[r];
                }

                ar1.CloseDirectData(true);
                rowData.Set(NeedleDataKind.ColorIndexFront, ar1);

                var ar2 = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var ar2Arr = ar2.OpenDirectData();
                for (int i = 0; i < ar2Arr.Length; i++)
                {
                    var r = rnd.Next(0, colors.Length - 1);
                    ar2Arr[i] = colors[r];
                }

                ar2.CloseDirectData(true);
                rowData.Set(NeedleDataKind.ColorIndexRear, ar2);
            }

            // The latest schema is loaded so the test file is written in the newest storage
            // format.
            var schema = new StorageSchema();
            schema.LoadLatestSchema();
            SaveFile(targetPath + "WorstCase.spf", schema);
        }

        /// <summary>
        /// Takes the same steps as CreatePattern, but it sets isImported and records the history
        /// entry as Imported rather than Created. That makes WasImported true as long as this entry
        /// is first in the history.
        /// </summary>
        public void CreateImportPattern(int nrOfNeedles, int nrOfRows)
        {
            // Einträge im Verzeichnis anlegen
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            isImported = true;

            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Imported));

            var order = CreateOrder();
            var sp = ((IOrderData)order).CreateSinglePattern(nrOfNeedles, nrOfRows);
            sp.IsCurrent = true;

            patternProject.SetModified();
        }

        /// <summary>
        /// Creates no order at all, so the orders list stays empty until orders are added or
        /// loaded. Only the directory, the imported flag, the Imported history entry and the
        /// modified mark are set.
        /// </summary>
        public void CreateEmptyImportPattern()
        {
            // Einträge im Verzeichnis anlegen
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            isImported = true;

            metaData.AddModificationToHistory( new ModificationHistoryItem(ModificationHistoryClassification.Imported));

            patternProject.SetModified();
        }

        public bool IsImported { get { return isImported; } }

        /// <summary>
        /// The result depends only on the first history entry. For example, a history that starts
        /// with Imported and is followed by Changed still reports true, even after SaveFile has
        /// cleared isImported.
        /// </summary>
        public bool WasImported
        {
            get
            {
                var history = metaData.ModificationHistory;
                if (history.Length > 0)
                {
                    return history[0].Modification == ModificationHistoryClassification.Imported;
                }
                return false;
            }
        }

        // Attibutänderung müssen TechnicStates als outdated kennzeichnen
        internal void AttachMachineAttibuteEvents()
        {
            machineData.Attrib.Gauges.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.AuxTakeDown.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.BaseData.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.CamFunction.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.Clamp.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.Comb.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.BandTakeDown.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.MemoryUpgrade.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.Plush.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.SupportedYc.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.YarnMeasuring.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.Tandem.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();
            machineData.Attrib.PresserFoot.DataChanged += (_, __) => SetModifiedAndAllTechnicStatesToOutOfDate();

        }

        /// <summary>
        /// The loop runs over all single patterns of all orders. TechnicState may be null and is
        /// skipped, while KnitProgram is flagged without a null check.
        /// </summary>
        private void SetModifiedAndAllTechnicStatesToOutOfDate()
        {
            foreach (var spData in SinglePatternsOfAllOrders)
            {
                if (spData.TechnicState != null)
                {
                    spData.TechnicState.IsOutOfDate = true;
                }
                spData.KnitProgram.IsKnitProgramOutOfDate = true;
            }

            SetModified();
        }

        /// <summary>
        /// The change event is raised with this collection as the sender and the changed property
        /// as the argument.
        /// </summary>
        private void FireChangeEvent(PatternCollectionProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<PatternCollectionProperties>(property));
        }

        public event EventHandler<EventArgs<OrdersCollectionChangeType, IOrderData>> OrdersCollectionChanged
        {
            add => orderItemsCollectionChangedEvent.Add(value);
            remove => orderItemsCollectionChangedEvent.Remove(value);
        }

        /// <summary>
        /// The interface view and the internal view return the same list object, typed as
        /// read-only.
        /// </summary>
        IReadOnlyList<IOrderData> IPatternCollection.Orders => this.orders;
        internal IReadOnlyList<OrderData> Orders => this.orders;
        IOrderData IPatternCollection.CreateOrder()
        {
            return this.CreateOrder();
        }

        /// <summary>
        /// Steps: pick a free key, append the order, register its usage information as a child of
        /// the project, and raise Added. It does not mark the project modified; the Create methods
        /// do that themselves.
        /// </summary>
        public OrderData CreateOrder()
        {
            var order = new OrderData(this,GetNextFreeOrderKey());
            this.orders.Add(order);
            patternProject.UsedInformation.AddChild(order.UsedInformation);

            FireOrderItemsCollectionChangedEvent(OrdersCollectionChangeType.Added, order);
            
            return order;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the given IOrderData is not an OrderData.
        /// </summary>
        void IPatternCollection.RemoveOrder(IOrderData item)
        {
            this.RemoveOrder((OrderData)item);
        }

        /// <summary>
        /// Steps: clean up the order's single patterns, detach its usage information from the
        /// project, remove it from the list, and raise Removed. The order keeps the key it had.
        /// </summary>
        internal void RemoveOrder(OrderData item)
        {
            // Cleanup SinglePatterns
            foreach (var singlePatternData in item.SinglePatterns)
            {
                singlePatternData.Cleanup();
            }

            patternProject.UsedInformation.RemoveChild(item.UsedInformation);
            orders.Remove(item);

            FireOrderItemsCollectionChangedEvent(OrdersCollectionChangeType.Removed, item);
        }

        /// <summary>
        /// The sequence is evaluated lazily, so every enumeration reflects the orders and single
        /// patterns present at that moment.
        /// </summary>
        internal IEnumerable<SinglePatternData> SinglePatternsOfAllOrders => orders.SelectMany(a => a.SinglePatterns);

        /// <summary>
        /// Returns the smallest key from 1 upward that no order uses. With existing keys 1, 2 and 4
        /// it tries 1, then 2, then 3, and returns 3. A key freed by RemoveOrder can therefore be
        /// given out again.
        /// </summary>
        private Key16 GetNextFreeOrderKey()
        {
            var nextKey = new Key16(1);
            while (orders.Any(a => a.Key.Key == nextKey.Key))
            {
                nextKey.Key++;
            }

            return nextKey;
        }

        private void FireOrderItemsCollectionChangedEvent(OrdersCollectionChangeType changeType, IOrderData item)
        {
            orderItemsCollectionChangedEvent.FireEvent(this, new EventArgs<OrdersCollectionChangeType, IOrderData>(changeType, item));
        }

        /// <summary>
        /// The working directory is combined with file names by plain concatenation, for example
        /// WorkingDirectory + "metablock.xml", so it has to end with a directory separator.
        /// </summary>
        public string WorkingDirectory => PatternProject.WorkingDirectory;

        public bool SaveFile(string fileName, IStorageSchema schema)
        {
            // If the PatternProjectType is not supported for saving it's an empty PatternCollection
            if (this.PatternProject.ProjectKind != PatternProjectKind.Pattern &&
                true /* this.PatternProject.ProjectKind != PatternProjectKind.WorkPattern: other version, no such kind here */ &&
                true /* this.PatternProject.ProjectKind != PatternProjectKind.DesignPattern: other version, no such kind here */)
            {
                // Any project kind other than Pattern makes SaveFile return false before anything
                // on disk or in the history is touched.
                return false;
            }

            // Einträge im Verzeichnis anlegen
            if (!Directory.Exists(WorkingDirectory))
            {
                // SaveFile creates the working directory here if it does not exist yet.
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            // in die Datei muss immer eine History geschrieben werden
            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));

            // Imported-Flag löschen, wenn man die Datei gespeichert hat
            isImported = false;

            // The Changed history entry and the cleared imported flag above are already applied at
            // this point. They stay in effect even if serialization below fails and false is
            // returned.
            var xDoc = new YDocument();
            xDoc.WriteHeader();

            try
            {
                // patternProject.Save may return a different element than the one passed in, so
                // the returned element is the one added to the root.
                var xElement = new YElement("Pattern");
                xElement = patternProject.Save(schema, xElement);
                xDoc.Root.Add(xElement);
            }
            catch
            {
                // Wenn beim schreiben etwas fehlschlägt, soll kein File kaputt geschrieben werden und die Datei nicht als gespeichert markiert werden.
                return false;
            }

            // Exceptions from writing the project file, the meta block or the warrant file are not
            // caught in SaveFile and reach the caller.
            var projectName = WorkingDirectory + "Project" + Phx.Components.Infrastructure.ApplicationSettings.FileExtensions.XmlExtension;
            xDoc.Save(projectName);
            // The meta block is built after the project XML. It takes the history, which now
            // already contains the Changed entry added above.
            CreateMetaBlock( schema).Save(WorkingDirectory + "metablock.xml");

            // Writes the numeric assignment file into the working directory, so it is packed into
            // the archive with everything else.
            WriteWarrant();

            // remove unused/invalid files
            Directory.GetFiles(WorkingDirectory, "ModuleData*.xml").ForEach(File.Delete);
            // Files matching these patterns are deleted from the working directory before zipping,
            // so they never reach the archive.
            Directory.GetFiles(WorkingDirectory, "PatternElementData*.xml").ForEach(File.Delete);
            Directory.GetFiles(WorkingDirectory, "PatternData*.xml").ForEach(File.Delete);
            Directory.GetFiles(WorkingDirectory, "TableData*.xml").ForEach(File.Delete);
            Directory.GetFiles(WorkingDirectory, "DesignStateData.xml").ForEach(File.Delete);
            Directory.GetFiles(WorkingDirectory, "Region*.*").ForEach(File.Delete);
            Directory.GetFiles(WorkingDirectory, "ShapeData.xml").ForEach(File.Delete);

            // Without the DeveloperTransferShapeModule right, .simx and .wkt files are deleted as
            // well and left out of the archive.
            if (!AccessSecurity.IsRightGranted(SecurityRights.DeveloperTransferShapeModule))
            {
                Directory.GetFiles(WorkingDirectory, "*.simx").ForEach(File.Delete);
                Directory.GetFiles(WorkingDirectory, "*.wkt").ForEach(File.Delete);
            }

            try
            {
                // Spf erzeugen
                var tempZipFile = Path.GetTempFileName();
                // Path.GetTempFileName creates an empty file. ZipArchiveMode.Create opens the path
                // with FileMode.CreateNew and fails if the file exists, so it is deleted first.
                if (File.Exists(tempZipFile))
                {
                    File.Delete(tempZipFile);
                }
                using (var archive = ZipFile.Open(tempZipFile, ZipArchiveMode.Create))
                {
                    // Every file except one named "lock" (any extension) becomes an archive entry
                    // under its bare file name, so the archive has no folders.
                    foreach (var entry in Directory.GetFiles(WorkingDirectory).Where(name=>Path.GetFileNameWithoutExtension(name)!="lock").ToArray())
                    {
                        archive.CreateEntryFromFile(entry, Path.GetFileName(entry), CompressionLevel.Fastest);
                    }
                }

                // Umbennennung nur einmal
                if (File.Exists(fileName))
                {
                    // An existing target is either renamed to name.bak, replacing any older .bak,
                    // or simply deleted, depending on the PatternFileNameAsRollback feature.
                    if (Features.IsFeatureEnabled(FeatureKind.PatternFileNameAsRollback)) // PLUSREQ-3919
                    {
                        if (File.Exists(fileName + ".bak"))
                        {
                            File.Delete(fileName + ".bak");
                        }

                        File.Move(fileName, fileName + ".bak");
                    }
                    else
                    {
                        File.Delete(fileName);
                    }
                }
                // The copy is retried only on IOException, up to ten attempts with a 100 ms pause
                // after each of the first nine, so about 900 ms of waiting in total. The tenth
                // failure is rethrown, caught below, and turns into false.
                int numAttempts = 0;
                while (true)
                {
                    try
                    {
                        File.Copy(tempZipFile, fileName, true);
                        break;
                    }
                    catch (IOException)
                    {
                        numAttempts++;
                        if (numAttempts < 10)
                        {
                            Thread.Sleep(100);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                // The temp archive is deleted with the same retry scheme. If that still fails, the
                // save reports false even though the target was already written.
                numAttempts = 0;
                while (true)
                {
                    try
                    {
                        File.Delete(tempZipFile);
                        break;
                    }
                    catch (IOException)
                    {
                        numAttempts++;
                        if (numAttempts < 10)
                        {
                            Thread.Sleep(100);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while zipping, renaming, copying or deleting is traced and returns
                // false. ResetModify is skipped on that path, so the project stays marked as
                // modified.
                Trace.TraceError(ex.ToString());

                return false;
            }

            // The modified state is cleared only after the target file was written and the temp
            // file removed.
            patternProject.ResetModify();
            return true;
        }

        /// <summary>
        /// Returns false when the file does not exist. Otherwise it unpacks the archive into the
        /// working directory, reads the file schema from the meta block, loads the project XML,
        /// checks the schema version, and sets the name and path from the file name.
        /// </summary>
        public bool LoadFile(string filename)
        {
            if (!File.Exists(filename))
            {
                return false;
            }

            // Unlike the other methods, this one calls CreateLockedDirectory without first
            // checking whether the directory exists.
            DirectoryEx.CreateLockedDirectory(WorkingDirectory);

            double? loadedSchemaDouble = null;

            using (var archive = ZipFile.OpenRead(filename))
            {
                foreach (var entry in archive.Entries)
                {
                    // Entries are written under their bare name, overwriting files already there,
                    // so nested archive paths end up flat in the working directory.
                    entry.ExtractToFile(WorkingDirectory + entry.Name, true);

                    if (entry.Name == "metablock.xml")
                    {
                        var metaBlock = new PatternMetaBlock();
                        metaBlock.Load(WorkingDirectory + entry.Name);

                        // versionsschema herausfinden
                        if (!string.IsNullOrEmpty(metaBlock.FileSchema))
                        {
                            // Parsing uses the invariant culture and allows only a sign and a
                            // decimal point. "2.5" gives 2.5, while a thousands separator or an
                            // exponent throws FormatException.
                            loadedSchemaDouble = double.Parse(metaBlock.FileSchema, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo);
                        }
                    }
                }
            }

            var schema = new StorageSchema();
            // The newest supported schema is parsed the same way, so the two versions can be
            // compared as numbers.
            var latestSchemaDouble = double.Parse(schema.LatestSchemaVersion, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo);

            // This flag is set for the duration of the project load and reset before each return
            // further down.
            IoStatus.IsLoadingOrCloningActive = true;

            // project mit speziellem Schema laden
            var projectName = WorkingDirectory + "Project" + Phx.Components.Infrastructure.ApplicationSettings.FileExtensions.XmlExtension;
            var xDocProject = YDocument.Load(projectName);
            // A failed project load resets the loading flag and returns false. The unpacked files
            // stay in the working directory.
            if (!patternProject.Load(xDocProject.Root))
            {
                IoStatus.IsLoadingOrCloningActive = false;
                return false;
            }

            // für Rekonstruktion wird die Datei ohne Reset der Modify-Flags geladen
            if (!false /* StartupArguments.IsOption(StartOptions.ReconstructDataProject): other version, no such start option here */)
            {
                // The newer-version check runs only when the schema named in the project metadata
                // can be loaded.
                if (schema.LoadSchema(PatternProject.MetaData.LoadedSchemaVersion))
                {
                    // The value from the meta block takes precedence, and the version string in
                    // the project metadata is the fallback. For example, a meta block of "3.1"
                    // against a latest version of "3.0" leads to the newer-schema message.
                    var loadedSchemaVersion = loadedSchemaDouble ?? double.Parse(PatternProject.MetaData.LoadedSchemaVersion, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo);

                    // cannot load schema schema with higherVersion
                    if (loadedSchemaVersion > latestSchemaDouble)
                    {
                        // The message is only queued when a UI dispatcher is set.
                        if (ApplicationSettings.UIDispatcher != null)
                        {
                            var msg = new EvidenceMessageOutput(string.Format(TranslationManager.Translation["PatternProject_MsgBox_LoadNewerSchema"].ToString(), PatternProject.MetaData.LoadedSchemaVersion));
                            PatternProject.AddOutputMessage(msg);
                        }
                    }
                }

                // The name is the file name without its extension, so ".../Shirt.spf" gives
                // "Shirt".
                metaData.Name = Path.GetFileNameWithoutExtension(filename);
                metaData.FilePath = filename;

                // MA/CA nach Laden überprüfen für meldung
                if (PatternProject.ModuleCollection.IsAnyModuleInvalidAfterLoad)
                {
                    // Because of the else-if chain, at most one message is added: the module check
                    // comes first, then color arrangements, then module arrangements.
                    var msg = new EvidenceMessageOutput(string.Format(TranslationManager.Translation["MsgBox_Text_KeInvalidAfterLoad"].ToString(), PatternProject.MetaData.LoadedSchemaVersion));
                    PatternProject.AddOutputMessage(msg);
                }
                else if (PatternProject.ColorArrangementCollection.IsAnyCaInvalidAfterLoad)
                {
                    var msg = new EvidenceMessageOutput(string.Format(TranslationManager.Translation["MsgBox_Text_CaInvalidAfterLoad"].ToString(), PatternProject.MetaData.LoadedSchemaVersion));
                    PatternProject.AddOutputMessage(msg);
                }
                else if (PatternProject.ModuleArrangementCollection.IsAnyMaInvalidAfterLoad)
                {
                    var msg = new EvidenceMessageOutput(string.Format(TranslationManager.Translation["MsgBox_Text_MaInvalidAfterLoad"].ToString(), PatternProject.MetaData.LoadedSchemaVersion));
                    PatternProject.AddOutputMessage(msg);
                }

                // The modified state is cleared so that a freshly loaded project counts as
                // unchanged.
                patternProject.ResetModify();
            }
            else
            {
                // gerettetes Originalfile fuer den Fall zu laden, wenn der Process gekillt wird
                var tempOriginalFile = ApplicationSettings.Directories.TempDirectory + "pattern" + ".rec";
                if (File.Exists(tempOriginalFile))
                {
                    metaData.OriginalFilePath = metaData.FilePath = File.ReadAllText(tempOriginalFile);
                }
            }

            IoStatus.IsLoadingOrCloningActive = false;
            return true;
        }

        /// <summary>
        /// Writes the current data into the temp directory with the latest schema and returns the
        /// temp path whether or not SaveFile succeeds. For a Pattern project it also writes
        /// pattern.rec with the current file path, so it is known later which file to reopen.
        /// SaveFile also adds a Changed history entry and clears the imported flag.
        /// </summary>
        public string SaveTopLevelDataOnFailure()
        {
            IStorageSchema schema = new StorageSchema();
            schema.LoadLatestSchema();

            string tempFileName;
            if (patternProject.ProjectKind == PatternProjectKind.Pattern)
            {
                tempFileName = ApplicationSettings.Directories.TempDirectory + "pattern" + ".spf";
                this.SaveFile(tempFileName, schema);

                // Datei hier gleich vormerken, damit man später weiß was wieder geöffnet werden soll
                File.WriteAllText(ApplicationSettings.Directories.TempDirectory + "pattern" + ".rec", metaData.FilePath);
                return tempFileName;
            }
            if (false /* patternProject.ProjectKind == PatternProjectKind.WorkPattern: other version, no such kind here */)
            {
                tempFileName = ApplicationSettings.Directories.TempDirectory + "pattern" + ".spfkw";
                this.SaveFile(tempFileName, schema);

                File.WriteAllText(ApplicationSettings.Directories.TempDirectory + "pattern" + ".rec", metaData.FilePath);
                return tempFileName;
            }
            else // designpattern
            {
                // Every project kind other than Pattern takes this branch, which uses the
                // designpattern file names.
                tempFileName = ApplicationSettings.Directories.TempDirectory + "designpattern" + ".sdpf";
                this.SaveFile(tempFileName, schema);

                File.WriteAllText(ApplicationSettings.Directories.TempDirectory + "designpattern" + ".rec", metaData.FilePath);
                return tempFileName;
            }
        }

        /// <summary>
        /// Writes this collection's node for the dataset260 schema version. A missing version
        /// returns null. Version 2 writes the flags and the child elements n0 to n4, and any other
        /// version throws VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int schemaVersion = schema[StorageDataIdentifier.dataset260];

            if (schemaVersion != (int)DataVersionState.Missing)
            {
                if (schemaVersion == 2)
                {
                    // A flag is written only when it is true, and a missing attribute leaves the
                    // field at false in a new instance, so false needs no attribute.
                    if (isWorkingWithGroups)
                    {
                        targetNode.SetAttributeValue("t0", isWorkingWithGroups);
                    }

                    if (isWorkingWithOrders)
                    {
                        targetNode.SetAttributeValue("t1", isWorkingWithOrders);
                    }

                    if (configuration != null)
                    {
                        targetNode.Add(this.configuration.Save(schema, new YElement("n0")));
                    }
                    if (machineData != null)
                    {
                        targetNode.Add(this.machineData.Save(schema, new YElement("n1")));
                    }

                    // Each order gets its own n2 element, in list order. Load recreates one order
                    // per n2 in that same order.
                    foreach (var order in orders)
                    {
                        targetNode.Add(order.Save(schema, new YElement("n2")));
                    }
                    if (singlePatternDefaults != null)
                    {
                        targetNode.Add(this.singlePatternDefaults.Save(schema, new YElement("n3")));
                    }

                    targetNode.Add(this.metaData.Save(schema, new YElement("n4")));

                    // empty node should not be created
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        // The version attribute is added only when something was written. That way
                        // a node with content always has an attribute and passes the HasAttributes
                        // check below.
                        targetNode.SetAttributeValue("v", schemaVersion);
                    }
                }
                else
                {
                    throw new VersionNotFoundException(GetType().FullName + @": " + schemaVersion);
                }

                // PLUSREQ-3928 Remove empty nodes from final XML
                return targetNode.HasAttributes ? targetNode : null;
            }

            // PLUSREQ-3928 Remove empty nodes from final XML
            return null;
        }
        
        // Liest Für die Version die Daten aus, und erzeugt die neuen Daten. Teilweise in den Untereinheiten PatternProjectType, MachineData und SinglePatterns.
        public bool Load(YElement node)
        {
            // Reads the version, then the attributes, then the child elements. A child that fails
            // to load returns false at once, and whatever was loaded before stays applied. A
            // version other than 2 only reports an error and still returns true, while a missing
            // version returns false.
            int schemaVersion = node.VersionAttribute();

            if (schemaVersion != (int)DataVersionState.Missing)
            {
                if (schemaVersion == 2)
                {
                    for (var kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.v:
                                break;
                            case XmlKind.t0:
                                // The value goes straight into the field, bypassing the property
                                // setter, so loading neither marks the project modified nor raises
                                // Changed.
                                if (!node.AttribIteratorValue(out this.isWorkingWithGroups))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.t1:
                                    if (!node.AttribIteratorValue(out this.isWorkingWithOrders))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                    }

                                    break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (var kind = node.ElementIteratorXmlKindFirst(out var element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.n0:
                                if (!configuration.Load(element))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.n1:
                                // Only machine data loading is wrapped in a catch. An exception
                                // there is traced and makes Load return false.
                                try
                                {
                                    if (!machineData.Load(element))
                                    {
                                        return false;
                                    }
                                }
                                catch(Exception ex)
                                {
                                    Trace.WriteLine(ex);
                                    return false;
                                }
                                break;
                            case XmlKind.n2:
                                // The order is appended by CreateOrder, which also raises Added,
                                // before its content is loaded. It stays in the list if loading it
                                // fails.
                                if (!CreateOrder().Load(element))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.n3:
                                if (!singlePatternDefaults.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XmlKind.n4:
                                if (!metaData.Load(element))
                                {
                                    return false;
                                }
    
                                break;
                            default:
                                // Unknown elements only produce a warning and are skipped; loading
                                // continues.
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                }
                else
                {
                    // For this case the method falls through and returns true.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                }
            }
            else
            {
                // Without a version attribute, the node is reported with the wrong-node error
                // type, and Load returns false.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects summary data for metablock.xml. It includes the machine name through a
        /// null-tolerant chain, the description, data from the first and last history entries, one
        /// entry per single pattern, the schema version, the stream lock name and a JPEG thumbnail.
        /// </summary>
        private PatternMetaBlock CreateMetaBlock(IStorageSchema schema)
        {
            var metaBlock = new PatternMetaBlock()
            {
               MachineName = machineData?.Attrib?.BaseData?.FullName,
               Description = metaData.Description,
            };

            metaBlock.Application = "CREATE PLUS";

            // With an empty history, both the first and last blocks are skipped and those meta
            // block fields stay unset.
            var firstModificationHistory = metaData.ModificationHistory.FirstOrDefault();
            if (firstModificationHistory != null)
            {
                metaBlock.FirstProcessor = firstModificationHistory.Processor;
                metaBlock.FirstTimestamp = firstModificationHistory.Timestamp;
                metaBlock.FirstVersion = firstModificationHistory.Version;
                metaBlock.FirstModification = firstModificationHistory.Modification;
            }
            var lastModificationHistory = metaData.ModificationHistory.LastOrDefault();
            if (lastModificationHistory != null)
            {
                metaBlock.LastProcessor = lastModificationHistory.Processor;
                metaBlock.LastTimestamp = lastModificationHistory.Timestamp;
                metaBlock.LastVersion = lastModificationHistory.Version;
                metaBlock.FirstModification = lastModificationHistory.Modification;
            }

            // Covers every single pattern of every order. DesignState is read here without a null
            // check.
            foreach (var singlePatternData in orders.SelectMany(orderData => orderData.SinglePatterns))
            {
                metaBlock.AddSinglePatternMetaNode(
                        singlePatternData.Name, 
                        singlePatternData.Order.Name,
                        singlePatternData.Runtime, 
                        singlePatternData.DesignState.NrOfNeedles, 
                        singlePatternData.DesignState.NrOfRows);
            }

            metaBlock.FileSchema = schema.SchemaVersion;
            metaBlock.StreamLock = Phx.Components.Data.PatternData.PatternProject.SchemaLock.StoryStreamLockName;

            // set initial picture if none was done up to now
            if (metaData.Thumbnail.IsUserDefined)
            {
                // A user-defined thumbnail is decoded from its stored bytes and re-encoded as
                // JPEG. If those bytes are null, no thumbnail is set.
                if (metaData.Thumbnail.ThumbnailData != null)
                {
                    using var ms = new MemoryStream(metaData.Thumbnail.ThumbnailData);
                    metaBlock.Thumbnail = Image.FromStream(ms).ImageAsJpeg();
                }
            }
            else if (orders.Count > 0 && orders[0].SinglePatterns.Count > 0)
            {
                // Without a user thumbnail, the image is rendered from the first single pattern of
                // the first order. When there is no order or pattern, the meta block gets no
                // thumbnail.
                var rasterImageThumbnail = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
                var designState = orders[0].SinglePatterns[0].DesignState;

                if (rasterImageThumbnail != null && designState != null)
                {
                    rasterImageThumbnail.SetStateAndFilter(designState, null);

                    // The renderer is asked for a 1000 by 1000 image. It is encoded as interlaced
                    // PNG and then decoded into a System.Drawing image so it can be converted to
                    // JPEG.
                    var thumbnail = rasterImageThumbnail.CreateThumbnail(1000, 1000);

                    var encoder = new PngBitmapEncoder { Interlace = PngInterlaceOption.On };
                    encoder.Frames.Add(BitmapFrame.Create(thumbnail));

                    using (var stream = new MemoryStream())
                    {
                        encoder.Save(stream);

                        // Saving leaves the stream position at the end, so it is rewound before
                        // Image.FromStream reads it.
                        stream.Seek(0, SeekOrigin.Begin);
                        metaBlock.Thumbnail = Image.FromStream(stream).ImageAsJpeg();
                    }

                    // The renderer is disposed only on this path, after the thumbnail has been
                    // taken.
                    rasterImageThumbnail.Dispose();
                }
            }

            return metaBlock;
        }

        /// <summary>
        /// Builds a NumericAssignments XML document with the machine's SintralTypeName. It adds one
        /// SinglePattern element per single pattern, carrying the translated order name, the
        /// translated pattern name and the key, and saves it as the MapFile in the working
        /// directory.
        /// </summary>
        private void WriteWarrant()
        {
            var doc = new System.Xml.Linq.XDocument(new System.Xml.Linq.XDeclaration("1.0", "UTF-8", "True"));

            var knits = new System.Xml.Linq.XElement("NumericAssignments");
            knits.SetAttributeValue("SintralTypeName", MachineData.Attrib.Sintral.TypeNameSintral);
            doc.Add(knits);

            // go through all order of the pattern
            foreach (var order in orders)
            {
                // go through all iterations of a pattern
                foreach (var itteration in order.SinglePatterns)
                {
                    var xelem = new System.Xml.Linq.XElement("SinglePattern");
                    // Order and pattern names are passed through TranslationManager.GetTextByGID,
                    // so the file holds the resolved text.
                    xelem.SetAttributeValue("Order", TranslationManager.GetTextByGID(order.Name));
                    xelem.SetAttributeValue("Name", TranslationManager.GetTextByGID(itteration.Name));
                    xelem.SetAttributeValue("Number", itteration.Key);
                    knits.Add(xelem);
                }
            }

            // The file lands in the working directory before zipping and is therefore part of the
            // archive.
            doc.Save(WorkingDirectory + ApplicationSettings.Directories.MapFile);
        }
    }
}
