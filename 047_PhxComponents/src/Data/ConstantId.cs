namespace Phx.Components.Data;

/// <summary>
/// Statische Klasse die einige Konstantwerte Repository betreffend bereithält.
/// </summary>
public static class ConstantId
{
    #region Repository Definitionen

    /// <summary>
    /// Feste ID des Root-Verzeichnis im Repository.
    /// </summary>
    public static readonly Guid RootId = new("10000000-0000-0000-0000-000000000000");

    /// <summary>
    /// Feste ID des lokalen Root-Verzeichnis im Repository.
    /// </summary>
    public static readonly Guid LocalRootId = new("20000000-0000-0000-0000-000000000000");

    /// <summary>
    /// Feste ID des Papierkorb-Verzeichnis im Repository.
    /// </summary>
    public static readonly Guid RecycleBinId = new("30000000-0000-0000-0000-000000000000");

    /// <summary>
    /// Feste ID des Team-Verzeichnis im Repository.
    /// </summary>
    public static readonly Guid TeamRootId = new("40000000-0000-0000-0000-000000000000");

    /// <summary>
    /// Feste ID des Freigabe-Verzeichnis im Repository.
    /// </summary>
    public static readonly Guid ShareRootId = new("50000000-0000-0000-0000-000000000000");

    /// <summary>
    /// Feste ID des Fundsachen-Verzeichnis im Repository.
    /// </summary>
    public static readonly Guid LostAndFoundId = new("60000000-0000-0000-0000-000000000000");

    /// <summary>
    /// Feste ID des Favoriten-Verzeichnis im Repository.
    /// </summary>
    public static readonly Guid FavoriteFolderId = new("c58a197d-008f-40a2-8ea9-a23554dd5bf7");

    /// <summary>
    /// Feste ID des Kunden-Verzeichnis mit den Maschinen in der Kundendatenverwaltung.
    /// </summary>
    public static readonly Guid CustomerMachinesFolderId = new("26deae5e-3807-4dc4-8939-b4ebba8105b5");

    /// <summary>
    /// Feste ID des Verzeichnis mit den freigegebenten Maschinen in der Kundendatenverwaltung.
    /// </summary>
    public static readonly Guid ShareMachinesFolderId = new("5adbd4a2-3142-44ee-8834-624a4a23fa5a");

    /// <summary>
    /// Feste ID des Verzeichnis in dem Dateien gespeichert werden, die für Abbinden verwendet werden.
    /// </summary>
    public static readonly Guid BindOffFolderId = new("a372a917-50dd-11d4-be63-00a0c9ecef97");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Abbinden-Dateien im Repository.
    /// </summary>
    public static readonly Guid BindOffVisibleRootFolderId = new("4d55434b-0000-0000-000e-4b41524c4900");
 
    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Abbinden-Dateien für KW-Maschinen im Repository.
    /// </summary>
    public static readonly Guid BindOffKwVisibleRootFolderId = new("ea3a963d-d4f4-4baa-8c27-86d8892747db");

    /// <summary>
    /// Feste ID des Standard-Abnahmeelements.
    /// </summary>
    public static readonly Guid DefaultNarrowingFillingId = new("06cbb041-d9dc-454b-99e0-c9f1429f6f37");

    /// <summary>
    /// Feste ID des Standard-Abnahmeelements.
    /// </summary>
    public static readonly Guid DefaultKwNarrowingFillingId = new("F95DBF85-2F1C-49FE-9A1E-0369CE817C02");
    
