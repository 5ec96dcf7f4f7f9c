/*
 * Wraps one repository knitting element for the explorer list. Most display properties pass
 * straight through to the repository module, and its fabric type, module type and subtype are
 * mapped to translation resource keys. On construction an asynchronous metadata load starts,
 * guarded by a ManualResetEvent. AreMetaDataLoaded waits up to one second on that event, and when
 * loading ends the event is set, dropped and every property is re-raised. Double-click launches
 * the application to edit the item. EditProperties opens a modal properties dialog on the loaded
 * module data and, unless the item counts as shared, writes each change back to the repository as
 * it happens.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using KnitExplorer.RepositoryProviderViewModels.Helpers;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.KnittingElement.KnittingElementProperties;
using Phx.Extensions;
namespace KnitExplorer.RepositoryProviderViewModels.Items;

public class RepositoryKnittingElementViewModel
: RepositoryItemBaseViewModel
{
    /// <summary>
    /// Created unset when InitializeRepositoryData starts and set then nulled once the load
    /// finishes, so a null field means loading has ended.
    /// </summary>
    private ManualResetEvent loadMetaDataLock;

    public IRepositoryModule RepositoryModule { get; }

    /// <summary>
    /// Each read asks the module for its data again; on null it shows a warning naming the item and
    /// returns null, so every failed read shows the box and callers such as EditProperties must
    /// check for null.
    /// </summary>
    [CanBeNull]
    public IModuleData ModuleData
    {
        get
        {
            var module = RepositoryModule.ModuleData;

            if (module != null)
            {
                return module;
            }

            var message      = $"{Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{DisplayName}";
            var caption      = Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();
            PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);

            return null;
        }
    }

    public ModuleTypes ModuleType
    {
        get => RepositoryModule.ModuleType;
    }

    public ModuleSubTypes ModuleSubType
    {
        get => RepositoryModule.ModuleSubType;
    }

    public int? Width
    {
        get => RepositoryModule.Width;
    }

    /// <summary>
    /// A null fabric type compares unequal to Kw and gives false.
    /// </summary>
    public bool IsKw
    {
        get => RepositoryModule.FabricType == Phx.Components.Data.PatternData.FabricType.Kw;
    }
    
    public int? VisualRowHeight
    {
        get => RepositoryModule.VisualRowHeight;
    }

    public int? TechnicRowHeight
    {
        get => RepositoryModule.TechnicRowHeight;
    }
    
    public FabricType? FabricType
    {
        get => RepositoryModule.FabricType;
    }

    public override string Description
    {
        get => RepositoryModule.Description;
    }
    
    /// <summary>
    /// Uses the fabric thumbnail only when the provider's default fabric thumbnail state is On and
    /// the module actually has one; otherwise the plain thumbnail is shown.
    /// </summary>
    public override ImageSource DisplayBitmap
    {
        get =>
            ProviderViewModel.DefaultFabricThumbnailState == FabricThumbnailStateType.On &&
            RepositoryModule.FabricThumbnail != null
                ? RepositoryModule.FabricThumbnail
                : RepositoryModule.Thumbnail;
    }

    /// <summary>
    /// Missing dates become DateTime.MinValue so sorting and binding always get a value.
    /// </summary>
    public override DateTime DateLastModify
    {
        get => RepositoryModule.DateLastModify ?? DateTime.MinValue;
    }
    public override DateTime DateCreated
    {
        get => RepositoryModule.DateCreated ?? DateTime.MinValue;
    }

    public override string Author
    {
        get => RepositoryModule.Author;
    }

    public string Processor
    {
        get => RepositoryModule.Processor;
    }
    public string AppVersion
    {
        get => RepositoryModule.AppVersion;
    }

    /// <summary>
    /// The storage schema is fetched from the dependency injection factory on each read; a positive
    /// CompareToCurrent result for the module's file schema marks the item incompatible, which
    /// CanEditProperties uses to block editing.
    /// </summary>
    public bool IsFileVersionIncompatible
    {
        get => DependencyInjectionFactory.GetInstance<IStorageSchema>().CompareToCurrent(RepositoryModule.FileSchema) > 0;
    }
         
    /// <summary>
    /// Only a positive ValidOfVersion counts as valid; PublishKnitExplorerSelection skips items
    /// where this is false.
    /// </summary>
    public bool IsValid
    {
        get => RepositoryModule.ValidOfVersion > 0;
    }

    #region Resources
    /// <summary>
    /// Returns a resource key rather than translated text; any fabric type other than FullyFashion
    /// or Kw, including null, gives an empty string.
    /// </summary>
    public override string TextResourceFabricType
    {
        // Produkte können einen dynamischen Stoffnamen haben, das geht aber aus den Product hervor.
        // Dies ist zur Anzeige gedacht wenn kein Produkt-PatternFile benutzt wird.
        get
        {
            switch (RepositoryModule.FabricType)
            {
                case Phx.Components.Data.PatternData.FabricType.FullyFashion:
                    return "FabricTypeFullyFashionProperty";
                case Phx.Components.Data.PatternData.FabricType.Kw:
                    return "FabricTypeKwProperty";
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Returns a translation key; some keys carry an EnumToString prefix while others are the bare
    /// type name, and unmapped types give an empty string.
    /// </summary>
    public string TextResourceKnittingElementType
    {
        get
        {
            switch (RepositoryModule.ModuleType)
            {
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.DrawingModule:
                    return "EnumToString_KnittingElementTypes_DrawingModule";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.TechnicModule:
                    return "EnumToString_KnittingElementTypes_TechnicModule";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.StartElement:
                    return "EnumToString_KnittingElementTypes_StartElement";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.NarrowingFormModule:
                    return "NarrowingFormModule";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.MultiNarrowingFormModule:
                    return "MultiNarrowingFormModule";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.WideningFormModule:
                    return "WideningFormModule";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.MultiWideningFormModule:
                    return "MultiWideningFormModule";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.BindOffFormModule:
                    return "BindOffFormModule";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.JacquardElement:
                    return "JacquardElement";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.DesignTechnicModule:
                    return "DesignTechnicModule";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.TechnicFormModule:
                    return "TechnicFormModule";
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Unmapped subtypes, including the default, fall through to an empty string, which
    /// SubTypeTextVisible uses to hide the subtype text.
    /// </summary>
    public string TextResourceKnittingElementSubType
    {
        get
        {
            switch (RepositoryModule.ModuleSubType)
            {
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.IntarsiaKnitIn:
                    return "KnittingElementSubTypes_IntarsiaKnitIn";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.IntarsiaKnitInBinding:
                    return "KnittingElementSubTypes_IntarsiaKnitInBinding";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.IntarsiaKnitOut:
                    return "KnittingElementSubTypes_IntarsiaKnitOut";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.IntarsiaKnitOutBinding:
                    return "KnittingElementSubTypes_IntarsiaKnitOutBinding";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.IntarsiaBinding:
                    return "KnittingElementSubTypes_IntarsiaBinding";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.IntarsiaFeedIn:
                    return "KnittingElementSubTypes_IntarsiaFeedIn";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.BorderFixation:
                    return "KnittingElementSubTypes_BorderFixation";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.ProtectionRowsWithComb:
                    return "KnittingElementSubTypes_ProtectionRowsWithComb";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.ProtectionRowsWithoutComb:
                    return "KnittingElementSubTypes_ProtectionRowsWithoutComb";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.YGHome:
                    return "KnittingElementSubTypes_YGHome";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.MultiGaugeTransferCoarseToFineSplit:
                    return "KnittingElementSubTypes_MultiGaugeTransferCoarseToFineSplit";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.MultiGaugeTransferCoarseToFineStitch:
                    return "KnittingElementSubTypes_MultiGaugeTransferCoarseToFineStitch";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.MultiGaugeTransferFineToCoarse:
                    return "KnittingElementSubTypes_MultiGaugeTransferFineToCoarse";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.NetPickupIntarsiaJacquard:
                    return "KnittingElementSubTypes_NetPickupIntarsiaJacquard";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.NetPickupBlockJacquard:
                    return "KnittingElementSubTypes_NetPickupBlockJacquard";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.NetEndBlockJacquard:
                    return "KnittingElementSubTypes_NetEndBlockJacquard";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.NetEndIntarsiaJacquard:
                    return "KnittingElementSubTypes_NetEndIntarsiaJacquard";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.FancyStitchJacquard:
                    return "KnittingElementSubTypes_FancyStitchJacquard";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.CombYarn1Piece:
                    return "KnittingElementSubTypes_CombYarn1Piece";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.CombYarn2Piece:
                    return "KnittingElementSubTypes_CombYarn2Piece";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.FloatAndLock1Piece:
                    return "KnittingElementSubTypes_FloatAndLock1Piece";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.FloatAndLock2Piece:
                    return "KnittingElementSubTypes_FloatAndLock2Piece";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.KnitInEmptyRoom2Piece:
                    return "KnittingElementSubTypes_KnitInEmptyRoom2Piece";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.JacquardEmpty:
                    return "JacquardType_Empty";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.JacquardNetFull:
                // other version: case ModuleSubTypes.DesignJacquardNetFullWithManualColoring: (no such member here)
                    return "JacquardType_NetFull";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.JacquardNet1x2:
                    return "JacquardType_Net1x2";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.JacquardNet1x3:
                    return "JacquardType_Net1x3";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.JacquardNet1x4:
                    return "JacquardType_Net1x4";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.JacquardStripeTwill:
                    return "JacquardType_StripeTwill";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.MultiGauge:
                    return "KETypeDrawingModuleIsMultiGauge";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.KnittingTransitionBeltTakeDown:
                    return "KnittingElementSubTypes_KnittingTransitionBeltTakeDown";
                case Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes.KnittingTransitionBeltTakeDown2Piece:
                    return "KnittingElementSubTypes_KnittingTransitionBeltTakeDown2Piece";
                case ModuleSubTypes.KwStartAllTubularsTogether:
                    return "KnittingElementSubTypes_KwStartAllTubularsTogether";
                case ModuleSubTypes.KwStartLongTubularWithProtectionThread:
                    return "KnittingElementSubTypes_KwStartLongTubularWithProtectionThread";
                case ModuleSubTypes.KwStartLongTubularWithoutProtectionThread:
                    return "KnittingElementSubTypes_KwStartLongTubularWithoutProtectionThread";
                case ModuleSubTypes.KwStartShortTubularWithProtectionThread:
                    return "KnittingElementSubTypes_KwStartShortTubularWithProtectionThread";
                case ModuleSubTypes.KwStartShortTubularWithoutProtectionThread:
                    return "KnittingElementSubTypes_KwStartShortTubularWithoutProtectionThread";
            }

            return string.Empty;
        }
    }
    #endregion

    /// <summary>
    /// Missing dimensions become int.MinValue, e.g. Width 40 with no row heights yields (40,
    /// MinValue, MinValue).
    /// </summary>
    public override RepositoryObjectSize ObjectSize
    {
        get => new (
                     Width            ?? int.MinValue,
                     VisualRowHeight  ?? int.MinValue,
                     TechnicRowHeight ?? int.MinValue
                    );
    }

    /// <summary>
    /// While loading, this blocks the calling thread for up to one second and returns false if the
    /// event stays unset; after loading the field is null, the null-conditional gives null, which
    /// is not false, so it returns true at once.
    /// </summary>
    public bool AreMetaDataLoaded
    {
        get => loadMetaDataLock?.WaitOne(1000) != false; // Warten bis Zugriff erlaubt ist / maximal 1 Sekunde 
    }

    /// <summary>
    /// Compares against string.Empty, the value the subtype mapping returns for unmapped subtypes.
    /// </summary>
    public bool SubTypeTextVisible
    {
        get => TextResourceKnittingElementSubType != string.Empty;
    }

    /// <summary>
    /// RepositoryModule must be assigned before InitializeRepositoryData runs, because that method
    /// reads it synchronously before its first await; the constructor then returns while the load
    /// may still be running.
    /// </summary>
    public RepositoryKnittingElementViewModel
    (
        IRepositoryModule            repositoryModule,
        RepositoryProviderViewModel providerViewModel
    )
        :
         base(repositoryModule, providerViewModel)
    {
        RepositoryModule = repositoryModule;

        InitializeRepositoryData();
    }

    /// <summary>
    /// Only valid items publish their id; with no InterProcessData nothing is published.
    /// </summary>
    internal override void PublishKnitExplorerSelection()
    {
        if (IsValid)
        {
            InterProcessData?.SetKnitExplorerSelection(ItemId.ToString());
        }
    }

    /// <summary>
    /// Only the left button acts; in design mode a message refuses to open the element, otherwise
    /// the application is started with the repository item edition option and this ItemId.
    /// </summary>
    public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left)
        {
            return;
        }

        if (KnitExplorer.MainWindow.ViewModel.MainWindow.MainWindowKnitExplorerViewModel.IsDesign)
        {
            PhxMessageBox.Show(Translation["KnitExplorer_Label_OpenOnlyPatternElements"].ToString());
            return;
        }
        
        ProcessStarter.StartPhxApp($"-{StartOptions.RepositoryItemEdition}:{ItemId}");
    }

    /// <summary>
    /// Editing is blocked only by an incompatible file schema.
    /// </summary>
    public override bool CanEditProperties => !IsFileVersionIncompatible;
    
    /// <summary>
    /// Opens the knitting element properties dialog modally on the module data; if that data cannot
    /// be read, ModuleData has already warned and the method returns without opening anything.
    /// </summary>
    internal void EditProperties()
    {
        IRepositoryItemBase repositoryItem = RepositoryModule;
        var                knittingElement = ModuleData;

        if (knittingElement == null)
        {
            return;
        }
        // The previous override cursor is kept so the wait cursor covers only dialog setup and is
        // restored before the modal call.
        var cursor = System.Windows.Input.Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;

        // Firmware items start out shared; share items also become shared when their share is
        // offline or needs synchronizing, and shared means read-only dialog with no write-back.
        var isShared = IsFirmware;
                    
        if (repositoryItem.RepositoryKind == RepositoryKind.Share &&
           (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
        {
            isShared = true;
        }

        // Captured before the dialog so a change made while it is open can be detected afterwards.
        var isReadOnly = repositoryItem.IsReadOnly;
        var knittElementPropertiesDlg = DependencyInjectionFactory.GetInstance<IKnittingElementPropertiesDialog>();
        knittElementPropertiesDlg.Init(knittingElement, repositoryItem);

        // If we are in the IsShareOffline state we should not connect the events, because
        // we call an IRepositoryModule.SetModuleData which is not allowed and crashes the
        // application.
        if (!isShared)
        {
            knittingElement.Changed += OnModuleDataChanged;
            knittingElement.MetaData.Changed += OnMetaDataChanged;
            // Only regions present at this moment receive the handler.
            knittingElement.StateData.Regions.ForEach(r => r.Changed += OnRegionDataChanged);
            knittingElement.MetaData.Thumbnail.Changed += OnModuleThumbnailChanged;
        }

        // The dialog is read-only exactly when no write-back handlers were attached.
        knittElementPropertiesDlg.IsReadOnly = isShared;

        // Restored before DoModal because the modal call blocks until the dialog closes.
        Mouse.OverrideCursor = cursor;
        knittElementPropertiesDlg.DoModal(System.Windows.Application.Current.MainWindow, false);

        // Detaching after the dialog closes stops later changes to the same data object from
        // writing to the repository.
        if (!isShared)
        {
            knittingElement.Changed -= OnModuleDataChanged;
            knittingElement.MetaData.Changed -= OnMetaDataChanged;
            knittingElement.StateData.Regions.ForEach(r => r.Changed -= OnRegionDataChanged);
            knittingElement.MetaData.Thumbnail.Changed -= OnModuleThumbnailChanged;
        }

        // Compared with the value captured before the dialog; only a change triggers a full
        // refresh.
        if (isReadOnly != repositoryItem.IsReadOnly)
        {
            // Der Status ReadOnly hat sich geändert. Wert in der View auffrischen:
            OnAllPropertiesChanged();
        }
        
        return;

        // Every change event, whatever property it names, leads to a full SetModuleData write.
        void OnModuleDataChanged(object sender, EventArgs<ModuleDataProperties> e) => SetModuleData();
        void OnRegionDataChanged(object sender, EventArgs<ModuleRegionDataProperties> e) => SetModuleData();
        void OnModuleThumbnailChanged(object sender, EventArgs<ThumbnailProperties> e) => SetModuleData();
        void OnMetaDataChanged(object sender, EventArgs<ModuleMetaDataProperties> e)
        {
            // MetaData.IsModified = 3 wird beim Abspeichern automatisch gesetzt. Bei dieser Eigenschaftsänderung soll RepositoryModule.SetModuleData nicht aufgerufen werden.
            if (false /* other version: e.Argument == ModuleMetaDataProperties.IsModified (no such property here) */)
            {
                return;
            }
            SetModuleData();
        }

        // A failed write is reported through the provider, but the handlers are reattached either
        // way, so the next edit tries again.
        void SetModuleData()
        {
            // The event must be disconnected when Set function is called, because it could happen that two consecutive events are arising.
            knittingElement.Changed                       -= OnModuleDataChanged;
            knittingElement.MetaData.Changed              -= OnMetaDataChanged;
            knittingElement.StateData.Regions.ForEach(r => r.Changed                       -= OnRegionDataChanged);
            knittingElement.MetaData.Thumbnail.Changed   -= OnModuleThumbnailChanged;

            var result = RepositoryModule.SetModuleData(knittingElement);
            
            if (result != RepositoryProviderResult.Success)
            {
                ProviderViewModel.HandleErrorsInProviderActions(result, Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
            }
            
            knittingElement.Changed                      += OnModuleDataChanged;
            knittingElement.MetaData.Changed             += OnMetaDataChanged;
            knittingElement.StateData.Regions.ForEach(r => r.Changed                      += OnRegionDataChanged);
            knittingElement.MetaData.Thumbnail.Changed += OnModuleThumbnailChanged;
        }
    }

    /// <summary>
    /// Async void, called from the constructor: it runs synchronously until the await, then
    /// finishes later. A failing load is swallowed, yet the event is still set and the properties
    /// re-raised, so waiters are released either way.
    /// </summary>
    private async void InitializeRepositoryData()
    {
        // Einige Eigenschaften der RepositoryItems werden mühevoll eingelesen und sind nicht als Cache vorhanden. Diese werden von der ListView nicht sofort angefragt.  
        loadMetaDataLock = new ManualResetEvent(false);
        try
        {
            await RepositoryModule.LoadMetaDataAsync();
        }
        catch (Exception)
        {
            // Metadata stays unavailable; the item keeps showing the data already at hand.
        }
        if (loadMetaDataLock != null)
        {
            // Setting before nulling releases any thread already blocked in AreMetaDataLoaded;
            // later reads see null and skip waiting.
            loadMetaDataLock.Set();
            loadMetaDataLock = null;
        }

        // Re-raises every property so bindings pick up values that were not available before the
        // load.
        OnAllPropertiesChanged();
    }
}
