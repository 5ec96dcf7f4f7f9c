using Phx.Components.Data.PatternData.Machine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Provides methods to create or change technical data for new Fournisseur YarnCarriers according to current
/// pattern machine selection.
/// </summary>
[Guid( "A03B59DC-DA13-484E-B432-541BE1C720C4" )]
public interface IFournisseur
{
    /// <summary>
    /// Sets technical data for all Fournisseur YarnCarriers, if they are empty.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data to process.</param>
    void UpdateTableSfo( Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData );

    /// <summary>
    /// Removes unused items in TableSfo for managed YarnCarriers.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data to process.</param>
    void RemoveUnusedItemsInTableSfoINIT( Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData );

    /// <summary>
    /// Removes unused items in TableSfo for managed YarnCarriers.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data to process.</param>
    void RemoveUnusedItemsInTableSfoI( Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData );

    /// <summary>
    /// Changes all Fournisseur Yarn Carrier data for a technical change of an existing pattern.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data.</param>
    /// <param name="oldFeedWheelType">Old type of feed wheel.</param>
    /// <param name="newFeedWheelType">New type of feed wheel.</param>
    void ChangingFournisseurTechnology( Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData, Components.Data.PatternData.Machine.FeedWheelType oldFeedWheelType, Components.Data.PatternData.Machine.FeedWheelType newFeedWheelType );

    /// <summary>
    /// Gets the Fournisseur knitting group relation for all used yarn carriers in the current pattern.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data to analyze.</param>
    /// <param name="isExternalSetupEditor">indicates the call was made by the external editor. If so there should be no database access</param>
    IList<YcFournisseurGroupAssignement> GetYcToGroupRelation( Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData, bool isExternalSetupEditor = false );

    /// <summary>
    /// Sets the fournisseur knitting group for the specified yarn carrier.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data.</param>
    /// <param name="yarnCarrierKey">The yarn carrier key.</param>
    /// <param name="order">The order to which the group should apply.</param>
    /// <param name="group">The group.</param>
    void SetFournisseurGroupForGroupRelation( Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData, Components.Data.Key16 yarnCarrierKey, Components.Data.PatternData.Pattern.IOrderData order, Components.Data.Key16? group );

    /// <summary>
    /// Sets the fournisseur knitting model for the specified yarn carrier.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data.</param>
    /// <param name="yarnCarrierKey">The yarn carrier key.</param>
    /// <param name="order">The order to which the group should apply.</param>
    /// <param name="fourniModel">The fourniture model.</param>
    void SetFournisseurModelForGroupRelation( Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData, Components.Data.Key16 yarnCarrierKey, Components.Data.PatternData.Pattern.IOrderData order, Components.Data.PatternData.Tables.FournisseurModel fourniModel );

    /// <summary>
    /// Sets the fournisseur comment for the specified yarn carrier.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data.</param>
    /// <param name="yarnCarrierKey">The yarn carrier key.</param>
    /// <param name="order">The order to which the group should apply.</param>
    /// <param name="comment">The comment.</param>
    void SetFournisseurCommentForGroupRelation( Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData, Components.Data.Key16 yarnCarrierKey, Components.Data.PatternData.Pattern.IOrderData order, string comment );
}
