/*
 * Keeps a repository on disk as XML and answers command telegrams against it. Init must run first:
 * it checks the folder, loads or creates index.xml, reads the settings stored on the index root,
 * opens a named mutex keyed by the repository id, and reads the change counter. The index handlers
 * keep one "node" element per entry in index.xml, and the element handlers keep one <ItemId>.xml
 * file per item in the root folder. Each successful write goes through SaveWriteToChangeLog, which
 * bumps the counter and may append to a dated history, and every outcome is reported through
 * FireResponseEvent. LoadIndex and SaveIndex share an index.xml.bak copy, which is used to recover
 * an unreadable index.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Linq;
using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.Repository;

/// <summary>
/// Overrides the HandleCommand members of RepositorySerializerBase and reports every result,
/// success or error, as a Telegram through FireResponseEvent instead of returning it.
/// </summary>
internal class FileRepositorySerializer : RepositorySerializerBase
{
    #region Fields
    /// <summary>
    /// A fixed culture so that the "time" attributes written to changelog.xml parse back the same
    /// way on machines with different regional settings.
    /// </summary>
    private readonly System.Globalization.CultureInfo usCulture = new System.Globalization.CultureInfo("en-US");
    /// <summary>
    /// Set by Init and always ending in a backslash, so paths below are built by plain string
    /// concatenation.
    /// </summary>
    private string rootDirectory;

    private const string CHANGE_FILE = "changelog";
    /// <summary>
    /// Together these make root + "changelog\changelog", a plain-text file holding only the
    /// counter, with "changelog.xml" next to it holding the action history.
    /// </summary>
    private string changeDirectory;
    private string changeFile;
    /// <summary>
    /// In-memory copy of the number in changeFile. It is incremented once per recorded write and
    /// handed back as the transaction number.
    /// </summary>
    private ulong changeCounter;
    /// <summary>
    /// Full path of index.xml. LoadIndex and SaveIndex also use the sibling path with ".bak"
    /// appended.
    /// </summary>
    private string indexFile;

    private const string INDEX_FILE = "index.xml";
    private const string TAG_ID = "id";
    /// <summary>
    /// Attribute names on the index root element under which the repository settings below are
    /// persisted.
    /// </summary>
    private const string TAG_DAYOFCHANGELOG = "docl";
    private const string TAG_SYNCCHANGENUMBER = "scn";
    private const string TAG_SHAREROOTDIECTORY = "sharedRootDir";
    private const string TAG_SHARECHECKSUM = "schk";
    private const string TAG_SHARE_LAST_VERSION_SYNC = "SyncVer";
    private string shareRootDirectory = string.Empty;
    private string shareSyncLastVersion = string.Empty;
    /// <summary>
    /// Named "REP_" + repository id. Because the mutex is named, every process that opens the same
    /// repository shares it. It guards index reads and writes and the read-modify-save sequence of
    /// the index handlers.
    /// </summary>
    private System.Threading.Mutex lockMutex;

    /// <summary>
    /// Null means no change history is kept. A value is the retention period in days used to prune
    /// changelog.xml.
    /// </summary>
    private int? daysOfChangeLog;
    private ulong shadowSyncChangeNumber;
    private ulong shareCheckSum;
    #endregion

    #region Constructor
    public FileRepositorySerializer(KnitRepositoryBase repository) : base(repository) {
    }
    #endregion

    #region public
    /// <summary>
    /// Returns false when the folder does not exist, when a first index cannot be written, or when
    /// the loaded index has no root. Because it is declared with new rather than override, a call
    /// through a RepositorySerializerBase reference runs the base Init instead.
    /// </summary>
    public new bool Init(string repositoryDirectory)
    {
        // Normalises the path, so "C:\data\rep" becomes "C:\data\rep\" and later concatenations
        // like rootDirectory + "x.xml" stay inside the folder.
        if (!repositoryDirectory.EndsWith("\\"))
            repositoryDirectory += "\\";

        if (!Directory.Exists(repositoryDirectory))
        {
            return false;
        }

        rootDirectory = repositoryDirectory;

        // The changelog subfolder is created on demand. It holds the counter file and, when
        // history is on, changelog.xml.
        changeDirectory = rootDirectory + "changelog\\";
        if (!Directory.Exists(changeDirectory))
        {
            Directory.CreateDirectory(changeDirectory);
        }


        indexFile = repositoryDirectory + INDEX_FILE;
        string id;
        // On first use a new index is written with a fresh GUID as its id. That id later names the
        // mutex, so separate repositories get separate mutexes.
        if (!System.IO.File.Exists(indexFile))
        {
            try
            {
                // Create repository index
                var indexContent = new XElement("root");
                id = Guid.NewGuid().ToString();
                indexContent.SetAttributeValue(TAG_ID, id);
                var xml = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("Repository Index"),
                    new XComment($"(C) {DateTime.Now.Year} Example Corp"),
                    indexContent
                );
                xml.Save(indexFile);
            }
            catch
            {
                // Any failure while writing the first index aborts Init before lockMutex and
                // changeFile are set.
                return false;
            }
        }
        else
        {
            XDocument indexDoc;
            // Repeats the load after a backup has been copied over the index, and leaves through
            // the break once a document is available.
            while (true)
            {
                try
                {
                    try
                    {
                        using var reader = SafeIO.File.ReadFile(indexFile);
                        indexDoc = XDocument.Load(reader);
                        // The value of root is unused. The line only serves as a probe whose
                        // exception, like one from Load, leads into the recovery below.
                        var root = indexDoc.Root.FirstElement();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("EXCEPTION: " + ex);
                        // The backup is restored only when its text differs from the current file.
                        // Copying an identical file would make the continue retry the same failure
                        // forever.
                        if (System.IO.File.Exists(indexFile + ".bak") && System.IO.File.ReadAllText(indexFile) != System.IO.File.ReadAllText(indexFile + ".bak"))
                        {
                            System.IO.File.Copy(indexFile + ".bak", indexFile, true);
                            continue;
                        }

                        // Rethrowing hands the failure to the outer catch, which replaces the
                        // index with an empty one under a new id, dropping every entry.
                        throw;
                    }
                }
                catch
                {
                    // Index is unreadable, create a new one
                    var indexContent = new XElement("root");
                    id = Guid.NewGuid().ToString();
                    indexContent.SetAttributeValue(TAG_ID, id);
                    indexDoc = new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XComment("Repository Index"),
                        new XComment($"(C) {DateTime.Now.Year} Example Corp"),
                        indexContent
                    );
                    indexDoc.Save(indexFile);
                }

                // Reached after a successful load or after a replacement index was written, so
                // indexDoc is always assigned here.
                break;
            }

            if (indexDoc.Root == null)
            {
                return false;
            }

            // The id may be null if the attribute is missing. The mutex name is then just "REP_".
            id = indexDoc.Root.Attribute(TAG_ID)?.Value;

            var docl = indexDoc.Root.Attribute(TAG_DAYOFCHANGELOG);
            if (docl != null && !string.IsNullOrEmpty(docl.Value))
            {
                // A non-numeric value throws out of Init. The same holds for the two ulong
                // settings below.
                daysOfChangeLog = int.Parse(docl.Value);
            }

            var scn = indexDoc.Root.Attribute(TAG_SYNCCHANGENUMBER);
            if (scn != null && !string.IsNullOrEmpty(scn.Value))
            {
                shadowSyncChangeNumber = ulong.Parse(scn.Value);
            }

            var sharedRootDir = indexDoc.Root.Attribute(TAG_SHAREROOTDIECTORY);
            if (sharedRootDir != null && !string.IsNullOrEmpty(sharedRootDir.Value))
            {
                shareRootDirectory = sharedRootDir.Value;
            }

            var schk = indexDoc.Root.Attribute(TAG_SHARECHECKSUM);
            if (schk != null && !string.IsNullOrEmpty(schk.Value))
            {
                shareCheckSum = ulong.Parse(schk.Value);
            }

            var syncver = indexDoc.Root.Attribute(TAG_SHARE_LAST_VERSION_SYNC);
            // Unlike the other settings, an empty value is accepted here and replaces the default
            // empty string.
            if (syncver != null)
            {
                shareSyncLastVersion = syncver.Value;
            }
        }

        // Created only now because its name depends on the id. It is not initially owned.
        lockMutex = new System.Threading.Mutex(false, "REP_" + id);

        // The returned document is discarded. The call runs the same load-and-recover logic under
        // the mutex that was just created.
        LoadIndex();

        changeFile = changeDirectory + CHANGE_FILE;
        if (!System.IO.File.Exists(changeFile))
        {
            changeCounter = 0;
        }
        else
        {
            // The counter file holds only a decimal number. Content that does not parse throws out
            // of Init.
            changeCounter = ulong.Parse(System.IO.File.ReadAllText(changeFile));
        }

        return true;
    }


    /// <summary>
    /// True when the index cannot be loaded, has no root, or the root has no child nodes at all.
    /// </summary>
    internal bool IsEmptyIndex
    {
        get
        {
            var indexDoc = LoadIndex();
            return (indexDoc?.Root == null || !indexDoc.Root.HasElements);
        }
    }

    public override int? DaysOfChangeLog
    {
        get => daysOfChangeLog;

        // The new value is stored on the index root right away. Null is written as an empty
        // string, which Init treats as unset when it reads it back.
        set
        {
            daysOfChangeLog = value;

            var indexDoc = LoadIndex();
            if (indexDoc?.Root != null)
            {
                if (daysOfChangeLog.HasValue)
                    indexDoc.Root.SetAttributeValue(TAG_DAYOFCHANGELOG, daysOfChangeLog.ToString());
                else
                    indexDoc.Root.SetAttributeValue(TAG_DAYOFCHANGELOG, string.Empty);

                SaveIndex(indexDoc);
            }
        }
    }

    public ulong ShadowSyncChangeNumber
    {
        get => shadowSyncChangeNumber;

        // Persisted on every assignment, even when the value does not change.
        set
        {
            shadowSyncChangeNumber = value;

            var indexDoc = LoadIndex();
            if (indexDoc?.Root != null)
            {
                indexDoc.Root.SetAttributeValue(TAG_SYNCCHANGENUMBER, shadowSyncChangeNumber.ToString());
                SaveIndex(indexDoc);
            }
        }
    }

    public string ShareRootDirectory
    {
        get => shareRootDirectory;

        // Compares before normalising, so assigning "X" while "X\" is stored still rewrites the
        // index with "X\". Nothing is written when the raw value equals the stored one.
        set
        {
            if (shareRootDirectory != value)
            {
                shareRootDirectory = value;

                if (!shareRootDirectory.EndsWith("\\"))
                    shareRootDirectory += "\\";

                var indexDoc = LoadIndex();
                if (indexDoc?.Root != null)
                {
                    indexDoc.Root.SetAttributeValue(TAG_SHAREROOTDIECTORY, shareRootDirectory);
                    SaveIndex(indexDoc);
                }
            }
        }
    }

    public ulong ShareChecksum
    {
        get => shareCheckSum;

        // SetAttributeValue takes the ulong and stores its string form.
        set
        {
            shareCheckSum = value;

            var indexDoc = LoadIndex();
            if (indexDoc?.Root != null)
            {
                indexDoc.Root.SetAttributeValue(TAG_SHARECHECKSUM, shareCheckSum);
                SaveIndex(indexDoc);
            }
        }
    }

    public string ShareSyncLastVersion
    {
        get => shareSyncLastVersion;

        // Unlike ShareRootDirectory, this setter loads and saves the index even when the value is
        // unchanged.
        set
        {
            {
                shareSyncLastVersion = value;

                var indexDoc = LoadIndex();
                if (indexDoc?.Root != null)
                {
                    indexDoc.Root.SetAttributeValue(TAG_SHARE_LAST_VERSION_SYNC, shareSyncLastVersion);
                    SaveIndex(indexDoc);
                }
            }
        }
    }

    /// <summary>
    /// When set, the write handlers reject a command with "AccessDenied" unless the telegram
    /// already carries a Response value.
    /// </summary>
    public bool IsReadOnly { get; set; }

    internal string RootDirectory => rootDirectory;

    /// <summary>
    /// Overwrites both the in-memory counter and the counter file. It takes the same lock as
    /// SaveWriteToChangeLog, so within this process the two cannot interleave.
    /// </summary>
    internal void SetChangeCounter(ulong statusNumber)
    {
        lock (changeFile)
        {
            changeCounter = statusNumber;
            System.IO.File.WriteAllText(changeFile, changeCounter.ToString());
        }
    }

    /// <summary>
    /// Clears the repository while keeping its settings. index.xml itself matches *.xml and is
    /// deleted with the item files. SaveIndex then writes it again from memory, and since the file
    /// is gone no new .bak is made. The new id is written to the index, but lockMutex keeps the old
    /// name until Init runs again.
    /// </summary>
    internal void MakeEmpty()
    {
        var indexDoc = LoadIndex();
        if (indexDoc?.Root != null)
            indexDoc.Root.RemoveNodes();

        // Removing the backup first stops LoadIndex from restoring the old entries later.
        if (System.IO.File.Exists(indexFile + ".bak"))
        {
            System.IO.File.Delete(indexFile + ".bak");
        }

        var filesInRootDir = Directory.GetFiles(rootDirectory, "*.xml");
        foreach (var file in filesInRootDir)
        {
            // Matches by substring, so any file whose path contains "outgoing.xml" survives.
            if (file.Contains("outgoing.xml"))
            {
                continue;
            }

            SafeIO.File.Delete(file);
        }

        if (indexDoc?.Root != null)
            indexDoc.Root.SetAttributeValue(TAG_ID, Guid.NewGuid().ToString());

        if (indexDoc?.Root != null)
            indexDoc.Root.SetAttributeValue(TAG_SHAREROOTDIECTORY, shareRootDirectory);
        SaveIndex(indexDoc);

        // Only the files are removed. changeCounter in memory keeps its value, and the next
        // recorded change rewrites the counter file from it.
        SafeIO.File.Delete(changeFile);
        if (daysOfChangeLog.HasValue)
            SafeIO.File.Delete(changeFile + ".xml");
    }

    internal void ReleaseDocument()
    {
    }

    /// <summary>
    /// Adds one node to the index whose attributes are the telegram's data entries, leaving out
    /// Authentification and ChangeInfo. No duplicate check is made: a second add with the same
    /// ItemId appends another node, and later lookups with FirstOrDefault find only the first.
    /// </summary>
    public override void HandleCommandAddIndex([NotNull] Telegram commandTelegram)
    {
        if (IsReadOnly)
        {
            // A read-only repository still accepts telegrams that already carry a Response.
            if (!commandTelegram.Response.HasValue)
            {
                var response = new Telegram(TelegramResponse.Error, commandTelegram.Label) { [ErrorParameter.Reason] = "AccessDenied", };
                FireResponseEvent(response);
                return;
            }
        }

        // check if parameter is valid
        if (commandTelegram[CommandParameter.ItemId] == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label) { [ErrorParameter.Reason] = "ParameterErrorNoIndexId", };
            FireResponseEvent(response);
            return;
        }

        // The mutex is held across load, change and save so another process cannot slip in
        // between. LoadIndex and SaveIndex wait on it again, which works because a Mutex can be
        // re-acquired by the thread that owns it, and each wait is matched by a release.
        lockMutex.WaitOne();
        try
        {
        var indexDoc = LoadIndex();
        if (indexDoc?.Root == null)
        {
            // When the index cannot be read, a new empty document is used. Saving it replaces the
            // file on disk with this single node.
            indexDoc = new XDocument();
            indexDoc.Add(new XElement("root"));
        }

        if (indexDoc.Root != null)
        {
            XElement xelem = new XElement("node");
            foreach (var element in commandTelegram.DataSetEntries())
            {
                if (element.Key == "Authentification" || element.Key == "ChangeInfo")
                    continue;

                xelem.SetAttributeValue(element.Key, element.Value);
            }

            var response = new Telegram(TelegramResponse.Ok, commandTelegram.Label);

            // The change is numbered before the Ok response is sent, so the listener receives the
            // transaction number together with the Ok.
            var changeNumber = SaveWriteToChangeLog(commandTelegram);
            response.TransactionNumber = changeNumber;

            // The response is fired before the node is added and saved. SaveIndex only traces its
            // failures, so an Ok does not prove the index reached the disk.
            FireResponseEvent(response);

            indexDoc.Root.Add(xelem);
            SaveIndex(indexDoc);
        }
        }
        finally
        {
            lockMutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Read-only, so it takes no lock beyond the one inside LoadIndex. Without an ItemId it streams
    /// every node. With one it returns that node's attributes or an error.
    /// </summary>
    public override void HandleCommandGetIndex([NotNull] Telegram commandTelegram)
    {
        var indexDoc = LoadIndex();

        if (indexDoc?.Root == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label) { [ErrorParameter.Reason] = "NoEntriesInIndex", };
            FireResponseEvent(response);
            return;
        }

        var elementIdParameter = commandTelegram[CommandParameter.ItemId];

        // If no parameter given return all elements
        if (elementIdParameter == null)
        {
            var nodes = indexDoc.Root.Elements().ToArray();
            if (nodes.Length == 0)
            {
                var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
                {
                    [ErrorParameter.Reason] = "NoEntriesInIndex",
                };
                FireResponseEvent(response);
                return;
            }

            // One telegram per node. All but the last get IsLast = false, so for three nodes the
            // first two are marked false and the third keeps the default.
            for (var i = 0; i < nodes.Length; i++)
            {
                var results = new Telegram(TelegramResponse.Ok, commandTelegram.Label);
                foreach (var attribute in nodes[i].Attributes())
                {
                    // Each attribute's local name becomes a telegram key, which mirrors how
                    // AddIndex stored the data entries.
                    results[attribute.Name.LocalName] = attribute.Value;
                }
                if (i != nodes.Length-1)
                    results.IsLast = false;

                FireResponseEvent(results);
            }

            return;
        }

        // Find result
        var node = indexDoc.Root.Elements().FirstOrDefault(node => node.Attribute(XName.Get("ItemId"))?.Value == elementIdParameter);
        if (node == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label);
            response[ErrorParameter.Reason] = "ParameterErrorIndexIdNotFound";
            FireResponseEvent(response);
            return;
        }

        var resultsOnly = new Telegram(TelegramResponse.Ok, commandTelegram.Label);
        foreach (var attribute in node.Attributes())
        {
            resultsOnly[attribute.Name.LocalName] = attribute.Value;
        }

        FireResponseEvent(resultsOnly);
    }

    /// <summary>
    /// Merges the telegram's data entries into an existing index node. Attributes the telegram does
    /// not mention are kept, and XElement.SetAttributeValue removes an attribute when it is given a
    /// null value.
    /// </summary>
    public override void HandleCommandChangeIndex([NotNull] Telegram commandTelegram)
    {
        if (IsReadOnly && !commandTelegram.Response.HasValue)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "AccessDenied"
            };
            FireResponseEvent(response);
            return;
        }

        // check if parameter is valid
        var elementIdParameter = commandTelegram[CommandParameter.ItemId];
        if (elementIdParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label) { [ErrorParameter.Reason] = "ParameterErrorNoIndexId", };
            FireResponseEvent(response);
            return;
        }

        lockMutex.WaitOne();
        try
        {
        var indexDoc = LoadIndex();

        if (indexDoc?.Root == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "NoEntriesInIndex",
            };
            FireResponseEvent(response);
            // The return inside try still passes through the finally, so the mutex is released on
            // every path.
            return;
        }

        // Find result
        var node = indexDoc.Root.Elements().FirstOrDefault(node => node.Attribute(XName.Get("ItemId"))?.Value == elementIdParameter);
        if (node == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorIndexIdNotFound",
            };
            FireResponseEvent(response);
            return;
        }

        foreach (var element in commandTelegram.DataSetEntries())
        {
            if (element.Key == "Authentification" || element.Key == "ChangeInfo")
                continue;

            node.SetAttributeValue(element.Key, element.Value);
        }

        var response2 = new Telegram(TelegramResponse.Ok, commandTelegram.Label);

        // The change is recorded before the response and before the save, the same order as in
        // HandleCommandAddIndex.
        var changeNumber = SaveWriteToChangeLog(commandTelegram);
        response2.TransactionNumber = changeNumber;

        FireResponseEvent(response2);

        SaveIndex(indexDoc);
        }
        finally
        {
            lockMutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Removes only the index node. Any item file with the same id stays in the root folder.
    /// </summary>
    public override void HandleCommandRemoveIndex([NotNull] Telegram commandTelegram)
    {
        if (IsReadOnly && !commandTelegram.Response.HasValue)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "AccessDenied",
            };
            FireResponseEvent(response);
            return;
        }

        // check if parameter is valid
        var elementIdParameter = commandTelegram[CommandParameter.ItemId];
        if (elementIdParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoIndexId",
            };
            FireResponseEvent(response);
            return;
        }

        lockMutex.WaitOne();
        try
        {
        var indexDoc = LoadIndex();

        if (indexDoc?.Root == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "NoEntriesInIndex",
            };
            FireResponseEvent(response);
            return;
        }

        // Find result
        var node = indexDoc.Root.Elements().FirstOrDefault(node => node.Attribute(XName.Get("ItemId"))?.Value == elementIdParameter);
        if (node == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorIndexIdNotFound",
            };
            FireResponseEvent(response);
            return;
        }

        // Detaches the node from the loaded document. Nothing changes on disk until SaveIndex
        // below.
        node.Remove();

        var response2 = new Telegram(TelegramResponse.Ok, commandTelegram.Label);

        var changeNumber = SaveWriteToChangeLog(commandTelegram);
        response2.TransactionNumber = changeNumber;

        FireResponseEvent(response2);

        SaveIndex(indexDoc);
        }
        finally
        {
            lockMutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Writes a complete item file from scratch. Its root attributes come from the data entries
    /// except Content, ChangeInfo and Authentification, and its text is the Content value. An
    /// existing file is overwritten, so metadata not repeated in the telegram is lost.
    /// </summary>
    public override void HandleCommandAddElement([NotNull] Telegram commandTelegram)
    {
        if (IsReadOnly && !commandTelegram.Response.HasValue)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "AccessDenied",
            };
            FireResponseEvent(response);
            return;
        }

        // check if parameter is valid
        var elementIdParameter = commandTelegram[CommandParameter.ItemId];
        if (elementIdParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoIndexId",
            };
            FireResponseEvent(response);
            return;
        }

        var element = commandTelegram[CommandParameter.Content];

        var xDoc = new XDocument();
        var xRoot = new XElement("root");
        xDoc.Add(xRoot);
        foreach (var el in commandTelegram.DataSetEntries())
        {
            if (el.Key == "Content" || el.Key == "ChangeInfo" || el.Key == "Authentification")
                continue;
            xRoot.SetAttributeValue(el.Key, el.Value);
        }

        if (element != null)
        {
            xRoot.SetValue(element);
        }

        // Null here means the id would resolve outside the root folder. That case is reported with
        // the same reason as a missing id.
        var filename = GetItemFileName(elementIdParameter);
        if (filename == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoIndexId",
            };
            FireResponseEvent(response);
            return;
        }

        // Checked before saving, because after the save the file always exists and a new file
        // could no longer be told apart.
        var itemExist = System.IO.File.Exists(filename);

        xDoc.Save(filename);

        if (!itemExist)
        {
            try
            {
                var info = new System.IO.FileInfo(filename);
                var isec = info.GetAccessControl();
                // A new item file takes the access rules of the repository folder.
                isec.SetAccessRuleProtection(false, false);
                info.SetAccessControl(isec);
            }
            catch
            { }
        }

        var response2 = new Telegram(TelegramResponse.Ok, commandTelegram.Label);

        var changeNumber = SaveWriteToChangeLog(commandTelegram);
        response2.TransactionNumber = changeNumber;

        FireResponseEvent(response2);
    }

    /// <summary>
    /// Returns the root attributes of an item file as one telegram. Exceptions from loading a
    /// malformed file are not caught here and reach the caller.
    /// </summary>
    public override void HandleCommandGetElementMetaData([NotNull] Telegram commandTelegram)
    {
        // check if parameter is valid
        var elementIdParameter = commandTelegram[CommandParameter.ItemId];
        if (elementIdParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoIndexId",
            };
            FireResponseEvent(response);
            return;
        }

        var filename = GetItemFileName(elementIdParameter);
        // A null name (an id outside the folder) and a missing file both give
        // ParameterErrorIndexIdNotFound.
        if (filename == null || !System.IO.File.Exists(filename))
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorIndexIdNotFound",
            };
            FireResponseEvent(response);
            return;
        }

        XDocument xDoc;
        using (var fileStream = SafeIO.File.ReadFile(filename))
        {
            xDoc = XDocument.Load(fileStream);
        }

        // When the document has no root, the method ends without sending any response.
        if (xDoc.Root != null)
        {
            var xelem = xDoc.Root;

            var response = new Telegram(TelegramResponse.Ok, commandTelegram.Label);
            foreach (var attribute in xelem.Attributes())
            {
                response[attribute.Name.LocalName] = attribute.Value;
            }

            FireResponseEvent(response);
            return;
        }
    }

    /// <summary>
    /// Returns the item id together with the root element's Value, which joins all text under the
    /// root.
    /// </summary>
    public override void HandleCommandGetElementContent([NotNull] Telegram commandTelegram)
    {
        // check if parameter is valid
        var elementIdParameter = commandTelegram[CommandParameter.ItemId];
        if (elementIdParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoIndexId",
            };
            FireResponseEvent(response);
            return;
        }

        var filename = GetItemFileName(elementIdParameter);
        if (filename == null || !System.IO.File.Exists(filename))
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorIndexIdNotFound",
            };
            FireResponseEvent(response);
            return;
        }

        XDocument xDoc;
        using (var fileStream = SafeIO.File.ReadFile(filename))
        {
            xDoc = XDocument.Load(fileStream);
        }

        if (xDoc.Root != null)
        {
            var xelem = xDoc.Root;

            var response = new Telegram(TelegramResponse.Ok, commandTelegram.Label)
            {
                [ResponseParameter.ItemId] = elementIdParameter,
                [ResponseParameter.Content] = xelem.Value
            };
            FireResponseEvent(response);
            return;
        }
    }

    /// <summary>
    /// Merges data entries into the root attributes of an existing item file. The text content
    /// stays as it was.
    /// </summary>
    public override void HandleCommandSetElementMetaData([NotNull] Telegram commandTelegram)
    {
        if (IsReadOnly && !commandTelegram.Response.HasValue)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "AccessDenied",
            };
            FireResponseEvent(response);
            return;
        }

        // check if parameter is valid
        var elementIdParameter = commandTelegram[CommandParameter.ItemId];
        if (elementIdParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoIndexId",
            };
            FireResponseEvent(response);
            return;
        }

        var filename = GetItemFileName(elementIdParameter);
        if (filename == null || !System.IO.File.Exists(filename))
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorIndexIdNotFound",
            };
            FireResponseEvent(response);
            return;
        }

        XDocument xDoc;
        using (var fileStream = SafeIO.File.ReadFile(filename))
        {
            xDoc = XDocument.Load(fileStream);
        }

        // As with the other element handlers, a document without a root sends no response.
        if (xDoc.Root != null)
        {
            var xelem = xDoc.Root;


            // Copy data into element
            foreach (var element in commandTelegram.DataSetEntries())
            {
                if (element.Key == "Authentification" || element.Key == "ChangeInfo")
                    continue;

                xelem.SetAttributeValue(element.Key, element.Value);
            }

            // The file was confirmed to exist above, so this flag is normally true and the
            // access-rule block below runs only if the file disappeared in between.
            var itemExist = System.IO.File.Exists(filename);

            xDoc.Save(filename);

            if (!itemExist)
            {
                try
                {
                    var info = new System.IO.FileInfo(filename);
                    var isec = info.GetAccessControl();
                    isec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                    isec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                    info.SetAccessControl(isec);
                }
                catch
                { }
            }

            var response = new Telegram(TelegramResponse.Ok, commandTelegram.Label);

            var changeNumber = SaveWriteToChangeLog(commandTelegram);
            response.TransactionNumber = changeNumber;

            FireResponseEvent(response);
            return;
        }
    }

    /// <summary>
    /// Replaces the text of an existing item file while keeping its attributes. A missing Content
    /// is rejected before any file access.
    /// </summary>
    public override void HandleCommandSetElementContent([NotNull] Telegram commandTelegram)
    {
        if (IsReadOnly && !commandTelegram.Response.HasValue)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "AccessDenied",
            };
            FireResponseEvent(response);
            return;
        }

        // check if parameter is valid
        var elementIdParameter = commandTelegram[CommandParameter.ItemId];
        if (elementIdParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoIndexId",
            };
            FireResponseEvent(response);
            return;
        }

        var content = commandTelegram[CommandParameter.Content];
        if (content == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoContent",
            };
            FireResponseEvent(response);
            return;
        }

        var filename = GetItemFileName(elementIdParameter);
        if (filename == null || !System.IO.File.Exists(filename))
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorIndexIdNotFound",
            };
            FireResponseEvent(response);
            return;
        }

        XDocument xDoc;
        using (var fileStream = SafeIO.File.ReadFile(filename))
        {
            xDoc = XDocument.Load(fileStream);
        }

        if (xDoc.Root != null)
        {
            var xelem = xDoc.Root;

            // XElement.SetValue replaces all child nodes of the root with the single text value.
            xelem.SetValue(content);

            bool itemExist = System.IO.File.Exists(filename);
            xDoc.Save(filename);

            if (!itemExist)
            {
                try
                {
                    var info = new System.IO.FileInfo(filename);
                    var isec = info.GetAccessControl();
                    isec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                    isec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                    info.SetAccessControl(isec);
                }
                catch
                { }
            }

            var response = new Telegram(TelegramResponse.Ok, commandTelegram.Label);

            var changeNumber = SaveWriteToChangeLog(commandTelegram);
            response.TransactionNumber = changeNumber;

            FireResponseEvent(response);
            return;
        }
    }

    /// <summary>
    /// Deletes the item file and records the change. The index node is left in place, so
    /// HandleCommandRemoveIndex is a separate step.
    /// </summary>
    public override void HandleCommandRemoveElement([NotNull] Telegram commandTelegram)
    {
        if (IsReadOnly && !commandTelegram.Response.HasValue)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "AccessDenied",
            };
            FireResponseEvent(response);
            return;
        }

        // check if parameter is valid
        var elementIdParameter = commandTelegram[CommandParameter.ItemId];
        if (elementIdParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoIndexId",
            };
            FireResponseEvent(response);
            return;
        }

        var filename = GetItemFileName(elementIdParameter);
        if (filename == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorIndexIdNotFound",
            };
            FireResponseEvent(response);
            return;
        }

        // An Ok follows once Delete returns. The code does not check beforehand whether the file
        // existed.
        SafeIO.File.Delete(filename);

        var response2 = new Telegram(TelegramResponse.Ok, commandTelegram.Label);

        var changeNumber = SaveWriteToChangeLog(commandTelegram);
        response2.TransactionNumber = changeNumber;

        FireResponseEvent(response2);
    }

    /// <summary>
    /// Reports the current counter, which lets a caller tell whether anything changed since its
    /// last look, together with a fixed package version string.
    /// </summary>
    public override void HandleCommandGetRepositoryStatus([NotNull] Telegram commandTelegram)
    {
        var response = new Telegram(TelegramResponse.Ok, commandTelegram.Label)
        {
            [ResponseParameter.StatusChangeNumber] = changeCounter.ToString(),
            [ResponseParameter.StatusPackageVersion] = "2.11.3700.0"
        };
        FireResponseEvent(response);
    }


    /// <summary>
    /// Returns a recorded change by number. It only succeeds when history is enabled and the entry
    /// has not been pruned yet.
    /// </summary>
    public override void HandleCommandGetChange([NotNull] Telegram commandTelegram)
    {
        var changeNumberParameter = commandTelegram[CommandParameter.ChangeNumber];
        if (changeNumberParameter == null)
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoChangeNumber",
            };
            FireResponseEvent(response);
            return;
        }

        // A value that is not an unsigned number gives the same reason as a missing one.
        if (!ulong.TryParse(changeNumberParameter, out var changeNumber))
        {
            var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorNoChangeNumber",
            };
            FireResponseEvent(response);
            return;
        }

        var result = GetChangeLogEntry(changeNumber);
        if (result == null)
        {
            result = new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = "ParameterErrorChangeNumberNotFound",
            };
            FireResponseEvent(result);
            return;
        }

        // The stored telegram carries the label of the command that was recorded, so it is
        // relabelled to match this request.
        result.Label = commandTelegram.Label;
        FireResponseEvent(result);

    }

    /// <summary>
    /// Lists every item file by id. Only files in the root folder whose name without extension is a
    /// GUID count, so index.xml and outgoing.xml are skipped.
    /// </summary>
    public override void HandleCommandGetUpdate([NotNull] Telegram commandTelegram)
    {
        List<Guid> updateable = new List<Guid>();
        {
            var elements = Directory.GetFiles(rootDirectory, "*.xml");
            foreach (var element in elements)
            {
                if (Guid.TryParse(Path.GetFileNameWithoutExtension(element), out var guid))
                {
                    updateable.Add(guid);
                }
            }
            if (updateable.Count == 0)
            {
                var response = new Telegram(TelegramResponse.Error, commandTelegram.Label)
                {
                    [ErrorParameter.Reason] = "NoEntriesInIndex",
                };
                FireResponseEvent(response);
                return;
            }

            // Every telegram carries the same current change counter. The order follows
            // Directory.GetFiles, which is not guaranteed to be sorted.
            for (var i = 0; i < updateable.Count; i++)
            {
                var element = updateable[i];
                var results = new Telegram(TelegramResponse.Ok, commandTelegram.Label)
                {
                    [ResponseParameter.StatusChangeNumber] = changeCounter.ToString(),
                    [ResponseParameter.ItemId] = element.ToString()
                };
                if (i != updateable.Count-1)
                    results.IsLast = false;

                FireResponseEvent(results);
            }

            return;
        }
    }
    #endregion

    #region protected
    /// <summary>
    /// Releases the mutex handle once. The isDisposed flag makes later calls do nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!isDisposed)
        {
            if (disposing)
            {
                lockMutex.Dispose();
            }

            isDisposed = true;
        }
    }
    #endregion

    #region Change Log
    /// <summary>
    /// Numbers one write and returns the number. The counter file is rewritten first. When history
    /// is on, changelog.xml is loaded, stale actions are pruned, and an action with num, time and
    /// the telegram's XML is appended.
    /// </summary>
    private ulong SaveWriteToChangeLog(Telegram commandTelegram)
    {
        lock (changeFile)
        {
            // Incremented before anything else, so even when the history step returns 0 below, the
            // number has already been used and written.
            changeCounter++;
            System.IO.File.WriteAllText(changeFile, changeCounter.ToString());

            if (daysOfChangeLog != null)
            {
                DateTime date = DateTime.Now;
                var changeFileIndex = changeFile + ".xml";
                XDocument doc;
                if (System.IO.File.Exists(changeFileIndex))
                {
                    using var reader = SafeIO.File.ReadFile(changeFileIndex);
                    doc = XDocument.Load(reader);
                }
                else
                {
                    doc = new XDocument();
                    doc.Add(new XElement("root"));
                }

                // A history file without a root yields 0 as the transaction number, although the
                // counter was already advanced.
                if (doc.Root == null)
                    return 0;

                // With 7 days the cutoff is now minus 7 days: an action 8 days old is removed and
                // one 6 days old stays. With 0 the cutoff is now, so only the new action remains.
                DateTime cutOffDate = date - new TimeSpan(daysOfChangeLog.Value, 0, 0, 0);

                var elements = new List<XElement>();

                foreach (var action in doc.Root.Elements())
                {
                    var time = action.Attribute("time");
                    if (time == null)
                    {
                        // Actions without a time stamp are always pruned.
                        elements.Add(action);
                    }
                    else
                    {
                        if (DateTime.Parse(time.Value, usCulture) < cutOffDate)
                        {
                            elements.Add(action);
                        }
                    }
                }

                // Removal happens after the scan, because removing elements from Elements() while
                // enumerating it would upset the iteration.
                elements.ForEach(e => e.Remove());

                var xAction = new XElement("action");
                xAction.SetAttributeValue("num", changeCounter);
                xAction.SetAttributeValue("time", date.ToString("G", usCulture));
                // Fills in user@machine when no ChangeInfo was given. This changes the caller's
                // telegram as well as the recorded copy.
                if (commandTelegram[CommandParameter.ChangeInfo] == null)
                {
                    commandTelegram[CommandParameter.ChangeInfo] = Environment.UserName + "@" + Environment.MachineName;
                }

                xAction.Add(commandTelegram.GetXml());

                doc.Root.Add(xAction);
                doc.Save(changeFileIndex);

                return changeCounter;
            }
        }

        return changeCounter;
    }

    /// <summary>
    /// Scans changelog.xml in order and returns the first action whose num matches, rebuilt from
    /// its first child element, which is where SaveWriteToChangeLog stored the telegram. A
    /// non-numeric num throws. A disabled history or a missing file gives null.
    /// </summary>
    [Pure]
    private Telegram GetChangeLogEntry(ulong number)
    {
        if (daysOfChangeLog != null)
        {
            // Takes the same lock as SaveWriteToChangeLog, so a read never sees a half-written
            // history from this process.
            lock (changeFile)
            {
                var changeFileIndex = changeFile + ".xml";
                if (!System.IO.File.Exists(changeFileIndex))
                {
                    return null;
                }

                XDocument dochl;
                using (var fileStream = SafeIO.File.ReadFile(changeFileIndex))
                {
                    dochl = XDocument.Load(fileStream);
                }

                if (dochl.Root != null)
                {
                    var xe = dochl.Root.Elements();
                    foreach (var action in xe)
                    {
                        var newAttr = action.Attribute("num");
                        if (newAttr != null && ulong.Parse(newAttr.Value) == number)
                        {
                            return Telegram.LoadTelegram(action.FirstElement());
                        }
                    }
                }
            }
        }

        return null;
    }
    #endregion

    #region Private

    /// <summary>
    /// Loads index.xml under the mutex. If loading or the probe fails and index.xml.bak holds
    /// different text, the backup is copied over the index and the load is tried again. Otherwise
    /// the failure is only traced. The result is then null if Load threw, or the loaded document if
    /// only the probe failed, so callers test Root.
    /// </summary>
    [CanBeNull]
    private XDocument LoadIndex()
    {
        XDocument result = null;

        lockMutex.WaitOne();
        try
        {
            while (true)
            {
                try
                {
                    using var reader = SafeIO.File.ReadFile(indexFile);
                    result = XDocument.Load(reader);
                    // The value is unused. The line is a probe: its exception, like one from Load,
                    // sends control to the recovery in the catch.
                    var root = result.Root.FirstElement();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("EXCEPTION: " + ex);
                    if (System.IO.File.Exists(indexFile + ".bak"))
                    {
                        // The copy is made only when the texts differ. Restoring an identical
                        // backup would repeat the same failure endlessly.
                        if (System.IO.File.ReadAllText(indexFile) != System.IO.File.ReadAllText(indexFile + ".bak"))
                        {
                            System.IO.File.Copy(indexFile + ".bak", indexFile, true);
                            continue;
                        }
                    }
                }

                break;
            }
        }
        finally
        {
            lockMutex.ReleaseMutex();
        }

        return result;
    }

    /// <summary>
    /// Keeps the previous index as index.xml.bak before overwriting, so LoadIndex can fall back to
    /// it. Exceptions are only traced, so callers cannot tell that a save failed.
    /// </summary>
    private void SaveIndex(XDocument xDoc)
    {
        lockMutex.WaitOne();
        try
        {
            if (System.IO.File.Exists(indexFile))
                System.IO.File.Copy(indexFile, indexFile + ".bak", true);
            xDoc.Save(indexFile);
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.WriteLine("EXCEPTION: " + ex);
        }
        lockMutex.ReleaseMutex();
    }

    /// <summary>
    /// Builds root + id + ".xml" and returns null when the resolved path leaves the root. For a
    /// root of "C:\rep\", the id "..\rep2\x" resolves to "C:\rep2\x.xml", which does not start with
    /// "C:\rep\", so the result is null. The trailing backslash on the root keeps a sibling folder
    /// like "rep2" from passing the prefix test.
    /// </summary>
    [CanBeNull]
    private string GetItemFileName(string itemId)
    {
        var filename = rootDirectory + itemId + ".xml";
        var basePath = Path.GetFullPath(rootDirectory);
        var fullPath = Path.GetFullPath(filename);
        if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            return null;

        return filename;
    }
    #endregion Private


    #region Index recovery

    /// <summary>
    /// Re-indexes orphaned item files. Every GUID-named file in the root without a matching
    /// non-directory, non-link index node is decoded as base64 and tried, in order, as module data,
    /// color arrangement, module arrangement, pattern element and machine data. Each load that
    /// succeeds adds a node under a "Lost &amp; Found" directory node, which is created on first
    /// need.
    /// </summary>
    public void BuildLostAndFound()
    {
        var indexDoc = LoadIndex();

        if (indexDoc?.Root == null)
        {
            indexDoc = new XDocument();
            indexDoc.Add(new XElement("root"));
        }

        if (indexDoc.Root == null)
        {
            return;
        }
        // Checks whether a Directory node with the Lost & Found id already exists. A directory
        // node without ItemId maps to Guid.Empty, and one with a malformed ItemId makes Guid.Parse
        // throw.
        bool exist = indexDoc.Root.Elements("node").Where(node => node.Attribute(XName.Get("RepositoryType"))?.Value == "Directory")
                  .Select(n => Guid.Parse((n.Attribute(XName.Get("ItemId"))?.Value ?? Guid.Empty.ToString()))).ToHashSet()
                  .Contains(ConstantId.LostAndFoundId);

        // 1. collect all top node guids from index
        bool modified = false;
        Dictionary<Guid, XElement> allNodeMap = new Dictionary<Guid, XElement>();
        foreach (var node in indexDoc.Root.Elements("node"))
        {
            // Directory and Link nodes are left out of the map, so a file named after one of their
            // ids would be treated as orphaned.
            if (node.Attribute(XName.Get("RepositoryType"))?.Value == "Directory")
            {
                continue;
            }

            if (node.Attribute(XName.Get("RepositoryType"))?.Value == "Link")
            {
                continue;
            }
            var itemId = node.Attribute(XName.Get("ItemId"))?.Value;
            {
                if (itemId != null)
                {
                    // Guid.Parse throws on a malformed ItemId. TryAdd keeps the first node when
                    // ids repeat.
                    Guid iguid = Guid.Parse(itemId);
                    allNodeMap.TryAdd(iguid, node);
                }
            }
        }

        // 2. check all guids found in filesystem if are part of the index 
        var ifile = Directory.GetFiles(rootDirectory, "*.xml");
        foreach (var file in ifile)
        { // check if filename is an guid
            if (Guid.TryParse(Path.GetFileNameWithoutExtension(file), out var fileTag))
            {
                if (!allNodeMap.ContainsKey(fileTag))
                {
                    // 3. create the lostAndFound node if needed
                    if (!exist)
                    {
                        // Added to the document at most once. It only reaches disk if some file is
                        // recovered, because the save depends on modified.
                        var lostAndFoundNode = new XElement("node");
                        lostAndFoundNode.SetAttributeValue("IsReadOnly", false);
                        lostAndFoundNode.SetAttributeValue("ParentId", ConstantId.RootId);
                        lostAndFoundNode.SetAttributeValue("RepositoryType", RepositoryItemType.Directory);
                        lostAndFoundNode.SetAttributeValue("ItemId", ConstantId.LostAndFoundId);
                        lostAndFoundNode.SetAttributeValue("Name", "Lost & Found");
                        indexDoc.Root.Add(lostAndFoundNode);

                        exist = true;
                    }


                    // 3. check file type and restore index 
                    var content = XElement.Load(file).Value;
                    var rawData = Convert.FromBase64String(content);

                    try
                    {
                        // Each attempt opens a fresh MemoryStream over the same bytes, so a failed
                        // earlier attempt cannot leave the stream half-read for the next.
                        var ms = new System.IO.MemoryStream(rawData);
                        IModuleData moduleData = DependencyInjectionFactory.GetInstance<IModuleData>();

                        if (moduleData.LoadFromFileStream(ms))
                        {
                            var knitElement = new XElement("node");
                            // The node takes the id reported by the decoded data, which need not
                            // equal the file name that was found to be missing.
                            knitElement.SetAttributeValue("ItemId", moduleData.Id);
                            knitElement.SetAttributeValue("RepositoryType", RepositoryItemType.KnittingElement);
                            knitElement.SetAttributeValue("ParentId", ConstantId.LostAndFoundId);
                            indexDoc.Root.Add(knitElement);
                            moduleData.Cleanup();
                            modified = true;
                            continue;
                        }

                        moduleData.Cleanup();
                    }
                    catch
                    {
                        // A load that throws clears this shared flag before the next type is
                        // tried.
                        IoStatus.IsLoadingOrCloningActive = false;
                    }

                    try
                    {
                        var ms = new System.IO.MemoryStream(rawData);
                        IColorArrangementData colorData = DependencyInjectionFactory.GetInstance<IColorArrangementData>();

                        if (colorData.LoadFromFileStream(ms))
                        {
                            var colorElement = new XElement("node");
                            colorElement.SetAttributeValue("ItemId", colorData.Id);
                            colorElement.SetAttributeValue("RepositoryType", RepositoryItemType.ColorArrangement);
                            colorElement.SetAttributeValue("ParentId", ConstantId.LostAndFoundId);
                            indexDoc.Root.Add(colorElement);
                            colorData.Cleanup();
                            modified = true;
                            continue;
                        }

                        colorData.Cleanup();
                    }
                    catch
                    {
                        IoStatus.IsLoadingOrCloningActive = false;
                    }

                    try
                    {
                        var ms = new System.IO.MemoryStream(rawData);
                        IModuleArrangementData chainingSequenceData = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();

                        if (chainingSequenceData.LoadFromFileStream(ms))
                        {
                            var chainingSequenceElement = new XElement("node");
                            chainingSequenceElement.SetAttributeValue("ItemId", chainingSequenceData.Id);
                            chainingSequenceElement.SetAttributeValue("RepositoryType", RepositoryItemType.ModuleArrangement);
                            chainingSequenceElement.SetAttributeValue("ParentId", ConstantId.LostAndFoundId);
                            indexDoc.Root.Add(chainingSequenceElement);
                            chainingSequenceData.Cleanup();
                            modified = true;
                            continue;
                        }

                        chainingSequenceData.Cleanup();
                    }
                    catch
                    {
                        IoStatus.IsLoadingOrCloningActive = false;
                    }

                    {
                        try
                        {
                            var ms = new System.IO.MemoryStream(rawData);
                            IPatternElementData chainingToPatternData = DependencyInjectionFactory.GetInstance<IPatternElementData>();

                            if (chainingToPatternData.LoadFromFileStream(ms))
                            {
                                var chainingToPatternElement = new XElement("node");
                                chainingToPatternElement.SetAttributeValue("ItemId", chainingToPatternData.Id);
                                chainingToPatternElement.SetAttributeValue("RepositoryType", RepositoryItemType.PatternElement);
                                chainingToPatternElement.SetAttributeValue("ParentId", ConstantId.LostAndFoundId);
                                indexDoc.Root.Add(chainingToPatternElement);
                                chainingToPatternData.Cleanup();
                                // Unlike the first three attempts, success here does not continue
                                // to the next file, so the machine attempt below still runs on the
                                // same bytes.
                                modified = true;
                            }

                            chainingToPatternData.Cleanup();
                        }
                        catch
                        {
                            IoStatus.IsLoadingOrCloningActive = false;
                        }
                    }

                    {
                        try
                        {
                            var ms = new System.IO.MemoryStream(rawData);
                            IMachineData mdata = DependencyInjectionFactory.GetInstance<IMachineData>();

                            if (mdata.LoadFromFileStream(ms))
                            {
                                var machineElement = new XElement("node");
                                machineElement.SetAttributeValue("ItemId", mdata.Id);
                                machineElement.SetAttributeValue("RepositoryType", RepositoryItemType.Machine);
                                machineElement.SetAttributeValue("ParentId", ConstantId.LostAndFoundId);
                                indexDoc.Root.Add(machineElement);
                                modified = true;
                            }
                        }
                        catch
                        {
                            IoStatus.IsLoadingOrCloningActive = false;
                        }
                    }

                }
            }
        }

        // Writes only when at least one node was added, leaving the index file untouched when
        // nothing could be recovered.
        if (modified)
        {
            SaveIndex(indexDoc);
        }
    }

    /// <summary>
    /// Appends one node per telegram using the same key filtering as HandleCommandAddIndex. It
    /// records no change, fires no responses, and does not hold the mutex between the load and the
    /// save. The index is saved even when the array is empty, which also writes a fresh document if
    /// the old one could not be read.
    /// </summary>
    public void ExecuteAddIndexInShadow(Telegram[] queryResults)
    {
        var indexDoc = LoadIndex();

        if (indexDoc?.Root == null)
        {
            indexDoc = new XDocument();
            indexDoc.Add(new XElement("root"));
        }

        if (indexDoc.Root != null)
        {
            foreach (var item in queryResults)
            {
                XElement xelem = new XElement("node");
                {
                    foreach (var element in item.DataSetEntries())
                    {
                        if (element.Key == "Authentification" || element.Key == "ChangeInfo")
                            continue;

                        xelem.SetAttributeValue(element.Key, element.Value);
                    }
                }

            indexDoc.Root.Add(xelem);

            }
         }

        SaveIndex(indexDoc);
    }
    #endregion
}
