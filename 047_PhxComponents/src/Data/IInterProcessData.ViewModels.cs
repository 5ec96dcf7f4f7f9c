using System;
using System.Xml.Linq;

namespace Phx.Components.Data
{
  /// <summary>
  /// The members of <see cref="InterprocessData"/> that the view models of 046 (drawing tool
  /// options, default view settings, repository collection) call through the interface.
  /// </summary>
  public partial interface IInterProcessData
  {
    string GetDefaultFabricViewExpandedStateOption();
    string GetDefaultFabricViewExpandedStateOptionDesign();
    string GetDefaultFabricViewTechnicStateOption();
    string GetDefaultLineShapeViewOption();
    string GetDefaultRasterViewColorArrangementOption();
    string GetDefaultRasterViewDesignKwStateOption();
    string GetDefaultRasterViewDesignStateOption();
    string GetDefaultRasterViewExpandedStateOption();
    string GetDefaultRasterViewKnittingElementOption();
    string GetDefaultRasterViewModuleArrangementOption();
    string GetDefaultRasterViewPatternElementRasterformStateOption();
    string GetDefaultRasterViewPatternElementStateOption();
    string GetDefaultRasterViewTechnicStateOption();
    string GetDefaultRasterViewYarnCarrierOption();
    XElement GetDrawingCircleOptionV2();
    XElement GetDrawingDeleteNeedleOptionV2();
    XElement GetDrawingDeleteRowOptionV2();
    XElement GetDrawingFillingLineOptionV2();
    XElement GetDrawingFillingManualOptionV2();
    XElement GetDrawingFillingOptionV2();
    XElement GetDrawingInsertNeedleOptionV2();
    XElement GetDrawingInsertRowOptionV2();
    XElement GetDrawingLineOptionV2();
    XElement GetDrawingMoveOptionV2();
    XElement GetDrawingMultiCopyOptionV2();
    XElement GetDrawingPencilOptionV2();
    XElement GetDrawingPolygonOptionV2();
    XElement GetDrawingRectangleOptionV2();
    XElement GetDrawingRotateOptionV2();
    XElement GetDrawingScaleOptionV2();
    XElement GetDrawingSplineOptionV2();
    XElement GetDrawingSprayCanOptionV2();
    XElement GetDrawingSuspendInsertOption();
    XElement GetDrawingTextOptionV2();
    bool GetShowKnittingElementFabricThumbnail2();
    void RegisterNotifyTeamDepotNetworkPath(Action<InterProcessDataKey> callback);
    void ResetToDefaultDefaultFabricViewExpandedStateOption();
    void ResetToDefaultDefaultFabricViewExpandedStateOptionDesign();
    void ResetToDefaultDefaultFabricViewTechnicStateOption();
    void ResetToDefaultDefaultLineShapeViewOption();
    void ResetToDefaultDefaultRasterViewColorArrangementOption();
    void ResetToDefaultDefaultRasterViewDesignKwStateOption();
    void ResetToDefaultDefaultRasterViewDesignStateOption();
    void ResetToDefaultDefaultRasterViewExpandedStateOption();
    void ResetToDefaultDefaultRasterViewKnittingElementOption();
    void ResetToDefaultDefaultRasterViewModuleArrangementOption();
    void ResetToDefaultDefaultRasterViewPartlyExpandedStateOption();
    void ResetToDefaultDefaultRasterViewTechnicStateOption();
    void ResetToDefaultDefaultRasterViewYarnCarrierOption();
    void SetDefaultFabricViewExpandedStateOption(string value);
    void SetDefaultFabricViewExpandedStateOptionDesign(string value);
    void SetDefaultFabricViewTechnicStateOption(string value);
    void SetDefaultLineShapeViewOption(string value);
    void SetDefaultRasterViewColorArrangementOption(string value);
    void SetDefaultRasterViewDesignKwStateOption(string value);
    void SetDefaultRasterViewDesignStateOption(string value);
    void SetDefaultRasterViewExpandedStateOption(string value);
    void SetDefaultRasterViewKnittingElementOption(string value);
    void SetDefaultRasterViewModuleArrangementOption(string value);
    void SetDefaultRasterViewPatternElementRasterformStateOption(string value);
    void SetDefaultRasterViewPatternElementStateOption(string value);
    void SetDefaultRasterViewTechnicStateOption(string value);
    void SetDefaultRasterViewYarnCarrierOption(string value);
    void SetDrawingCircleOptionV2(XElement value);
    void SetDrawingDeleteNeedleOptionV2(XElement value);
    void SetDrawingDeleteRowOptionV2(XElement value);
    void SetDrawingFillingLineOptionV2(XElement value);
    void SetDrawingFillingManualOptionV2(XElement value);
    void SetDrawingFillingOptionV2(XElement value);
    void SetDrawingInsertNeedleOptionV2(XElement value);
    void SetDrawingInsertRowOptionV2(XElement value);
    void SetDrawingLineOptionV2(XElement value);
    void SetDrawingMoveOptionV2(XElement value);
    void SetDrawingMultiCopyOptionV2(XElement value);
    void SetDrawingPencilOptionV2(XElement value);
    void SetDrawingPolygonOptionV2(XElement value);
    void SetDrawingRectangleOptionV2(XElement value);
    void SetDrawingRotateOptionV2(XElement value);
    void SetDrawingScaleOptionV2(XElement value);
    void SetDrawingSplineOptionV2(XElement value);
    void SetDrawingSprayCanOptionV2(XElement value);
    void SetDrawingSuspendInsertOption(XElement value);
    void SetDrawingTextOptionV2(XElement value);
    void SetShowKnittingElementFabricThumbnail2(bool value);
    void UnregisterNotifyTeamDepotNetworkPath(Action<InterProcessDataKey> callback);
  }
}
