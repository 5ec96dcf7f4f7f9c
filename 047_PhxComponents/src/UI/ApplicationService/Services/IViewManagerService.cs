namespace Phx.Components.UI.ApplicationService.Services;

using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens, finds, reactivates and closes document views, and reports window layouts.
/// </summary>
public interface IViewManagerService
{
   MainWindowType MainWindowType { get; }

   /// <summary>
   /// Wrap batch opens between this call and EndOpenMultipleViews; keep the calls paired.
   /// </summary>
   void BeginOpenMultipleViews ();

   void EndOpenMultipleViews ();

   /// <summary>
   /// Set the end item pattern views of a pattern inactive (used when changing the Design view).
   /// </summary>
   /// <param name="expandedStateData"></param>
   void SetViewsInactive (IExpandedStateData expandedStateData);

   /// <summary>
   /// Set the end item pattern views of a pattern inactive (used when changing the Technic view).
   /// </summary>
   /// <param name="technicStateData"></param>
   void SetViewsInactive (ITechnicStateData technicStateData);

   /// <summary>
   /// Call after IO.Expanded.Open request is finished to reopen all views as expanded view that were previously closed with CloseAllActiveExpandedViews(),
   /// and deactivate the views that were set inactive with SetViewsInactive(IExpandedStateData expandedStateData).
   /// </summary>
   /// <param name="singlePatternData"></param>
   void ReactivateExpandedViews (ISinglePatternData singlePatternData);

   /// <summary>
   /// Should be called after IO.Technic.Open request is finished to reopen the views that were closed with CloseAllActiveTechnicViews()
   /// except the views that were set inactive with SetViewsInactive(ITechnicStateData technicStateData).
   /// </summary>
   void ReactivateTechnicViews (ISinglePatternData singlePatternData);

   /// <summary>
   /// CloseAllActiveViews can be used to clos all active state data views in all open expanded patterns.
   /// </summary>
   /// <param name="stateDataBase"></param>
   void CloseAllActiveViews (IStateDataBase stateDataBase);

   /// <summary>
   /// CloseAllActiveViews can be used to clos all active pattern views in all open expanded patterns.
   /// </summary>
   /// <param name="singleShape"></param>
   void CloseAllActiveViews (ISingleShapeData singleShape);

   /// <summary>
   /// Closes only the Sintral view of the given pattern and leaves its other views open.
   /// </summary>
   void CloseSpecificSintralView (ISinglePatternData singlePatternData);

   /// <summary>
   /// openYcView says whether a yarn carrier view should be opened as part of handling the failure.
   /// </summary>
   void HandleTechnicProcessingFailure (ISinglePatternData singlePatternData, bool openYcView);

   /// <summary>
   /// Null when no document view is active.
   /// </summary>
   IDocumentWindowViewModelBase? GetActiveView ();

   IEnumerable<IDocumentWindowModuleViewViewModel> GetAllViews (IModuleStateData moduleState);
   IEnumerable<IDocumentWindowCaViewViewModel> GetAllViews (IColorArrangementStateData colorArrangementStateData);
   IEnumerable<IDocumentWindowPatternElementViewViewModelBase> GetAllViews (IPatternElementStateData patternElementStateData);
   /// <summary>
   /// The method name is spelled Seach; callers must use that spelling.
   /// </summary>
   IEnumerable<IDocumentWindowSearchAndReplacePatternElementViewViewModel> GetSeachAndReplaceViews (IPatternElementStateData patternElementStateData);
   IEnumerable<IDocumentWindowJacquardViewViewModel> GetAllJacquardViews (IPatternElementStateData patternElementStateData);
   IEnumerable<IDocumentWindowMaViewViewModel> GetAllViews (IModuleArrangementStateData knittingArrangementStateData);
   IEnumerable<IDocumentWindowStateDataViewModelBase> GetAllViews (IStateDataBase stateDataBase);
   IEnumerable<IDocumentWindowViewModelBase> GetAllViews ();
   IEnumerable<IDocumentWindowStateDataViewModelBase> GetAllFabricViews (ISinglePatternStateDataBase singlePatternStateDataBase);
   IEnumerable<IDocumentWindowStateDataViewModelBase> GetAllFabric2Views (ISinglePatternStateDataBase singlePatternStateDataBase);
   IEnumerable<IDocumentWindowFabricView2ViewModelBase> GetAllFabric2Views ();

   /// <summary>
   /// Gets all open document views in the specified ShapeData (single or grading shape)
   /// </summary>
   IEnumerable<IDocumentWindowViewModelBase> GetAllViews (ISingleShapeData singleShape);

   /// <summary>
   /// Layout of the tool windows only; GetCompleteLayout also includes the document window.
   /// </summary>
   XElement GetToolWindowLayout ();

   /// <summary>
   /// Returns layout of Tool windows and Document window
   /// </summary>
   /// <returns></returns>
   XElement GetCompleteLayout (); 

   /// <summary>
   /// Returns layout of Document Window
   /// </summary>
   /// <returns></returns>
   XElement GetCurrentViewConfiguration();

   /// <summary>
   /// Overloads by state data and by shape, matching the CloseAllActiveViews overloads above.
   /// </summary>
   bool IsAnyViewAlive (IStateDataBase stateDataBase);
   bool IsAnyViewAlive (ISingleShapeData singleShape);

   /// <summary>
   /// True, if one of the existing child windows of the DocumentWindow is an YcDefinitionView.
   /// </summary>
   /// <returns></returns>
   bool IsYarnCarrierDefinitionViewOpen ();

   /// <summary>
   /// Can return null, so callers must check the result before use.
   /// </summary>
   IDocumentWindowViewModelBase? OpenView (OpenViewParameterBase openViewParameter);

   /// <summary>
   /// Brings an existing matching view to the front when one is open, and opens a new one
   /// otherwise.
   /// </summary>
   void OpenOrActivateExpandedView (OpenRasterViewSinglePatternExpandedViewParameter openRasterViewSinglePatternExpandedViewParameter);

   void OpenOrActivatePartlyExpandedView (OpenRasterViewSinglePatternPartlyExpandedViewParameter openRasterViewSinglePatternPartlyExpandedViewParameter);

   void OpenOrActivateTechnicView (OpenRasterViewSinglePatternTechnicViewParameter openRasterViewSinglePatternTechnicViewParameter);

   IEnumerable<IDocumentWindowStitchNotationViewViewModelBase> GetAllStitchNotationViews (ISinglePatternStateDataBase singlePatternStateDataBase);
   IEnumerable<IDocumentWindowLineShapeViewViewModel> GetAllLineShapeViews (ISingleShapeData singleShapeData);

   /// <summary>
   /// Call after the machine changes so that open views pick up the new setup.
   /// </summary>
   void UpdateViewsAfterMachineChange ();
}
