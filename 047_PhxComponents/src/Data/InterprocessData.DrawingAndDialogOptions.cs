using System;
using System.Xml.Linq;

namespace Phx.Components.Data;

public partial class InterprocessData : IInterProcessData
{
    /// <summary>
    /// Registers a notification: a value indicating whether the drawing scale options dialog should be in drawing program V2 mode.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyDrawingScaleOptionV2(Action<InterProcessDataKey> callback)
    {
        // The default is written only when no value exists yet, so a value already stored by
        // another running program is never overwritten just because this program starts listening.
        if (!ExistsValue(InterProcessDataKey.DrawingScaleOptionV2))
        {
            // Seeding happens before Register, so the callback passed in is not yet registered
            // when the default is written.
            ResetToDefaultDrawingScaleOptionV2();
        }

        // Registering after seeding means the key always exists by the time anyone is listening
        // for it.
        Register(InterProcessDataKey.DrawingScaleOptionV2, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the drawing scale options dialog should be in drawing program V2 mode.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyDrawingScaleOptionV2(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DrawingScaleOptionV2, callback);
    }

    /// <summary>
    /// Gets the last used format drawing rectangle tool options of the V2 drawing program.
    /// </summary>
    /// <returns>XML that configures the tool options.</returns>
    public XElement GetDrawingRectangleOptionV2()
    {
        // A null default means "no stored options". Callers must handle a null element rather than
        // expect an empty one.
        return GetValue(InterProcessDataKey.DrawingRectangleOptionV2, defaultValue: (XElement)null);
    }

    /// <summary>
    /// Sets the last used format drawing rectangle tool options of the V2 drawing program.
    /// </summary>
    /// <param name="value">XML that configures the tool options.</param>
    public void SetDrawingRectangleOptionV2(XElement value)
    {
        SetValue(InterProcessDataKey.DrawingRectangleOptionV2, value);
    }

    /// <summary>
    /// Set the format drawing rectangle tool options of the V2 drawing program to the default value.
    /// </summary>
    public void ResetToDefaultDrawingRectangleOptionV2()
    {
        // Null is the default here, and it matches the defaultValue in
        // GetDrawingRectangleOptionV2. Change both together, or a reset value and a never-set
        // value will read differently.
        SetValue(InterProcessDataKey.DrawingRectangleOptionV2, (XElement)null);
    }

    /// <summary>
    /// Registers a notification: the last used format drawing rectangle tool options of the V2 drawing program.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyDrawingRectangleOptionV2(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent. An existing XML value, including one stored by
        // another program, is left untouched.
        if (!ExistsValue(InterProcessDataKey.DrawingRectangleOptionV2))
        {
            ResetToDefaultDrawingRectangleOptionV2();
        }

        // This runs after the seeding step, so the key exists before the callback is listening.
        Register(InterProcessDataKey.DrawingRectangleOptionV2, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last used format drawing rectangle tool options of the V2 drawing program.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyDrawingRectangleOptionV2(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DrawingRectangleOptionV2, callback);
    }

    /// <summary>
    /// Gets the last used format drawing spray can tool options of the V2 drawing program.
    /// </summary>
    /// <returns>XML that configures the tool options.</returns>
    public XElement GetDrawingSprayCanOptionV2()
    {
        // This returns null until a value has been stored or seeded. Null stands for default tool
        // options.
        return GetValue(InterProcessDataKey.DrawingSprayCanOptionV2, defaultValue: (XElement)null);
    }

    /// <summary>
    /// Sets the last used format drawing spray can tool options of the V2 drawing program.
    /// </summary>
    /// <param name="value">XML that configures the tool options.</param>
    public void SetDrawingSprayCanOptionV2(XElement value)
    {
        SetValue(InterProcessDataKey.DrawingSprayCanOptionV2, value);
    }

    /// <summary>
    /// Set the format drawing spray can tool options of the V2 drawing program to the default value.
    /// </summary>
    public void ResetToDefaultDrawingSprayCanOptionV2()
    {
        // This null must stay equal to the defaultValue used in GetDrawingSprayCanOptionV2.
        SetValue(InterProcessDataKey.DrawingSprayCanOptionV2, (XElement)null);
    }

    /// <summary>
    /// Registers a notification: the last used format drawing spray can tool options of the V2 drawing program.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyDrawingSprayCanOptionV2(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so registering never discards stored spray can
        // options.
        if (!ExistsValue(InterProcessDataKey.DrawingSprayCanOptionV2))
        {
            ResetToDefaultDrawingSprayCanOptionV2();
        }

        Register(InterProcessDataKey.DrawingSprayCanOptionV2, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last used format drawing spray can tool options of the V2 drawing program.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyDrawingSprayCanOptionV2(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DrawingSprayCanOptionV2, callback);
    }

    /// <summary>
    /// Gets the last used format drawing text tool options of the V2 drawing program.
    /// </summary>
    /// <returns>XML that configures the tool options.</returns>
    public XElement GetDrawingTextOptionV2()
    {
        // This returns null until options are stored. Callers treat null as the default.
        return GetValue(InterProcessDataKey.DrawingTextOptionV2, defaultValue: (XElement)null);
    }

    /// <summary>
    /// Sets the last used format drawing text tool options of the V2 drawing program.
    /// </summary>
    /// <param name="value">XML that configures the tool options.</param>
    public void SetDrawingTextOptionV2(XElement value)
    {
        SetValue(InterProcessDataKey.DrawingTextOptionV2, value);
    }

    /// <summary>
    /// Set the format drawing text tool options of the V2 drawing program to the default value.
    /// </summary>
    public void ResetToDefaultDrawingTextOptionV2()
    {
        // This null must stay equal to the defaultValue used in GetDrawingTextOptionV2.
        SetValue(InterProcessDataKey.DrawingTextOptionV2, (XElement)null);
    }

    /// <summary>
    /// Registers a notification: the last used format drawing text tool options of the V2 drawing program.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyDrawingTextOptionV2(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so registering never discards stored text
        // options.
        if (!ExistsValue(InterProcessDataKey.DrawingTextOptionV2))
        {
            ResetToDefaultDrawingTextOptionV2();
        }

        Register(InterProcessDataKey.DrawingTextOptionV2, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last used format drawing text tool options of the V2 drawing program.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyDrawingTextOptionV2(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DrawingTextOptionV2, callback);
    }

    /// <summary>
    /// Gets the last used format drawing insert suspend option tool options of the drawing program.
    /// </summary>
    /// <returns>XML that configures the tool options.</returns>
    public XElement GetDrawingSuspendInsertOption()
    {
        // This returns null until options are stored. Callers treat null as the default.
        return GetValue(InterProcessDataKey.DrawingSuspendInsertOption, defaultValue: (XElement)null);
    }

    /// <summary>
    /// Sets the last used format drawing insert suspend option tool options of the drawing program.
    /// </summary>
    /// <param name="value">XML that configures the tool options.</param>
    public void SetDrawingSuspendInsertOption(XElement value)
    {
        SetValue(InterProcessDataKey.DrawingSuspendInsertOption, value);
    }

    /// <summary>
    /// Set the format drawing insert suspend option tool options of the drawing program to the default value.
    /// </summary>
    public void ResetToDefaultDrawingSuspendInsertOption()
    {
        // This null must stay equal to the defaultValue used in GetDrawingSuspendInsertOption.
        SetValue(InterProcessDataKey.DrawingSuspendInsertOption, (XElement)null);
    }

    /// <summary>
    /// Registers a notification: the last used format drawing insert suspend option tool options of the drawing program.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyDrawingSuspendInsertOption(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so registering never discards stored options.
        if (!ExistsValue(InterProcessDataKey.DrawingSuspendInsertOption))
        {
            ResetToDefaultDrawingSuspendInsertOption();
        }

        Register(InterProcessDataKey.DrawingSuspendInsertOption, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last used format drawing insert suspend option tool options of the drawing program.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyDrawingSuspendInsertOption(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DrawingSuspendInsertOption, callback);
    }

    /// <summary>
    /// Gets the last stored position of the edit comment text dialog.
    /// </summary>
    /// <returns>Position of the edit comment text dialog.</returns>
    public string GetEditCommentTextDialogPosition()
    {
        // An empty string means no stored position. Callers must fall back to their own placement
        // in that case.
        return GetValue(InterProcessDataKey.EditCommentTextDialogPosition, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the edit comment text dialog.
    /// </summary>
    /// <param name="value">New position of the edit comment text dialog.</param>
    public void SetEditCommentTextDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.EditCommentTextDialogPosition, value);
    }

    /// <summary>
    /// Reset the position of the edit comment text dialog to the default value.
    /// </summary>
    public void ResetToDefaultEditCommentTextDialogPosition()
    {
        // The empty string here must stay equal to the defaultValue in
        // GetEditCommentTextDialogPosition.
        SetValue(InterProcessDataKey.EditCommentTextDialogPosition, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the edit comment text dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyEditCommentTextDialogPosition(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so a stored position is kept.
        if (!ExistsValue(InterProcessDataKey.EditCommentTextDialogPosition))
        {
            ResetToDefaultEditCommentTextDialogPosition();
        }

        Register(InterProcessDataKey.EditCommentTextDialogPosition, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the edit comment text dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyEditCommentTextDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.EditCommentTextDialogPosition, callback);
    }

    /// <summary>
    /// Gets the last selection of the Knit explorer panel.
    /// </summary>
    /// <returns>Identifier of the last selected item.</returns>
    public string GetKnitExplorerSelection()
    {
        // An empty string means nothing was selected or stored yet.
        return GetValue(InterProcessDataKey.KnitExplorerSelection, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last selection of the Knit explorer panel.
    /// </summary>
    /// <param name="value">Identifier of the last selected item.</param>
    public void SetKnitExplorerSelection(string value)
    {
        SetValue(InterProcessDataKey.KnitExplorerSelection, value);
    }

    /// <summary>
    /// Reset the last selection of the Knit explorer panel to the default value.
    /// </summary>
    public void ResetToDefaultKnitExplorerSelection()
    {
        // The empty string here must stay equal to the defaultValue in GetKnitExplorerSelection.
        SetValue(InterProcessDataKey.KnitExplorerSelection, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last selection of the Knit explorer panel.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyKnitExplorerSelection(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so a stored selection is kept.
        if (!ExistsValue(InterProcessDataKey.KnitExplorerSelection))
        {
            ResetToDefaultKnitExplorerSelection();
        }

        Register(InterProcessDataKey.KnitExplorerSelection, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last selection of the Knit explorer panel.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyKnitExplorerSelection(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.KnitExplorerSelection, callback);
    }

    /// <summary>
    /// Gets the last stored position of the Fabric Piece properties dialog.
    /// </summary>
    /// <returns>Position of the Fabric Piece properties dialog.</returns>
    public string GetFabricPiecePropertiesDialogPosition()
    {
        // An empty string means no stored position.
        return GetValue(InterProcessDataKey.FabricPiecePropertiesDialogPosition, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the Fabric Piece properties dialog.
    /// </summary>
    /// <param name="value">New position of the Fabric Piece properties dialog.</param>
    public void SetFabricPiecePropertiesDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.FabricPiecePropertiesDialogPosition, value);
    }

    /// <summary>
    /// Reset the position of the Fabric Piece properties dialog to the default value.
    /// </summary>
    public void ResetToDefaultFabricPiecePropertiesDialogPosition()
    {
        // The empty string here must stay equal to the defaultValue in
        // GetFabricPiecePropertiesDialogPosition.
        SetValue(InterProcessDataKey.FabricPiecePropertiesDialogPosition, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the Fabric Piece properties dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyFabricPiecePropertiesDialogPosition(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so a stored position is kept.
        if (!ExistsValue(InterProcessDataKey.FabricPiecePropertiesDialogPosition))
        {
            ResetToDefaultFabricPiecePropertiesDialogPosition();
        }

        Register(InterProcessDataKey.FabricPiecePropertiesDialogPosition, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the Fabric Piece properties dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyFabricPiecePropertiesDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.FabricPiecePropertiesDialogPosition, callback);
    }

    /// <summary>
    /// Gets the last stored position of the Grading options.
    /// </summary>
    /// <returns>Position of the Grading options.</returns>
    public string GetGradingOptionsDialog()
    {
        // An empty string means no stored position.
        return GetValue(InterProcessDataKey.GradingOptionsDialog, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the Grading options.
    /// </summary>
    /// <param name="value">New position of the Grading options.</param>
    public void SetGradingOptionsDialog(string value)
    {
        SetValue(InterProcessDataKey.GradingOptionsDialog, value);
    }

    /// <summary>
    /// Reset the position of the Grading options to the default value.
    /// </summary>
    public void ResetToDefaultGradingOptionsDialog()
    {
        // The empty string here must stay equal to the defaultValue in GetGradingOptionsDialog.
        SetValue(InterProcessDataKey.GradingOptionsDialog, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the Grading options.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyGradingOptionsDialog(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.GradingOptionsDialog))
        {
            ResetToDefaultGradingOptionsDialog();
        }

        Register(InterProcessDataKey.GradingOptionsDialog, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the Grading options.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyGradingOptionsDialog(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GradingOptionsDialog, callback);
    }

    /// <summary>
    /// Gets the last view options that were used in the grading software.
    /// </summary>
    /// <returns>Stored view options.</returns>
    public string GetGradingViewOptions()
    {
        // An empty string means no stored view options.
        return GetValue(InterProcessDataKey.GradingViewOptions, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last view options that were used in the grading software.
    /// </summary>
    /// <param name="value">View options to store.</param>
    public void SetGradingViewOptions(string value)
    {
        SetValue(InterProcessDataKey.GradingViewOptions, value);
    }

    /// <summary>
    /// Reset the last view options that were used in the grading software to the default value.
    /// </summary>
    public void ResetToDefaultGradingViewOptions()
    {
        // The empty string here must stay equal to the defaultValue in GetGradingViewOptions.
        SetValue(InterProcessDataKey.GradingViewOptions, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last view options that were used in the grading software.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyGradingViewOptions(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.GradingViewOptions))
        {
            ResetToDefaultGradingViewOptions();
        }

        Register(InterProcessDataKey.GradingViewOptions, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last view options that were used in the grading software.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyGradingViewOptions(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GradingViewOptions, callback);
    }

    /// <summary>
    /// Gets the last view settings that were used in the grading software.
    /// </summary>
    /// <returns>Stored view settings.</returns>
    public string GetGradingViewSettings()
    {
        // An empty string means no stored view settings.
        return GetValue(InterProcessDataKey.GradingViewSettings, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last view settings that were used in the grading software.
    /// </summary>
    /// <param name="value">View settings to store.</param>
    public void SetGradingViewSettings(string value)
    {
        SetValue(InterProcessDataKey.GradingViewSettings, value);
    }

    /// <summary>
    /// Reset the last view settings that were used in the grading software to the default value.
    /// </summary>
    public void ResetToDefaultGradingViewSettings()
    {
        // The empty string here must stay equal to the defaultValue in GetGradingViewSettings.
        SetValue(InterProcessDataKey.GradingViewSettings, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last view settings that were used in the grading software.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyGradingViewSettings(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.GradingViewSettings))
        {
            ResetToDefaultGradingViewSettings();
        }

        Register(InterProcessDataKey.GradingViewSettings, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last view settings that were used in the grading software.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyGradingViewSettings(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GradingViewSettings, callback);
    }

    /// <summary>
    /// Gets the last stored position of the Import shape dialog.
    /// </summary>
    /// <returns>Position of the Import shape dialog.</returns>
    public string GetImportShapeDialogPosition()
    {
        // An empty string means no stored position.
        return GetValue(InterProcessDataKey.ImportShapeDialogPosition, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the Import shape dialog.
    /// </summary>
    /// <param name="value">New position of the Import shape dialog.</param>
    public void SetImportShapeDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.ImportShapeDialogPosition, value);
    }

    /// <summary>
    /// Reset the position of the Import shape dialog to the default value.
    /// </summary>
    public void ResetToDefaultImportShapeDialogPosition()
    {
        // The empty string here must stay equal to the defaultValue in
        // GetImportShapeDialogPosition.
        SetValue(InterProcessDataKey.ImportShapeDialogPosition, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the Import shape dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyImportShapeDialogPosition(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.ImportShapeDialogPosition))
        {
            ResetToDefaultImportShapeDialogPosition();
        }

        Register(InterProcessDataKey.ImportShapeDialogPosition, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the Import shape dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyImportShapeDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ImportShapeDialogPosition, callback);
    }

    /// <summary>
    /// Gets a value indicating whether the magazine colors expander is expanded.
    /// </summary>
    /// <returns>true means expanded; otherwise false.</returns>
    public bool GetIsColorSelectionMagazinColorsExpanded()
    {
        // The expander starts expanded (true) until a value is stored.
        return GetValue(InterProcessDataKey.IsColorSelectionMagazinColorsExpanded, defaultValue: true);
    }

    /// <summary>
    /// Sets a value indicating whether the magazine colors expander is expanded.
    /// </summary>
    /// <param name="value">true means expanded; otherwise false.</param>
    public void SetIsColorSelectionMagazinColorsExpanded(bool value)
    {
        SetValue(InterProcessDataKey.IsColorSelectionMagazinColorsExpanded, value);
    }

    /// <summary>
    /// Set the value indicating whether the magazine colors expander is expanded to the default value.
    /// </summary>
    public void ResetToDefaultIsColorSelectionMagazinColorsExpanded()
    {
        // This true must stay equal to the defaultValue in
        // GetIsColorSelectionMagazinColorsExpanded. Otherwise a reset and a never-set key would
        // disagree.
        SetValue(InterProcessDataKey.IsColorSelectionMagazinColorsExpanded, value: true);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether the magazine colors expander is expanded.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsColorSelectionMagazinColorsExpanded(Action<InterProcessDataKey> callback)
    {
        // The key is seeded with true only when it is absent. A collapsed state stored by another
        // program is kept.
        if (!ExistsValue(InterProcessDataKey.IsColorSelectionMagazinColorsExpanded))
        {
            ResetToDefaultIsColorSelectionMagazinColorsExpanded();
        }

        Register(InterProcessDataKey.IsColorSelectionMagazinColorsExpanded, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the magazine colors expander is expanded.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsColorSelectionMagazinColorsExpanded(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsColorSelectionMagazinColorsExpanded, callback);
    }

    /// <summary>
    /// Gets a value indicating whether the Techic colors expander is expanded.
    /// </summary>
    /// <returns>true means expanded; otherwise false.</returns>
    public bool GetIsColorSelectionTechnicColorsExpanded()
    {
        // The expander starts expanded (true) until a value is stored.
        return GetValue(InterProcessDataKey.IsColorSelectionTechnicColorsExpanded, defaultValue: true);
    }

    /// <summary>
    /// Sets a value indicating whether the Techic colors expander is expanded.
    /// </summary>
    /// <param name="value">true means expanded; otherwise false.</param>
    public void SetIsColorSelectionTechnicColorsExpanded(bool value)
    {
        SetValue(InterProcessDataKey.IsColorSelectionTechnicColorsExpanded, value);
    }

    /// <summary>
    /// Set the value indicating whether the Techic colors expander is expanded to the default value.
    /// </summary>
    public void ResetToDefaultIsColorSelectionTechnicColorsExpanded()
    {
        // This true must stay equal to the defaultValue in
        // GetIsColorSelectionTechnicColorsExpanded.
        SetValue(InterProcessDataKey.IsColorSelectionTechnicColorsExpanded, value: true);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether the Techic colors expander is expanded.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsColorSelectionTechnicColorsExpanded(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.IsColorSelectionTechnicColorsExpanded))
        {
            ResetToDefaultIsColorSelectionTechnicColorsExpanded();
        }

        Register(InterProcessDataKey.IsColorSelectionTechnicColorsExpanded, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the Techic colors expander is expanded.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsColorSelectionTechnicColorsExpanded(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsColorSelectionTechnicColorsExpanded, callback);
    }

    /// <summary>
    /// Gets a value indicating whether the yarn carrier colors expander is expanded.
    /// </summary>
    /// <returns>true means expanded; otherwise false.</returns>
    public bool GetIsColorSelectionYarnCarrierColorsExpanded()
    {
        // The expander starts expanded (true) until a value is stored.
        return GetValue(InterProcessDataKey.IsColorSelectionYarnCarrierColorsExpanded, defaultValue: true);
    }

    /// <summary>
    /// Sets a value indicating whether the yarn carrier colors expander is expanded.
    /// </summary>
    /// <param name="value">true means expanded; otherwise false.</param>
    public void SetIsColorSelectionYarnCarrierColorsExpanded(bool value)
    {
        SetValue(InterProcessDataKey.IsColorSelectionYarnCarrierColorsExpanded, value);
    }

    /// <summary>
    /// Set the value indicating whether the yarn carrier colors expander is expanded to the default value.
    /// </summary>
    public void ResetToDefaultIsColorSelectionYarnCarrierColorsExpanded()
    {
        // This true must stay equal to the defaultValue in
        // GetIsColorSelectionYarnCarrierColorsExpanded.
        SetValue(InterProcessDataKey.IsColorSelectionYarnCarrierColorsExpanded, value: true);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether the yarn carrier colors expander is expanded.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsColorSelectionYarnCarrierColorsExpanded(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.IsColorSelectionYarnCarrierColorsExpanded))
        {
            ResetToDefaultIsColorSelectionYarnCarrierColorsExpanded();
        }

        Register(InterProcessDataKey.IsColorSelectionYarnCarrierColorsExpanded, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the yarn carrier colors expander is expanded.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsColorSelectionYarnCarrierColorsExpanded(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsColorSelectionYarnCarrierColorsExpanded, callback);
    }

    /// <summary>
    /// Gets a value indicating whether the drawing tool ‘row/column pencil’ is active.
    /// </summary>
    /// <returns>true means active; otherwise false.</returns>
    public bool GetIsDrawingRowColumnPencilActive()
    {
        // Unlike the expander flags, this one defaults to false, so the tool starts inactive.
        return GetValue(InterProcessDataKey.IsDrawingRowColumnPencilActive, defaultValue: false);
    }

    /// <summary>
    /// Sets a value indicating whether the drawing tool ‘row/column pencil’ is active.
    /// </summary>
    /// <param name="value">true means active; otherwise false.</param>
    public void SetIsDrawingRowColumnPencilActive(bool value)
    {
        SetValue(InterProcessDataKey.IsDrawingRowColumnPencilActive, value);
    }

    /// <summary>
    /// Set the value indicating whether the drawing tool ‘row/column pencil’ is active to the default value.
    /// </summary>
    public void ResetToDefaultIsDrawingRowColumnPencilActive()
    {
        // This false must stay equal to the defaultValue in GetIsDrawingRowColumnPencilActive.
        SetValue(InterProcessDataKey.IsDrawingRowColumnPencilActive, value: false);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether the drawing tool ‘row/column pencil’ is active.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsDrawingRowColumnPencilActive(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so an active tool state set elsewhere is kept.
        if (!ExistsValue(InterProcessDataKey.IsDrawingRowColumnPencilActive))
        {
            ResetToDefaultIsDrawingRowColumnPencilActive();
        }

        Register(InterProcessDataKey.IsDrawingRowColumnPencilActive, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the drawing tool ‘row/column pencil’ is active.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsDrawingRowColumnPencilActive(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsDrawingRowColumnPencilActive, callback);
    }

    /// <summary>
    /// Gets a value indicating whether the yarn colors expander is expanded.
    /// </summary>
    /// <returns>true means expanded; otherwise false.</returns>
    public bool GetIsColorSelectionYarnColorsExpanded()
    {
        // The expander starts expanded (true) until a value is stored.
        return GetValue(InterProcessDataKey.IsColorSelectionYarnColorsExpanded, defaultValue: true);
    }

    /// <summary>
    /// Sets a value indicating whether the yarn colors expander is expanded.
    /// </summary>
    /// <param name="value">true means expanded; otherwise false.</param>
    public void SetIsColorSelectionYarnColorsExpanded(bool value)
    {
        SetValue(InterProcessDataKey.IsColorSelectionYarnColorsExpanded, value);
    }

    /// <summary>
    /// Set the value indicating whether the yarn colors expander is expanded to the default value.
    /// </summary>
    public void ResetToDefaultIsColorSelectionYarnColorsExpanded()
    {
        // This true must stay equal to the defaultValue in GetIsColorSelectionYarnColorsExpanded.
        SetValue(InterProcessDataKey.IsColorSelectionYarnColorsExpanded, value: true);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether the yarn colors expander is expanded.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsColorSelectionYarnColorsExpanded(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.IsColorSelectionYarnColorsExpanded))
        {
            ResetToDefaultIsColorSelectionYarnColorsExpanded();
        }

        Register(InterProcessDataKey.IsColorSelectionYarnColorsExpanded, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the yarn colors expander is expanded.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsColorSelectionYarnColorsExpanded(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsColorSelectionYarnColorsExpanded, callback);
    }

    /// <summary>
    /// Gets a value indicating whether design rows are visible in preview windows.
    /// </summary>
    /// <returns>true means visible; otherwise false.</returns>
    public bool GetIsDesignRowsVisibleInPreview()
    {
        // Design rows are shown (true) until a value is stored.
        return GetValue(InterProcessDataKey.IsDesignRowsVisibleInPreview, defaultValue: true);
    }

    /// <summary>
    /// Sets a value indicating whether design rows are visible in preview windows.
    /// </summary>
    /// <param name="value">true means visible; otherwise false.</param>
    public void SetIsDesignRowsVisibleInPreview(bool value)
    {
        SetValue(InterProcessDataKey.IsDesignRowsVisibleInPreview, value);
    }

    /// <summary>
    /// Set the value indicating whether design rows are visible in preview windows to the default value.
    /// </summary>
    public void ResetToDefaultIsDesignRowsVisibleInPreview()
    {
        // This true must stay equal to the defaultValue in GetIsDesignRowsVisibleInPreview.
        SetValue(InterProcessDataKey.IsDesignRowsVisibleInPreview, value: true);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether design rows are visible in preview windows.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsDesignRowsVisibleInPreview(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.IsDesignRowsVisibleInPreview))
        {
            ResetToDefaultIsDesignRowsVisibleInPreview();
        }

        Register(InterProcessDataKey.IsDesignRowsVisibleInPreview, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether design rows are visible in preview windows.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsDesignRowsVisibleInPreview(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsDesignRowsVisibleInPreview, callback);
    }

    /// <summary>
    /// Gets a value indicating whether the global status item header is visible.
    /// </summary>
    /// <returns>true means visible; otherwise false.</returns>
    public bool GetIsGlobalStatusItemHeaderVisible()
    {
        // The header is shown (true) until a value is stored.
        return GetValue(InterProcessDataKey.IsGlobalStatusItemHeaderVisible, defaultValue: true);
    }

    /// <summary>
    /// Sets a value indicating whether the global status item header is visible.
    /// </summary>
    /// <param name="value">true means visible; otherwise false.</param>
    public void SetIsGlobalStatusItemHeaderVisible(bool value)
    {
        SetValue(InterProcessDataKey.IsGlobalStatusItemHeaderVisible, value);
    }

    /// <summary>
    /// Set the value indicating whether the global status item header is visible to the default value.
    /// </summary>
    public void ResetToDefaultIsGlobalStatusItemHeaderVisible()
    {
        // This true must stay equal to the defaultValue in GetIsGlobalStatusItemHeaderVisible.
        SetValue(InterProcessDataKey.IsGlobalStatusItemHeaderVisible, value: true);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether the global status item header is visible.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsGlobalStatusItemHeaderVisible(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.IsGlobalStatusItemHeaderVisible))
        {
            ResetToDefaultIsGlobalStatusItemHeaderVisible();
        }

        Register(InterProcessDataKey.IsGlobalStatusItemHeaderVisible, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the global status item header is visible.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsGlobalStatusItemHeaderVisible(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsGlobalStatusItemHeaderVisible, callback);
    }

    /// <summary>
    /// Gets a value indicating whether the needle action tool window is additional expanded.
    /// </summary>
    /// <returns>true means expanded; otherwise false.</returns>
    public bool GetIsNeedleActionToolWindowAdditionalExpanded()
    {
        // This defaults to false, so the additional part starts collapsed.
        return GetValue(InterProcessDataKey.IsNeedleActionToolWindowAdditionalExpanded, defaultValue: false);
    }

    /// <summary>
    /// Sets a value indicating whether the needle action tool window is additional expanded.
    /// </summary>
    /// <param name="value">true means expanded; otherwise false.</param>
    public void SetIsNeedleActionToolWindowAdditionalExpanded(bool value)
    {
        SetValue(InterProcessDataKey.IsNeedleActionToolWindowAdditionalExpanded, value);
    }

    /// <summary>
    /// Set the value indicating whether the needle action tool window is additional expanded to the default value.
    /// </summary>
    public void ResetToDefaultIsNeedleActionToolWindowAdditionalExpanded()
    {
        // This false must stay equal to the defaultValue in
        // GetIsNeedleActionToolWindowAdditionalExpanded.
        SetValue(InterProcessDataKey.IsNeedleActionToolWindowAdditionalExpanded, value: false);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether the needle action tool window is additional expanded.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsNeedleActionToolWindowAdditionalExpanded(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.IsNeedleActionToolWindowAdditionalExpanded))
        {
            ResetToDefaultIsNeedleActionToolWindowAdditionalExpanded();
        }

        Register(InterProcessDataKey.IsNeedleActionToolWindowAdditionalExpanded, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the needle action tool window is additional expanded.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsNeedleActionToolWindowAdditionalExpanded(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsNeedleActionToolWindowAdditionalExpanded, callback);
    }

    /// <summary>
    /// Gets a value indicating whether pattern row separator is visible in preview windows.
    /// </summary>
    /// <returns>true means visible; otherwise false.</returns>
    public bool GetIsPatternRowSeparatorVisibleInPreview()
    {
        // The separator is shown (true) until a value is stored.
        return GetValue(InterProcessDataKey.IsPatternRowSeparatorVisibleInPreview, defaultValue: true);
    }

    /// <summary>
    /// Sets a value indicating whether pattern row separator is visible in preview windows.
    /// </summary>
    /// <param name="value">true means visible; otherwise false.</param>
    public void SetIsPatternRowSeparatorVisibleInPreview(bool value)
    {
        SetValue(InterProcessDataKey.IsPatternRowSeparatorVisibleInPreview, value);
    }

    /// <summary>
    /// Set the value indicating whether pattern row separator is visible in preview windows to the default value.
    /// </summary>
    public void ResetToDefaultIsPatternRowSeparatorVisibleInPreview()
    {
        // This true must stay equal to the defaultValue in
        // GetIsPatternRowSeparatorVisibleInPreview.
        SetValue(InterProcessDataKey.IsPatternRowSeparatorVisibleInPreview, value: true);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether pattern row separator is visible in preview windows.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsPatternRowSeparatorVisibleInPreview(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.IsPatternRowSeparatorVisibleInPreview))
        {
            ResetToDefaultIsPatternRowSeparatorVisibleInPreview();
        }

        Register(InterProcessDataKey.IsPatternRowSeparatorVisibleInPreview, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether pattern row separator is visible in preview windows.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsPatternRowSeparatorVisibleInPreview(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsPatternRowSeparatorVisibleInPreview, callback);
    }

    /// <summary>
    /// Gets a value indicating whether it is currently worked with yarn.
    /// </summary>
    /// <returns>true means it is; otherwise false.</returns>
    public bool GetIsWorkingWithYarn()
    {
        // This defaults to false until a value is stored.
        return GetValue(InterProcessDataKey.IsWorkingWithYarn, defaultValue: false);
    }

    /// <summary>
    /// Sets a value indicating whether it is currently worked with yarn.
    /// </summary>
    /// <param name="value">true means it is; otherwise false.</param>
    public void SetIsWorkingWithYarn(bool value)
    {
        SetValue(InterProcessDataKey.IsWorkingWithYarn, value);
    }

    /// <summary>
    /// Set the value indicating whether it is currently worked with yarn to the default value.
    /// </summary>
    public void ResetToDefaultIsWorkingWithYarn()
    {
        // This false must stay equal to the defaultValue in GetIsWorkingWithYarn.
        SetValue(InterProcessDataKey.IsWorkingWithYarn, value: false);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether it is currently worked with yarn.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyIsWorkingWithYarn(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so a true value set by another program is
        // kept.
        if (!ExistsValue(InterProcessDataKey.IsWorkingWithYarn))
        {
            ResetToDefaultIsWorkingWithYarn();
        }

        Register(InterProcessDataKey.IsWorkingWithYarn, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether it is currently worked with yarn.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyIsWorkingWithYarn(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsWorkingWithYarn, callback);
    }

    /// <summary>
    /// Gets the last stored position of the Jacquard border block dialog.
    /// </summary>
    /// <returns>Position of the Jacquard border block dialog.</returns>
    public string GetJacquardBorderBlockDialog()
    {
        // An empty string means no stored position.
        return GetValue(InterProcessDataKey.JacquardBorderBlockDialog, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the Jacquard border block dialog.
    /// </summary>
    /// <param name="value">New position of the Jacquard border block dialog.</param>
    public void SetJacquardBorderBlockDialog(string value)
    {
        SetValue(InterProcessDataKey.JacquardBorderBlockDialog, value);
    }

    /// <summary>
    /// Reset the position of the Jacquard border block dialog to the default value.
    /// </summary>
    public void ResetToDefaultJacquardBorderBlockDialog()
    {
        // The empty string here must stay equal to the defaultValue in
        // GetJacquardBorderBlockDialog.
        SetValue(InterProcessDataKey.JacquardBorderBlockDialog, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the Jacquard border block dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyJacquardBorderBlockDialog(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.JacquardBorderBlockDialog))
        {
            ResetToDefaultJacquardBorderBlockDialog();
        }

        Register(InterProcessDataKey.JacquardBorderBlockDialog, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the Jacquard border block dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyJacquardBorderBlockDialog(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.JacquardBorderBlockDialog, callback);
    }

    /// <summary>
    /// Gets the last stored position of the Jacquard border intarsia dialog.
    /// </summary>
    /// <returns>Position of the Jacquard border intarsia dialog.</returns>
    public string GetJacquardBorderIntarsiaDialog()
    {
        // An empty string means no stored position.
        return GetValue(InterProcessDataKey.JacquardBorderIntarsiaDialog, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the Jacquard border intarsia dialog.
    /// </summary>
    /// <param name="value">New position of the Jacquard border intarsia dialog.</param>
    public void SetJacquardBorderIntarsiaDialog(string value)
    {
        SetValue(InterProcessDataKey.JacquardBorderIntarsiaDialog, value);
    }

    /// <summary>
    /// Reset the position of the Jacquard border intarsia dialog to the default value.
    /// </summary>
    public void ResetToDefaultJacquardBorderIntarsiaDialog()
    {
        // The empty string here must stay equal to the defaultValue in
        // GetJacquardBorderIntarsiaDialog.
        SetValue(InterProcessDataKey.JacquardBorderIntarsiaDialog, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the Jacquard border intarsia dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyJacquardBorderIntarsiaDialog(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.JacquardBorderIntarsiaDialog))
        {
            ResetToDefaultJacquardBorderIntarsiaDialog();
        }

        Register(InterProcessDataKey.JacquardBorderIntarsiaDialog, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the Jacquard border intarsia dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyJacquardBorderIntarsiaDialog(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.JacquardBorderIntarsiaDialog, callback);
    }

    /// <summary>
    /// Gets the last stored position of the Jacquard Color selection dialog.
    /// </summary>
    /// <returns>Position of the Jacquard Color selection dialog.</returns>
    public string GetJacquardColorSelectionDialogPosition()
    {
        // An empty string means no stored position.
        return GetValue(InterProcessDataKey.JacquardColorSelectionDialogPosition, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the Jacquard Color selection dialog.
    /// </summary>
    /// <param name="value">New position of the Jacquard Color selection dialog.</param>
    public void SetJacquardColorSelectionDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.JacquardColorSelectionDialogPosition, value);
    }

    /// <summary>
    /// Reset the position of the Jacquard Color selection dialog to the default value.
    /// </summary>
    public void ResetToDefaultJacquardColorSelectionDialogPosition()
    {
        // The empty string here must stay equal to the defaultValue in
        // GetJacquardColorSelectionDialogPosition.
        SetValue(InterProcessDataKey.JacquardColorSelectionDialogPosition, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the Jacquard Color selection dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyJacquardColorSelectionDialogPosition(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.JacquardColorSelectionDialogPosition))
        {
            ResetToDefaultJacquardColorSelectionDialogPosition();
        }

        Register(InterProcessDataKey.JacquardColorSelectionDialogPosition, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the Jacquard Color selection dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyJacquardColorSelectionDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.JacquardColorSelectionDialogPosition, callback);
    }

    /// <summary>
    /// Gets the last stored position of the Jacquard dialog.
    /// </summary>
    /// <returns>Position of the Jacquard dialog.</returns>
    public string GetJacquardDialog()
    {
        // An empty string means no stored position.
        return GetValue(InterProcessDataKey.JacquardDialog, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the Jacquard dialog.
    /// </summary>
    /// <param name="value">New position of the Jacquard dialog.</param>
    public void SetJacquardDialog(string value)
    {
        SetValue(InterProcessDataKey.JacquardDialog, value);
    }

    /// <summary>
    /// Reset the position of the Jacquard dialog to the default value.
    /// </summary>
    public void ResetToDefaultJacquardDialog()
    {
        // The empty string here must stay equal to the defaultValue in GetJacquardDialog.
        SetValue(InterProcessDataKey.JacquardDialog, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the Jacquard dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyJacquardDialog(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.JacquardDialog))
        {
            ResetToDefaultJacquardDialog();
        }

        Register(InterProcessDataKey.JacquardDialog, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the Jacquard dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyJacquardDialog(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.JacquardDialog, callback);
    }

    /// <summary>
    /// Gets the last settings, position and size of the V3 Jacquard dialog.
    /// </summary>
    /// <returns>XML which stores settings, position and size of the V3 Jacquard dialog.</returns>
    public XElement GetJacquardDialogV3Config()
    {
        // This returns null until a configuration is stored. Callers must handle null instead of
        // expecting an empty element.
        return GetValue(InterProcessDataKey.JacquardDialogV3Config, defaultValue: (XElement)null);
    }

    /// <summary>
    /// Sets the last settings, position and size of the V3 Jacquard dialog.
    /// </summary>
    /// <param name="value">XML which stores settings, position and size of the V3 Jacquard dialog.</param>
    public void SetJacquardDialogV3Config(XElement value)
    {
        SetValue(InterProcessDataKey.JacquardDialogV3Config, value);
    }

    /// <summary>
    /// Set the last settings, position and size of the V3 Jacquard dialog to the default value.
    /// </summary>
    public void ResetToDefaultJacquardDialogV3Config()
    {
        // This null must stay equal to the defaultValue in GetJacquardDialogV3Config.
        SetValue(InterProcessDataKey.JacquardDialogV3Config, (XElement)null);
    }

    /// <summary>
    /// Registers a notification: the last settings, position and size of the V3 Jacquard dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyJacquardDialogV3Config(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so a stored configuration is kept.
        if (!ExistsValue(InterProcessDataKey.JacquardDialogV3Config))
        {
            ResetToDefaultJacquardDialogV3Config();
        }

        Register(InterProcessDataKey.JacquardDialogV3Config, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last settings, position and size of the V3 Jacquard dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyJacquardDialogV3Config(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.JacquardDialogV3Config, callback);
    }

    /// <summary>
    /// Gets the last stored position of the knitting element properties dialog.
    /// </summary>
    /// <returns>Position of the knitting element properties dialog.</returns>
    public string GetKnittingElementPropertiesDialogPosition()
    {
        // An empty string means no stored position.
        return GetValue(InterProcessDataKey.KnittingElementPropertiesDialogPosition, defaultValue: string.Empty);
    }

    /// <summary>
    /// Sets the last stored position of the knitting element properties dialog.
    /// </summary>
    /// <param name="value">New position of the knitting element properties dialog.</param>
    public void SetKnittingElementPropertiesDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.KnittingElementPropertiesDialogPosition, value);
    }

    /// <summary>
    /// Reset the position of the knitting element properties dialog to the default value.
    /// </summary>
    public void ResetToDefaultKnittingElementPropertiesDialogPosition()
    {
        // The empty string here must stay equal to the defaultValue in
        // GetKnittingElementPropertiesDialogPosition.
        SetValue(InterProcessDataKey.KnittingElementPropertiesDialogPosition, string.Empty);
    }

    /// <summary>
    /// Registers a notification: the last stored position of the knitting element properties dialog.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyKnittingElementPropertiesDialogPosition(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.KnittingElementPropertiesDialogPosition))
        {
            ResetToDefaultKnittingElementPropertiesDialogPosition();
        }

        Register(InterProcessDataKey.KnittingElementPropertiesDialogPosition, callback);
    }

    /// <summary>
    /// Unregisters a notification: the last stored position of the knitting element properties dialog.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyKnittingElementPropertiesDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.KnittingElementPropertiesDialogPosition, callback);
    }

    /// <summary>
    /// Gets a value indicating whether the knitting element tool window is small variant.
    /// </summary>
    /// <returns>true means small variant; otherwise false.</returns>
    public bool GetKnittingElementToolWindowIsSmallVariant()
    {
        // This defaults to false, so the tool window starts in its full variant.
        return GetValue(InterProcessDataKey.KnittingElementToolWindowIsSmallVariant, defaultValue: false);
    }

    /// <summary>
    /// Sets a value indicating whether the knitting element tool window is small variant.
    /// </summary>
    /// <param name="value">true means small variant; otherwise false.</param>
    public void SetKnittingElementToolWindowIsSmallVariant(bool value)
    {
        SetValue(InterProcessDataKey.KnittingElementToolWindowIsSmallVariant, value);
    }

    /// <summary>
    /// Set the value indicating whether the knitting element tool window is small variant to the default value.
    /// </summary>
    public void ResetToDefaultKnittingElementToolWindowIsSmallVariant()
    {
        // This false must stay equal to the defaultValue in
        // GetKnittingElementToolWindowIsSmallVariant.
        SetValue(InterProcessDataKey.KnittingElementToolWindowIsSmallVariant, value: false);
    }

    /// <summary>
    /// Registers a notification: a value indicating whether the knitting element tool window is small variant.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyKnittingElementToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent.
        if (!ExistsValue(InterProcessDataKey.KnittingElementToolWindowIsSmallVariant))
        {
            ResetToDefaultKnittingElementToolWindowIsSmallVariant();
        }

        Register(InterProcessDataKey.KnittingElementToolWindowIsSmallVariant, callback);
    }

    /// <summary>
    /// Unregisters a notification: a value indicating whether the knitting element tool window is small variant.
    /// </summary>
    /// <param name="callback">Callback to remove.</param>
    public void UnregisterNotifyKnittingElementToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.KnittingElementToolWindowIsSmallVariant, callback);
    }

    /// <summary>
    /// Gets the last settings of the Knit explorer panel.
    /// </summary>
    /// <returns>Settings XML.</returns>
    public XElement GetKnitExplorerLastSettingsV2()
    {
        // This returns null until settings are stored. Callers treat null as the default settings.
        return GetValue(InterProcessDataKey.KnitExplorerLastSettingsV2, defaultValue: (XElement)null);
    }

    /// <summary>
    /// Sets the last settings of the Knit explorer panel.
    /// </summary>
    /// <param name="value">Settings XML.</param>
    public void SetKnitExplorerLastSettingsV2(XElement value)
    {
        SetValue(InterProcessDataKey.KnitExplorerLastSettingsV2, value);
    }

    /// <summary>
    /// Set the last settings of the Knit explorer panel to the default value.
    /// </summary>
    public void ResetToDefaultKnitExplorerLastSettingsV2()
    {
        // This null must stay equal to the defaultValue in GetKnitExplorerLastSettingsV2.
        SetValue(InterProcessDataKey.KnitExplorerLastSettingsV2, (XElement)null);
    }

    /// <summary>
    /// Registers a notification: the last settings of the Knit explorer panel.
    /// </summary>
    /// <param name="callback">Callback to notify.</param>
    public void RegisterNotifyKnitExplorerLastSettingsV2(Action<InterProcessDataKey> callback)
    {
        // The key is seeded only when it is absent, so stored panel settings are kept.
        if (!ExistsValue(InterProcessDataKey.KnitExplorerLastSettingsV2))
        {
            ResetToDefaultKnitExplorerLastSettingsV2();
        }

        // This runs after seeding, so the key exists before the callback is listening.
        Register(InterProcessDataKey.KnitExplorerLastSettingsV2, callback);
    }
}
