/*
 * Represents one pattern element entry in a repository and routes every read and write of it
 * through telegrams that Provider.ExecuteSingle runs against a repository kind. Metadata such as
 * size, description, history, flags and thumbnails is fetched lazily on the first property read,
 * parsed by InitInternal, and written back into telegrams by WriteMetaData. Full pattern content
 * travels as serialized text: GetPatternElementData deserialises it and ImportMetaData copies the
 * entry's metadata onto the result, while SetPatternElementInRepository takes a PhxClone of the
 * pattern, derives metadata with ExtractMetaData and sends both. For the Share kind, rename, move,
 * store and remove first check the share state and touch the share file, then send telegrams and
 * ask the provider to update share synchronisation. Most calls block on the provider task through
 * Wait or Result.
 */
namespace Phx.Components.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Data.PatternData.UsedFlags;
    using Phx.Components.Data.Repository;
    using Phx.Components.Infrastructure;
    using static Phx.Components.Infrastructure.ApplicationSettings;
    using Phx.Components.Technic;

    /// <summary>
    /// Implementierung der Pattern Element Items im Repository
    /// </summary>
    [DebuggerDisplay("RepositoryPatternElement: {Name}, {ItemId}")]
    [SuppressMessage("Usage", "VSTHRD002:Avoid problematic synchronous waits", Justification = "Wegen des Refactorings ohne Absicht einfügen")]
    [SuppressMessage("Usage", "VSTHRD103:Call async methods when in an async method", Justification = "Code Refactorings - ohne Absicht einfügen")]
    internal class RepositoryPatternElement : RepositoryItemBase, IRepositoryPatternElement
    {
        /// <summary>
        /// Flag, ob die Metadaten für die Eintrag bereits initialisiert wurden.
        /// </summary>
        private bool isInitializedMetaData;
             
        /// <summary>
        /// Breite des PatternElements aus den Meta Daten
        /// </summary>
        private int? width;
        
        /// <summary>
        /// Höhe des PatternElements aus den Meta Daten.
        /// </summary>
        private int? height;

        /// <summary>
        /// Beschreibung aus den Meta Daten
        /// </summary>
        private string description;

        /// <summary>
        /// Datum der letzten Änderung am Pattern Element.
        /// </summary>
        private DateTime? dateLastModify;

        /// <summary>
        /// Datum an dem das Pattern Element erstellt wurde.
        /// </summary>
        private DateTime? dateCreated;

        /// <summary>
        /// Author des Pattern Elements
        /// </summary>
        private string author;

        /// <summary>
        /// Bearbeiter des Pattern Elements.
        /// </summary>
        private string processor;

        /// <summary>
        /// Application Version in dem das Pattern Element erstellt wurde.
        /// </summary>
        private string appVersion;

        /// <summary>
        /// Dateischema des Strickmusters
        /// </summary>
        private string fileSchema;

        /// <summary>
        /// Flag, ob die Schemaversion noch unterstützt wird
        /// </summary>
        private int validOfVersion;

        /// <summary>
        /// Art des Fabrics für Strickmuster.
        /// </summary>
        private FabricType? fabricType;

        /// <summary>
        /// Farbe des Patternelements
        /// </summary>
        private DataColor color = DataColor.Empty;

        /// <summary>
        /// Flag, ob es sich um ein Repetitionselement handelt.
        /// </summary>
        private bool isRepetitionElement;

        /// <summary>
        /// Flag, ob es sich um ein MultiGauge Element handelt.
        /// </summary>
        private bool isMultiGauge;

        /// <summary>
        /// Flag, ob es sich um ein Warp Element handelt.
        /// </summary>
        private bool isWarp;

        /// <summary>
        /// Flag, ob es sich um ein Argyle Element handelt.
        /// </summary>
        private bool isArgyle;

        /// <summary>
        /// Flag, ob es sich um ein Rasterform Element handelt.
        /// </summary>
        private bool isRasterform;

        /// <summary>
        /// Thumbnail des PatternElements als ByteArray
        /// </summary>
        private byte[] thumbnailStream;

        /// <summary>
        /// Thumbnail des PatternElements als ImageSource-Objekt
        /// </summary>
        private ImageSource thumbnail;

        /// <summary>
        /// Thumbnail eines Stoffstrickmusterelements als Array
        /// </summary>
        private byte[] fabricThumbnailStream;

        /// <summary>
        /// Thumbnail des Fabric-Strickmusters als ImageSource-Objekt
        /// </summary>
        private ImageSource fabricThumbnail;

        /// <summary>
        /// Variant des Pattern Elements
        /// </summary>
        private long variant = -1;

        #region ** Constructors and Destructors **

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryPatternElement"/> class.
        /// </summary>
        /// <param name="telegram">Read-only kopie des <see cref="RepositoryPatternElement"/> initialisiert mit Dateneuinträgen</param>
        /// <param name="provider">Verweis auf den <see cref="RepositoryProvider"/></param>
        /// <param name="kind">Art des Repositories aus welchem das Pattern Element gelesen wird.</param>
        /// <see cref="Telegram"/>
        /// <see cref="RepositoryPatternElement"/>
        internal RepositoryPatternElement(Telegram telegram, RepositoryProvider provider, RepositoryKind kind)
                :base(RepositoryItemType.PatternElement, kind)
        {
            // The telegram fills the fields at construction, but isInitializedMetaData stays
            // false, so the first lazy getter such as Name or Width still sends a
            // GetElementMetaData telegram and parses its answer over these values.
            Provider = provider;
            this.InitInternal(telegram);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryPatternElement"/> class.
        /// </summary>
        /// <param name="patternElementId">System eindeutige Identifiedr für das <see cref="RepositoryPatternElement"/></param>
        /// <param name="provider">Verweis auf den <see cref="RepositoryProvider"/></param>
        /// <param name="kind">Art des Repositories aus welchem das Pattern Element gelesen wird.</param>
        /// <see cref="Telegram"/>
        /// <see cref="RepositoryPatternElement"/>
        internal RepositoryPatternElement(Guid patternElementId, RepositoryProvider provider ,RepositoryKind kind): base(RepositoryItemType.PatternElement, kind)
        {
            // Only the id is known here; the name, metadata and parent come later, either from the
            // lazy metadata load or from an object initializer, as the move helpers do with
            // ParentId and SortDescription.
            Provider = provider;
            itemId = patternElementId;
        }

        #endregion // Constructors and Destructors

        #region ** IRepositoryPatternElement Members **

        /// <summary>
        /// Setzt oder liefert den Namen für EIntrag im Repository
        /// </summary>
        /// <param name="value">Neuer Name für Eintrag im Repository</param>
        /// <returns>
        /// Liefert das Ergebnis als <see cref="RepositoryProviderResult"/>
        /// </returns>
        /// <see cref="RepositoryProviderResult"/>
        public override RepositoryProviderResult SetName(string value)
        {
            // The share branch below is chosen by WritableRepositoryKind, while the rename
            // telegram itself is sent to RepositoryKind.
            var isShareRepository = WritableRepositoryKind == RepositoryKind.Share;

            // Firmware and read-only entries are refused before any validation, file access or
            // telegram, so nothing changes for them.
            if (IsFirmware || IsReadOnly)
            {
                return RepositoryProviderResult.AccessDenied;
            }

            // Null and empty names are rejected here; a name made only of spaces passes this
            // check.
            if (string.IsNullOrEmpty(value))
            {
                return RepositoryProviderResult.InvalidName;
            }

            // Prüfen auf Duplikat -> muss es sein, da sie in einem Verzeichnis mmer eindeutige Namen haben müssen
            if (Directory.Items.Any(item => item.ItemId != itemId && item.Name == value))
            {
                // Reached when another entry of the same Directory already has exactly this name;
                // the comparison is case-sensitive and skips the entry with this itemId, so
                // renaming an entry to its own current name is not a duplicate.
                return RepositoryProviderResult.DuplicateName;
            }

            // Renaming to the name already held skips to the final Ok without any telegram, file
            // access or broadcast. Example: name "A" and value "A" return Ok at once.
            if (name != value)
            {
                IPatternElementData patternElementData = null;
                Telegram telegram;

                // Kommt es im Modus der Anzeige des Strickmusters, darf es zu keinem Schreibfehler kommen.
                if (isShareRepository && !Provider.IsSynchonizeInProgress)
                {
                    // In a share repository outside a running synchronisation, the share file must
                    // be loadable before the repository is touched; every failed precondition
                    // returns Offline_OutOfSync or Error while nothing has been changed yet.
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // The check is called before IsShareSynchonizeRequired is read; the version it
                    // reports through the out parameter is not used in this method.
                    Provider.DoCheckShareSynchonizeRequired(out var currentShareRootDirectoryVersion);
                    if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // The full path is the share root with the stored shareFilePath appended by
                    // plain string concatenation; no separator is inserted between the two parts.
                    var shareFullFilePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    if (!File.Exists(shareFullFilePath))
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // The share file is loaded into a fresh pattern instance and renamed in memory
                    // only; it is written back further down through SetPatternElementData, after
                    // the repository has confirmed the rename.
                    patternElementData = DependencyInjectionFactory.GetInstance<IPatternElementData>();
                    if (!patternElementData.LoadFile(shareFullFilePath))
                    {
                        return RepositoryProviderResult.Error;
                    }

                    patternElementData.MetaData.Name = value;
                }
                
                // In derm Direktory speichern
                telegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = itemId.ToString(),
                    [RepositoryItemProperties.Name] = value
                };
                // The SetElementMetaData telegram carries only ItemId and Name, and Wait blocks
                // the calling thread until the provider answers.
                var resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
                resultTelegram.Wait();
                var executedTelegram = resultTelegram.Result;
                // A missing response counts as failure. On Ok the cached name takes the new value
                // and the same telegram is broadcast, so other views of the repository receive the
                // rename.
                if (executedTelegram.Response.HasValue && (executedTelegram.Response.Value == TelegramResponse.Ok))
                {
                    name = value;
                    RepositoryItemBase.SendBroadcast(telegram, RepositoryItemType);
                    if (isShareRepository)
                    {
                        // UpdateSynchonizeShareRepository is called here after the rename and
                        // again after the pattern data is stored, so each of the two writes is
                        // followed by it.
                        Provider.UpdateSynchonizeShareRepository();
                    }

                    // Den Namen auch im Strickmusterelement wird aktualisiert.
                    if (patternElementData == null)
                    {
                        // Outside the share branch the pattern is fetched from the repository;
                        // GetPatternElementData also runs InitInternal and ImportMetaData, which
                        // carry the already renamed name from the repository into the loaded
                        // pattern.
                        GetPatternElementData(out patternElementData);
                    }

                    if (patternElementData != null)
                    {
                        // SetPatternElementData stores the renamed pattern; its result is not
                        // checked, so Ok is returned below whatever that store returns.
                        SetPatternElementData(patternElementData);
                    }

                    if (isShareRepository)
                    {
                        Provider.UpdateSynchonizeShareRepository();
                    }

                    return RepositoryProviderResult.Ok;
                }

                // Error means the repository did not confirm the rename; the share file was only
                // read so far, and the cached name is unchanged.
                return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Liefert den Namen des Pattern Element
        /// </summary>
        public override string Name
        {
            get
            {
                // The first read triggers a blocking metadata load. LoadMetaData sets
                // isInitializedMetaData before asking the provider, so a failed load is not
                // retried and name keeps whatever the constructor or earlier calls left in it.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return name;
            }
        }

        /// <summary>
        /// Diese Methode verschiebt das PatternElement in ein anders Verzeichnis des gleichen Repositories. 
        /// Reicht das Verzeichnis aus einer anderer Repository-Ebene -> so kommt es zu verschiede Fehlermeldungen.
        /// An den andere Retsrcições of the Repository wird ein Broadcast meldung sender, damit dieses sich aktualisieren.
        /// </summary>
        /// <param name="newParentId">Ziel Id des Verzeichnisses in welcher das PatternElement verschoben werden soll.</param>
        /// <remarks>An andere  aktiven Repository-Oberflächennwire eine entsprechende Grid Nachricht versendet.</remarks>
        /// <see cref="RepositoryProviderResult"/>
        public override RepositoryProviderResult Move(Guid newParentId)
        {
            // Determine ziel Verzeichnis
            if ((Provider.GetItem(newParentId) is not RepositoryDirectory newTargetDirectory))
            {
                // An id that is unknown to the provider or does not belong to a directory returns
                // DirectoryNotFound before anything changes.
                return RepositoryProviderResult.DirectoryNotFound;
            }
                
            // Für Move von Repository-Type Stop/Ar/Internale in eine andere Ar Datas wichtig
            RepositoryDirectory currentDirectory = GetParent();
            // The current directory's RepositoryKind, together with the target's, selects one of
            // the four move paths below.
            if (currentDirectory == null)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }

            // Innerhalb von Share Repository
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share &&
                currentDirectory.RepositoryKind == RepositoryKind.Share)
            {
                // Both ends are Share: the share file is moved to the target directory's share
                // path and the index is updated.
                return MoveFromShareToShare();
            }

            // Von Custom-Repository nach Share-Repository
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share
                && currentDirectory.RepositoryKind != RepositoryKind.Share)
            {
                // Target is Share and the source is any other kind: the pattern is written as a
                // share file, removed from its source repository and added anew in the share
                // repository.
                return MoveFromCustomToShare();
            }

            // Vom Share-Repository in ein Customer-Repository verschieben
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Customer ||
                newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix)
            {
                // Target is Customer or Dalranix and the source is Share: the share file is
                // deleted and the pattern added anew in Customer. Example: Share to Customer goes
                // here, while Customer to Customer falls through to the plain index move below.
                if (currentDirectory.RepositoryKind == RepositoryKind.Share)
                {
                    return MoveFromShareToCustom();
                }
            }
                
            // Verschieben in normales ar-Datenstruktur des Repostory innerhalb ar data
            if (Provider.GetItem(newParentId) is RepositoryDirectory newParent)
            {
                // Set Index in Container
                var isMoved = ((RepositoryDirectory)Directory).UnmountItem(this);
                // Unmounting from the old directory and mounting into the new one adjust the
                // in-memory tree; the mount is attempted only if the unmount returned true.
                if (isMoved)
                {
                    isMoved = newParent.MountItem(this);
                }

                ParentId = newParentId;

                if (isMoved)
                {
                    // ChangeIndex stores the new parent in the repository of this entry's
                    // RepositoryKind; only an Ok answer leads to the broadcast and to Ok.
                    var telegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = itemId.ToString(),
                        [RepositoryItemProperties.ParentId] = parentId.ToString()
                    };
                    var resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
                    resultTelegram.Wait();
                    if (resultTelegram.Result.Response == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram, RepositoryItemType);
                        return RepositoryProviderResult.Ok;
                    }
                }
            }

            // Error covers a failed unmount or mount as well as any answer to ChangeIndex other
            // than Ok.
            return RepositoryProviderResult.Error;


            /********************/
            /*** Hilfsroutinen **/
            /*******************/
            #region ** LocalMethods **

            // a. Verschieben innerhalb von Share-Repository
            RepositoryProviderResult MoveFromShareToShare()
            {
                // The local helpers capture newParentId, newTargetDirectory and currentDirectory
                // from Move. Each repeats the access check and the same-parent check, so moving to
                // the current parent returns Ok with no work.
                if (IsFirmware || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }

                if (newParentId == ParentId)
                {
                    return RepositoryProviderResult.Ok;
                }

                // shareTargetFilePath keeps string.Empty when a synchronisation is in progress,
                // because the file step is skipped; then only the index changes and
                // SetShareFilePath below receives that value.
                var shareTargetFilePath = string.Empty;
                
                // While IsSynchonizeInProgress is true, no share file is touched and the method
                // goes straight to the index update.
                if (!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // As in SetName, the share has to be online and must not need a
                    // synchronisation before the file is moved.
                    Provider.DoCheckShareSynchonizeRequired(out var currentShareRootDirectoryVersion);
                    if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // Quellpfad
                    var shareSourceFilePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;

                    // Ziel Verzeichnis
                    if ((Provider.GetItem(newParentId) is not RepositoryDirectory newShareTargetDirectory))
                    {
                        return RepositoryProviderResult.DirectoryNotFound;
                    }

                    // The target path is the target directory's share path plus the file name of
                    // the current share file, so the file keeps its name. Example: a shareFilePath
                    // ending in x.shpe lands at GetSharePath(target) followed by x.shpe.
                    shareTargetFilePath = newShareTargetDirectory.GetSharePath(newShareTargetDirectory) + Path.GetFileName(shareFilePath);

                    // Datei verschieben
                    try
                    {
                        // File.Move throws when the target file already exists or the source is
                        // missing; the exception kinds are mapped to results: denied access to
                        // AccessDenied, bad or too long paths to InvalidName, anything else to
                        // Error.
                        File.Move(shareSourceFilePath, shareTargetFilePath);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }

                // Set Index in Container
                var isMoved = ((RepositoryDirectory)Directory).UnmountItem(this);
                // The file is already in its new place here; the in-memory tree follows with
                // unmount and mount.
                if (isMoved)
                {
                    isMoved = newTargetDirectory.MountItem(this);
                }

                ParentId = newParentId;

                if (isMoved)
                {
                    var telegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = itemId.ToString(),
                        [RepositoryItemProperties.ParentId] = parentId.ToString()
                    };
                    var resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
                    resultTelegram.Wait();
                    // On Ok the new share path is stored and share synchronisation updated. If
                    // ChangeIndex does not answer Ok, Error is returned while the file stays at
                    // the target path.
                    if (resultTelegram.Result.Response == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram, RepositoryItemType);

                        SetShareFilePath(shareTargetFilePath);
                        Provider.UpdateSynchonizeShareRepository();

                        return RepositoryProviderResult.Ok;
                    }
                }

                return RepositoryProviderResult.Error;
            }

            // b. In den Share-Repository verschieben.
            RepositoryProviderResult MoveFromCustomToShare()
            {
                if (IsFirmware || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }

                if (newParentId == ParentId)
                {
                    return RepositoryProviderResult.Ok;
                }

                var shareTargetFilePath = string.Empty;

                // PatternElementData sends two telegrams and yields null on any failure; a null
                // here ends with NoPatternElement before any file is written or telegram sent. The
                // PhxClone result is what gets saved and re-added.
                var peTarget = PatternElementData?.PhxClone();
                if (peTarget is null)
                {
                    return RepositoryProviderResult.NoPatternElement;
                }

                #region ** Write File **

                if (!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    Provider.DoCheckShareSynchonizeRequired(out var currentShareRootDirectoryVersion);
                    if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // Ziel Share Repositorypfad
                    shareTargetFilePath = newTargetDirectory.GetSharePath(newTargetDirectory);

                    // Ziel File-Name.
                    var filename = Path.GetFileName(peTarget.MetaData.FilePath);
                    // The file name comes from the pattern's FilePath; if it has none, a new Guid
                    // string serves as the name.
                    if (string.IsNullOrEmpty(filename))
                    {
                        filename = Guid.NewGuid().ToString();
                    }

                    // A name ending in .spef has .spef replaced by .shpe, and any name not ending
                    // in .shpe then gets .shpe appended. Example: Muster.spef becomes Muster.shpe,
                    // Muster becomes Muster.shpe, and the Guid fallback becomes the Guid text plus
                    // .shpe.
                    if (filename.EndsWith(".spef", StringComparison.OrdinalIgnoreCase))
                    {
                        filename = filename.Replace(".spef", ".shpe");
                    }

                    if (!filename.EndsWith(".shpe", StringComparison.OrdinalIgnoreCase))
                    {
                        filename += ".shpe";
                    }

                    // The final path joins the target share path, the file-name part of this
                    // entry's current shareFilePath and the derived filename; no separators are
                    // added between them.
                    shareTargetFilePath = shareTargetFilePath + Path.GetFileName(shareFilePath) + filename;

                    // Serialize und Write.
                    var storage = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    // The file is written with the latest storage schema; FilePath on the clone is
                    // set to the target path just before SaveFile is called with it.
                    storage.LoadLatestSchema();

                    try
                    {
                        peTarget.MetaData.FilePath = shareTargetFilePath;
                        // SaveFile returning false maps to Error; thrown exceptions are mapped to
                        // result codes in the same way as the file calls elsewhere in this class.
                        if (!peTarget.SaveFile(shareTargetFilePath, storage, false))
                        {
                            return RepositoryProviderResult.Error;
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }

                #endregion // Write File

                #region ** Remove From Current Parent **

                // Removal from the source takes two telegrams in order, RemoveElement and then
                // RemoveIndex, both sent to this entry's current RepositoryKind; the cached child
                // is dropped from the old directory only if both answer Ok.
                Telegram removeFromCurrentParentTelegram = new(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = ItemId.ToString()
                };
                var removedElementTelegramResult = Provider.ExecuteSingle(RepositoryKind, removeFromCurrentParentTelegram);
                removedElementTelegramResult.Wait();
                var removedElementResponse = removedElementTelegramResult.Result.Response;
                if (removedElementResponse == TelegramResponse.Ok)
                {
                    Telegram telegramRemoveIndex = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        [RepositoryDirectoryProperties.ItemId] = ItemId.ToString()
                    };
                    removeFromCurrentParentTelegram = telegramRemoveIndex;
                    var removeIndexResultTelegram = Provider.ExecuteSingle(RepositoryKind, removeFromCurrentParentTelegram);
                    removeIndexResultTelegram.Wait();
                    removedElementResponse = removeIndexResultTelegram.Result.Response;
                    if (removedElementResponse == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }
                }

                #endregion // Remove From Current Parent


                #region ** Add In New Parent **

                // The add step runs whatever the removal answers were. The new instance has the
                // same ItemId but the target directory's repository kind, and keeps this entry's
                // SortDescription.
                var repositoryPatternElement = new RepositoryPatternElement(ItemId, Provider, newTargetDirectory.RepositoryKind)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = sortDescription
                };
                // The element was removed from its repository above, so it is added as a new
                // element to the target repository; the share file has already been written.
                var result = repositoryPatternElement.SetPatternElementInRepository(peTarget, true);
                if (result != RepositoryProviderResult.Ok)
                {
                    return result;
                }

                // AddIndex registers the entry under its new parent in the target repository, with
                // its flags and sort value written as strings; it is sent to
                // newTargetDirectory.RepositoryKind.
                Telegram telegram = new (TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryPatternElementProperties.ItemId] = repositoryPatternElement.ItemId.ToString(),
                    [RepositoryPatternElementProperties.RepositoryType] = repositoryPatternElement.RepositoryItemType.ToString(),
                    [RepositoryPatternElementProperties.ParentId] = repositoryPatternElement.ParentId.ToString(),
                    [RepositoryPatternElementProperties.IsReadOnly] = repositoryPatternElement.IsReadOnly.ToString(),
                    [RepositoryPatternElementProperties.IsHiddenCps] = repositoryPatternElement.IsHiddenCps.ToString(),
                    [RepositoryPatternElementProperties.IsHiddenCpsDesign] = repositoryPatternElement.IsHiddenCpsDesign.ToString(),
                    [RepositoryPatternElementProperties.IsHiddenCpsLite] = repositoryPatternElement.IsHiddenCpsLite.ToString(),
                    [RepositoryPatternElementProperties.SortDescription] = repositoryPatternElement.SortDescription.ToString()
                };
                removedElementTelegramResult = Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, telegram);
                removedElementTelegramResult.Wait();
                var resultTelegram = removedElementTelegramResult.Result;
                if (resultTelegram.Response.HasValue && (resultTelegram.Response == TelegramResponse.Ok))
                {
                    // After Ok the target directory mounts the new instance, and this object takes
                    // over its ParentId, RepositoryKind and Directory, so callers that still hold
                    // this reference see the new location.
                    newTargetDirectory.MountItem(repositoryPatternElement);
                    ParentId = repositoryPatternElement.ParentId;
                    RepositoryKind = repositoryPatternElement.RepositoryKind;
                    Directory = repositoryPatternElement.Directory;

                    RepositoryItemBase.SendBroadcast(telegram, RepositoryItemType.PatternElement);
                    
                    // Both instances receive the share path before share synchronisation is
                    // updated.
                    repositoryPatternElement.SetShareFilePath(shareTargetFilePath);
                    SetShareFilePath(shareTargetFilePath);
                    Provider.UpdateSynchonizeShareRepository();

                    // So dass bei einem Stricken dann das Strickmuster korrekt bestimmt wird.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(peTarget.Id);

                    return RepositoryProviderResult.Ok;
                }

                #endregion // Add in New Parent

                // Error here means AddIndex did not answer Ok after the share file was written,
                // the source removal was sent and AddElement succeeded.
                return RepositoryProviderResult.Error;
            }

            // c. Verschiebt aus den Share-Repository und hinaus
            RepositoryProviderResult MoveFromShareToCustom()
            {
                if (IsFirmware || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }

                if (newParentId == ParentId)
                {
                    return RepositoryProviderResult.Ok;
                }

                //********************** WICHTIG ist es PhXClone zu verwenden - damit die Model nicht verändert werden 
                // und es dann bei einem HyperLink zu Abweichungen kommt **********

                var peTarget = PatternElementData?.PhxClone();
                // A null result stops the move before the share file is deleted, so nothing has
                // changed yet.
                if (peTarget is null)
                {
                    return RepositoryProviderResult.NoPatternElement;
                }

                #region ** Write File **

                if (!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    Provider.DoCheckShareSynchonizeRequired(out var currentShareRootDirectoryVersion);
                    if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // Ziel File-Name.
                    var shareFileName = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    // The share file is deleted and the clone's FilePath cleared, so the pattern
                    // added to Customer no longer names a share location. File.Delete does not
                    // throw for a missing file when its directory exists.
                    try
                    {
                        File.Delete(shareFileName);
                        peTarget.MetaData.FilePath = string.Empty;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }

                #endregion // Write File

                #region ** Remove From Current Parent **

                // Same two-step removal as in the move to Share; here
                // UpdateSynchonizeShareRepository follows once RemoveElement answered Ok, whether
                // or not RemoveIndex did.
                Telegram removeFromCurrentParentTelegram = new(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = ItemId.ToString()
                };
                var removedElementTelegramResult = Provider.ExecuteSingle(RepositoryKind, removeFromCurrentParentTelegram);
                removedElementTelegramResult.Wait();
                var removedElementResponse = removedElementTelegramResult.Result.Response;
                if (removedElementResponse == TelegramResponse.Ok)
                {
                    Telegram telegramRemoveIndex = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        [RepositoryDirectoryProperties.ItemId] = ItemId.ToString()
                    };
                    removeFromCurrentParentTelegram = telegramRemoveIndex;
                    var removeIndexResultTelegram = Provider.ExecuteSingle(RepositoryKind, removeFromCurrentParentTelegram);
                    removeIndexResultTelegram.Wait();
                    removedElementResponse = removeIndexResultTelegram.Result.Response;
                    if (removedElementResponse == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }

                    Provider.UpdateSynchonizeShareRepository();
                }

                #endregion // Remove From Current Parent

                #region ** Add In New Parent **

                // The new entry is created with RepositoryKind.Customer, and AddIndex below is
                // also sent to Customer, including when the target directory has the kind
                // Dalranix.
                var repositoryPatternElement = new RepositoryPatternElement(ItemId, Provider, RepositoryKind.Customer)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = sortDescription
                };
                var result = repositoryPatternElement.SetPatternElementInRepository(peTarget, true);
                if (result != RepositoryProviderResult.Ok)
                {
                    return result;
                }

                Telegram telegram = new(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryPatternElementProperties.ItemId] = repositoryPatternElement.ItemId.ToString(),
                    [RepositoryPatternElementProperties.RepositoryType] = repositoryPatternElement.RepositoryItemType.ToString(),
                    [RepositoryPatternElementProperties.ParentId] = repositoryPatternElement.ParentId.ToString(),
                    [RepositoryPatternElementProperties.IsReadOnly] = repositoryPatternElement.IsReadOnly.ToString(),
                    [RepositoryPatternElementProperties.IsHiddenCps] = repositoryPatternElement.IsHiddenCps.ToString(),
                    [RepositoryPatternElementProperties.IsHiddenCpsDesign] = repositoryPatternElement.IsHiddenCpsDesign.ToString(),
                    [RepositoryPatternElementProperties.IsHiddenCpsLite] = repositoryPatternElement.IsHiddenCpsLite.ToString(),
                    [RepositoryPatternElementProperties.SortDescription] = repositoryPatternElement.SortDescription.ToString()
                };
                removedElementTelegramResult = Provider.ExecuteSingle(RepositoryKind.Customer, telegram);
                removedElementTelegramResult.Wait();
                var resultTelegram = removedElementTelegramResult.Result;
                if (resultTelegram.Response.HasValue && (resultTelegram.Response == TelegramResponse.Ok))
                {
                    // As in the move to Share, this object adopts the new instance's parent, kind
                    // and directory once AddIndex answers Ok.
                    newTargetDirectory.MountItem(repositoryPatternElement);
                    ParentId = repositoryPatternElement.ParentId;
                    RepositoryKind = repositoryPatternElement.RepositoryKind;
                    Directory = repositoryPatternElement.Directory;

                    RepositoryItemBase.SendBroadcast(telegram, RepositoryItemType.PatternElement);
                    
                    // So dass bei einem Stricken dann das Strickmuster korrekt bestimmt wird.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(peTarget.Id);

                    return RepositoryProviderResult.Ok;
                }

                #endregion // Add in New Parent

                return RepositoryProviderResult.Error;
            }

            #endregion // LocalMethods
        }

        /// <summary>
        /// Liefert das im Eintrag des Repositories gespeicherte Strickmuster.
        /// Die enthaltenen Informationen werden aus den XML Repository wieder aufbereitet und 
        /// die enthaltene PatternElement Model wird entsprechend wiederhergestellt.
        /// </summary>
        public IPatternElementData PatternElementData
        {
            get
            {
                // Each read sends GetElementContent and GetElementMetaData again, refreshes this
                // entry's metadata fields on the way and deserialises a new instance; any result
                // other than Ok becomes null, so callers keep the returned object rather than
                // reading the property repeatedly.
                var result = this.GetPatternElementData(out var patternElement);
                if (result == RepositoryProviderResult.Ok)
                {
                    return patternElement;
                }

                return null;
            }
        }

        /// <summary>
        /// Liefert asynchron das im Eintrag des Repositories gespeicherte Strickmuster.
        /// </summary>
        /// <returns>Das wiederhergestellte Strickmuster, bei einem Fehler null</returns>
        public async Task<IPatternElementData> GetPatternElementDataAsync()
        {
            // Same two telegrams as GetPatternElementData, but awaited instead of blocked on;
            // every failure, including a failed deserialisation, yields null without a result
            // code.
            var telegramResult = await Provider.ExecuteSingle(RepositoryKind,
                                                   new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
                                                   {
                                                       [CommandParameter.ItemId] = itemId.ToString()
                                                   });
            if (!(telegramResult.Response.HasValue && (telegramResult.Response == TelegramResponse.Ok)))
            {
                return null;
            }

            var xmlString = telegramResult[CommandParameter.Content];
            var metaDataTelegram = await Provider.ExecuteSingle(RepositoryKind,
                                                   new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                                                   {
                                                       [CommandParameter.ItemId] = itemId.ToString()
                                                   });
            if (metaDataTelegram != null && metaDataTelegram.Response.HasValue && (metaDataTelegram.Response == TelegramResponse.Ok))
            {
                // Metadata is parsed before deserialising, so ImportMetaData copies the
                // repository's current name, description and thumbnails onto the new pattern.
                this.InitInternal(metaDataTelegram);

                var patternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
                if (RepositoryItemBase.Deserialize(xmlString, patternElement))
                {
                    this.ImportMetaData(patternElement);
                    // Every pattern read from the repository starts with
                    // SortIndexForToolWindowsInProject at zero.
                    patternElement.MetaData.SortIndexForToolWindowsInProject = 0;

                    return patternElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Helper-Methode die das Strickmuster aus den abgeleiteten Repository und setzen diese in die Repository ein.
        /// WICHTIG die entsprechenden Eintragung können - ohne dass sie gesichert werden müssen.
        /// </summary>
        /// <param name="pe">Quelle zu setzende Strickmuster in den Eintrag des Repositories.</param>
        /// <returns>Liefert <see cref="RepositoryProviderResult.Ok"/> wenn die Operation erfolgreich war, ansonsten einen Fehler als <see cref="RepositoryProviderResult"/></returns>
        /// <see cref="RepositoryPatternElement"/>
        public RepositoryProviderResult SetPatternElementData(IPatternElementData pe)
        {
            // The lookup uses pe.Id, the pattern's own id, and not this entry's itemId; an id the
            // provider does not know yields NoPatternElement before anything is written.
            if (Provider.GetItem(pe.Id) is null)
            {
                return RepositoryProviderResult.NoPatternElement;
            }

            // For Share entries outside a synchronisation, the share file has to exist already; it
            // is overwritten with pe in the latest schema before the repository content is
            // replaced.
            if (WritableRepositoryKind == RepositoryKind.Share)
            {
                if (!Provider.IsSynchonizeInProgress)
                {
                    Provider.DoCheckShareSynchonizeRequired(out var currentShareRootDirectoryVersion);
                    if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress))
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    var shareFullFilePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    if (!File.Exists(shareFullFilePath))
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    var storage = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    storage.LoadLatestSchema();

                    try
                    {
                        if (!pe.SaveFile(shareFullFilePath, storage, false))
                        {
                            return RepositoryProviderResult.Error;
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }

                    Provider.UpdateSynchonizeShareRepository();
                }
            }

            // With addElement false, content and metadata of the existing entry are replaced; only
            // on Ok is the inter-process data told that this pattern changed.
            var result = SetPatternElementInRepository(pe, false);
            if (result == RepositoryProviderResult.Ok)
            {
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(pe.Id);
            }

            return result;
        }

        /// <summary>
        /// Diese Methode löscht den Repository-Eintrag für das Pattern Element aus dem Repository und
        /// sendet entsprechende Broadcasts für die Informationen über die gesetzte Änderung aus.
        /// </summary>
        /// <returns>
        /// Result of the operation
        /// </returns>
        /// <remarks>An andere  aktiven Repository-Oberflächennwire eine entsprechende Grid Nachricht versendet.</remarks>
        /// <see cref="RepositoryProviderResult"/>
        public override RepositoryProviderResult Remove()
        {
            // Firmware and read-only entries cannot be removed; AccessDenied is returned before
            // any file or telegram work.
            if (IsFirmware || IsReadOnly)
            {
                return RepositoryProviderResult.AccessDenied;
            }

            // In a share repository outside a synchronisation the share file is deleted first, if
            // present; if a telegram below then fails, Error is returned while the file is already
            // gone.
            if (WritableRepositoryKind == RepositoryKind.Share && !Provider.IsSynchonizeInProgress)
            {
                Provider.DoCheckShareSynchonizeRequired(out var currentShareRootDirectoryVersion);
                if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress))
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }
                var shareFullFilePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                if (File.Exists(shareFullFilePath))
                {
                    try
                    {
                        File.Delete(shareFullFilePath);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }
            }
            // RemoveElement and then RemoveIndex go to WritableRepositoryKind. The variable
            // telegram is reassigned, so the broadcast below sends the RemoveIndex telegram.
            var telegram = new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
            {
                [RepositoryDirectoryProperties.ItemId] = ItemId.ToString()
            };
            var resultTelegram = Provider.ExecuteSingle(WritableRepositoryKind, telegram);
            resultTelegram.Wait();
            var response = resultTelegram.Result.Response;
            if (response == TelegramResponse.Ok)
            {               
                Telegram telegramRemoveIndex = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = ItemId.ToString()
                };
                telegram = telegramRemoveIndex;
                resultTelegram = Provider.ExecuteSingle(WritableRepositoryKind, telegram);
                resultTelegram.Wait();
                response = resultTelegram.Result.Response;
                if (response == TelegramResponse.Ok)
                {
                    RepositoryItemBase.SendBroadcast(telegram, RepositoryItemType.PatternElement);
                    if (WritableRepositoryKind == RepositoryKind.Share)
                    {
                        Provider.UpdateSynchonizeShareRepository();
                    }

                    // The parent's cached child is dropped when a parent exists, and the
                    // inter-process data is told about this ItemId, as after the other changes in
                    // this class.
                    GetParent()?.RemoveItemFromCache(ItemId);

                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ItemId);

                    return RepositoryProviderResult.Ok;
                }
            }

            return RepositoryProviderResult.Error;
        }
        #endregion // IRepositoryPatternElement

        #region ** IRepositoryItemBase Members ***/

        #region ** GetRawFileStream **
        /// <summary>
        /// Liefert den Raw -Inhalt des Repository-Eintragen
        /// </summary>
        /// <param name="patternElementAsFileStream">Filestream with the pattern element</param>
        /// <returns>Result of the operation.</returns>
        /// <see cref="RepositoryItemBase.GetRawFileStream"/>
        public RepositoryProviderResult GetRawFileStream(out byte[] patternElementAsFileStream)
        {
            // The out value stays null on every failure path.
            patternElementAsFileStream = null;
            var resultTelegram = Provider.ExecuteSingle(RepositoryKind,
                                                        new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
                                                        {
                                                            [CommandParameter.ItemId] = itemId.ToString()
                                                        });
            resultTelegram.Wait();
            var telegramResult = resultTelegram.Result;
            if (telegramResult.Response.HasValue && (telegramResult.Response == TelegramResponse.Ok))
            {
                // The content arrives as base64 text and is decoded to bytes; text that is not
                // valid base64 makes Convert.FromBase64String throw a FormatException instead of
                // returning a result.
                patternElementAsFileStream = Convert.FromBase64String(telegramResult[CommandParameter.Content]);
                return RepositoryProviderResult.Ok;
            }
            else
            {
                // An error reason of ParameterErrorNoContent maps to NoModule; any other failure,
                // or a reason that does not parse, maps to Error.
                if (Enum.TryParse<ErrorReason>(telegramResult[ErrorParameter.Reason], out var reason) && reason == ErrorReason.ParameterErrorNoContent)
                {
                    return RepositoryProviderResult.NoModule;
                }
            }

            return RepositoryProviderResult.Error;
        }
        #endregion // GetRawFileStream

        #region ** ReloadRepositoryData **

        /// <summary>
        /// Liest die Daten des <see cref="RepositoryPatternElement"/> neu aus der Repository ein, falls Sie dort vorhanden sind.
        /// </summary>
        /// <returns>Liefert true, falls es gelungen ist, ansonsten false.</returns>        
        /// <remarks>In diesem Fall werden vor allem komputierte Inhalt, wie ItemName ... neu eingelesen.</remarks>
        public override bool ReloadRepositoryData()
        {
            // Only when the base reload succeeds are the decoded images dropped and the metadata
            // fetched again; the result is then that of LoadMetaData.
            if (base.ReloadRepositoryData())
            {
                this.thumbnail = null;
                this.fabricThumbnail = null;
                return LoadMetaData();
            }
            return false;
        }

        #endregion // ReloadRepositoryData

        #endregion // IRepositoryItemBase Members

        #region ** Internal Methods **

        /// <summary>
        /// Speichert das Strinmuster auch im jeweiligen Repostiory, wird nur von den internen Rebuild-Routinen verwendet.
        /// In Share-Repository wird direkt in den *.da File gespeichert und nicht in den *.dada
        /// </summary>
        /// <param name="pe">Pattern to save.</param>
        /// <param name="addElement"><b>true</b> is add, <b>false</b> is set.</param>
        /// <returns>Ergebnis der Operation</returns>
        internal RepositoryProviderResult SetPatternElementInRepository(IPatternElementData pe, bool addElement)
        {
            // A null pattern is not treated as an error: the method returns Ok without sending
            // anything.
            if (pe != null)
            {
                // All work happens on clonePe: its Key is cleared and IsFromDb set before
                // serialising, and ExtractMetaData fills this entry's metadata fields from it,
                // running the pattern check and removing unused colours on clonePe rather than on
                // pe.
                var clonePe = pe.PhxClone();

                clonePe.Key = Key16.Empty;
                clonePe.MetaData.IsFromDb = true;

                this.ExtractMetaData(clonePe);
                string serialize = RepositoryItemBase.Serialize(clonePe);

                Telegram resultTelegramme;
                // Adding sends one AddElement telegram with the serialized content plus every
                // metadata value that WriteMetaData writes, including this entry's itemId.
                if (addElement)
                {
                    Telegram telegram = new Telegram(TelegramCommand.AddElement, Guid.NewGuid())
                    {
                        [CommandParameter.Content] = serialize
                    };

                    // WriteMetaData runs after ExtractMetaData, so the telegram carries the
                    // metadata just derived from the clone.
                    this.WriteMetaData(ref telegram);

                    var resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
                    resultTelegram.Wait();
                    resultTelegramme = resultTelegram.Result;
                }
                else
                {
                    // Setting takes two telegrams: SetElementContent first and, only if it answers
                    // Ok, SetElementMetaData, which is broadcast on Ok. The check below therefore
                    // sees the content answer if that failed, otherwise the metadata answer.
                    var resultTelegram = Provider.ExecuteSingle(RepositoryKind, 
                                                                new Telegram(TelegramCommand.SetElementContent, Guid.NewGuid())
                                                                {
                                                                    [RepositoryPatternElementProperties.ItemId] = ItemId.ToString(),
                                                                    [CommandParameter.Content] = serialize});
                    resultTelegram.Wait();
                    resultTelegramme = resultTelegram.Result;
                    
                    if (resultTelegramme.Response.HasValue && (resultTelegramme.Response == TelegramResponse.Ok))
                    {
                        Telegram t = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                        {
                            [RepositoryPatternElementProperties.ItemId] = ItemId.ToString(),
                        };

                        this.WriteMetaData(ref t);

                        resultTelegram = Provider.ExecuteSingle(RepositoryKind, t);
                        resultTelegram.Wait();
                        resultTelegramme = resultTelegram.Result;
                        if (resultTelegramme.Response.HasValue)
                        {
                            if (resultTelegramme.Response == TelegramResponse.Ok)
                            {
                                RepositoryItemBase.SendBroadcast(t, RepositoryItemType);
                            }
                        }
                    }
                }

                // On Ok the caller's pe, not only the clone, is marked IsFromDb. A failed answer
                // whose reason parses as AccessDenied gives AccessDenied; every other failure and
                // a missing response give Error.
                if (resultTelegramme.Response.HasValue)
                {
                    if (resultTelegramme.Response == TelegramResponse.Ok)
                    {
                        pe.MetaData.IsFromDb = true;
                        return RepositoryProviderResult.Ok;
                    }
                    else
                    {
                        // Der Fall gibt es nur bei EF-Provider, nicht bei Kompatib-Module
                        if (Enum.TryParse<ErrorReason>(resultTelegramme[ErrorParameter.Reason], out var reason) && reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }

                        return RepositoryProviderResult.Error;
                    }
                }
                else
                {
                    return RepositoryProviderResult.Error;
                }
            }

            return RepositoryProviderResult.Ok;
        }

        #endregion // Internal Methods

        #region ** private Methods **        
        
        /// <summary>
        /// Stellt die Strinkmusterinternen Inhalte aus der Repositoryinternen Informationen wieder her.
        /// </summary>
        /// <param name="patternElement">Wiederhergestellte Strickmusterinhalte - bei einem Fehler null</param>
        /// <returns>Ergebnis der Operation</returns>
        private RepositoryProviderResult GetPatternElementData(out IPatternElementData patternElement)
        {
            // The out value stays null unless content and metadata were both fetched and the
            // content deserialised.
            patternElement = null;
            var resultTelegram = Provider.ExecuteSingle(RepositoryKind,
                                                   new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
                                                   {
                                                       [CommandParameter.ItemId] = itemId.ToString()
                                                   });
            resultTelegram.Wait();
            Telegram telegramResult = resultTelegram.Result;
            Telegram doubletelegram;
            string xmlString;
            if (telegramResult.Response.HasValue && (telegramResult.Response == TelegramResponse.Ok))
            {
                xmlString = telegramResult[CommandParameter.Content];
                // This metadata request is blocked on through Result directly, without a separate
                // Wait.
                var resultDoubleTelegram = Provider.ExecuteSingle(RepositoryKind,
                                                                new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                                                                {
                                                                    [CommandParameter.ItemId] = itemId.ToString()
                                                                });
                doubletelegram  = resultDoubleTelegram.Result;
            }
            else
            {
                // A content failure with reason ParameterErrorNoContent maps to NoModule; other
                // content failures map to Error.
                if (Enum.TryParse<ErrorReason>(telegramResult[ErrorParameter.Reason], out var reason) && reason == ErrorReason.ParameterErrorNoContent)
                {
                    return RepositoryProviderResult.NoModule;
                }

                return RepositoryProviderResult.Error;
            }

            if (doubletelegram != null)
            {
                if (doubletelegram.Response.HasValue)
                {
                    if (doubletelegram.Response == TelegramResponse.Ok)
                    {
                        // The metadata is parsed into this entry before ImportMetaData copies it
                        // onto the freshly deserialised pattern, so the returned pattern carries
                        // the repository's name, description and thumbnails.
                        this.InitInternal(doubletelegram);

                        patternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
                        if (RepositoryItemBase.Deserialize(xmlString, patternElement))
                        {
                            this.ImportMetaData(patternElement);
                            patternElement.MetaData.SortIndexForToolWindowsInProject = 0;

                            return RepositoryProviderResult.Ok;
                        }

                        // A failed deserialisation discards the instance and falls through to the
                        // reason check below, which reads the metadata telegram; an Ok telegram
                        // without a parsable reason then gives Error.
                        patternElement = null;
                    }

                    // A metadata answer with reason ParameterErrorNoContent maps to
                    // NoPatternElement.
                    if (Enum.TryParse<ErrorReason>(doubletelegram[ErrorParameter.Reason],
                                                        out var reason) &&
                             reason == ErrorReason.ParameterErrorNoContent)
                    {
                        return RepositoryProviderResult.NoPatternElement;
                    }
                    return RepositoryProviderResult.Error;
                }
            }

            // A null metadata telegram or one without a response value also gives Error.
            return RepositoryProviderResult.Error;
        }

        #endregion // private Methods

        #region ** RepositoryPatternElement Members **

        #region ** Internal Methods **

        /// <summary>
        /// Wird durch das seriellisieren intern in einem Telegram aufgerufen.
        /// </summary>
        /// <param name="telegram">Telegram mit Dateninformation</param>
        /// <returns>Ergebnis der Operation als <see cref="Telegram"/></returns>
        /// <see cref="Telegram.Deserialize"/>
        internal override bool Init(Telegram telegram)
        {
            // Init and InitInternal share one parser; Init is the override reached through the
            // base type.
            return InitInternal(telegram);
        }

        #endregion // Internal Method        
        #region ** IRepositoryPatternElement Members **

        /// <summary>
        /// Liefert das Flag, isInitializedMetaData
        /// </summary>
        public bool IsInitializedMetaData
        {
            get { return isInitializedMetaData; }
        }

        /// <summary>
        /// Initialisiert das PatternElement aus den enthaltenen Daten aus dem Telegram
        /// </summary>
        /// <param name="telegram">Informationen über die Repositoryeinträge in strukturierte Form</param>
        /// <returns>Bei Erfolg <b>true</b>, ansonsten <b>false</b></returns>
        internal bool InitInternal(Telegram telegram)
        {
            // Every RepositoryPatternElementProperties value is tried, but only keys present in
            // the telegram are applied, so a partial telegram updates just those fields. Example:
            // a telegram with only ItemId and Name changes itemId and name and keeps width,
            // thumbnails and flags.
            foreach (RepositoryPatternElementProperties rp in Enum.GetValues(typeof(RepositoryPatternElementProperties)))
            {
                if (telegram[rp] != null)
                {
                    switch (rp)
                    {
                        case RepositoryPatternElementProperties.ItemId:
                            // Guid.TryParse writes its out argument even on failure, so unparsable
                            // text for ItemId or ParentId sets the field to Guid.Empty instead of
                            // keeping the old id.
                            Guid.TryParse(telegram[RepositoryPatternElementProperties.ItemId], out itemId);
                            break;
                        case RepositoryPatternElementProperties.ParentId:
                            Guid.TryParse(telegram[RepositoryPatternElementProperties.ParentId], out parentId);
                            break;
                        case RepositoryPatternElementProperties.RecycleSourceId:
                            // RecycleSourceId changes only when the text is non-empty and parses,
                            // so a bad value keeps the previous id.
                            if (!string.IsNullOrEmpty(telegram[RepositoryPatternElementProperties.RecycleSourceId]))
                            {
                                if (Guid.TryParse(telegram[RepositoryPatternElementProperties.RecycleSourceId], out var recyleSourceId))
                                {
                                    recycleSourceId = recyleSourceId;
                                }
                            }
                            break;
                        case RepositoryPatternElementProperties.Name:
                            name = telegram[RepositoryPatternElementProperties.Name];
                            break;
                        case RepositoryPatternElementProperties.ShareFilePath:
                            shareFilePath = telegram[RepositoryDirectoryProperties.ShareFilePath];
                            break;
                        case RepositoryPatternElementProperties.Width:
                            // Width and Height keep their previous value, or stay null, when the
                            // text is not an integer.
                            if (int.TryParse(telegram[RepositoryPatternElementProperties.Width], out var tempWidth))
                            {
                                width = tempWidth;
                            }
                            break;
                        case RepositoryPatternElementProperties.Height:
                            if (int.TryParse(telegram[RepositoryPatternElementProperties.Height], out var tempHeight))
                            {
                                height = tempHeight;
                            }
                            break;
                        case RepositoryPatternElementProperties.Description:
                            description = telegram[RepositoryPatternElementProperties.Description];
                            break;
                        case RepositoryPatternElementProperties.Thumbnail:
                            // Thumbnails arrive as base64; text that is not valid base64 makes
                            // Convert.FromBase64String throw out of InitInternal.
                            thumbnailStream = Convert.FromBase64String(telegram[RepositoryPatternElementProperties.Thumbnail]);
                            break;
                        case RepositoryPatternElementProperties.FabricThumbnail:
                            fabricThumbnailStream = Convert.FromBase64String(telegram[RepositoryPatternElementProperties.FabricThumbnail]);
                            break;
                        case RepositoryPatternElementProperties.DateLastModify:
                            // Dates are stored as DateTime ticks, matching WriteMetaData. Example:
                            // "0" gives DateTime.MinValue, and text that is not a long leaves the
                            // date unchanged.
                            if (long.TryParse(telegram[RepositoryPatternElementProperties.DateLastModify], out var tempDateLastModify))
                            {
                                dateLastModify = new DateTime(tempDateLastModify);
                            }
                            break;
                        case RepositoryPatternElementProperties.DateCreated:
                            if (long.TryParse(telegram[RepositoryPatternElementProperties.DateCreated], out var tempDateCreated))
                            {
                                dateCreated = new DateTime(tempDateCreated);
                            }
                            break;
                        case RepositoryPatternElementProperties.Author:
                            author = telegram[RepositoryPatternElementProperties.Author];
                            break;
                        case RepositoryPatternElementProperties.Processor:
                            processor = telegram[RepositoryPatternElementProperties.Processor];
                            break;
                        case RepositoryPatternElementProperties.AppVersion:
                            appVersion = telegram[RepositoryPatternElementProperties.AppVersion];
                            break;
                        case RepositoryPatternElementProperties.FileSchema:
                            fileSchema = telegram[RepositoryPatternElementProperties.FileSchema];
                            break;
                        case RepositoryPatternElementProperties.SortDescription:
                            // SortDescription is unsigned; negative or non-numeric text leaves the
                            // previous value.
                            if (uint.TryParse(telegram[RepositoryPatternElementProperties.SortDescription],
                                out var tempSortDescription))
                            {
                                sortDescription = tempSortDescription;
                            }
                            break;
                        case RepositoryPatternElementProperties.IsHiddenCps:
                            // For all boolean flags, any text other than True or False in any
                            // letter case parses as false and overwrites the flag.
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsHiddenCps], out var isHiddenCps);
                            IsHiddenCps = isHiddenCps;
                            break;
                        case RepositoryPatternElementProperties.IsHiddenCpsDesign:
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsHiddenCpsDesign], out var isHiddenCpsDesign);
                            IsHiddenCpsDesign = isHiddenCpsDesign;
                            break;
                        case RepositoryPatternElementProperties.IsHiddenCpsLite:
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsHiddenCpsLite], out var isHiddenCpsLite);
                            IsHiddenCpsLite = isHiddenCpsLite;
                            break;
                        case RepositoryPatternElementProperties.IsReadOnly:
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsReadOnly], out var isReadOnly);
                            IsReadOnly = isReadOnly;
                            break;
                        case RepositoryPatternElementProperties.IsValid:
                            // The validity is read as an integer first; only if that fails is it
                            // read as a boolean and mapped to 1 or -1. Example: "2" gives 2,
                            // "True" gives 1, "False" gives -1, and text that is neither leaves 0,
                            // because the failed int.TryParse already wrote 0.
                            if (!int.TryParse(telegram[RepositoryModuleArrangeElementProperties.IsValid], out validOfVersion) &&
                                bool.TryParse(telegram[RepositoryModuleArrangeElementProperties.IsValid], out var isValid))
                            {
                                validOfVersion = isValid ? 1 : -1;
                            }
                            break;
                        case RepositoryPatternElementProperties.FabricType:
                            if (Enum.TryParse<FabricType>(telegram[RepositoryPatternElementProperties.FabricType], out var temp))
                            {
                                fabricType = temp;
                            }
                            break;
                        case RepositoryPatternElementProperties.Variant:
                            // A variant that is not a long becomes 0 through TryParse, replacing
                            // the default -1.
                            long.TryParse(telegram[RepositoryModuleArrangeElementProperties.Variant], out variant);
                            break;
                        case RepositoryPatternElementProperties.Color:
                            // Colour text that FromHex cannot parse is ignored, and the previous
                            // colour, DataColor.Empty by default, is kept.
                            try
                            {
                                color = DataColor.FromHex(telegram[RepositoryModuleArrangeElementProperties.Color]);
                            }
                            catch
                            {
                                // no panic
                            }
                            break;
                        case RepositoryPatternElementProperties.IsMultiGauge:
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsMultiGauge], out var isMultiGauge);
                            this.isMultiGauge = isMultiGauge;
                            break;
                        case RepositoryPatternElementProperties.IsRepetitionElement:
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsRepetitionElement], out var isRepetitionElement);
                            this.isRepetitionElement = isRepetitionElement;
                            break;
                        case RepositoryPatternElementProperties.IsWarp:
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsWarp], out var isWarp);
                            this.isWarp = isWarp;
                            break;
                        case RepositoryPatternElementProperties.IsArgyle:
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsArgyle], out var isArgyle);
                            this.isArgyle = isArgyle;
                            break;
                        case RepositoryPatternElementProperties.IsRasterform:
                            bool.TryParse(telegram[RepositoryPatternElementProperties.IsRasterform], out var isRasterform);
                            this.isRasterform = isRasterform;
                            break;
                    }
                }
            }

            // The result is true whenever parsing finishes; LoadMetaData and LoadMetaDataAsync
            // pass it on as their own success.
            return true;
        }

        /// <summary>
        /// Delayed Load der Meta Data des PatternElement aus dem Repository über den <see cref="RepositoryProvider"/>
        /// </summary>
        /// <returns>Liefert wenn erfolgreich <b>true</b>, ansonsten <b>false</b></returns>
        public async Task<bool> LoadMetaDataAsync()
        {
            // The flag is set before the request, so later getters do not start another load even
            // if this one fails.
            isInitializedMetaData = true;
            var resultTelegram = Provider.ExecuteSingle(RepositoryKind,
                                                   new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                                                   {
                                                       [CommandParameter.ItemId] = itemId.ToString()
                                                   });
            // Unlike LoadMetaData, this version awaits instead of blocking and does not clear the
            // decoded images.
            await resultTelegram;
            Telegram telegram = resultTelegram.Result;
            // A telegram without a response value is treated as success and parsed; only an
            // explicit non-Ok response returns false.
            if (telegram.Response.HasValue)
            {
                if (telegram.Response != TelegramResponse.Ok)
                {
                    return false;
                }
            }

            return InitInternal(resultTelegram.Result);
        }

        /// <summary>
        /// Delayed Load der Meta Data des PatternElement aus dem Repository über den <see cref="RepositoryProvider"/>
        /// </summary>
        /// <returns>Liefert wenn erfolgreich <b>true</b>, ansonsten <b>false</b></returns>
        public bool LoadMetaData()
        {
            isInitializedMetaData = true;
            // Clearing the decoded images makes Thumbnail and FabricThumbnail decode the byte
            // arrays again, because parsing may replace them.
            thumbnail = null;
            fabricThumbnail = null;

            var resultTelegram = Provider.ExecuteSingle(RepositoryKind,
                                                   new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                                                   {
                                                       [CommandParameter.ItemId] = itemId.ToString()
                                                   });
            // Result blocks until the provider answers; as every lazy getter ends up here, the
            // first property read blocks its caller.
            Telegram telegram = resultTelegram.Result;
            if (telegram.Response.HasValue)
            {
                if (telegram.Response != TelegramResponse.Ok)
                {
                    return false;
                }
            }

            return InitInternal(resultTelegram.Result);
        }

        /// <summary>
        /// Liefert die Breite des PatternElement aus den Meta Data
        /// </summary>
        public int? Width
        {
            get
            {
                // Width is the needle count set by ExtractMetaData or read from metadata; it stays
                // null while no parsable value has arrived.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.width;
            }
        }

        /// <summary>
        /// Liefert die Höhe des PatternElement aus den Meta Data
        /// </summary>
        public int? Height
        {
            get
            {
                // Height is the row count set by ExtractMetaData or read from metadata; null while
                // no parsable value has arrived.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.height;
            }
        }
        
        /// <summary>
        /// Liefert die Beschreibung des PatternElement aus den Meta Data
        /// </summary>
        public string Description
        {
            get
            {
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.description;
            }
        }

        /// <summary>
        /// Liefert den Strickmuster Art, so wie bei der Erstellung des Strickmusters unter <see cref="FabricType"/>
        /// hinterlegt.
        /// </summary>
        /// <see cref="FabricType"/>
        public FabricType? FabricType
        {
            get
            {
                // Null while the metadata has supplied no FabricType name that Enum.TryParse
                // accepts.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.fabricType;
            }
        }

        /// <summary>
        /// Liefert ein Thumbnail-Bild des PatternElement (oder null falls das Pattern Element ein Thumbnail nicht existiert).
        /// </summary>
        public ImageSource Thumbnail
        {
            get
            {
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                // The PNG bytes are decoded once and the first frame cached; the cache is reused
                // until LoadMetaData or ReloadRepositoryData clears it. A null stream returns
                // null, while an empty array passes this check and reaches the decoder.
                if (thumbnailStream != null)
                {
                    if (thumbnail == null)
                    {
                        // With BitmapCacheOption.OnDemand the decoder reads from the stream as
                        // pixel data is requested, so the MemoryStream is left undisposed here.
                        var thumbnailDecoder = new PngBitmapDecoder(new MemoryStream(thumbnailStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnDemand);
                        thumbnail = thumbnailDecoder.Frames[0];
                    }
                }

                return thumbnail;
            }
        }

        /// <summary> 
        /// Liefert ein Thumbnail-Bild des PatternElement (oder null falls das Pattern Element ein Thumbnail nicht existiert).
        /// </summary>
        public byte[] ThumbnailStream
        {
            get
            {
                // The raw bytes are returned as the field holds them, without copying, so changes
                // by a caller reach the cached array.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return thumbnailStream;
            }
        }

        /// <summary> 
        /// Liefert ein Thumbnail-Bild des Stricktechnik Element (oder null falls das Pattern Element ein Thumbnail nicht existiert).
        /// </summary>
        public ImageSource FabricThumbnail
        {
            get
            {
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                // Unlike Thumbnail, an empty array is treated like null and yields null.
                if (fabricThumbnailStream != null && fabricThumbnailStream.Length > 0)
                {
                    if (fabricThumbnail == null)
                    {
                        var thumbnailDecoder = new PngBitmapDecoder(new MemoryStream(fabricThumbnailStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnDemand);
                        fabricThumbnail = thumbnailDecoder.Frames[0];
                    }
                }

                return fabricThumbnail;
            }
        }

        /// <summary> 
        /// Liefert ein Thumbnail-Bild des Stricktechnik Element (oder null falls das Pattern Element ein Thumbnail nicht existiert).
        /// </summary>
        public byte[] FabricThumbnailStream
        {
            get
            {
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return fabricThumbnailStream;
            }
        }

        /// <summary>
        /// Liefert das Datum der letzten Änderung am Pattern Element
        /// </summary>
        public DateTime? DateLastModify
        {
            get
            {
                // After ExtractMetaData the two dates come from the last and first
                // ModificationHistory entries; after a metadata load they come from stored ticks.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return dateLastModify;
            }
        }

        /// <summary>
        /// Liefert das Datum an dem das Pattern Element erstellt wurde.
        /// </summary>
        public DateTime? DateCreated
        {
            get
            {
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return dateCreated;
            }
        }

        /// <summary>
        /// Liefert den Author des Pattern Elements
        /// </summary>
        public string Author
        {
            get
            {
                // Author is the processor of the first history entry, whereas Processor is that of
                // the last.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return author;
            }
        }

        /// <summary>
        /// Liefert den Bearbeiter des Pattern Element.
        /// </summary>
        public string Processor
        {
            get
            {
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return processor;
            }
        }

        /// <summary>
        /// Liefert die Application Version in dem das Pattern Element erstellt wurde.
        /// </summary>
        public string AppVersion
        {
            get
            {
                // AppVersion is the version of the last history entry when the metadata was
                // extracted.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return appVersion;
            }
        }

        /// <summary>
        /// Liefert die Schemaversion des Strickmusters, mit dem das Element wahrscheinlich erstellt wurde
        /// </summary>
        public string FileSchema
        {
            get
            {
                // This is the SchemaVersion of the storage schema loaded during ExtractMetaData,
                // not a value taken from the pattern itself.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return fileSchema;
            }
        }

        /// <summary>
        /// Gets the color of the pattern element.
        /// </summary>
        public DataColor Color
        {
            get
            {
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.color;
            }
        }

        /// <summary>
        /// Gets the flag if the file version is still supported.
        /// </summary>
        public int ValidOfVersion
        {
            get
            {
                // 1 or -1 when the stored value was a boolean, the stored integer otherwise, and 0
                // for text that is neither.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.validOfVersion;
            }
        }

        /// <summary>
        /// Holt die Variante.
        /// </summary>
        public long Variant
        {
            get
            {
                // Stays -1 until metadata supplies a variant.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.variant;
            }
        }

        /// <summary>
        /// Liefert das Flag, ob es sich um ein Repetition-Pattern Element handelt.
        /// </summary>
        public bool IsRepetitionElement
        {
            get
            {
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }
                return this.isRepetitionElement;
            }
        }

        /// <summary>
        /// Liefert die Flag, ob es sich um ein Argyle Strickmusterelement handelt.
        /// </summary>
        public bool IsArgyle
        {
            get
            {
                // True when the pattern's Source was Diamond during ExtractMetaData, or when
                // metadata said so.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }
                return this.isArgyle;
            }
        }

        /// <summary>
        /// Liefert die FLag, ob es sich um ein Rasterfrom-Strickmusterelement handelt.
        /// </summary>
        public bool IsRasterform
        {
            get
            {
                // True when the pattern's Source was RasterForm during ExtractMetaData, or when
                // metadata said so.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }
                return this.isRasterform;
            }
        }
        
        /// <summary>
        /// Liefert das Flag, ob es sich um ein MultiGauge Pattern Element handelt.
        /// </summary>
        public bool IsMultiGauge
        {
            get
            {
                // ExtractMetaData always writes false here; true can only come from metadata
                // parsed by InitInternal.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return isMultiGauge;
            }
        }

        /// <summary>
        /// Liefert das Flag, ob es sich um ein WarpKnit Pattern Element handelt.
        /// </summary>
        public bool IsWarp
        {
            get
            {
                // As with IsMultiGauge, ExtractMetaData always writes false; true only comes from
                // parsed metadata.
                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return isWarp;
            }
        }

        #endregion // IRepositoryPatternElement

        #region ** private Methods **

        /// <summary>
        /// Liefert die MetaData des Strickmusters, wichtig auch das Anlegen des Repository-Information des 
        /// Threnails des Strickmusters.
        /// </summary>
        /// <param name="patternElementData">Datenquelle der Strickmuster</param>
        private void ExtractMetaData(IPatternElementData patternElementData)
        {
            // The pattern check runs with argument true on the pattern to be stored, before any
            // field is read from it.
            IPECheck peCheck = DependencyInjectionFactory.GetInstance<IPECheck>();
            peCheck.PatternElement = patternElementData;
            peCheck.Check(true);
            var storage = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // The latest schema is loaded only to record its SchemaVersion as fileSchema.
            storage.LoadLatestSchema();

            // Firmware patterns get an empty name in the entry.
            name = patternElementData.MetaData.IsFirmware ? string.Empty : patternElementData.MetaData.Name;
            height = patternElementData.StateData.NrOfRows;
            width = patternElementData.StateData.NrOfNeedles;
            description = patternElementData.MetaData.Description;
            validOfVersion = patternElementData.MetaData.ValidOfVersion;
            fabricType = patternElementData.MetaData.FabricType;
            variant = patternElementData.MetaData.Variant;
            color = patternElementData.MetaData.Color;
            isRepetitionElement = patternElementData.MetaData.IsRepetition;
            // Source Diamond sets isArgyle and RasterForm sets isRasterform; any other source
            // clears both.
            isArgyle = patternElementData.MetaData.Source == PatternElementSource.Diamond;
            isRasterform = patternElementData.MetaData.Source == PatternElementSource.RasterForm;
            isMultiGauge = false;
            isWarp = false;
            
            fileSchema = storage.SchemaVersion;

            // History
            fabricThumbnailStream = patternElementData.MetaData.Thumbnail.ThumbnailDataFabric;
            // With history present, the first entry gives creation date and author and the last
            // gives modification date, processor and app version. Example: a single entry supplies
            // both, so the created and modified dates match. Without history these fields keep
            // their earlier values.
            if (patternElementData.MetaData.ModificationHistory.Length > 0)
            {
                var created = patternElementData.MetaData.ModificationHistory.First();
                if (created != null)
                {
                    dateCreated = created.Timestamp;
                    author = created.Processor;
                }

                var lastModify = patternElementData.MetaData.ModificationHistory.Last();
                if (lastModify != null)
                {
                    dateLastModify = lastModify.Timestamp;
                    processor = lastModify.Processor;
                    appVersion = lastModify.Version;
                }
            }

            // Thumbnails
            if (ApplicationSettings.UIDispatcher is null || ApplicationSettings.UIDispatcher.CheckAccess())
            {
                // Thumbnail work creates WPF imaging objects; it runs directly when there is no UI
                // dispatcher or the caller is already on its thread, and otherwise synchronously
                // through Invoke.
                mgmtThumbnails();
            }
            else
            {
                ApplicationSettings.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)mgmtThumbnails);
            }
            
            // The modified state is reset after the colour cleanup, so the removals in
            // mgmtThumbnails do not leave the pattern marked as modified.
            patternElementData.PatternProject.ResetModify();
            return;

            /*********************/
            /*** local Methods ***/
            /********************/
            #region ** LocalMethods **

            void mgmtThumbnails()
            {
                // Thumbnail
                thumbnailStream = patternElementData.MetaData.Thumbnail.ThumbnailData;
                // A pattern without a stored thumbnail gets a 64 by 64 rendering; its colour table
                // is loaded as the template before the rendering is created.
                if (thumbnailStream is null)
                {
                    // Verwaltung des States der Metainformationen, so dass die Table-Refs für die Anzeige geführt werden.
                    var tbcMgr = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                    tbcMgr.LoadSpezificTemplate(patternElementData.PatternProject.TableColor);
                    var tempThumbnail = patternElementData.StateData.CreateThumbnail(new Dimension<int>(64, 64));
                    // If CreateThumbnail returns null, thumbnailStream stays null and no thumbnail
                    // is stored.
                    if (tempThumbnail != null)
                    {
                        var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder()
                        {
                            Interlace = PngInterlaceOption.On
                        };
                        encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(tempThumbnail));
                        using (var memoryStream = new MemoryStream())
                        {
                            encoder.Save(memoryStream);
                            thumbnailStream = memoryStream.GetBuffer();
                        }
                    }
                }

                // Wichtig, nach dem Anlage eines Thumbnails oder nach dem Laden des Strickmusters von enthaltenen
                // nichtverwendete Farben entfernen.
                var usedInformation = patternElementData.UsedInformation;
                // The keys are copied to an array first, because removing from the table while
                // enumerating it directly would break the enumeration; each colour key the pattern
                // does not use is removed.
                foreach (var colorKey in patternElementData.PatternProject.TableColor.Keys.ToArray())
                {
                    if (!usedInformation.IsTableKeyUsed(TableKind.Color, colorKey))
                    {
                        patternElementData.PatternProject.TableColor.Remove(colorKey);
                    }
                }
            }
            #endregion // LocalMethods
        }

        /// <summary>
        /// Setzt die Daten des Repositoryeintrag-Thumbnails in die Strinkmusters.
        /// </summary>
        /// <param name="patternElementData">Strickmuster zu welchem das Repository-Threnail hinzugefügt werden soll.</param>
        private void ImportMetaData(IPatternElementData patternElementData)
        {
            if (patternElementData != null)
            {
                // Data-change events are turned off while the metadata is written and set back to
                // their earlier state afterwards, so these assignments raise no change
                // notifications.
                bool islDataChangeEventEnabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;

                if (!isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                // Name and Description go through the lazy getters, while the thumbnails are read
                // from the fields that the load above has filled.
                patternElementData.MetaData.Name = Name;
                patternElementData.MetaData.Description = Description;
                patternElementData.MetaData.Thumbnail.ThumbnailData = thumbnailStream;
                patternElementData.MetaData.Thumbnail.ThumbnailDataFabric = fabricThumbnailStream;
                // UpdateThumbnail runs after both thumbnail arrays are set; then the pattern is
                // marked as coming from the repository and its modified state is reset.
                patternElementData.UpdateThumbnail();
                patternElementData.MetaData.IsFromDb = true;
                patternElementData.PatternProject.ResetModify();

                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = islDataChangeEventEnabled;
            }
        }

        /// <summary>
        /// Diese Methode liefert die Daten in die Metadaten des Telegram zurück.
        /// </summary>
        /// <param name="telegram">Telegram dem die Daten zu zusetzen sind.</param>
        /// <returns>Bei Erfolgt liefert die Methode <b>true</b>, ansonsten <b>false</b></returns>
        internal bool WriteMetaData(ref Telegram telegram)
        {
            if (telegram != null)
            {
                // Every enum value is visited, but only those with a case are written; ParentId,
                // RecycleSourceId, ShareFilePath, SortDescription, IsReadOnly and the IsHidden
                // flags have none, so they never appear in telegrams filled here.
                foreach (RepositoryPatternElementProperties prop in Enum.GetValues(typeof(RepositoryPatternElementProperties)))
                {
                    switch(prop)
                    {
                        // ItemId
                        case RepositoryPatternElementProperties.ItemId:
                            telegram[RepositoryPatternElementProperties.ItemId] = this.itemId.ToString(); 
                            break;
                        // Name
                        case RepositoryPatternElementProperties.Name:
                            telegram[RepositoryPatternElementProperties.Name] = this.name;
                            break;
                        // Width
                        case RepositoryPatternElementProperties.Width:
                            // Nullable values without a value are left out of the telegram instead
                            // of being written as empty text.
                            if (this.width.HasValue)
                            {
                                telegram[RepositoryPatternElementProperties.Width] = this.width.Value.ToString();
                            }
                            break;
                        // Height
                        case RepositoryPatternElementProperties.Height:
                            if (this.height.HasValue)
                            {
                                telegram[RepositoryPatternElementProperties.Height] = this.height.Value.ToString();
                            }
                            break;
                        // Description
                        case RepositoryPatternElementProperties.Description:
                            telegram[RepositoryPatternElementProperties.Description] = this.description;
                            break;
                        // Thumbnail
                        case RepositoryPatternElementProperties.Thumbnail:
                            if (this.thumbnailStream != null)
                            {
                                telegram[RepositoryPatternElementProperties.Thumbnail] = Convert.ToBase64String(this.thumbnailStream);
                            }
                            break;
                        // Strickmuster Fabric Thumbnail
                        case RepositoryPatternElementProperties.FabricThumbnail:
                            // A missing fabric thumbnail is written as null instead of being left
                            // out.
                            if (this.fabricThumbnailStream != null)
                            {
                                telegram[RepositoryPatternElementProperties.FabricThumbnail] = Convert.ToBase64String(this.fabricThumbnailStream);
                            }
                            else
                            {
                                telegram[RepositoryModuleProperties.FabricThumbnail] = null;
                            }
                            break;
                        // DateLastModify
                        case RepositoryPatternElementProperties.DateLastModify:
                            if (this.dateLastModify.HasValue)
                            {
                                // Dates are written as ticks, which InitInternal turns back into
                                // DateTime.
                                telegram[RepositoryPatternElementProperties.DateLastModify] = this.dateLastModify.Value.Ticks.ToString();
                            }
                            break;
                        // DateCreated
                        case RepositoryPatternElementProperties.DateCreated:
                            if (this.dateCreated.HasValue)
                            {
                                telegram[RepositoryPatternElementProperties.DateCreated] = this.dateCreated.Value.Ticks.ToString();
                            }
                            break;
                        // Author
                        case RepositoryPatternElementProperties.Author:
                            telegram[RepositoryPatternElementProperties.Author] = this.author;
                            break;
                        // Processor
                        case RepositoryPatternElementProperties.Processor:
                            telegram[RepositoryPatternElementProperties.Processor] = this.processor;
                            break;
                        // AppVersion
                        case RepositoryPatternElementProperties.AppVersion:
                            telegram[RepositoryPatternElementProperties.AppVersion] = this.appVersion;
                            break;
                        // FileSchema
                        case RepositoryPatternElementProperties.FileSchema:
                            telegram[RepositoryPatternElementProperties.FileSchema] = this.fileSchema;
                            break;
                        // FabricType
                        case RepositoryPatternElementProperties.FabricType:
                            if (fabricType.HasValue)
                            {
                                telegram[RepositoryPatternElementProperties.FabricType] = this.fabricType.Value.ToString();
                            }
                            break;
                        // IsValid
                        case RepositoryPatternElementProperties.IsValid:
                            // The validity is always written as an integer, so a value first read
                            // from a boolean comes back as 1 or -1.
                            telegram[RepositoryModuleArrangeElementProperties.IsValid] = this.validOfVersion.ToString();
                            break;
                        // Variant
                        case RepositoryPatternElementProperties.Variant:
                            telegram[RepositoryModuleArrangeElementProperties.Variant] = this.variant.ToString();
                            break;
                        // Color
                        case RepositoryPatternElementProperties.Color:
                            // The colour is written as hex text, which InitInternal reads back
                            // with DataColor.FromHex.
                            telegram[RepositoryModuleArrangeElementProperties.Color] = this.color.ToHex();
                            break;
                        // IsMultiGauge
                        case RepositoryPatternElementProperties.IsMultiGauge:
                            telegram[RepositoryPatternElementProperties.IsMultiGauge] = this.isMultiGauge.ToString();
                            break;
                        // IsRepetitionElement
                        case RepositoryPatternElementProperties.IsRepetitionElement:
                            telegram[RepositoryPatternElementProperties.IsRepetitionElement] = this.isRepetitionElement.ToString();
                            break;
                        // IsWarp
                        case RepositoryPatternElementProperties.IsWarp:
                            telegram[RepositoryPatternElementProperties.IsWarp] = this.isWarp.ToString();
                            break;
                        // IsArgyle
                        case RepositoryPatternElementProperties.IsArgyle:
                            telegram[RepositoryPatternElementProperties.IsArgyle] = this.isArgyle.ToString();
                            break;
                        // IsRasterform
                        case RepositoryPatternElementProperties.IsRasterform:
                            telegram[RepositoryPatternElementProperties.IsRasterform] = this.isRasterform.ToString();
                            break;
                    }
                }

                return true;
            }

            // False is returned only for a null telegram, and nothing is written then.
            return false;
        }
        #endregion // private Methods
        #endregion // RepositoryPatternElement
    }
}