    /// <summary>
    /// Feste ID des Standard-Abbinde-Strickelements.
    /// </summary>
    public static readonly Guid DefaultBindOffKnittingElementId = new("a372a90f-50dd-11d4-be63-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Standard-Abbinde-Strickelements, am Ende.
    /// </summary>
    public static readonly Guid DefaultBindOffAtTheEndKnittingElementId = new("6259878e-bcc7-47bc-af19-9d2a58c4c49c");

    /// <summary>
    /// Feste ID des Standard-Abschlags.
    /// </summary>
    public static readonly Guid DefaultFadeOutFillingId = new("eeec02f2-dedc-4cf9-b533-aa83e245af09");

    /// <summary>
    /// Feste ID des Standard-Abschlags.
    /// </summary>
    public static readonly Guid DefaultKwFadeOutFillingId = new("e39f846f-7bc4-4bd2-a70e-b05e65d9127b");

    /// <summary>
    /// Feste ID des Standard-Abschlags.
    /// </summary>
    public static readonly Guid DefaultFadeOutJacquardFillingId = new("0F8350E7-0A8D-4ECD-B9E8-32A8B743757E");

    /// <summary>
    /// Feste ID des Standard-Aufschlags.
    /// </summary>
    public static readonly Guid DefaultWideningFillingId = new("eae7c1b2-e77e-4ab6-8418-7b3ff4275795");

    /// <summary>
    /// Feste ID des Standard-Aufschlags.
    /// </summary>
    public static readonly Guid DefaultKwWideningFillingId = new("70BC4BB8-D5B6-4DB9-B3A2-294BC29A576F");

    /// <summary>
    /// Feste ID des Standard-Peotinen.
    /// </summary>
    public static readonly Guid DefaultDoublingId = new("0c0be9e4-8338-40fc-bf91-5b50b311d21c");

    /// <summary>
    /// Feste ID des Standard-Peotinen.
    /// </summary>
    public static readonly Guid DefaultDoublingKwId = new("F38D785E-2B36-4756-B472-1F9FD6248DA8");

    /// <summary>
    /// Feste ID des Standard-Gestaltungen Ordners.
    /// </summary>
    public static readonly Guid DefaultDrawingFolderId = new("a0a00550-fc57-11d1-9847-0000f83179ce");

    /// <summary>
    /// Feste ID des Standard-Gestaltungen Ordners.
    /// </summary>
    public static readonly Guid DefaultDrawingBasicKnittingItemsFolderId = new("a0a00563-fc57-11d1-9847-0000f83179ce");

    /// <summary>
    /// Feste ID des Standard-Invers-Peotinen.
    /// </summary>
    public static readonly Guid DefaultInverseDoublingId = new("9a9cf080-b780-421a-9309-78b653988989");

    /// <summary>
    /// Feste ID des Standard-Invers-Peotinen.
    /// bis heute nicht vorhanden
    /// </summary>
    public static readonly Guid DefaultInverseDoublingKwId = Guid.Empty;
    /// <summary>
    /// Feste ID des Standard-Nadelaktionen.
    /// </summary>
    public static readonly Guid DefaultNeedleActionId = new("{a1159eba-629b-4cc7-93e3-203586fd1bf1}");

    /// <summary>
    /// Feste ID des Standard-Nadelaktionen.
    /// </summary>
    public static readonly Guid DefaultKwNeedleActionId = new("b227e1bc-8aea-4233-951f-ca09b0adaa24");


    /// <summary>
    /// Feste ID des Standard-Nach-Fangen Pressen-Aus Strickelements
    /// </summary>
    public static readonly Guid DefaultPickupAfterPressOffId = new("6151e80a-3a75-11d3-bdfd-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Standard-Start-Elements.
    /// </summary>
    public static readonly Guid DefaultStartId = Guid.Parse("ab43399f-d9a3-4386-836f-1782191a812a");

    /// <summary>
    /// Feste ID des Standard-Übergang am Ende der Intarsia (BeltTakeDown).
    /// </summary>
    public static readonly Guid DefaultJacquardIntarsiaTransitionEndId = new("ff0a48b5-90b7-46b5-baa8-bb5019335df9");


    /// <summary>
    /// Feste ID des Ordners mit allgemeinen Advanced-Shapes
    /// </summary>
    public static readonly Guid ShapesFolderId = new("E0CE4E9D-9F81-4B05-9C2C-2EFD8571EE67");

    /// <summary>
    /// Feste ID des Ordners mit Strickelementen für das Peotinen.
    /// </summary>
    public static readonly Guid DoublingFolderId = new("34fffff6-ecf6-4a53-ad06-347585b2e6c8");

    /// <summary>
    /// Feste ID des Ordners mit Strickelementen für das KnitWorks-Peotinen.
    /// </summary>
    public static readonly Guid DoublingKwFolderId = new("17479f9d-88de-4eb7-8cde-af66f3d58356");

    /// <summary>
    /// Feste ID des Ordners mit Strickelementen für das Abschlagen.
    /// </summary>
    public static readonly Guid FadeOutFolderId = new("4471d73d-1517-4989-a1ac-81239cfc4f9c");

    /// <summary>
    /// Feste ID des Ordners mit Strickelementen für das KnitWorks-Abschlagen.
    /// </summary>
    public static readonly Guid FadeOutKwFolderId = new("76fab4f8-964a-4a5b-b15e-f43b873b9295");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Abschlag-Dateien im Repository.
    /// </summary>
    public static readonly Guid FadeOutVisibleRootFolderId = new("4471d73d-1517-4989-a1ac-81239cfc4f9c");

    /// <summary>
    /// Feste ID des Ordners mit Strickelementen für das Jacquard - Abschlagen.
    /// </summary>
    public static readonly Guid FadeOutJacquardFolderId = new("d6e41fba-0444-4b2c-9abd-4ea33734a6c3");

    /// <summary>
    /// Feste ID des Ordners mit Strickelementen für das Jacquard - Abschlagen für KW-Systeme.
    /// </summary>
    public static readonly Guid FadeOutJacquardKwFolderId = new("939417b2-58ac-4747-ba7f-59bba6c9f476");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für das Unterteilen.
    /// </summary>
    public static readonly Guid FillingElementFolderId = new("fe498f4a-e670-11d2-bde0-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für das KnitWorks-Unterteilen.
    /// </summary>
    public static readonly Guid FillingElementKwFolderId = new("1fb3e96a-612d-4f97-8a50-bbeafaa7decb");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die Maschenfestigungen aus einem Teil.
    /// </summary>
    public static readonly Guid FloatAndLockOnePartFolderId = new("885b43d3-6779-49c2-accc-ec5d0a513a07");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die Maschenfestigungen aus zwei Teilen.
    /// </summary>
    public static readonly Guid FloatAndLockTwoPartsFolderId = new("db23d27f-e507-408b-aeec-68f8680d81f8");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die KnitWorks-Maschenfestigungen aus einem Teil.
    /// </summary>
    public static readonly Guid FloatAndLockKwOnePartFolderId = new("d4c3ec16-fe7b-4c06-b8bb-55f0ac606add");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die KnitWorks-Maschenfestigungen aus zwei Teilen.
    /// </summary>
    public static readonly Guid FloatAndLockKwTwoPartsFolderId = new("8f35036f-6b8b-4e93-a539-c55c3de2d5c5");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für das Invers-Peotinen.
    /// </summary>
    public static readonly Guid InverseDoublingFolderId = new("e9208676-a242-4ee0-9126-a64a3845dc03");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für das KnitWorks-Invers-Peotinen.
    /// </summary>
    public static readonly Guid InverseDoublingKwFolderId = new("37849e79-d193-4acd-b0e4-911d26b52f31");

    /// <summary>
    /// Feste ID des Ordners mit den Jacquard-Technikelementen.
    /// </summary>
    public static readonly Guid JacquardFolderId = new("238b81c0-775a-11d4-be73-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Ordners mit den Jacquard-Zierstich-Elementen.
    /// </summary>
    public static readonly Guid JacquardFancyStitchFolderId = new("97e76ee5-db17-4897-9830-7656a490123d");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelemnte für das Übergangsmodul am Ende der Intarsia.
    /// </summary>
    public static readonly Guid JacquardIntarsiaTransitionEndFolderId = new("742986cc-6853-4726-9ef8-032eeec02715");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelemnte für das Übergangsmodul am Anfang der Intarsia.
    /// </summary>
    public static readonly Guid JacquardIntarsiaTransitionStartFolderId = new("93cccf80-af24-48da-90df-c554eaa571b2");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelemnte für das Block-Übergangsmodul am Anfang der Intarsia.
    /// </summary>
    public static readonly Guid JacquardBlockTransitionStartFolderId = new("b73465e4-be1b-41ca-b7c3-288ca166da0e");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelemnte für das Block-Übergangsmodul am Ende der Intarsia.
    /// </summary>
    public static readonly Guid JacquardBlockTransitionEndFolderId = new("23e65369-851d-4aa7-b1da-589dd042e822");


    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die einstrickbekanntmachung zwischen den Teilen.
    /// </summary>
    public static readonly Guid KnitInBetweenPiecesFolderId = new("e3f40653-a583-11d4-be84-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die einstrickbekanntmachung zwischen Korpus und Armteilen.
    /// </summary>
    public static readonly Guid KnitInBetweenBodyAndSleeveKwFolderId = new("bec0c2e5-0216-4b16-bbc3-09e0f078de43");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen zum Garn einlegen.
    /// </summary>
    public static readonly Guid KnitYgHomeFolderId = new("6151e813-3a75-11d3-bdfd-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die mehrstufiegen Abnehmen.
    /// </summary>
    public static readonly Guid MultiStepNarrowingFolderId = new("34fffff6-ecf6-4a53-ad06-347585b2e6c8");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die KnitWorks-mehrstufiegen Abnehmen.
    /// </summary>
    public static readonly Guid MultiStepNarrowingKwFolderId = new("17479f9d-88de-4eb7-8cde-af66f3d58356");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Mehrstufiges-Abnehmen-Dateien im Repository.
    /// </summary>
    public static readonly Guid MultiStepNarrowingVisibleRootFolderId = new("34fffff6-ecf6-4a53-ad06-347585b2e6c8");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die mehrstufigen Zunehmen.
    /// </summary>
    public static readonly Guid MultiStepWideningFolderId = new("e9208676-a242-4ee0-9126-a64a3845dc03");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Mehrstufiges-Zunehmen-Dateien im Repository.
    /// </summary>
    public static readonly Guid MultiStepWideningVisibleRootFolderId = new("e9208676-a242-4ee0-9126-a64a3845dc03");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelemente für die Abnehmen
    /// </summary>
    public static readonly Guid NarrowingFolderId = new("4c9ef83d-ea81-11d3-be3b-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die Hals-Imitationen an Armteilen.
    /// </summary>
    public static readonly Guid ImitatedNeckProcessingFolderId = new("2fb248c4-04cf-4857-b4d3-e2c5e00989b6");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Abnehmen-Dateien im Repository.
    /// </summary>
    public static readonly Guid NarrowingVisibleRootFolderId = new("4d55434b-0000-0000-000d-4b41524c4900");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Abnehmen-Dateien im Repository für KW-Maschinen.
    /// </summary>
    public static readonly Guid NarrowingKwVisibleRootFolderId = new("1fdb9818-a643-4172-a66c-3908588c3e52");


    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die Nadelpresse aus, nach Pickup.
    /// </summary>
    public static readonly Guid PickupAfterPressOffFolderId = new("7e95f93f-39ab-11d3-bdfd-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen zum schließen mit Knoten.
    /// </summary>
    public static readonly Guid ProtectionRowsKnotFolderId = new("a99c8d40-26fc-4cb2-a101-e6cb327e8604");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen zum Schlingen mit Kamm.
    /// </summary>
    public static readonly Guid ProtectionRowsWithCombFolderId = new("bc5280e2-6431-11d3-be0c-00a0c9ecef97");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Schlingen-mit-Kamm-Dateien im Repository.
    /// </summary>
    public static readonly Guid ProtectionRowsWithCombVisibleRootFolderId = new("bc5280e2-6431-11d3-be0c-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen zum Schlingen ohne Kamm.
    /// </summary>
    public static readonly Guid ProtectionRowsWithoutCombFolderId = new("f1b693c5-0509-4ccb-85a5-ca6e1338cd4b");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Schlingen-ohne-Kamm-Dateien im Repository.
    /// </summary>
    public static readonly Guid ProtectionRowsWithoutCombVisibleRootFolderId = new("f1b693c5-0509-4ccb-85a5-ca6e1338cd4b");

    /// <summary>
    /// Feste ID des Ordners mit Strickelementen für die Rabattmarke.
    /// </summary>
    public static readonly Guid ShapeMarkFolderId = new("d28c962a-d85c-49ce-8015-212a4e79b40a");

    /// <summary>
    /// Feste ID des Ordners mit Strickelementen für die KnitWorks-Rabattmarke.
    /// </summary>
    public static readonly Guid ShapeMarkKwFolderId = new("c2604faa-b73a-4774-997c-d65250179287");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Rabatmarken-Dateien im Repository.
    /// </summary>
    public static readonly Guid ShapeMarkVisibleRootFolderId = new("d28c962a-d85c-49ce-8015-212a4e79b40a");

    /// <summary>
    /// Feste ID des Start-Ordners, mit den Strickelementen zum Start stricken.
    /// </summary>
    public static readonly Guid StartFolderId = new("80d232fe-857d-4af5-bfa5-0be3183d78d4");

    /// <summary>
    /// Feste ID des Start-Ordners für KnitWorks-Maschinen.
    /// </summary>
    public static readonly Guid StartKwFolderId = new("81d9d5ee-349f-41f2-a6bf-c5271a1578c7");

    /// <summary>
    /// Feste ID des Standard-Start-Moduls für KnitWorks-Maschinen.
    /// </summary>
    public static readonly Guid DefaultKwStartModule = new("29A969C3-D2F3-43CE-B453-9850D474EEE3");

    /// <summary>
    /// Feste ID des Start-Ordners, mit den Strickelementen zum Start stricken am Hals für geeven Zahlen.
    /// </summary>
    public static readonly Guid VStartNeckFolderId = new("fb05f2b0-9d7e-11d3-be1c-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Start-Ordners, mit den Strickelementen zum Start stricken am Hals für geeven Zahlen für KW-Maschinen.
    /// </summary>
    public static readonly Guid VStartNeckKwFolderId = new("dacbc8bf-2d36-4b57-8bf1-5386c55f7dbe");

    /// <summary>
    /// Feste ID des Ordners mit den Strickelementen für die Zunehmen.
    /// </summary>
    public static readonly Guid WideningFolderId = new("68427e62-06f8-11d4-be46-00a0c9ecef97");


    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Zunehmen-Dateien im Repository.
    /// </summary>
    public static readonly Guid WideningVisibleRootFolderId = new("4d55434b-0000-0000-000f-4b41524c4900");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Zunehmen-Dateien im Repository für KW-Maschinen.
    /// </summary>
    public static readonly Guid WideningKwVisibleRootFolderId = new("5d8cd15b-e1f2-4dd5-aa2e-7da51d84c2b5");

    /// <summary>
    /// Feste ID des sichtbaren Root-Verzeichnis von Start-Dateien im Repository.
    /// </summary>
    public static readonly Guid StartVisibleRootFolderId = new("6376952b-b858-11d3-be29-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Standard-EinStricken Ordners.
    /// </summary>
    public static readonly Guid KnitInDefaultFolderId = new("905a9b5d-d24b-400e-b41d-65500f85016f");

   /// <summary>
   /// Feste ID des Standard-EinStricken Ordners.
   /// </summary>
    public static readonly Guid KnitInKwDefaultFolderId = new("75ca49b3-a591-495c-8773-59417548d8d1");

    /// <summary>
    /// Feste ID des Standard-AbStricken Ordners.
    /// </summary>
    public static readonly Guid KnitOutDefaultFolderId = new("39b55ab0-4160-478d-8bb3-27623e4ddd4e");

    /// <summary>
    /// Feste ID des Standard-AbStricken Ordners.
    /// </summary>
    public static readonly Guid KnitOutKwDefaultFolderId = new("75ca49b3-a591-495c-8773-59417548d8d1");

    /// <summary>
    /// Feste ID des Standard-AbStricken-KnotenInMaschenrichung Ordners.
    /// </summary>
    public static readonly Guid KnitOutKnotDefaultFolderId = new("a5c8d2f6-0ce7-461d-8732-8b6e2c27c8a0");

    /// <summary>
    /// Feste ID des Standard-Schlingen-Modul mit Kamm.
    /// </summary>
    public static readonly Guid DefaultProtectionRowsModuleWithComb = new("bc5280df-6431-11d3-be0c-00a0c9ecef97");

    /// <summary>
    /// Feste ID des Standardmodulkombination Ordners.
    /// </summary>
    public static readonly Guid ColorArrangementDefaultFolderId = new("12e64a68-4abd-4424-a39d-bdd1970466ef");

    /// <summary>
    /// Feste ID des Standardmodulkombination Ordners.
    /// </summary>
    public static readonly Guid ColorArrangementDefaultKwFolderId = new("b9bc19c2-2fa4-468e-a59d-2a8dd231218e");

    /// <summary>
    /// Feste ID des Standardmodulkombination.
    /// </summary>
    public static readonly Guid ColorArrangementDefaultId = Guid.Parse("21FFD7AC-416E-41D2-8448-1E031364E022");

    /// <summary>
    /// Feste ID des Standardmodulkombination.
    /// </summary>
    public static readonly Guid ColorArrangementKwDefaultId = Guid.Parse("9BE610A2-CAEF-45CF-887E-82D3FFB0E7A3");

    /// <summary>
    /// Repository-Favoriten Ordner für 1x1 Technik Elemente
    /// </summary>
    public static readonly Guid KwOneXOneTechniqueFavoriteFolderId = new("e05e5e02-9224-4052-b58d-dd935b914fe1");
    /// <summary>
    /// Repository-Favoriten Ordner für alle Nadeln Technik Elemente
    /// </summary>
    public static readonly Guid KwAllNeedlesFavoriteFolderId = new("e99c1b8a-6299-4c24-bf99-e6c1906264b0");

    /// <summary>
    /// Repository-Favoriten Ordner für Technik-Elemente für die KW-Maschinen.
    /// </summary>
    public static IEnumerable<Guid> KwFolder
    {
        // The getter is an iterator, so every enumeration runs it again from the start and always
        // produces the same two ids in the same order. Nothing is cached, and no list is shared
        // between callers.
        get
        {
            // The 1x1 technique favourites folder is always yielded first. Callers that take the
            // first element get this folder.
            yield return KwOneXOneTechniqueFavoriteFolderId;
            // This is the last of exactly two entries. A new KW favourites folder only shows up
            // for callers once it gets its own yield here.
            yield return KwAllNeedlesFavoriteFolderId;
        }
    }

    #endregion Repository-Definitionen

    #region Strickmodul Definitionen

    /// <summary>
    /// Abnehmen-Strickmodul Petinet
    /// </summary>
    public static readonly Guid PetinetAsNarrowingModule = Guid.Parse("b3b517df-ca8e-4a11-a7e6-7ab9ff794ae9");

    /// <summary>
    /// Multigauge Transfer-In vom Grob auf Fein Id
    /// </summary>
    public static readonly Guid MultiGaugeTransferFineToCoarseId = Guid.Parse("fc5a1afc70c34217b48f9af10bdb3622");

    /// <summary>
    /// Feste ID des Standard-Ausfüllens Strickelements.
    /// </summary>
    public static readonly Guid DefaultFillKnittingElementId = new("a1159eba-629b-4cc7-93e3-203586fd1bf1");

    /// <summary>
    /// Feste ID des Strickelements-Abkettung-Oberfläche
    /// </summary>
    public static readonly Guid BorderFixationFolderId = Guid.Parse("3d2d6c8a-b8c6-4f86-af20-02ed67a86df0");

    /// <summary>
    /// Feste ID des Strickelements-Abkettung-VerschweißungOderÜbernähen, Strickelements-Abkettung-MitteOderSpitze
    /// </summary>
    public static readonly Guid BorderFixationSubFolderId = Guid.Parse("2b63afac-8af5-4580-9162-2a5485e04c91");

    #endregion Strickmodul-Definitionen

    #region PatternData Definitionen

    /// <summary>
    /// Feste ID des Standard-Modulkombination.
    /// </summary>
    public static readonly Guid DefaultModuleArrangementId = new("63612134-5FA4-461A-8A65-E9F96EEFAFAD");

    /// <summary>
    /// Feste ID des Standard-Modulkombination für KnitWorks.
    /// </summary>
    public static readonly Guid DefaultModuleArrangementKwId = new("E0A968EF-DE78-482D-BB52-0ECAF970B145");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Strickmodule.
    /// </summary>
    public static readonly Guid DefaultPatternElementId = new("5D9BAE25-19B0-4A2C-B516-89B6E2B02BE5");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Strickmodule.
    /// </summary>
    public static readonly Guid DefaultPatternElement1x1Id = new("9A8F4B96-211C-4C31-8B87-0E7A396E1FCE");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Strickmodule.
    /// </summary>
    public static readonly Guid DefaultPatternElementKwId = new("7ED6CC11-2208-4517-A236-C89C57CDF77A");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Gestaltungen.
    /// </summary>
    public static readonly Guid DefaultDrawingElementId = new("10834364-31B7-40AC-81F1-75D02B53A205");

    /// <summary>
    /// Feste ID des Grundtechnikeletements für KnitWorks.
    /// </summary>
    public static readonly Guid DefaultDrawingElementKw1x1L0Id = new("740430F3-B3EB-493E-87C9-7F790661A862");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Gestaltungen.
    /// </summary>
    public static readonly Guid DefaultDrawingElement1x1Id = new("66BD9573-33A5-4582-8B08-9C9B5C536299");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Technikmodule.
    /// </summary>
    public static readonly Guid DefaultTechnicElementId = new("A88E4F2A-1BD0-4F8D-A39C-CB99B23F84AE");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Technik-Module für KW-Maschinen.
    /// </summary>
    public static readonly Guid DefaultTechnicElementKwId = new("C89B3290-7F4A-481F-AF93-BB76B39C5DBD");

    /// <summary>
    /// Feste ID des Standard-Technikelements 1x1.
    /// </summary>
    public static readonly Guid DefaultTechnicElement1x1Id = new("2B3E6B3C-FB42-4968-9AF9-1F109E2E539A");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Gestaltungen.
    /// </summary>
    public static readonly Guid DefaultDesignTechnicElementId = new("F08A31B7-581D-4CEB-9E4D-166B944344AF");

    /// <summary>
    /// Feste ID des Standard-Gestaltungtechnikelements 1x1.
    /// </summary>
    public static readonly Guid DefaultDesignTechnicElement1x1Id = new("D6C69A1A-B35A-4F77-8C41-83A5F5DB1314");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Abschlagenmodule.
    /// </summary>
    public static readonly Guid DefaultFormNarrowingElementId = new("60D6F5C7-E25F-4573-AB2F-0E8A9D1BBE15");

    /// <summary>
    /// Feste ID des Standard-Formabnahmeelements 1x1.
    /// </summary>
    public static readonly Guid DefaultFormNarrowingElement1x1Id = new("2BD448E4-579E-4348-8E1F-8859ACAC879F");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Aufschlagenmodule.
    /// </summary>
    public static readonly Guid DefaultFormWideningElementId = new("371FD67B-FA92-4C95-A7DB-BD96C8470D8B");

    /// <summary>
    /// Feste ID des Standard-Formaufschlageelements 1x1.
    /// </summary>
    public static readonly Guid DefaultFormWideningElement1x1Id = new("6E358BA1-F0F7-4204-81F4-3FBBDCED2EAC");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Abbindenmodule.
    /// </summary>
    public static readonly Guid DefaultFormBindOffElementId = new("FB1AF246-0C53-40EC-8F27-C800B15AE247");

    /// <summary>
    /// Feste ID des Standard-Formabbindenelements 1x1.
    /// </summary>
    public static readonly Guid DefaultFormBindOffElement1x1Id = new("B75D1463-327E-4B9C-B739-83D0DCC9B289");

    /// <summary>
    /// Feste ID des Standard-Strickelements für Strickmodule.
    /// </summary>
    public static readonly Guid DefaultJacquardElementId = new("C6D0C66E-ADA0-4883-A1E7-BEA18A5EF1DA");

    /// <summary>
    /// Feste ID des Standard-Jacquardtechnikelements 1x1.
    /// </summary>
    public static readonly Guid DefaultJacquardElement1x1Id = new("2E643374-42DD-4BD6-906B-4BAC9BCE6D06");

    #endregion PatternData Definitionen

    #region Technik Element Definitionen

    /// <summary>
    /// Feste ID des Repository-Verzeichnis für die allgemeinen CombThread-Files in der Datenverwaltung.
    /// </summary>
    public static readonly Guid RootCombThreadFolderId = new("4d55434b-0000-0000-0009-4b41524c4900");

    /// <summary>
    /// Feste ID des Repository-Verzeichnis für die DALRANIX-CombThread-Files in der Datenverwaltung.
    /// </summary>
    public static readonly Guid DalranixCombThreadFolderId = new("539539A0-25E3-4BD6-82C0-2BEF27395482");

    /// <summary>
    /// Feste ID des Repository-Verzeichnis für die USER-CombThread-Files in der Datenverwaltung.
    /// </summary>
    public static readonly Guid UserCombThreadFolderId = new("30EF9AD5-31FE-42B0-B1A5-8C42EC85BB2D");

    /// <summary>
    /// Feste ID des Repository-Verzeichnis für die allgemeinen KW-CombThread-Files in der Datenverwaltung.
    /// </summary>
    public static readonly Guid RootCombThreadKwFolderId = new("44e92a8f-7baa-4387-b190-c8739c337ca3");

    /// <summary>
    /// Feste ID des Repository-Verzeichnis für die DALRANIX-KW-CombThread-Files in der Datenverwaltung.
    /// </summary>
    public static readonly Guid DalranixCombThreadKwFolderId = new("3b0c641c-d657-4cf8-8611-9429be980d70");

    /// <summary>
    /// Feste ID des Repository-Verzeichnis für die USER-KW-CombThread-Files in der Datenverwaltung.
    /// </summary>
    public static readonly Guid UserCombThreadKwFolderId = new("93d6e0c9-bb4a-4447-ada3-3f5d8de5fbf8");

    /// <summary>
    /// Die feste Id für den 1 Plattenkamm.
    /// </summary>
    public static readonly Guid Combthread1Piece = Guid.Parse("e83470ea-547c-4b6e-ae35-c6b747bbadc3");

    /// <summary>
    /// Die feste Id für den 1 Plattenkamm bei einer Rundmaschine mit einem Schlitten.
    /// </summary>
    public static readonly Guid Combthread1Piece32 = Guid.Parse("fed62158-5561-45a2-909b-845efa878ec4");

    /// <summary>
    /// Die feste Id für den 2 Plattenkamm.
    /// </summary>
    public static readonly Guid Combthread2Pieces = Guid.Parse("9c43c9a9-1712-490f-937a-9aa9d3cedfd6");

    /// <summary>
    /// Die feste Id für den 2 Plattenkamm bei einer Rundmaschine mit einem Schlitten.
    /// </summary>
    public static readonly Guid Combthread2Pieces32 = Guid.Parse("83E5E922-31B7-4447-B904-88349579E528");

    /// <summary>
    /// Die feste Id für den 2 Plattenkamm in Tandem-Bauweise.
    /// </summary>
    public static readonly Guid Combthread2PiecesTandem = Guid.Parse("cd4065c6-12b5-4d7f-869e-2c558c6bd424");

    /// <summary>
    /// Die feste Id für den 2 Plattenkamm bei einer Rundmaschine mit einem Schlitten in Tandem-Bauweise.
    /// </summary>
    public static readonly Guid Combthread2Pieces32Tandem = Guid.Parse("4F9DDB09-7595-4DED-AB7F-3FD50527C459");

    /// <summary>
    /// Die feste Id für den 1-Plattenkamm.
    /// </summary>
    public static readonly Guid Combthread1Piecex30S = Guid.Parse("4B760495-6E05-4939-9516-FFE0C673342A");

    /// <summary>
    /// Die id für den 2-Plattenkamm.
    /// </summary>
    public static readonly Guid Combthread2Piecesx30S = Guid.Parse("ac6b45e9-6587-4324-837c-ad770750d321");

    /// <summary>
    /// Die feste Id für den 1 Plattenkamm vom Typ2.
    /// </summary>
    public static readonly Guid Combthread1PieceType2 = Guid.Parse("b699b6d0-6fee-4327-86ce-1fb64ce13dbe");

    /// <summary>
    /// Die feste Id für den 1 Plattenkamm bei einer Rundmaschine mit einem Schlitten vom Typ2.
    /// </summary>
    public static readonly Guid Combthread1Piece32Type2 = Guid.Parse("23e145e8-184f-43bf-a086-46781d070adb");

    /// <summary>
    /// Die feste Id für den 2 Plattenkamm vom Typ2.
    /// </summary>
    public static readonly Guid Combthread2PiecesType2 = Guid.Parse("e5415eba-a0b2-4358-9875-d320d6535491");

    /// <summary>
    /// Die feste Id für den 2 Plattenkamm bei einer Rundmaschine mit einem Schlitten vom Typ2.
    /// </summary>
    public static readonly Guid Combthread2Pieces32Type2 = Guid.Parse("e010ee12-e5c9-4354-a700-2fc5584391e3");

    /// <summary>
    /// Die feste Id für den 1 Plattenkamm für Performance modul vom Typ2.
    /// </summary>
    public static readonly Guid Combthread1PieceType2BMS = Guid.Parse("07543af2-44c5-4793-881d-856d43ddbcde");

    /// <summary>
    /// Die feste Id für den 2 Plattenkamm für Performance modul vom Typ2.
    /// </summary>
    public static readonly Guid Combthread2PiecesType2BMS = Guid.Parse("5EE01332-5672-4E6B-B967-E677FCE67030");

    /// <summary>
    /// Die feste Id für den 1 Plattenkamm für Performance modul vom Typ2.
    /// </summary>
    public static readonly Guid Combthread1PieceType2CES = Guid.Parse("8E66C3B2-6A3A-4CA5-92C6-06899B30F950");

    /// <summary>
    /// Die feste Id für den 2 Plattenkamm vom Typ2.
    /// </summary>
    public static readonly Guid Combthread2PiecesType2CES = Guid.Parse("98E9F300-34FC-43D7-B8FC-2A7CC3DFADC5");

    /// <summary>
    /// Die feste Id für den 1-Plattenkamm für KW-Maschinen.
    /// </summary>
    public static readonly Guid Combthread1PieceKw = Guid.Parse("6272398C-A0E5-400C-93E4-887687795A02");

    /// <summary>
    /// Die feste Id für den 1 Plattenkamm vom Typ2 für KW-Maschinen.
    /// </summary>
    public static readonly Guid Combthread1PieceType2Kw = Guid.Parse("76B1BAE1-AB04-495E-AAFB-555CC2009460");

    /// <summary>
    /// Die feste Id für den 1 Plattenkamm für KW-Maschinen.
    /// </summary>
    public static readonly Guid Combthread1Piecex30SKw = Guid.Parse("86D1EAB2-C772-454A-9949-A38C69B5473B");

    /// <summary>
    /// Repository Id für den Übergang im Übernehmen für die Riemenabnahme
    /// </summary>
    public static readonly Guid KnittingPieceTransitionForBeltTakeDown = Guid.Parse("F738F1B8-20F6-4687-9862-2B1E3325AD59");

    /// <summary>
    /// Feste ID des Repository-Verzeichnis in welchem alle allgemeinen KnittingPieceTransition-Dateien im Hauptverzeichnis im Repository gespeichert werden.
    /// </summary>
    public static readonly Guid RootKnittingPieceTransitionFolderId = Guid.Parse("76366496-b81c-403d-9e88-7b43b3b781cd");

    /// <summary>
    /// Feste ID des Repository-Verzeichnis in welchem alle Dalranix-KnittingPieceTransition-Dateien im Hauptverzeichnis im Repository gespeichert werden.
    /// </summary>
    public static readonly Guid DalranixKnittingPieceTransitionFolderId = Guid.Parse("6dc10b11-d99e-4496-ab17-045ea72b1069");

    /// <summary>
    /// Feste ID des Repository-Verzeichnis in welchem alle User-KnittingPieceTransition-Dateien im Hauptverzeichnis im Repository gespeichert werden.
    /// </summary>
    public static readonly Guid UserKnittingPieceTransitionFolderId = Guid.Parse("87cf79ae-376e-428a-9722-885b05ba9cc5");


    #endregion Technik Element Definitionen

    #region Start Element Definitionen

    /// <summary>
    /// Feste ID des Natürlichen Start-Elements für geeven Zahlen.
    /// </summary>
    public static readonly Guid StartVNeckEvenNumbered = Guid.Parse("03007117-C6CD-4C57-8834-7D61592CFD78");

    /// <summary>
    /// Feste ID des Natürlichen Start-Elements für ungeeven Zahlen.
    /// </summary>
    public static readonly Guid StartVNeckUnevenNumbered = Guid.Parse("759664F2-563F-40D2-B7FF-1AFB71B1E50A");

    /// <summary>
    /// Feste ID des Natürlichen Start-Elements für geeven Zahlen.
    /// </summary>
    public static readonly Guid StartVNeckEvenNumberedKw = Guid.Parse("E4337BCB-44DA-4174-AA1B-22E4B3713BC2");

    /// <summary>
    /// Feste ID des Natürlichen Start-Elements für ungeeven Zahlen.
    /// </summary>
    public static readonly Guid StartVNeckUnevenNumberedKw = Guid.Parse("198B3731-879E-48DB-9756-DE837B030F8B");

    #endregion Start Element Definitionen

    #region Transfer Element Definitionen

    /// <summary>
    /// Feste ID des Transfer Element ChangeOrientation pulling (NiNa)
    /// </summary>
    public static readonly Guid TransferSurroundingFrontToRear = Guid.Parse("298E09D7-FC24-432E-A7F9-F11735BFFEEF");

    /// <summary>
    /// Feste ID des Transfer Element ChangeOrientation pulling (NiNa)
    /// </summary>
    public static readonly Guid TransferSurroundingRearToFront = Guid.Parse("D06C5406-E766-4D05-8FBF-DF74B098796D");

    /// <summary>
    /// Feste ID des Float & Lock Element Oberteil 8 von 16 gasseten Nadeln in B
    /// </summary>
    public static readonly Guid FloatLock_0_8_B = Guid.Parse("43C16FA7-FDA1-4E8D-8E4D-DD9E1EB86F3E");

    /// <summary>
    /// Feste ID des Float & Lock Element Unterteil 8 von 16 gasseten Nadeln in B
    /// </summary>
    public static readonly Guid FloatLock_8_8_B = Guid.Parse("926B2B58-DCC6-410E-B65D-0C0E020FB74E");

    /// <summary>
    /// Feste ID des Float & Lock Element Oberteil 16 von 32 gasseten Nadeln in B
    /// </summary>
    public static readonly Guid FloatLock_0_16_B = Guid.Parse("167A8831-FCE6-439E-B5AB-9779BBCEC9F0");

    /// <summary>
    /// Feste ID des Float & Lock Element Unterteil 16 von 32 gasseten Nadeln in B
    /// </summary>
    public static readonly Guid FloatLock_16_16_B = Guid.Parse("2741D530-8ADD-4B8D-B9D1-E089F8A73980");

    #endregion Transfer Element Definitionen
}
