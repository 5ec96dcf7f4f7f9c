/*
 * Turns one InterProcessDataKey into the text of its current value by calling the matching per-key
 * getter of the partial InterprocessData class. GetValueFromNode switches on the key and calls
 * exactly one getter. It keeps the result as object and returns its ToString text, so strings,
 * numbers, flags and composite objects all leave as a string. A getter that returns null yields
 * string.Empty. A key with no section lands in default and yields null, so callers can tell an
 * unhandled key from an empty value.
 */
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Reflection.Metadata;
using Microsoft.Win32;

namespace Phx.Components.Data
{
    /// <summary>
    /// InterprocessData
    /// </summary>
    public partial class InterprocessData : IInterProcessData
    {

		/// <summary>
		/// Returns one of three results: the getter's ToString text, string.Empty when that getter
		/// gave null, or null for a key without a section. For example, an integer cast to
		/// InterProcessDataKey that names no member reaches default and returns null. The getter
		/// runs on every call and nothing is cached, so two calls can return different text if the
		/// underlying value changed in between. Any exception a getter throws is not caught here
		/// and passes straight to the caller.
		/// </summary>
		private string GetValueFromNode(InterProcessDataKey ipKey)
				{
			// Case order carries no meaning, because C# matches the exact enum value. The compiler
			// rejects two labels with the same constant, so a key can appear at most once. A new
			// enum member needs its own section here; without one it falls to default and yields
			// null rather than its value.
			switch(ipKey)
			{
				// The sections below share one shape: call one getter, keep the result as object,
				// and return its text or string.Empty. The braces give each section its own scope,
				// which lets every section declare a local named data without a clash.
				case InterProcessDataKey.ClosePageAfterProjectLoad:
				{
					// Because data is typed as object, a value-type result is boxed on assignment.
					// A boxed non-nullable value is never null, so for such getters only the
					// ToString branch can run.
					object data;
					// The getter's declared return type decides what happens on this assignment: a
					// reference is stored as it is, while a value type is boxed into a new object.
					data = GetClosePageAfterProjectLoad();   //conversion
					// ToString is virtual, so the text comes from the runtime type of the returned
					// object, not from the declared type of data. If the getter returns a bool,
					// the result is "True" or "False".
					if(data != null) return data.ToString();
										// Reached only when the getter returned null. The caller
										// then gets an empty string, which it cannot tell apart
										// from a getter that itself returned an empty string.
										return string.Empty;
				}
				// If GetCloseTechnicDialogAfterComplete returns a bool, the caller receives "True"
				// or "False" with a capital first letter, as Boolean.ToString produces, not the
				// lowercase "true" or "false".
				case InterProcessDataKey.CloseTechnicDialogAfterComplete:
				{
					object data;
					data = GetCloseTechnicDialogAfterComplete();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The returned text is exactly what the getter's runtime type produces. No
				// trimming, quoting or escaping is applied here, so any separators inside a
				// configuration string pass through untouched.
				case InterProcessDataKey.CommaToolTipConfiguration:
				{
					object data;
					data = GetCommaToolTipConfiguration();   //conversion
					// ToString is reached only after the null test, which is what stops a
					// NullReferenceException when GetCommaToolTipConfiguration returns null.
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetCompoundFabricPiecesDialogPosition returns an object whose type does not
				// override ToString, the text is that type's full name rather than its contents,
				// because object.ToString falls back to the type name.
				case InterProcessDataKey.CompoundFabricPiecesDialogPosition:
				{
					object data;
					data = GetCompoundFabricPiecesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// This V2 key maps only to the V2 getter. There is no fallback to another key when
				// it returns null, so a null here produces string.Empty rather than an older
				// layout.
				case InterProcessDataKey.ControlColumnUserLayoutV2:
				{
					object data;
					data = GetControlColumnUserLayoutV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The getter call happens before the null test, so any side effect of
				// GetControlDataSelectorPopupPositionAndSize occurs even when the value turns out
				// to be null and an empty string is returned.
				case InterProcessDataKey.ControlDataSelectorPopupPositionAndSize:
				{
					object data;
					data = GetControlDataSelectorPopupPositionAndSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Control never falls through to the next label. Each section ends in a return,
				// which the C# compiler requires of a switch section that contains statements.
				case InterProcessDataKey.CreateSintralSequenceAllDialogPosition:
				{
					object data;
					data = GetCreateSintralSequenceAllDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetCurrentThemeId returns an integer, ToString uses the current culture's
				// negative sign. An int of 3 becomes "3", and -3 becomes "-3" under cultures that
				// use a hyphen-minus.
				case InterProcessDataKey.CurrentThemeId:
				{
					object data;
					data = GetCurrentThemeId();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetCurrentToolTipConfigurationType returns an enum value, ToString yields the
				// member's name. A value with no named member yields its number instead, such as
				// "7".
				case InterProcessDataKey.CurrentToolTipConfigurationType:
				{
					object data;
					data = GetCurrentToolTipConfigurationType();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The text for this database key comes straight from its getter. This method adds
				// no path normalisation, so whatever format the getter keeps reaches the caller
				// unchanged.
				case InterProcessDataKey.CustomerKnittingElementDatabase:
				{
					object data;
					data = GetCustomerKnittingElementDatabase();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// A null from GetCustomerMachineDatabase becomes string.Empty here, so callers of
				// this method never see null for this key. Null is reserved for keys that have no
				// section at all.
				case InterProcessDataKey.CustomerMachineDatabase:
				{
					object data;
					data = GetCustomerMachineDatabase();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The dot tool tip key is separate from the comma and minus tool tip keys
				// elsewhere in this switch. Each of those has its own getter and its own null
				// handling.
				case InterProcessDataKey.DotToolTipConfiguration:
				{
					object data;
					data = GetDotToolTipConfiguration();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The getter's value is converted at the moment of the call. If the getter returns
				// a mutable object, later changes to that object do not show in the string already
				// returned.
				case InterProcessDataKey.DrawingAttributesPanelPosition:
				{
					object data;
					data = GetDrawingAttributesPanelPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// A run of drawing option keys begins here. Each one calls the getter of the same
				// name, so the run shares a pattern but no data.
				case InterProcessDataKey.DrawingCircleOptionV2:
				{
					object data;
					data = GetDrawingCircleOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The sections for DrawingDeleteNeedleOptionV2 and DrawingDeleteRowOptionV2 are
				// independent. A null from one key's getter gives string.Empty for that key alone
				// and leaves the neighbour's text unaffected.
				case InterProcessDataKey.DrawingDeleteNeedleOptionV2:
				{
					object data;
					data = GetDrawingDeleteNeedleOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetDrawingDeleteRowOptionV2 returns an instance of a C# record type, the
				// compiler-generated ToString lists its property names and values in braces. That
				// whole text is what the caller receives.
				case InterProcessDataKey.DrawingDeleteRowOptionV2:
				{
					object data;
					data = GetDrawingDeleteRowOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetDrawingFillingManualOptionV2 and GetDrawingFillingOptionV2 are reached by two
				// different keys. Swapping the getter calls between these sections would return
				// each other's text, because nothing here checks the pairing.
				case InterProcessDataKey.DrawingFillingManualOptionV2:
				{
					object data;
					data = GetDrawingFillingManualOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Only the object's text leaves this method. The caller gets no sign of which type
				// GetDrawingFillingOptionV2 returned, so parsing the string back is up to code
				// outside this switch.
				case InterProcessDataKey.DrawingFillingOptionV2:
				{
					object data;
					data = GetDrawingFillingOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The switch matches DrawingFillingLineOptionV2 by its value alone. Where this
				// section sits among the drawing keys has no effect, so sections can be regrouped
				// without changing results.
				case InterProcessDataKey.DrawingFillingLineOptionV2:
				{
					object data;
					data = GetDrawingFillingLineOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// An empty string from this section means the getter returned null or returned an
				// empty string itself. A caller that must know which needs to call
				// GetDrawingInsertNeedleOptionV2 directly.
				case InterProcessDataKey.DrawingInsertNeedleOptionV2:
				{
					object data;
					data = GetDrawingInsertNeedleOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// This section builds its result on each call. Two calls for
				// DrawingInsertRowOptionV2 with an unchanged value yield equal strings, but not
				// necessarily the same string instance.
				case InterProcessDataKey.DrawingInsertRowOptionV2:
				{
					object data;
					data = GetDrawingInsertRowOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetDrawingLineOptionV2 throws, the exception leaves GetValueFromNode
				// uncaught, and no text at all is returned for this key.
				case InterProcessDataKey.DrawingLineOptionV2:
				{
					object data;
					data = GetDrawingLineOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// A null result is the one case turned into string.Empty by this method. Any other
				// object passes through the ToString branch, including one whose ToString itself
				// returns an empty string.
				case InterProcessDataKey.DrawingMoveOptionV2:
				{
					object data;
					data = GetDrawingMoveOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetDrawingMultiCopyOptionV2 is called once per request. Its result is stored in
				// data and tested before conversion, so the getter is not invoked a second time
				// for the ToString call.
				case InterProcessDataKey.DrawingMultiCopyOptionV2:
				{
					object data;
					data = GetDrawingMultiCopyOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If ToString on the returned object throws, that exception also propagates. The
				// null test is the only guard on the call, and this method has no try block.
				case InterProcessDataKey.DrawingPencilOptionV2:
				{
					object data;
					data = GetDrawingPencilOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Polygon options use their own getter rather than sharing the line or spline
				// options. Each drawing tool's setting is returned separately, even when the
				// values happen to match.
				case InterProcessDataKey.DrawingPolygonOptionV2:
				{
					object data;
					data = GetDrawingPolygonOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If the getter returns a double, the text depends on the current culture. For
				// example, 1.5 becomes "1.5" under the invariant culture but "1,5" under a culture
				// with a comma decimal separator.
				case InterProcessDataKey.DrawingSplineOptionV2:
				{
					object data;
					data = GetDrawingSplineOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetDrawingRotateOptionV2 returns a nullable value type with no value, boxing
				// produces null. This section then returns string.Empty rather than a number.
				case InterProcessDataKey.DrawingRotateOptionV2:
				{
					object data;
					data = GetDrawingRotateOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// This key's text comes from GetDrawingScaleOptionV2 alone. No scaling, rounding
				// or unit conversion is applied here, even though the value passes through
				// ToString.
				case InterProcessDataKey.DrawingScaleOptionV2:
				{
					object data;
					data = GetDrawingScaleOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Rectangle options are read through their own getter. If that getter returns a
				// string that is already empty, the caller sees string.Empty, exactly as for a
				// null result.
				case InterProcessDataKey.DrawingRectangleOptionV2:
				{
					object data;
					data = GetDrawingRectangleOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// As with the other drawing tool keys, an unset value reaches the caller as
				// string.Empty and not as null, because the key itself has a section.
				case InterProcessDataKey.DrawingSprayCanOptionV2:
				{
					object data;
					data = GetDrawingSprayCanOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The text option's value is returned as whatever string its ToString yields. Any
				// line breaks or special characters it contains are passed on unchanged.
				case InterProcessDataKey.DrawingTextOptionV2:
				{
					object data;
					data = GetDrawingTextOptionV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// DrawingSuspendInsertOption has no version suffix, unlike its neighbours, but it
				// is handled the same way: one getter call, a null test and a ToString.
				case InterProcessDataKey.DrawingSuspendInsertOption:
				{
					object data;
					data = GetDrawingSuspendInsertOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The dialog position reaches the caller in the string form its type defines. This
				// method does not format coordinates, so the layout of that text is set entirely
				// by the returned type.
				case InterProcessDataKey.EditCommentTextDialogPosition:
				{
					object data;
					data = GetEditCommentTextDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// KnitExplorerSelection and SelectionInKnitExplorer are two separate keys far
				// apart in this switch. Each is bound to its own getter, so they can return
				// different text.
				case InterProcessDataKey.KnitExplorerSelection:
				{
					object data;
					data = GetKnitExplorerSelection();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetFabricPiecePropertiesDialogPosition is the only call made for this key. The
				// enum value itself is not included in the returned text.
				case InterProcessDataKey.FabricPiecePropertiesDialogPosition:
				{
					object data;
					data = GetFabricPiecePropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetGradingOptionsDialog's result is converted to text as a whole. If it is a
				// composite object, the caller receives only what its ToString chooses to include.
				case InterProcessDataKey.GradingOptionsDialog:
				{
					object data;
					data = GetGradingOptionsDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Grading view options and grading view settings are separate keys with separate
				// getters. A null from one does not make the other return string.Empty.
				case InterProcessDataKey.GradingViewOptions:
				{
					object data;
					data = GetGradingViewOptions();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.GradingViewSettings:
				{
					object data;
					data = GetGradingViewSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// ImportShapeDialogPosition is distinct from ImportSHPShapeDialogPosition further
				// down. Each key reads its own getter.
				case InterProcessDataKey.ImportShapeDialogPosition:
				{
					object data;
					data = GetImportShapeDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// This key and the other IsColorSelection expanded keys are handled independently.
				// Each returns its own getter's text, even if callers usually read them together.
				case InterProcessDataKey.IsColorSelectionMagazinColorsExpanded:
				{
					object data;
					data = GetIsColorSelectionMagazinColorsExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The technic colours expander state is returned on its own. Requesting it does
				// not read the magazin, yarn carrier or yarn colour expander keys.
				case InterProcessDataKey.IsColorSelectionTechnicColorsExpanded:
				{
					object data;
					data = GetIsColorSelectionTechnicColorsExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.IsColorSelectionYarnCarrierColorsExpanded:
				{
					object data;
					data = GetIsColorSelectionYarnCarrierColorsExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// IsDrawingRowColumnPencilActive sits between two colour-selection keys. That
				// placement has no effect, because matching is by value and not by position.
				case InterProcessDataKey.IsDrawingRowColumnPencilActive:
				{
					object data;
					data = GetIsDrawingRowColumnPencilActive();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.IsColorSelectionYarnColorsExpanded:
				{
					object data;
					data = GetIsColorSelectionYarnColorsExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetIsDesignRowsVisibleInPreview returns a bool, data can never be null. The
				// section still tests for null because data is typed as object.
				case InterProcessDataKey.IsDesignRowsVisibleInPreview:
				{
					object data;
					data = GetIsDesignRowsVisibleInPreview();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetIsGlobalStatusItemHeaderVisible's result is converted on every call, so a
				// caller that polls this key repeatedly runs the getter each time.
				case InterProcessDataKey.IsGlobalStatusItemHeaderVisible:
				{
					object data;
					data = GetIsGlobalStatusItemHeaderVisible();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The expanded state of this tool window is returned as text. Turning "True" or
				// "False" back into a bool is left to whoever called GetValueFromNode.
				case InterProcessDataKey.IsNeedleActionToolWindowAdditionalExpanded:
				{
					object data;
					data = GetIsNeedleActionToolWindowAdditionalExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.IsPatternRowSeparatorVisibleInPreview:
				{
					object data;
					data = GetIsPatternRowSeparatorVisibleInPreview();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// IsWorkingWithYarn, IsWorkingWithGroups and IsWorkingWithOrders are far apart in
				// this switch but follow the same pattern, so callers can treat their results
				// alike.
				case InterProcessDataKey.IsWorkingWithYarn:
				{
					object data;
					data = GetIsWorkingWithYarn();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The two jacquard border dialog keys each have their own getter. The block and
				// intarsia variants never share a value through this method.
				case InterProcessDataKey.JacquardBorderBlockDialog:
				{
					object data;
					data = GetJacquardBorderBlockDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.JacquardBorderIntarsiaDialog:
				{
					object data;
					data = GetJacquardBorderIntarsiaDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The jacquard colour selection dialog position is requested by its own key. No
				// other dialog position key returns this getter's text.
				case InterProcessDataKey.JacquardColorSelectionDialogPosition:
				{
					object data;
					data = GetJacquardColorSelectionDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// JacquardDialog and JacquardDialogV3Config are separate keys. Asking for one
				// never returns the text of the other, and a missing V3 value is not replaced by
				// the older key's value.
				case InterProcessDataKey.JacquardDialog:
				{
					object data;
					data = GetJacquardDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.JacquardDialogV3Config:
				{
					object data;
					data = GetJacquardDialogV3Config();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KnittingElementPropertiesDialogPosition:
				{
					object data;
					data = GetKnittingElementPropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The small-variant flag for the knitting element tool window is separate from the
				// pattern element, yarn element and list variants handled later, each of which has
				// its own getter.
				case InterProcessDataKey.KnittingElementToolWindowIsSmallVariant:
				{
					object data;
					data = GetKnittingElementToolWindowIsSmallVariant();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// KnitExplorerLastSettingsV2 returns its value's text directly. Any structure
				// inside the value is flattened into a single string by the returned type's
				// ToString.
				case InterProcessDataKey.KnitExplorerLastSettingsV2:
				{
					object data;
					data = GetKnitExplorerLastSettingsV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastActiveFloatingWindowPosition:
				{
					object data;
					data = GetLastActiveFloatingWindowPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The directory keys that follow each read a separate getter. LastDirectory and
				// the more specific directory keys below can hold different paths, and this method
				// never merges them.
				case InterProcessDataKey.LastDirectory:
				{
					object data;
					data = GetLastDirectory();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// A null directory from GetLastDirectoryForMcPatterns gives string.Empty. Callers
				// can test for that, and for the null returned for unhandled keys, with
				// string.IsNullOrEmpty.
				case InterProcessDataKey.LastDirectoryForMcPatterns:
				{
					object data;
					data = GetLastDirectoryForMcPatterns();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForSetups:
				{
					object data;
					data = GetLastDirectoryForSetups();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The path is returned without checking that the directory exists. This method
				// only converts whatever GetLastDirectoryForDxfs holds.
				case InterProcessDataKey.LastDirectoryForDxfs:
				{
					object data;
					data = GetLastDirectoryForDxfs();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetLastDirectoryForShapes may return a path with or without a trailing
				// separator. This method passes either form through, so callers that combine paths
				// should not assume which one they get.
				case InterProcessDataKey.LastDirectoryForShapes:
				{
					object data;
					data = GetLastDirectoryForShapes();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForPatternElements:
				{
					object data;
					data = GetLastDirectoryForPatternElements();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForColorArrangeElements:
				{
					object data;
					data = GetLastDirectoryForColorArrangeElements();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForKnittingArrangeElements:
				{
					object data;
					data = GetLastDirectoryForKnittingArrangeElements();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// This key has one section, so every caller that asks for it, whatever it is
				// doing, receives the same text from GetLastDirectoryForImportExportKnitExplorer.
				case InterProcessDataKey.LastDirectoryForImportExportKnitExplorer:
				{
					object data;
					data = GetLastDirectoryForImportExportKnitExplorer();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForColorPalettes:
				{
					object data;
					data = GetLastDirectoryForColorPalettes();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// LastSequenceOutputFolder follows the same null rule: an absent folder yields
				// string.Empty. A caller that needs a real path must test for empty before using
				// it.
				case InterProcessDataKey.LastSequenceOutputFolder:
				{
					object data;
					data = GetLastSequenceOutputFolder();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The four symbol-view status keys that begin here are independent. The tool tip
				// and preview statuses of the plain and control-data views each have their own
				// getter.
				case InterProcessDataKey.LastSymbolViewToolTipStatus:
				{
					object data;
					data = GetLastSymbolViewToolTipStatus();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The control-data preview status key has the longest name in this group but the
				// same handling: one getter call and the null-to-empty rule.
				case InterProcessDataKey.LastSymbolViewControlDataKnittingElementPreviewStatus:
				{
					object data;
					data = GetLastSymbolViewControlDataKnittingElementPreviewStatus();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastSymbolViewControlDataToolTipStatus:
				{
					object data;
					data = GetLastSymbolViewControlDataToolTipStatus();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastSymbolViewKnittingElementPreviewStatus:
				{
					object data;
					data = GetLastSymbolViewKnittingElementPreviewStatus();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetM1PlusDirectoryForImport's value is returned as text, or as string.Empty when
				// the getter returns null. No path handling is done here.
				case InterProcessDataKey.M1PlusDirectoryForImport:
				{
					object data;
					data = GetM1PlusDirectoryForImport();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The ribbon-minimized flags that start here give one key to each of several main
				// window kinds. Each key reads its own getter, so the stored state for one window
				// kind never appears under another key's result.
				case InterProcessDataKey.MainWindowGradingShapeIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowGradingShapeIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The knitting element window's ribbon flag is returned independently of the flags
				// for other windows. A bool result would read "True" or "False".
				case InterProcessDataKey.MainWindowKnittingElementIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowKnittingElementIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowPatternIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowPatternIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The Kw variant of the pattern window has a separate key from the plain pattern
				// window. The two are not folded into one section, so their texts can differ.
				case InterProcessDataKey.MainWindowKwPatternIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowKwPatternIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowPatternElementIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowPatternElementIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowMcJacquardIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowMcJacquardIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowColorArrangeElementIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowColorArrangeElementIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowKnittingArrangeElementIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowKnittingArrangeElementIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowShapeEditorIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowShapeEditorIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowShapeEditorKwIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowShapeEditorKwIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The position, size and state keys that start here return whatever text their
				// getters' types give. A composite value, such as bounds plus a window state, is
				// flattened by that type's ToString, not by this method.
				case InterProcessDataKey.MainWindowKnittingElementPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowKnittingElementPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowPatternElementPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowPatternElementPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Each window's position, size and state has one key, and no key in this switch
				// returns all windows at once. Restoring several windows therefore takes one call
				// per window.
				case InterProcessDataKey.MainWindowMcJacquardPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowMcJacquardPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowColorArrangeElementPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowColorArrangeElementPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowKnittingArrangeElementPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowKnittingArrangeElementPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetMainWindowPatternPositionSizeAndWindowsState is called afresh on each
				// request. A window that has just been moved shows up as soon as its getter
				// returns the new value.
				case InterProcessDataKey.MainWindowPatternPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowPatternPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowKwPatternPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowKwPatternPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetMainWindowCPSDesignPositionSizeAndWindowsState is the sole source for this
				// key. When it returns null, there is no fallback to the general pattern window
				// position.
				case InterProcessDataKey.MainWindowCPSDesignPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowCPSDesignPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowShapeGradingPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowShapeGradingPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowShapeEditorPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowShapeEditorPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowShapeEditorKwPositionSizeAndWindowsState:
				{
					object data;
					data = GetMainWindowShapeEditorKwPositionSizeAndWindowsState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The minus, comma and dot tool tip configuration keys are spread across this
				// switch. Each maps to its own getter, so their texts are independent.
				case InterProcessDataKey.MinusToolTipConfiguration:
				{
					object data;
					data = GetMinusToolTipConfiguration();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MirroringDialog:
				{
					object data;
					data = GetMirroringDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The three argyle keys here and the argyle view model key later are all separate
				// sections. Asking for the dialog does not return the zoom factor or the
				// configuration.
				case InterProcessDataKey.ArgyleDialog:
				{
					object data;
					data = GetArgyleDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ArgyleConfigurationDialog:
				{
					object data;
					data = GetArgyleConfigurationDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetArgyleDialogZoomFactor returns a floating-point number, the text follows
				// the current culture. A zoom of 0.75 prints as "0.75" or "0,75", depending on the
				// decimal separator.
				case InterProcessDataKey.ArgyleDialogZoomFactor:
				{
					object data;
					data = GetArgyleDialogZoomFactor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewDimensioningDialogPosition:
				{
					object data;
					data = GetNewDimensioningDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The new jacquard module dialog position is distinct from the serialized view
				// model data for the new jacquard module further down. Each has its own section
				// and getter.
				case InterProcessDataKey.NewJacquardModuleDialogPosition:
				{
					object data;
					data = GetNewJacquardModuleDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewGradingShapeDialogPosition:
				{
					object data;
					data = GetNewGradingShapeDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// NewGradingShapeSettingsV2 holds settings rather than a position, yet it is
				// converted the same way. Nothing in this method treats position keys and settings
				// keys differently.
				case InterProcessDataKey.NewGradingShapeSettingsV2:
				{
					object data;
					data = GetNewGradingShapeSettingsV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewKnittingElementDialogPosition:
				{
					object data;
					data = GetNewKnittingElementDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The line shape dialog positions exist as a plain key and a Kw key. Each returns
				// its own getter's text and never the other's.
				case InterProcessDataKey.NewLineShapeDialogPosition:
				{
					object data;
					data = GetNewLineShapeDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewLineShapeKwDialogPosition:
				{
					object data;
					data = GetNewLineShapeKwDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Each new-item dialog position key from here on maps to a getter of the same
				// name. The plain and Kw pattern dialogs keep separate values.
				case InterProcessDataKey.NewPatternDialogPosition:
				{
					object data;
					data = GetNewPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewKwPatternDialogPosition:
				{
					object data;
					data = GetNewKwPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewDesignPatternDialogPosition:
				{
					object data;
					data = GetNewDesignPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewMcJacquardDialogPosition:
				{
					object data;
					data = GetNewMcJacquardDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// NewShapeSizeDialogPosition and NewShapeSizesDialogPosition, which appears later,
				// are distinct keys with distinct getters. A caller using the wrong one gets the
				// other dialog's text.
				case InterProcessDataKey.NewShapeSizeDialogPosition:
				{
					object data;
					data = GetNewShapeSizeDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The single pattern dialog positions come as a plain, a Kw and a design variant,
				// each in its own section. The design variant appears much later in the switch but
				// is matched the same way.
				case InterProcessDataKey.NewSinglePatternDialogPosition:
				{
					object data;
					data = GetNewSinglePatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewSingleKwPatternDialogPosition:
				{
					object data;
					data = GetNewSingleKwPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OptionsDialogPosition:
				{
					object data;
					data = GetOptionsDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OrderPropertiesDialogPosition:
				{
					object data;
					data = GetOrderPropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Each arrange-element properties dialog key here returns its own getter's text.
				// The pattern, colour arrange and knitting arrange element positions stay
				// separate.
				case InterProcessDataKey.PatternElementPropertiesDialogPosition:
				{
					object data;
					data = GetPatternElementPropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ColorArrangeElementPropertiesDialogPosition:
				{
					object data;
					data = GetColorArrangeElementPropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KnittingArrangeElementPropertiesDialogPosition:
				{
					object data;
					data = GetKnittingArrangeElementPropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// There is a plating border dialog key and, later, a plating border view model
				// key. They read different getters, so this method never turns one into a copy of
				// the other.
				case InterProcessDataKey.PlatingBorderDialog:
				{
					object data;
					data = GetPlatingBorderDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The printing keys that follow each read their own getter. For example, the
				// measurement table with correction and the one with sublines are different
				// sections and can hold different text.
				case InterProcessDataKey.PrintingCustomerDialog:
				{
					object data;
					data = GetPrintingCustomerDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingKnittingRangeTable:
				{
					object data;
					data = GetPrintingKnittingRangeTable();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetPrintingLastSelectedTableKind returns an enum, ToString gives the member
				// name, and the caller can turn it back into the value with Enum.Parse.
				case InterProcessDataKey.PrintingLastSelectedTableKind:
				{
					object data;
					data = GetPrintingLastSelectedTableKind();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingMeasurementTable:
				{
					object data;
					data = GetPrintingMeasurementTable();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// When GetPrintingMeasurementTableWithCorrection returns null, the caller gets
				// string.Empty, as it does for the plain measurement table. The two cannot be told
				// apart by that result alone.
				case InterProcessDataKey.PrintingMeasurementTableWithCorrection:
				{
					object data;
					data = GetPrintingMeasurementTableWithCorrection();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingMeasurementTableWithSublines:
				{
					object data;
					data = GetPrintingMeasurementTableWithSublines();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingPreviewDialog:
				{
					object data;
					data = GetPrintingPreviewDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingSelectedPaper:
				{
					object data;
					data = GetPrintingSelectedPaper();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The paper and its orientation are two keys. A caller that needs both makes two
				// calls to this method, and each call runs one getter.
				case InterProcessDataKey.PrintingSelectedPaperOrientation:
				{
					object data;
					data = GetPrintingSelectedPaperOrientation();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingStitchDensityTable:
				{
					object data;
					data = GetPrintingStitchDensityTable();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The four user-defined printing dialog keys that start here are read one at a
				// time. Fabric pieces, graphics, shape sizes and tables each keep their own value.
				case InterProcessDataKey.PrintingUserDefinedFabricPiecesDialog:
				{
					object data;
					data = GetPrintingUserDefinedFabricPiecesDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingUserDefinedGraphicsDialog:
				{
					object data;
					data = GetPrintingUserDefinedGraphicsDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingUserDefinedShapeSizesDialog:
				{
					object data;
					data = GetPrintingUserDefinedShapeSizesDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingUserDefinedTablesDialog:
				{
					object data;
					data = GetPrintingUserDefinedTablesDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PrintingYarnTable:
				{
					object data;
					data = GetPrintingYarnTable();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The recent file lists carry version suffixes, and each suffix names a separate
				// key. This switch reads only the suffixed getter, not an older list.
				case InterProcessDataKey.RecentFileListV3:
				{
					object data;
					data = GetRecentFileListV3();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RecentFileListDxfImportV2:
				{
					object data;
					data = GetRecentFileListDxfImportV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RecentFileListTechV2:
				{
					object data;
					data = GetRecentFileListTechV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RecentFileListDesignV2:
				{
					object data;
					data = GetRecentFileListDesignV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// RecentLocationList2V2 is handled exactly as named: its section reads
				// GetRecentLocationList2V2 and nothing else.
				case InterProcessDataKey.RecentLocationList2V2:
				{
					object data;
					data = GetRecentLocationList2V2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RecentLocationListTechV2:
				{
					object data;
					data = GetRecentLocationListTechV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RecentLocationListDesignV2:
				{
					object data;
					data = GetRecentLocationListDesignV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RegradingSizeDialogPosition:
				{
					object data;
					data = GetRegradingSizeDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Replace dialogs exist for pickup after press off, single pattern start, single
				// Kw pattern start and single pattern design start. Each is a separate key with
				// its own getter.
				case InterProcessDataKey.ReplacePickupAfterPressOffDialogPosition:
				{
					object data;
					data = GetReplacePickupAfterPressOffDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ReplaceSinglePatternStartDialogPosition:
				{
					object data;
					data = GetReplaceSinglePatternStartDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SearchAndReplaceDialogPosition:
				{
					object data;
					data = GetSearchAndReplaceDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The selection delete, insert and border dialog keys each return their own
				// getter's text. SelectionInsertDialogSettingsV2 further down is another key
				// again.
				case InterProcessDataKey.SelectionDeleteDialog:
				{
					object data;
					data = GetSelectionDeleteDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SelectionInsertDialog:
				{
					object data;
					data = GetSelectionInsertDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SelectionBorderDialog:
				{
					object data;
					data = GetSelectionBorderDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetCheck1x1ToAllNeedlesDialog alone supplies this key's text. A null result
				// reaches the caller as string.Empty.
				case InterProcessDataKey.Check1x1ToAllNeedlesDialog:
				{
					object data;
					data = GetCheck1x1ToAllNeedlesDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SetupSelectionDialogPosition:
				{
					object data;
					data = GetSetupSelectionDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeDataPropertiesDialogPosition:
				{
					object data;
					data = GetShapeDataPropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeGradingDescriptionDialogPosition:
				{
					object data;
					data = GetShapeGradingDescriptionDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetShapeLineConfigurationDataV2's text is returned without any version handling.
				// The suffix only tells keys apart here.
				case InterProcessDataKey.ShapeLineConfigurationDataV2:
				{
					object data;
					data = GetShapeLineConfigurationDataV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The comb clamp settings exist in a shape-to-pattern, a Kw and a
				// design-to-pattern form, each with its own section. None of them falls back to
				// another when it returns null.
				case InterProcessDataKey.ShapeToPatternCombClampSettings:
				{
					object data;
					data = GetShapeToPatternCombClampSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KwShapeToKwPatternCombClampSettings:
				{
					object data;
					data = GetKwShapeToKwPatternCombClampSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The shape-to-pattern dialog position and its Kw counterpart are adjacent
				// sections with separate getters. Neither falls back on the other.
				case InterProcessDataKey.ShapeToPatternDialogPosition:
				{
					object data;
					data = GetShapeToPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KwShapeToKwPatternDialogPosition:
				{
					object data;
					data = GetKwShapeToKwPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// This key, KwShapeToKwPatternLastMachine and DesignToPatternV2LastMachine are
				// separate sections with separate getters, so each keeps its own last machine
				// text.
				case InterProcessDataKey.ShapeToPatternV2LastMachine:
				{
					object data;
					data = GetShapeToPatternV2LastMachine();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KwShapeToKwPatternLastMachine:
				{
					object data;
					data = GetKwShapeToKwPatternLastMachine();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShowSubLinesKnittingRangeType:
				{
					object data;
					data = GetShowSubLinesKnittingRangeType();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShowSubLinesMeasurement:
				{
					object data;
					data = GetShowSubLinesMeasurement();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SinglePatternPropertiesDialogPosition:
				{
					object data;
					data = GetSinglePatternPropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SingleShapePropertiesDialogPosition:
				{
					object data;
					data = GetSingleShapePropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The server address returned here is whatever text GetSnsServerAdress gives. This
				// method does not validate or format the address.
				case InterProcessDataKey.SnsServerAdress:
				{
					object data;
					data = GetSnsServerAdress();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.StartPageDialogPosition:
				{
					object data;
					data = GetStartPageDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetSelectedRowRangeMarksOfStart is the sole source of this key's text. Whether
				// any order inside the value survives depends on the returned type's ToString, not
				// on this method.
				case InterProcessDataKey.SelectedRowRangeMarksOfStart:
				{
					object data;
					data = GetSelectedRowRangeMarksOfStart();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.StitchDensityDialogPosition:
				{
					object data;
					data = GetStitchDensityDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetTableMasurementGridSplitterRelationPosition returns a floating-point
				// value, its text follows the current culture's decimal separator, for example
				// "0.3" or "0,3".
				case InterProcessDataKey.TableMasurementGridSplitterRelationPosition:
				{
					object data;
					data = GetTableMasurementGridSplitterRelationPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.TableMasurementShowAllGroupValues:
				{
					object data;
					data = GetTableMasurementShowAllGroupValues();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.TableMasurementShowCorrectionValues:
				{
					object data;
					data = GetTableMasurementShowCorrectionValues();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The difference column flag and the print-out column flag use separate getters.
				// Showing one column and hiding the other is reflected exactly in their two texts.
				case InterProcessDataKey.TableMeasurementShowDifferenceColumn:
				{
					object data;
					data = GetTableMeasurementShowDifferenceColumn();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.TableMeasurementShowPrintOutColumn:
				{
					object data;
					data = GetTableMeasurementShowPrintOutColumn();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ToolTipConfigDialogPosition:
				{
					object data;
					data = GetToolTipConfigDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The UiSettings configuration page keys each carry their own version suffix. The
				// switch binds each suffixed key to the matching suffixed getter and to nothing
				// else.
				case InterProcessDataKey.UiSettingsConfigurationViewCombClampPageV2:
				{
					object data;
					data = GetUiSettingsConfigurationViewCombClampPageV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UiSettingsConfigurationViewFurtherPageV3:
				{
					object data;
					data = GetUiSettingsConfigurationViewFurtherPageV3();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UiSettingsConfigurationViewJacquardPageV2:
				{
					object data;
					data = GetUiSettingsConfigurationViewJacquardPageV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UiSettingsConfigurationViewKnittingAreaPageV2:
				{
					object data;
					data = GetUiSettingsConfigurationViewKnittingAreaPageV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// UiSettingsConfigurationViewYarnCarrierPage is the one configuration view page
				// key here without a version suffix. It is still matched by exact value, like the
				// suffixed keys.
				case InterProcessDataKey.UiSettingsConfigurationViewYarnCarrierPage:
				{
					object data;
					data = GetUiSettingsConfigurationViewYarnCarrierPage();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UiSettingsConfigurationViewSintralPageV2:
				{
					object data;
					data = GetUiSettingsConfigurationViewSintralPageV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UiSettingsMachineConfigurationMachineSelectionDialogV2:
				{
					object data;
					data = GetUiSettingsMachineConfigurationMachineSelectionDialogV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UiSettingsMachineConfigurationPageV2:
				{
					object data;
					data = GetUiSettingsMachineConfigurationPageV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UiSettingsConfigurationViewFormPageV2:
				{
					object data;
					data = GetUiSettingsConfigurationViewFormPageV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// UseLocalHelp2 returns its getter's text. The trailing digit makes it a distinct
				// key, and this switch has no section for an unsuffixed form.
				case InterProcessDataKey.UseLocalHelp2:
				{
					object data;
					data = GetUseLocalHelp2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// UserTemplateChanged, RepositoryDataChanged and the repository element change
				// keys are read like settings: the getter's current value is converted to text.
				// This method resets nothing, so any reset would have to happen in the getter.
				case InterProcessDataKey.UserTemplateChanged:
				{
					object data;
					data = GetUserTemplateChanged();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If a view model getter from here on already returns a serialized string,
				// ToString returns that same content, so nothing is re-encoded here.
				case InterProcessDataKey.ViewModelDataJacquardBorderBlockSerializeV2:
				{
					object data;
					data = GetViewModelDataJacquardBorderBlockSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewJacquardModuleSerialize:
				{
					object data;
					data = GetViewModelDataNewJacquardModuleSerialize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataJacquardBorderIntarsiaSerializeV2:
				{
					object data;
					data = GetViewModelDataJacquardBorderIntarsiaSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewKnittingElementSerializeV2:
				{
					object data;
					data = GetViewModelDataNewKnittingElementSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewPatternSerializeV2:
				{
					object data;
					data = GetViewModelDataNewPatternSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// ViewModelDataNewPatternV3SerializeMcData and ViewModelDataNewPatternSerializeV2
				// are separate keys. This section does not consult the V2 getter when the V3 one
				// returns null.
				case InterProcessDataKey.ViewModelDataNewPatternV3SerializeMcData:
				{
					object data;
					data = GetViewModelDataNewPatternV3SerializeMcData();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewKwPatternSerializeV2:
				{
					object data;
					data = GetViewModelDataNewKwPatternSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewKwPatternV2SerializeMcData:
				{
					object data;
					data = GetViewModelDataNewKwPatternV2SerializeMcData();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewShapeSerialize:
				{
					object data;
					data = GetViewModelDataNewShapeSerialize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewShapeKwSerialize:
				{
					object data;
					data = GetViewModelDataNewShapeKwSerialize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataPlatingBorderSerialize:
				{
					object data;
					data = GetViewModelDataPlatingBorderSerialize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewDesignPatternSerializeV2:
				{
					object data;
					data = GetViewModelDataNewDesignPatternSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataNewMcJacquardSerializeV2:
				{
					object data;
					data = GetViewModelDataNewMcJacquardSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ArgyleDialogViewModelSerialize:
				{
					object data;
					data = GetArgyleDialogViewModelSerialize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The template editor's position and window state are two keys. A caller restoring
				// both must request each, because this method returns one getter's text per call.
				case InterProcessDataKey.WindowPositionTemplateEditor:
				{
					object data;
					data = GetWindowPositionTemplateEditor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WindowStateTemplateEditor:
				{
					object data;
					data = GetWindowStateTemplateEditor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RepositoryDataChanged:
				{
					object data;
					data = GetRepositoryDataChanged();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The quick access tool bar keys that begin here have a second set ending in 2
				// near the end of the switch. Each set has its own getters, so the two sets never
				// share text.
				case InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationKnittingElement();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationPatternElement();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationMcJacquard();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationColorArrangeElement();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationKnittingArrangeElement();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationPattern:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationPattern();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationKwPattern();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The LineShape and LineShapeKw tool bar configurations are separate keys with
				// separate getters, as are their counterparts ending in 2 later on.
				case InterProcessDataKey.QuickAccessToolBarConfigurationLineShape:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationLineShape();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationLineShapeKw();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationGradingShape();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The tool tip show-preview and show-name keys exist for several lists. Each pair
				// has separate getters, and the knitting element pair here does not affect the
				// pattern element or yarn element pairs.
				case InterProcessDataKey.KnittingElementListToolTipShowPreview:
				{
					object data;
					data = GetKnittingElementListToolTipShowPreview();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KnittingElementListToolTipShowName:
				{
					object data;
					data = GetKnittingElementListToolTipShowName();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternElementListToolTipShowPreview:
				{
					object data;
					data = GetPatternElementListToolTipShowPreview();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternElementListToolTipShowName:
				{
					object data;
					data = GetPatternElementListToolTipShowName();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternElementToolWindowIsSmallVariant:
				{
					object data;
					data = GetPatternElementToolWindowIsSmallVariant();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The yarn element list tool tip keys and the yarn element small-variant flag are
				// three separate sections. None of them shares a getter with the knitting or
				// pattern element equivalents.
				case InterProcessDataKey.YarnElementListToolTipShowPreview:
				{
					object data;
					data = GetYarnElementListToolTipShowPreview();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.YarnElementListToolTipShowName:
				{
					object data;
					data = GetYarnElementListToolTipShowName();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.YarnElementToolWindowIsSmallVariant:
				{
					object data;
					data = GetYarnElementToolWindowIsSmallVariant();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewShapeSizesDialogPosition:
				{
					object data;
					data = GetNewShapeSizesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetSelectionInKnitExplorer's text reaches the caller as it is, or as
				// string.Empty when the getter returns null.
				case InterProcessDataKey.SelectionInKnitExplorer:
				{
					object data;
					data = GetSelectionInKnitExplorer();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The team repository server and its port are separate keys. A caller that needs
				// both requests each and joins the two texts itself.
				case InterProcessDataKey.KnittingExplorerTeamRepositoryServer:
				{
					object data;
					data = GetKnittingExplorerTeamRepositoryServer();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetKnittingExplorerTeamRepositoryServerPort returns an int, ToString yields
				// plain digits such as "5000" with no group separators, because the default
				// integer format adds none.
				case InterProcessDataKey.KnittingExplorerTeamRepositoryServerPort:
				{
					object data;
					data = GetKnittingExplorerTeamRepositoryServerPort();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KnittingExplorerTeamRepositoryWriteAccessKey:
				{
					object data;
					data = GetKnittingExplorerTeamRepositoryWriteAccessKey();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetSetupEditorZoomFactor is called only when this exact key is requested. The
				// other zoom factor keys in this switch, the argyle and report preview ones, have
				// their own sections.
				case InterProcessDataKey.SetupEditorZoomFactor:
				{
					object data;
					data = GetSetupEditorZoomFactor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetOptionsGridMainColor returns a colour structure, its text is whatever that
				// type's ToString gives. This method does not choose between a hex form and a list
				// of components.
				case InterProcessDataKey.OptionsGridMainColor:
				{
					object data;
					data = GetOptionsGridMainColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OptionsGridMainVisible:
				{
					object data;
					data = GetOptionsGridMainVisible();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OptionsGridHelpColor:
				{
					object data;
					data = GetOptionsGridHelpColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// A grid distance returned as an int becomes plain digits, so 10 becomes "10". A
				// floating-point distance would follow the culture's decimal separator instead.
				case InterProcessDataKey.OptionsGridMainDistance:
				{
					object data;
					data = GetOptionsGridMainDistance();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Each colour option key is converted on its own. The knitting element border
				// colour and the allocation colours that follow share no getter.
				case InterProcessDataKey.OptionsKnittingElementBordersColor:
				{
					object data;
					data = GetOptionsKnittingElementBordersColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OptionsSingleStitchAllocationColor:
				{
					object data;
					data = GetOptionsSingleStitchAllocationColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OptionsMultiStitchAllocationColor:
				{
					object data;
					data = GetOptionsMultiStitchAllocationColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The Kw allocation colours come in L0 and L1 forms, for single and multi stitch:
				// four keys, each bound to its own getter. The pairing of key and getter is what
				// keeps them apart.
				case InterProcessDataKey.OptionsKwSingleStitchL0AllocationColor:
				{
					object data;
					data = GetOptionsKwSingleStitchL0AllocationColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OptionsKwMultiStitchL0AllocationColor:
				{
					object data;
					data = GetOptionsKwMultiStitchL0AllocationColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OptionsKwSingleStitchL1AllocationColor:
				{
					object data;
					data = GetOptionsKwSingleStitchL1AllocationColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OptionsKwMultiStitchL1AllocationColor:
				{
					object data;
					data = GetOptionsKwMultiStitchL1AllocationColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SetupEditorDuplicateDialogPosition:
				{
					object data;
					data = GetSetupEditorDuplicateDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SetupEditorStandalonePositionAndSize:
				{
					object data;
					data = GetSetupEditorStandalonePositionAndSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The DXF import standalone window and the DXF import dialog each have a
				// position-and-size key. They read different getters, so their stored bounds can
				// differ.
				case InterProcessDataKey.DxfImportStandalonePositionAndSize:
				{
					object data;
					data = GetDxfImportStandalonePositionAndSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DxfImportDialogPositionAndSize:
				{
					object data;
					data = GetDxfImportDialogPositionAndSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataSelectionBorderSerializeV2:
				{
					object data;
					data = GetViewModelDataSelectionBorderSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// ActiveInstanceByFileName is read like the keys around it: the getter's current
				// value is turned into text, and a null result becomes string.Empty.
				case InterProcessDataKey.ActiveInstanceByFileName:
				{
					object data;
					data = GetActiveInstanceByFileName();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The default view option keys starting here each name one view and each read a
				// separate getter. The design, Kw design, expanded, technic and other defaults are
				// independent.
				case InterProcessDataKey.DefaultRasterViewDesignStateOption:
				{
					object data;
					data = GetDefaultRasterViewDesignStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewDesignKwStateOption:
				{
					object data;
					data = GetDefaultRasterViewDesignKwStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewExpandedStateOption:
				{
					object data;
					data = GetDefaultRasterViewExpandedStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewPartlyExpandedStateOption:
				{
					object data;
					data = GetDefaultRasterViewPartlyExpandedStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewTechnicStateOption:
				{
					object data;
					data = GetDefaultRasterViewTechnicStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewKnittingElementOption:
				{
					object data;
					data = GetDefaultRasterViewKnittingElementOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewColorArrangementOption:
				{
					object data;
					data = GetDefaultRasterViewColorArrangementOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewModuleArrangementOption:
				{
					object data;
					data = GetDefaultRasterViewModuleArrangementOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewPatternElementStateOption:
				{
					object data;
					data = GetDefaultRasterViewPatternElementStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewPatternElementRasterformStateOption:
				{
					object data;
					data = GetDefaultRasterViewPatternElementRasterformStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultRasterViewYarnCarrierOption:
				{
					object data;
					data = GetDefaultRasterViewYarnCarrierOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The fabric view defaults come in expanded, expanded-for-design and technic
				// forms. Each key's section calls only the getter of the same name.
				case InterProcessDataKey.DefaultFabricViewExpandedStateOption:
				{
					object data;
					data = GetDefaultFabricViewExpandedStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultFabricViewExpandedStateOptionDesign:
				{
					object data;
					data = GetDefaultFabricViewExpandedStateOptionDesign();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultFabricViewTechnicStateOption:
				{
					object data;
					data = GetDefaultFabricViewTechnicStateOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DefaultLineShapeViewOption:
				{
					object data;
					data = GetDefaultLineShapeViewOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RequestLicenseDialog:
				{
					object data;
					data = GetRequestLicenseDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WebRequestLicenseDialog:
				{
					object data;
					data = GetWebRequestLicenseDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetWebRequestLicenseLastCode's text is returned unchanged, or as string.Empty
				// when the getter returns null.
				case InterProcessDataKey.WebRequestLicenseLastCode:
				{
					object data;
					data = GetWebRequestLicenseLastCode();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ImportSHPShapeDialogPosition:
				{
					object data;
					data = GetImportSHPShapeDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The WasDocument keys that follow each read a separate getter. A bool result
				// would reach the caller as "True" or "False".
				case InterProcessDataKey.WasDocumentRasterViewDesignStateOpenBefore:
				{
					object data;
					data = GetWasDocumentRasterViewDesignStateOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentRasterViewDesignKwStateOpenBefore:
				{
					object data;
					data = GetWasDocumentRasterViewDesignKwStateOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentRasterViewTechnicStateOpenBefore:
				{
					object data;
					data = GetWasDocumentRasterViewTechnicStateOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentFabricViewTechnicOpenBefore:
				{
					object data;
					data = GetWasDocumentFabricViewTechnicOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentRasterViewExpandedStateOpenBefore:
				{
					object data;
					data = GetWasDocumentRasterViewExpandedStateOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentFabricViewExpandedOpenBefore:
				{
					object data;
					data = GetWasDocumentFabricViewExpandedOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentLineShapeEditorOpenBefore:
				{
					object data;
					data = GetWasDocumentLineShapeEditorOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentSyntaxEditorOpenBefore:
				{
					object data;
					data = GetWasDocumentSyntaxEditorOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentKnittingElementOpenBefore:
				{
					object data;
					data = GetWasDocumentKnittingElementOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentPatternElementOpenBefore:
				{
					object data;
					data = GetWasDocumentPatternElementOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentJacquardOpenBefore:
				{
					object data;
					data = GetWasDocumentJacquardOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentColorArrangementOpenBefore:
				{
					object data;
					data = GetWasDocumentColorArrangementOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentModuleArrangementOpenBefore:
				{
					object data;
					data = GetWasDocumentModuleArrangementOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasDocumentYarnCarrierViewOpenBefore:
				{
					object data;
					data = GetWasDocumentYarnCarrierViewOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Three families of keys come next: DisplayOption, LastDisplayOption and
				// LastDisplayContainer, each with keys for various views. They are matched
				// separately, so the current option, the last option and the last container for a
				// view can all differ.
				case InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignState:
				{
					object data;
					data = GetDisplayOptionDocumentWindowRasterViewDesignState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignKwState:
				{
					object data;
					data = GetDisplayOptionDocumentWindowRasterViewDesignKwState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionDocumentWindowRasterViewTechnicState:
				{
					object data;
					data = GetDisplayOptionDocumentWindowRasterViewTechnicState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionDocumentWindowRasterViewExpandedState:
				{
					object data;
					data = GetDisplayOptionDocumentWindowRasterViewExpandedState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionWindowFabricViewTechnic:
				{
					object data;
					data = GetDisplayOptionWindowFabricViewTechnic();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionWindowFabricViewExpanded:
				{
					object data;
					data = GetDisplayOptionWindowFabricViewExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionWindowLineShapeEditor:
				{
					object data;
					data = GetDisplayOptionWindowLineShapeEditor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionWindowSyntaxEditor:
				{
					object data;
					data = GetDisplayOptionWindowSyntaxEditor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionYarnCarrierView:
				{
					object data;
					data = GetDisplayOptionYarnCarrierView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionKnittingElementView:
				{
					object data;
					data = GetDisplayOptionKnittingElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionPatternElementView:
				{
					object data;
					data = GetDisplayOptionPatternElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionJacquardView:
				{
					object data;
					data = GetDisplayOptionJacquardView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionColorArrangeElementView:
				{
					object data;
					data = GetDisplayOptionColorArrangeElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionKnittingArrangeElementView:
				{
					object data;
					data = GetDisplayOptionKnittingArrangeElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The LastDisplayOption sections follow the DisplayOption ones above key for key,
				// but they call their own getters, so reading one never returns the other's text.
				case InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignState:
				{
					object data;
					data = GetLastDisplayOptionDocumentWindowRasterViewDesignState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignKwState:
				{
					object data;
					data = GetLastDisplayOptionDocumentWindowRasterViewDesignKwState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewTechnicState:
				{
					object data;
					data = GetLastDisplayOptionDocumentWindowRasterViewTechnicState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewExpandedState:
				{
					object data;
					data = GetLastDisplayOptionDocumentWindowRasterViewExpandedState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionWindowFabricViewTechnic:
				{
					object data;
					data = GetLastDisplayOptionWindowFabricViewTechnic();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionWindowFabricViewExpanded:
				{
					object data;
					data = GetLastDisplayOptionWindowFabricViewExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionWindowLineShapeEditor:
				{
					object data;
					data = GetLastDisplayOptionWindowLineShapeEditor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionWindowSyntaxEditor:
				{
					object data;
					data = GetLastDisplayOptionWindowSyntaxEditor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionYarnCarrierView:
				{
					object data;
					data = GetLastDisplayOptionYarnCarrierView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionKnittingElementView:
				{
					object data;
					data = GetLastDisplayOptionKnittingElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionPatternElementView:
				{
					object data;
					data = GetLastDisplayOptionPatternElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionJacquardView:
				{
					object data;
					data = GetLastDisplayOptionJacquardView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionColorArrangeElementView:
				{
					object data;
					data = GetLastDisplayOptionColorArrangeElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionKnittingArrangeElementView:
				{
					object data;
					data = GetLastDisplayOptionKnittingArrangeElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Each LastDisplayContainer section reads only its own getter. The container for
				// one view does not stand in for another when its getter returns null.
				case InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewDesignState:
				{
					object data;
					data = GetLastDisplayContainerDocumentWindowRasterViewDesignState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewTechnicState:
				{
					object data;
					data = GetLastDisplayContainerDocumentWindowRasterViewTechnicState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewExpandedState:
				{
					object data;
					data = GetLastDisplayContainerDocumentWindowRasterViewExpandedState();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerWindowFabricViewTechnic:
				{
					object data;
					data = GetLastDisplayContainerWindowFabricViewTechnic();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerWindowFabricViewExpanded:
				{
					object data;
					data = GetLastDisplayContainerWindowFabricViewExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerWindowLineShapeEditor:
				{
					object data;
					data = GetLastDisplayContainerWindowLineShapeEditor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerWindowSyntaxEditor:
				{
					object data;
					data = GetLastDisplayContainerWindowSyntaxEditor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerYarnCarrierView:
				{
					object data;
					data = GetLastDisplayContainerYarnCarrierView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerKnittingElementView:
				{
					object data;
					data = GetLastDisplayContainerKnittingElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerPatternElementView:
				{
					object data;
					data = GetLastDisplayContainerPatternElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerJacquardView:
				{
					object data;
					data = GetLastDisplayContainerJacquardView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerColorArrangeElementView:
				{
					object data;
					data = GetLastDisplayContainerColorArrangeElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerKnittingArrangeElementView:
				{
					object data;
					data = GetLastDisplayContainerKnittingArrangeElementView();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.IsWorkingWithGroups:
				{
					object data;
					data = GetIsWorkingWithGroups();   //conversion
					// If GetIsWorkingWithGroups returns a bool, the caller gets "True" or "False".
					// The null test matters only when the getter returns a reference type.
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.IsWorkingWithOrders:
				{
					object data;
					data = GetIsWorkingWithOrders();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetVisibleGaugesInStitchLengthTable returns a sequence of gauges, the text is
				// whatever that sequence type's ToString gives. This method does not join the
				// items.
				case InterProcessDataKey.VisibleGaugesInStitchLengthTable:
				{
					object data;
					data = GetVisibleGaugesInStitchLengthTable();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The last values for using orders and groups are kept under several keys. The
				// shape-to-pattern and Kw shape-to-Kw pattern variants below are separate keys
				// with separate getters.
				case InterProcessDataKey.ShapeToPatternLastValueForUseOrdersForSizes:
				{
					object data;
					data = GetShapeToPatternLastValueForUseOrdersForSizes();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KwShapeToKwPatternLastValueForUseOrdersForSizes:
				{
					object data;
					data = GetKwShapeToKwPatternLastValueForUseOrdersForSizes();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeToPatternLastValueForUseGroupsForShapeKinds:
				{
					object data;
					data = GetShapeToPatternLastValueForUseGroupsForShapeKinds();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternManagementLastValueWasOrderVisible:
				{
					object data;
					data = GetPatternManagementLastValueWasOrderVisible();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewDesignSinglePatternDialogPosition:
				{
					object data;
					data = GetNewDesignSinglePatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeToDesignPatternLastValueForUseGroupsForShapeKinds:
				{
					object data;
					data = GetShapeToDesignPatternLastValueForUseGroupsForShapeKinds();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeToDesignPatternDialogPosition:
				{
					object data;
					data = GetShapeToDesignPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetShapeToDesignPatternLastUsedGauge returns a whole number, its text is
				// plain digits, so 12 becomes "12".
				case InterProcessDataKey.ShapeToDesignPatternLastUsedGauge:
				{
					object data;
					data = GetShapeToDesignPatternLastUsedGauge();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DesignToPatternDialogPosition:
				{
					object data;
					data = GetDesignToPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DesignToPatternV2LastMachine:
				{
					object data;
					data = GetDesignToPatternV2LastMachine();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DesignToPatternCombClampSettings:
				{
					object data;
					data = GetDesignToPatternCombClampSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ReplaceSinglePatternDesignStartDialogPosition:
				{
					object data;
					data = GetReplaceSinglePatternDesignStartDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MainWindowDesignPatternIsRibbonMinimized:
				{
					object data;
					data = GetMainWindowDesignPatternIsRibbonMinimized();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationDesignPattern();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The custom user name is returned as its getter's text. An unset name, if the
				// getter returns null, arrives as string.Empty.
				case InterProcessDataKey.CustomUsername:
				{
					object data;
					data = GetCustomUsername();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The yarn composition properties dialog position and the colour combination
				// compare dialog position are two sections with their own getters, each returning
				// its value's text.
				case InterProcessDataKey.YarnCompositionPropertiesDialogPosition:
				{
					object data;
					data = GetYarnCompositionPropertiesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ColorCombinationCompareDialogPosition:
				{
					object data;
					data = GetColorCombinationCompareDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Resize dialogs exist for patterns, design patterns and shapes, each with its own
				// key. The shape variant is a few sections further down.
				case InterProcessDataKey.ResizePatternDialog:
				{
					object data;
					data = GetResizePatternDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ResizeDesignPatternDialog:
				{
					object data;
					data = GetResizeDesignPatternDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.FabricViewExportDialogSettings:
				{
					object data;
					data = GetFabricViewExportDialogSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ExportSinglePatternImagesDialogSettings:
				{
					object data;
					data = GetExportSinglePatternImagesDialogSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ResizeShapeDialog:
				{
					object data;
					data = GetResizeShapeDialog();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The create-shape-from-pattern keys come as a dialog position and a serialized
				// view model, each with its own getter. The add-missing-shape-symbols keys below
				// follow the same pairing.
				case InterProcessDataKey.CreateShapeFromPatternDialogPosition:
				{
					object data;
					data = GetCreateShapeFromPatternDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataCreateShapeFromPatternSerialize:
				{
					object data;
					data = GetViewModelDataCreateShapeFromPatternSerialize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.AddMissingShapeSymbolsDialogPosition:
				{
					object data;
					data = GetAddMissingShapeSymbolsDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ViewModelDataAddMissingShapeSymbolsSerialize:
				{
					object data;
					data = GetViewModelDataAddMissingShapeSymbolsSerialize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DesignViewLayerSwitcherPanelPosition:
				{
					object data;
					data = GetDesignViewLayerSwitcherPanelPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// SelectionInsertDialogSettingsV2 differs from the SelectionInsertDialog key in
				// the middle of the switch. The two are matched separately and read different
				// getters.
				case InterProcessDataKey.SelectionInsertDialogSettingsV2:
				{
					object data;
					data = GetSelectionInsertDialogSettingsV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// A size returned here reaches the caller as its type's ToString text. A structure
				// with a width and a height would be flattened into whatever form that type
				// defines.
				case InterProcessDataKey.SyntaxEditorFloatingSize:
				{
					object data;
					data = GetSyntaxEditorFloatingSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The quick access list has preview, name and small-variant keys. As with the
				// other lists, each of these is its own section.
				case InterProcessDataKey.QuickAccessListToolTipShowPreview:
				{
					object data;
					data = GetQuickAccessListToolTipShowPreview();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessListToolTipShowName:
				{
					object data;
					data = GetQuickAccessListToolTipShowName();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessListToolWindowIsSmallVariant:
				{
					object data;
					data = GetQuickAccessListToolWindowIsSmallVariant();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ColorArrangementListToolWindowIsSmallVariant:
				{
					object data;
					data = GetColorArrangementListToolWindowIsSmallVariant();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ModuleArrangementListToolTipShowPreview:
				{
					object data;
					data = GetModuleArrangementListToolTipShowPreview();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ModuleArrangementListToolTipShowName:
				{
					object data;
					data = GetModuleArrangementListToolTipShowName();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ModuleArrangementListToolWindowIsSmallVariant:
				{
					object data;
					data = GetModuleArrangementListToolWindowIsSmallVariant();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The group-filter and single-pattern-filter flags exist for three lists each, six
				// keys in all, each wired to its own getter.
				case InterProcessDataKey.KnittingElementListToolWindowIsGroupFilterActive:
				{
					object data;
					data = GetKnittingElementListToolWindowIsGroupFilterActive();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ColorArrangementListToolWindowIsGroupFilterActive:
				{
					object data;
					data = GetColorArrangementListToolWindowIsGroupFilterActive();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ModuleArrangementListToolWindowIsGroupFilterActive:
				{
					object data;
					data = GetModuleArrangementListToolWindowIsGroupFilterActive();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KnittingElementListToolWindowIsSinglePatternFilterActive:
				{
					object data;
					data = GetKnittingElementListToolWindowIsSinglePatternFilterActive();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ColorArrangementListToolWindowIsSinglePatternFilterActive:
				{
					object data;
					data = GetColorArrangementListToolWindowIsSinglePatternFilterActive();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ModuleArrangementListToolWindowIsSinglePatternFilterActive:
				{
					object data;
					data = GetModuleArrangementListToolWindowIsSinglePatternFilterActive();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The assign-colour-arrangements view model is converted like the other view model
				// keys. Its V2 suffix only distinguishes the enum member.
				case InterProcessDataKey.ViewModelDataAssignColorArrangementsSerializeV2:
				{
					object data;
					data = GetViewModelDataAssignColorArrangementsSerializeV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RepositoryKnittingElementChanged:
				{
					object data;
					data = GetRepositoryKnittingElementChanged();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RepositoryYarnElementChanged:
				{
					object data;
					data = GetRepositoryYarnElementChanged();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The two Sintral naming flags, for the project name and the pattern name, use
				// separate getters and are reported independently.
				case InterProcessDataKey.UseProjectNameInSintral:
				{
					object data;
					data = GetUseProjectNameInSintral();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UsePatternNameInSintral:
				{
					object data;
					data = GetUsePatternNameInSintral();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The user-defined sorting keys exist for several lists, and each list has its own
				// getter. A null from one gives string.Empty only for that list.
				case InterProcessDataKey.ColorArrangementListToolWindowUserDefinedSorting:
				{
					object data;
					data = GetColorArrangementListToolWindowUserDefinedSorting();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ModuleArrangementListToolWindowUserDefinedSorting:
				{
					object data;
					data = GetModuleArrangementListToolWindowUserDefinedSorting();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternElementListToolWindowUserDefinedSorting:
				{
					object data;
					data = GetPatternElementListToolWindowUserDefinedSorting();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.YarnElementListToolWindowUserDefinedSorting:
				{
					object data;
					data = GetYarnElementListToolWindowUserDefinedSorting();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If the getters for the last selected line and the last needle number return
				// integers, the text is plain digits, and a negative value gets the culture's
				// negative sign.
				case InterProcessDataKey.GoToDialogLastSelectedLine:
				{
					object data;
					data = GetGoToDialogLastSelectedLine();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.GoToDialogLastSelectedRowOption:
				{
					object data;
					data = GetGoToDialogLastSelectedRowOption();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.GoToDialogLastSelectedNeedleNumber:
				{
					object data;
					data = GetGoToDialogLastSelectedNeedleNumber();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.GoToDialogSelectResult:
				{
					object data;
					data = GetGoToDialogSelectResult();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.GoToDialogGoToRowSelected:
				{
					object data;
					data = GetGoToDialogGoToRowSelected();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.GoToDialogGoToColumnSelected:
				{
					object data;
					data = GetGoToDialogGoToColumnSelected();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The backup path and the automatic-backup flag are two keys. A caller deciding
				// whether to back up must request both, and each call runs one getter.
				case InterProcessDataKey.BackupAndRestoreAutomaticBackupPath:
				{
					object data;
					data = GetBackupAndRestoreAutomaticBackupPath();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.BackupAndRestoreAutomaticBackupChecked:
				{
					object data;
					data = GetBackupAndRestoreAutomaticBackupChecked();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Save-after-technic and save-after-Sintral are separate flags. Each is requested
				// by its own key and returns only its own getter's text.
				case InterProcessDataKey.SaveAfterTechnic:
				{
					object data;
					data = GetSaveAfterTechnic();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SaveAfterSintral:
				{
					object data;
					data = GetSaveAfterSintral();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The ribbon processing mode keys return their getters' text. A mode held as an
				// enum would come out as its member name.
				case InterProcessDataKey.RibbonTechnicProcessingMode:
				{
					object data;
					data = GetRibbonTechnicProcessingMode();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.RibbonCreateSintralMode:
				{
					object data;
					data = GetRibbonCreateSintralMode();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The report designer and report preview dialog positions are separate keys. The
				// preview zoom factor that follows is a third key, read through yet another
				// getter.
				case InterProcessDataKey.ReportDesignerDialogPosition:
				{
					object data;
					data = GetReportDesignerDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ReportPreviewDialogPosition:
				{
					object data;
					data = GetReportPreviewDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetReportPreviewZoomFactor returns an integer, its text is plain digits with
				// no unit or percent sign, because integer ToString adds none.
				case InterProcessDataKey.ReportPreviewZoomFactor:
				{
					object data;
					data = GetReportPreviewZoomFactor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Sort directions for machine selection and for machine attributes are separate
				// keys. If they are enum values, each returns the member name of its own
				// direction.
				case InterProcessDataKey.MachineSelectionSortDirection:
				{
					object data;
					data = GetMachineSelectionSortDirection();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MachineAttributesSortDirection:
				{
					object data;
					data = GetMachineAttributesSortDirection();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetDrawingSelectionClickClickSelected's value is returned as text. A bool would
				// appear as "True" or "False", which Boolean.Parse accepts back in any letter
				// case.
				case InterProcessDataKey.DrawingSelectionClickClickSelected:
				{
					object data;
					data = GetDrawingSelectionClickClickSelected();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LineShapeShapeElementsExpanded:
				{
					object data;
					data = GetLineShapeShapeElementsExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If this getter returns a string, ToString returns the same characters, so the
				// stored format passes through without change.
				case InterProcessDataKey.SuppressiblePhxMessageBoxSavedValuesDictionaryAsString:
				{
					object data;
					data = GetSuppressiblePhxMessageBoxSavedValuesDictionaryAsString();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString:
				{
					object data;
					data = GetSuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxes:
				{
					object data;
					data = GetSuppressiblePhxMessageBoxSuppressedMessageBoxes();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The default image export extension and the last image export directory are read
				// separately. A caller building an export path combines the two texts itself.
				case InterProcessDataKey.DefaultExtensionImageExport:
				{
					object data;
					data = GetDefaultExtensionImageExport();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryImageExport:
				{
					object data;
					data = GetLastDirectoryImageExport();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The four symbols-control expanded keys differ only in their two-letter prefixes.
				// Each is its own section with its own getter.
				case InterProcessDataKey.CaViewSymbolsControlExpanded:
				{
					object data;
					data = GetCaViewSymbolsControlExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MaViewSymbolsControlExpanded:
				{
					object data;
					data = GetMaViewSymbolsControlExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KeViewSymbolsControlExpanded:
				{
					object data;
					data = GetKeViewSymbolsControlExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PeViewSymbolsControlExpanded:
				{
					object data;
					data = GetPeViewSymbolsControlExpanded();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ReplaceSingleKwPatternStartDialogPosition:
				{
					object data;
					data = GetReplaceSingleKwPatternStartDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UploadToPatternShopUsername:
				{
					object data;
					data = GetUploadToPatternShopUsername();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UploadToPatternShopPassword:
				{
					object data;
					data = GetUploadToPatternShopPassword();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.AwsUserCredentialsAccessKey:
				{
					object data;
					data = GetAwsUserCredentialsAccessKey();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.AwsUserCredentialsSecretKey:
				{
					object data;
					data = GetAwsUserCredentialsSecretKey();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The selected graphics device is returned as its getter's text. If that getter
				// returns a structured description, the caller receives only its ToString form.
				case InterProcessDataKey.SelectedGraphicsDevice:
				{
					object data;
					data = GetSelectedGraphicsDevice();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.AvoidIntelGen12TessellationBug:
				{
					object data;
					data = GetAvoidIntelGen12TessellationBug();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.AssignKwShapesDialogPosition:
				{
					object data;
					data = GetAssignKwShapesDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The template directory exists in a plain and a Kw form. Requesting one never
				// returns the other's path.
				case InterProcessDataKey.LastDirectoryForTemplates:
				{
					object data;
					data = GetLastDirectoryForTemplates();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForKwTemplates:
				{
					object data;
					data = GetLastDirectoryForKwTemplates();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The selected template file is kept separately for the fully fashion and Kw
				// forms. Each section reads its own getter and returns its text or string.Empty.
				case InterProcessDataKey.SelectedSetupTemplateFileFullyFashion:
				{
					object data;
					data = GetSelectedSetupTemplateFileFullyFashion();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SelectedSetupTemplateFileKw:
				{
					object data;
					data = GetSelectedSetupTemplateFileKw();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeSizesRemoveDialogPosition:
				{
					object data;
					data = GetShapeSizesRemoveDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.UserTemplateEditorPositionAndSize:
				{
					object data;
					data = GetUserTemplateEditorPositionAndSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.MultipleSintralCheckDialogPosition:
				{
					object data;
					data = GetMultipleSintralCheckDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetShowNpValuesInSintral supplies this flag's text. A null from it becomes
				// string.Empty.
				case InterProcessDataKey.ShowNpValuesInSintral:
				{
					object data;
					data = GetShowNpValuesInSintral();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The five CompleteWorkflowDialogExecute keys are separate sections. A caller that
				// wants all five values needs five calls, each of which runs one getter.
				case InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic:
				{
					object data;
					data = GetCompleteWorkflowDialogExecuteTechnic();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral:
				{
					object data;
					data = GetCompleteWorkflowDialogExecuteCreateSintral();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck:
				{
					object data;
					data = GetCompleteWorkflowDialogExecuteSintralCheck();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.CompleteWorkflowDialogExecuteExport:
				{
					object data;
					data = GetCompleteWorkflowDialogExecuteExport();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.CompleteWorkflowDialogExecuteSave:
				{
					object data;
					data = GetCompleteWorkflowDialogExecuteSave();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.StatisticsDuplicateDialogPosition:
				{
					object data;
					data = GetStatisticsDuplicateDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetCommonStitchDensitySetting returns a composite object, the caller receives
				// only what its ToString includes. This method adds nothing, such as units.
				case InterProcessDataKey.CommonStitchDensitySetting:
				{
					object data;
					data = GetCommonStitchDensitySetting();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// If GetCommonIsUserInputCmSetting returns a bool, only "True" or "False" can come
				// back. A boxed bool is never null, so the empty-string branch does not run for
				// it.
				case InterProcessDataKey.CommonIsUserInputCmSetting:
				{
					object data;
					data = GetCommonIsUserInputCmSetting();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The fully fashion and KW shape settings are separate keys. KWShapeSettings has
				// an upper-case KW, and C# member names are case-sensitive, so the spelling must
				// match exactly.
				case InterProcessDataKey.FullyFashionShapeSettings:
				{
					object data;
					data = GetFullyFashionShapeSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KWShapeSettings:
				{
					object data;
					data = GetKWShapeSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The shape option keys that begin here each return their own getter's text. The
				// hand knitting mode, stepping logic, size type and deviation settings do not
				// share a value.
				case InterProcessDataKey.ShapeOptionIsHandKnittingMode:
				{
					object data;
					data = GetShapeOptionIsHandKnittingMode();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic:
				{
					object data;
					data = GetShapeOptionWideningAfterStartSteppingLogic();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeOptionIsSizeTypeInternational:
				{
					object data;
					data = GetShapeOptionIsSizeTypeInternational();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches:
				{
					object data;
					data = GetShapeOptionIsDeviationMeasuringUnitStitches();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The maximum deviation length and width are separate keys. If they are
				// floating-point numbers, both follow the current culture, so 0.5 prints as "0,5"
				// under a comma culture.
				case InterProcessDataKey.ShapeOptionMaximumDeviationLength:
				{
					object data;
					data = GetShapeOptionMaximumDeviationLength();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShapeOptionMaximumDeviationWidth:
				{
					object data;
					data = GetShapeOptionMaximumDeviationWidth();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The last width and last height for the Kw conversion are two keys. A caller that
				// wants both requests each in turn.
				case InterProcessDataKey.KwShapeToKwPatternLastWidth:
				{
					object data;
					data = GetKwShapeToKwPatternLastWidth();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KwShapeToKwPatternLastHeight:
				{
					object data;
					data = GetKwShapeToKwPatternLastHeight();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.IsDrawingWithSelectionModeActive:
				{
					object data;
					data = GetIsDrawingWithSelectionModeActive();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForMachineConfigurations:
				{
					object data;
					data = GetLastDirectoryForMachineConfigurations();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.FileNameConfigurationTemplate:
				{
					object data;
					data = GetFileNameConfigurationTemplate();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.KwFileNameConfigurationTemplate:
				{
					object data;
					data = GetKwFileNameConfigurationTemplate();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The team depot path comes back exactly as its getter's text. This method does
				// not check whether the path is reachable or well formed.
				case InterProcessDataKey.TeamDepotNetworkPath:
				{
					object data;
					data = GetTeamDepotNetworkPath();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// This run of directory keys is handled like the earlier ones. Each returns its
				// own getter's path text, or string.Empty when that getter returns null.
				case InterProcessDataKey.LastDirectoryForImportPattern:
				{
					object data;
					data = GetLastDirectoryForImportPattern();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForOpenFile:
				{
					object data;
					data = GetLastDirectoryForOpenFile();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForImportColorArrangements:
				{
					object data;
					data = GetLastDirectoryForImportColorArrangements();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForImportModuleArrangements:
				{
					object data;
					data = GetLastDirectoryForImportModuleArrangements();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForImportKnittingElements:
				{
					object data;
					data = GetLastDirectoryForImportKnittingElements();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForCreateYarnFromImage:
				{
					object data;
					data = GetLastDirectoryForCreateYarnFromImage();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForImportYarn:
				{
					object data;
					data = GetLastDirectoryForImportYarn();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForSearchAndReplaceListProcessing:
				{
					object data;
					data = GetLastDirectoryForSearchAndReplaceListProcessing();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDirectoryForStitchDensity:
				{
					object data;
					data = GetLastDirectoryForStitchDensity();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SyncShareRepositoryDialogPosition:
				{
					object data;
					data = GetSyncShareRepositoryDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// UseMcJacquardMode, NewConfigurationTemplateMcData and SaveMcJacquardUncompressed
				// are neighbours here but independent sections. Each getter runs only for its own
				// key.
				case InterProcessDataKey.UseMcJacquardMode:
				{
					object data;
					data = GetUseMcJacquardMode();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.NewConfigurationTemplateMcData:
				{
					object data;
					data = GetNewConfigurationTemplateMcData();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SaveMcJacquardUncompressed:
				{
					object data;
					data = GetSaveMcJacquardUncompressed();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The pattern report dialog keys have an underscore in their enum names. Each Show
				// flag has its own section, thirteen in all, followed by the dialog position key.
				case InterProcessDataKey.PatternReportDialog_ShowYG:
				{
					object data;
					data = GetPatternReportDialog_ShowYG();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowYarnFeeding:
				{
					object data;
					data = GetPatternReportDialog_ShowYarnFeeding();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowTakeDown:
				{
					object data;
					data = GetPatternReportDialog_ShowTakeDown();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowYarnCarriers:
				{
					object data;
					data = GetPatternReportDialog_ShowYarnCarriers();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowStitchLength:
				{
					object data;
					data = GetPatternReportDialog_ShowStitchLength();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowSpeed:
				{
					object data;
					data = GetPatternReportDialog_ShowSpeed();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowCycleCounters:
				{
					object data;
					data = GetPatternReportDialog_ShowCycleCounters();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowRacking:
				{
					object data;
					data = GetPatternReportDialog_ShowRacking();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowFournisseur:
				{
					object data;
					data = GetPatternReportDialog_ShowFournisseur();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowPresserFoot:
				{
					object data;
					data = GetPatternReportDialog_ShowPresserFoot();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowNeedleData:
				{
					object data;
					data = GetPatternReportDialog_ShowNeedleData();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowColorArrangement:
				{
					object data;
					data = GetPatternReportDialog_ShowColorArrangement();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternReportDialog_ShowModuleArrangement:
				{
					object data;
					data = GetPatternReportDialog_ShowModuleArrangement();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// PatternReportDialogPosition has no underscore, unlike the Show flags just above,
				// and is a separate key with its own getter.
				case InterProcessDataKey.PatternReportDialogPosition:
				{
					object data;
					data = GetPatternReportDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.TextPreviewDialogPosition:
				{
					object data;
					data = GetTextPreviewDialogPosition();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The table shape line, form marks, form border colour and yc view properties keys
				// repeat the DisplayOption, LastDisplayOption, LastDisplayContainer and
				// open-before pattern seen earlier, each with its own getter.
				case InterProcessDataKey.DisplayOptionTableShapeLine:
				{
					object data;
					data = GetDisplayOptionTableShapeLine();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionTableFormMarks:
				{
					object data;
					data = GetDisplayOptionTableFormMarks();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionTableFormBorderColor:
				{
					object data;
					data = GetDisplayOptionTableFormBorderColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.DisplayOptionYcViewProperties:
				{
					object data;
					data = GetDisplayOptionYcViewProperties();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionTableShapeLine:
				{
					object data;
					data = GetLastDisplayOptionTableShapeLine();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionTableFormMarks:
				{
					object data;
					data = GetLastDisplayOptionTableFormMarks();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionTableFormBorderColor:
				{
					object data;
					data = GetLastDisplayOptionTableFormBorderColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayOptionYcViewProperties:
				{
					object data;
					data = GetLastDisplayOptionYcViewProperties();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerTableShapeLine:
				{
					object data;
					data = GetLastDisplayContainerTableShapeLine();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerTableFormMarks:
				{
					object data;
					data = GetLastDisplayContainerTableFormMarks();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerTableFormBorderColor:
				{
					object data;
					data = GetLastDisplayContainerTableFormBorderColor();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.LastDisplayContainerYcViewProperties:
				{
					object data;
					data = GetLastDisplayContainerYcViewProperties();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasTableShapeLineOpenBefore:
				{
					object data;
					data = GetWasTableShapeLineOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasTableFormMarksOpenBefore:
				{
					object data;
					data = GetWasTableFormMarksOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasTableFormBorderColorOpenBefore:
				{
					object data;
					data = GetWasTableFormBorderColorOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.WasYcViewPropertiesOpenBefore:
				{
					object data;
					data = GetWasYcViewPropertiesOpenBefore();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The OpenInitially flags for the four tables are separate from their
				// WasOpenBefore counterparts above. Both kinds can be read, and this method does
				// not combine them.
				case InterProcessDataKey.OpenTableShapeLineInitially:
				{
					object data;
					data = GetOpenTableShapeLineInitially();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OpenTableFormMarksInitially:
				{
					object data;
					data = GetOpenTableFormMarksInitially();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OpenTableFormBorderColorInitially:
				{
					object data;
					data = GetOpenTableFormBorderColorInitially();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.OpenYcViewPropertiesInitially:
				{
					object data;
					data = GetOpenYcViewPropertiesInitially();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// GetCanDockToolWindowSettings's text is passed through. If it returns a composite
				// settings object, the caller sees only what that object's ToString includes.
				case InterProcessDataKey.CanDockToolWindowSettings:
				{
					object data;
					data = GetCanDockToolWindowSettings();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The initial floating point and initial size keys come in pairs for each window.
				// If the point or size is a structure, that type's ToString produces its text, and
				// fractional coordinates follow the current culture's decimal separator.
				case InterProcessDataKey.TableFormBorderColorInitialFloatingPoint:
				{
					object data;
					data = GetTableFormBorderColorInitialFloatingPoint();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.TableFormBorderColorInitialSize:
				{
					object data;
					data = GetTableFormBorderColorInitialSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.TableFormMarksInitialFloatingPoint:
				{
					object data;
					data = GetTableFormMarksInitialFloatingPoint();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.TableFormMarksInitialSize:
				{
					object data;
					data = GetTableFormMarksInitialSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint:
				{
					object data;
					data = GetToolWindowYarnCarrierInitialFloatingPoint();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ToolWindowYarnCarrierInitialSize:
				{
					object data;
					data = GetToolWindowYarnCarrierInitialSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint:
				{
					object data;
					data = GetSingleShapeShapeTableInitialFloatingPoint();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.SingleShapeShapeTableInitialSize:
				{
					object data;
					data = GetSingleShapeShapeTableInitialSize();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.PatternParameterTemplatePathForModule:
				{
					object data;
					data = GetPatternParameterTemplatePathForModule();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// SuppressiblePhxMessageBoxSuppressedMessageBoxesV2 is a separate key from the
				// unversioned suppressed-message-boxes key earlier. When the V2 getter returns
				// null, this section returns string.Empty without reading the older one.
				case InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2:
				{
					object data;
					data = GetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The second quick access tool bar set begins here. Each key ending in 2 reads a
				// getter ending in 2, so these texts never come from the first set's getters.
				case InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationKnittingElement2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationPatternElement2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationMcJacquard2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationColorArrangeElement2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationKnittingArrangeElement2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationKwPattern2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationPattern2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationPattern2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationLineShape2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationLineShape2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationLineShapeKw2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationGradingShape2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern2:
				{
					object data;
					data = GetQuickAccessToolBarConfigurationDesignPattern2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// ShowKnittingElementFabricThumbnail and its variant ending in 2 are separate
				// sections. The key the caller passes decides which getter runs.
				case InterProcessDataKey.ShowKnittingElementFabricThumbnail:
				{
					object data;
					data = GetShowKnittingElementFabricThumbnail();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				case InterProcessDataKey.ShowKnittingElementFabricThumbnail2:
				{
					object data;
					data = GetShowKnittingElementFabricThumbnail2();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// The object type this getter returns decides the text. A string is returned as it
				// is, while a type without a ToString override gives its type name.
				case InterProcessDataKey.OptionsCompanyLogoImageData:
				{
					object data;
					data = GetOptionsCompanyLogoImageData();   //conversion
					if(data != null) return data.ToString();
										return string.Empty;
				}
				// Reached for any key without a section above, including integer values cast to
				// InterProcessDataKey that name no member. Returning null here, rather than
				// string.Empty, keeps an unhandled key distinguishable from a handled key whose
				// getter gave null.
				default:
				{
					// Callers must be ready for null. Calling a string method on the result
					// without a check throws NullReferenceException for an unhandled key.
					return null;
				}
			}
		}
	}
}
