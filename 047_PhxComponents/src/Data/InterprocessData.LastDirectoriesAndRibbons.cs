/*
 * Stores and reads a set of named settings through the class's shared GetValue, SetValue,
 * ExistsValue, Register and Unregister helpers. Each setting is tied to one InterProcessDataKey
 * member: a floating window position, several remembered folders, symbol view tooltip and preview
 * flags, ribbon-minimized flags, and one window state string. Most settings use the same five
 * methods: Get reads with a fallback, Set writes, ResetToDefault writes that same fallback,
 * RegisterNotify writes the default when the key is absent and then subscribes a callback, and
 * UnregisterNotify removes the callback. The methods here keep no fields of their own, so all
 * state lives behind those helpers.
 */
using System;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data
{
	public partial class InterprocessData : IInterProcessData
	{
		/// <summary>
		/// Removes a callback for the KnitExplorerLastSettingsV2 key by passing it straight to
		/// Unregister. Nothing is checked here, so a callback that was never registered gets
		/// whatever handling Unregister gives it.
		/// </summary>
		public void UnregisterNotifyKnitExplorerLastSettingsV2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.KnitExplorerLastSettingsV2, callback);
		}
		/// <summary>
		/// Returns the stored position, or a new Position&lt;double&gt;(200, 200) when GetValue has
		/// nothing to return. The same 200, 200 literal appears again in the reset method below. If
		/// the default changes, edit both places so that a reset key and a never-set key still read
		/// the same.
		/// </summary>
		public Position<double> GetLastActiveFloatingWindowPosition()
		{
			return GetValue(InterProcessDataKey.LastActiveFloatingWindowPosition, false, new Position<double>(200, 200));
		}
		/// <summary>
		/// Stores the position exactly as given. Nothing here clamps or checks the coordinates, so
		/// any pair of doubles is written.
		/// </summary>
		public void SetLastActiveFloatingWindowPosition(Position<double> value)
		{
			SetValue(InterProcessDataKey.LastActiveFloatingWindowPosition, value, false);
		}
		/// <summary>
		/// Writes a freshly built 200, 200 position, matching the fallback used by the getter
		/// above.
		/// </summary>
		public void ResetToDefaultLastActiveFloatingWindowPosition()
		{
			SetValue(InterProcessDataKey.LastActiveFloatingWindowPosition, new Position<double>(200, 200), false);
		}
		/// <summary>
		/// The order matters. When the key has never been written, the reset stores the 200, 200
		/// default before the callback is added, so the callback is not yet registered during that
		/// write and the key exists for later readers. If the two steps were swapped, the new
		/// callback would already be registered when the seeding write happens. When a value is
		/// already stored, it is left alone and only Register runs.
		/// </summary>
		public void RegisterNotifyLastActiveFloatingWindowPosition(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastActiveFloatingWindowPosition, false))
				ResetToDefaultLastActiveFloatingWindowPosition();
			Register(InterProcessDataKey.LastActiveFloatingWindowPosition, callback);
		}
		/// <summary>
		/// Only removes the callback. The stored position stays as it is.
		/// </summary>
		public void UnregisterNotifyLastActiveFloatingWindowPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastActiveFloatingWindowPosition, callback);
		}
		/// <summary>
		/// Falls back to ApplicationSettings.Directories.MyPatternsDirectory. That property is read
		/// again on every call, so the fallback follows whatever it returns at that moment rather
		/// than a value captured once.
		/// </summary>
		public string GetLastDirectory()
		{
			return GetValue(InterProcessDataKey.LastDirectory, false, ApplicationSettings.Directories.MyPatternsDirectory);
		}
		/// <summary>
		/// Writes the given string under LastDirectory. Note the argument order of the helpers in
		/// this file: SetValue takes key, value, flag, while GetValue takes key, flag, fallback.
		/// </summary>
		public void SetLastDirectory(string value)
		{
			SetValue(InterProcessDataKey.LastDirectory, value, false);
		}
		/// <summary>
		/// Stores whatever path MyPatternsDirectory returns at the moment of the call. A later
		/// change to that property does not change what this key already holds, unlike the getter's
		/// fallback, which is evaluated anew each time.
		/// </summary>
		public void ResetToDefaultLastDirectory()
		{
			SetValue(InterProcessDataKey.LastDirectory, ApplicationSettings.Directories.MyPatternsDirectory, false);
		}
		/// <summary>
		/// Trace on a store without LastDirectory: ExistsValue returns false,
		/// ResetToDefaultLastDirectory writes the MyPatternsDirectory path, then Register adds the
		/// callback. On a store that already holds a folder, only Register runs and the folder is
		/// kept.
		/// </summary>
		public void RegisterNotifyLastDirectory(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectory, false))
				ResetToDefaultLastDirectory();
			Register(InterProcessDataKey.LastDirectory, callback);
		}
		public void UnregisterNotifyLastDirectory(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectory, callback);
		}
		/// <summary>
		/// Uses MyMachineProgramsDirectory as its fallback, not the patterns directory used above.
		/// The two remembered folders therefore start in different places and are kept under
		/// separate keys.
		/// </summary>
		public string GetLastDirectoryForMcPatterns()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForMcPatterns, false, ApplicationSettings.Directories.MyMachineProgramsDirectory);
		}
		public void SetLastDirectoryForMcPatterns(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForMcPatterns, value, false);
		}
		/// <summary>
		/// Writes the current MyMachineProgramsDirectory path, the same property the getter falls
		/// back to.
		/// </summary>
		public void ResetToDefaultLastDirectoryForMcPatterns()
		{
			SetValue(InterProcessDataKey.LastDirectoryForMcPatterns, ApplicationSettings.Directories.MyMachineProgramsDirectory, false);
		}
		/// <summary>
		/// Follows the same seed-then-subscribe order as the other RegisterNotify methods. Here the
		/// seeded value is the MyMachineProgramsDirectory path.
		/// </summary>
		public void RegisterNotifyLastDirectoryForMcPatterns(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForMcPatterns, false))
				ResetToDefaultLastDirectoryForMcPatterns();
			Register(InterProcessDataKey.LastDirectoryForMcPatterns, callback);
		}
		public void UnregisterNotifyLastDirectoryForMcPatterns(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForMcPatterns, callback);
		}
		/// <summary>
		/// Unlike the three folders above, this one falls back to string.Empty. Callers get an
		/// empty string rather than a path until some folder has been set.
		/// </summary>
		public string GetLastDirectoryForSetups()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForSetups, false, string.Empty);
		}
		public void SetLastDirectoryForSetups(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForSetups, value, false);
		}
		/// <summary>
		/// Writes string.Empty, matching the getter's fallback. After a reset the key exists but
		/// reads the same as a never-set key.
		/// </summary>
		public void ResetToDefaultLastDirectoryForSetups()
		{
			SetValue(InterProcessDataKey.LastDirectoryForSetups, string.Empty, false);
		}
		/// <summary>
		/// When the key is absent, seeding stores string.Empty. After this call ExistsValue reports
		/// true for the key, even though its value is still the empty string.
		/// </summary>
		public void RegisterNotifyLastDirectoryForSetups(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForSetups, false))
				ResetToDefaultLastDirectoryForSetups();
			Register(InterProcessDataKey.LastDirectoryForSetups, callback);
		}
		public void UnregisterNotifyLastDirectoryForSetups(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForSetups, callback);
		}
		/// <summary>
		/// The Dxfs folder follows the empty-string pattern: Get, Reset and the seed in
		/// RegisterNotify all use string.Empty.
		/// </summary>
		public string GetLastDirectoryForDxfs()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForDxfs, false, string.Empty);
		}
		/// <summary>
		/// Stores the string as given. Nothing here checks that it names an existing folder.
		/// </summary>
		public void SetLastDirectoryForDxfs(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForDxfs, value, false);
		}
		public void ResetToDefaultLastDirectoryForDxfs()
		{
			SetValue(InterProcessDataKey.LastDirectoryForDxfs, string.Empty, false);
		}
		public void RegisterNotifyLastDirectoryForDxfs(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForDxfs, false))
				ResetToDefaultLastDirectoryForDxfs();
			Register(InterProcessDataKey.LastDirectoryForDxfs, callback);
		}
		public void UnregisterNotifyLastDirectoryForDxfs(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForDxfs, callback);
		}
		/// <summary>
		/// Falls back to MyShapesDirectory, the third folder setting here whose default is an
		/// application directory. Reset writes that same property, read at the time of the call.
		/// </summary>
		public string GetLastDirectoryForShapes()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForShapes, false, ApplicationSettings.Directories.MyShapesDirectory);
		}
		public void SetLastDirectoryForShapes(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForShapes, value, false);
		}
		public void ResetToDefaultLastDirectoryForShapes()
		{
			SetValue(InterProcessDataKey.LastDirectoryForShapes, ApplicationSettings.Directories.MyShapesDirectory, false);
		}
		/// <summary>
		/// On first registration, the shapes key is seeded with the MyShapesDirectory path before
		/// the callback is added.
		/// </summary>
		public void RegisterNotifyLastDirectoryForShapes(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForShapes, false))
				ResetToDefaultLastDirectoryForShapes();
			Register(InterProcessDataKey.LastDirectoryForShapes, callback);
		}
		public void UnregisterNotifyLastDirectoryForShapes(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForShapes, callback);
		}
		/// <summary>
		/// Empty-string default. Whatever string Set last wrote is what this returns.
		/// </summary>
		public string GetLastDirectoryForPatternElements()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForPatternElements, false, string.Empty);
		}
		public void SetLastDirectoryForPatternElements(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForPatternElements, value, false);
		}
		public void ResetToDefaultLastDirectoryForPatternElements()
		{
			SetValue(InterProcessDataKey.LastDirectoryForPatternElements, string.Empty, false);
		}
		/// <summary>
		/// If the key is absent, it is seeded with string.Empty before subscribing. An existing
		/// value is never overwritten by this method.
		/// </summary>
		public void RegisterNotifyLastDirectoryForPatternElements(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForPatternElements, false))
				ResetToDefaultLastDirectoryForPatternElements();
			Register(InterProcessDataKey.LastDirectoryForPatternElements, callback);
		}
		public void UnregisterNotifyLastDirectoryForPatternElements(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForPatternElements, callback);
		}
		/// <summary>
		/// The color arrange elements folder uses the empty-string fallback. Reset writes that same
		/// fallback back, and so does the first RegisterNotify on an absent key.
		/// </summary>
		public string GetLastDirectoryForColorArrangeElements()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForColorArrangeElements, false, string.Empty);
		}
		public void SetLastDirectoryForColorArrangeElements(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForColorArrangeElements, value, false);
		}
		public void ResetToDefaultLastDirectoryForColorArrangeElements()
		{
			SetValue(InterProcessDataKey.LastDirectoryForColorArrangeElements, string.Empty, false);
		}
		public void RegisterNotifyLastDirectoryForColorArrangeElements(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForColorArrangeElements, false))
				ResetToDefaultLastDirectoryForColorArrangeElements();
			Register(InterProcessDataKey.LastDirectoryForColorArrangeElements, callback);
		}
		public void UnregisterNotifyLastDirectoryForColorArrangeElements(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForColorArrangeElements, callback);
		}
		/// <summary>
		/// Each folder key is independent. Setting this one leaves the color arrange and pattern
		/// element folders untouched, because every method here names a single InterProcessDataKey
		/// member.
		/// </summary>
		public string GetLastDirectoryForKnittingArrangeElements()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForKnittingArrangeElements, false, string.Empty);
		}
		public void SetLastDirectoryForKnittingArrangeElements(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForKnittingArrangeElements, value, false);
		}
		public void ResetToDefaultLastDirectoryForKnittingArrangeElements()
		{
			SetValue(InterProcessDataKey.LastDirectoryForKnittingArrangeElements, string.Empty, false);
		}
		/// <summary>
		/// Subscribing with an Action&lt;InterProcessDataKey&gt; means one handler of that type can
		/// be passed to several of these RegisterNotify methods.
		/// </summary>
		public void RegisterNotifyLastDirectoryForKnittingArrangeElements(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForKnittingArrangeElements, false))
				ResetToDefaultLastDirectoryForKnittingArrangeElements();
			Register(InterProcessDataKey.LastDirectoryForKnittingArrangeElements, callback);
		}
		public void UnregisterNotifyLastDirectoryForKnittingArrangeElements(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForKnittingArrangeElements, callback);
		}
		/// <summary>
		/// Empty default shared by Get and Reset. Set accepts any string without checking it.
		/// </summary>
		public string GetLastDirectoryForImportExportKnitExplorer()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForImportExportKnitExplorer, false, string.Empty);
		}
		public void SetLastDirectoryForImportExportKnitExplorer(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForImportExportKnitExplorer, value, false);
		}
		public void ResetToDefaultLastDirectoryForImportExportKnitExplorer()
		{
			SetValue(InterProcessDataKey.LastDirectoryForImportExportKnitExplorer, string.Empty, false);
		}
		public void RegisterNotifyLastDirectoryForImportExportKnitExplorer(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForImportExportKnitExplorer, false))
				ResetToDefaultLastDirectoryForImportExportKnitExplorer();
			Register(InterProcessDataKey.LastDirectoryForImportExportKnitExplorer, callback);
		}
		public void UnregisterNotifyLastDirectoryForImportExportKnitExplorer(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForImportExportKnitExplorer, callback);
		}
		/// <summary>
		/// Same empty-string rules as the other folder settings that have no application default.
		/// </summary>
		public string GetLastDirectoryForColorPalettes()
		{
			return GetValue(InterProcessDataKey.LastDirectoryForColorPalettes, false, string.Empty);
		}
		public void SetLastDirectoryForColorPalettes(string value)
		{
			SetValue(InterProcessDataKey.LastDirectoryForColorPalettes, value, false);
		}
		public void ResetToDefaultLastDirectoryForColorPalettes()
		{
			SetValue(InterProcessDataKey.LastDirectoryForColorPalettes, string.Empty, false);
		}
		public void RegisterNotifyLastDirectoryForColorPalettes(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastDirectoryForColorPalettes, false))
				ResetToDefaultLastDirectoryForColorPalettes();
			Register(InterProcessDataKey.LastDirectoryForColorPalettes, callback);
		}
		public void UnregisterNotifyLastDirectoryForColorPalettes(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForColorPalettes, callback);
		}
		/// <summary>
		/// Handled exactly like the directory keys: empty fallback, Set stores the string, Reset
		/// stores string.Empty.
		/// </summary>
		public string GetLastSequenceOutputFolder()
		{
			return GetValue(InterProcessDataKey.LastSequenceOutputFolder, false, string.Empty);
		}
		public void SetLastSequenceOutputFolder(string value)
		{
			SetValue(InterProcessDataKey.LastSequenceOutputFolder, value, false);
		}
		public void ResetToDefaultLastSequenceOutputFolder()
		{
			SetValue(InterProcessDataKey.LastSequenceOutputFolder, string.Empty, false);
		}
		/// <summary>
		/// Seeds the empty default on an absent key, then registers. Unregistering later does not
		/// remove the seeded value.
		/// </summary>
		public void RegisterNotifyLastSequenceOutputFolder(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastSequenceOutputFolder, false))
				ResetToDefaultLastSequenceOutputFolder();
			Register(InterProcessDataKey.LastSequenceOutputFolder, callback);
		}
		public void UnregisterNotifyLastSequenceOutputFolder(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastSequenceOutputFolder, callback);
		}
		/// <summary>
		/// The boolean settings start here. Each one falls back to false. In this call the first
		/// false is the flag passed to every helper call in this file, and the second is the bool
		/// fallback.
		/// </summary>
		public bool GetLastSymbolViewToolTipStatus()
		{
			return GetValue(InterProcessDataKey.LastSymbolViewToolTipStatus, false, false);
		}
		public void SetLastSymbolViewToolTipStatus(bool value)
		{
			// Writes the bool with the shared false flag in third position, following SetValue's
			// key, value, flag order.
			SetValue(InterProcessDataKey.LastSymbolViewToolTipStatus, value, false);
		}
		public void ResetToDefaultLastSymbolViewToolTipStatus()
		{
			// Both trailing arguments are false here: the first is the value being stored and the
			// second is the shared flag.
			SetValue(InterProcessDataKey.LastSymbolViewToolTipStatus, false, false);
		}
		public void RegisterNotifyLastSymbolViewToolTipStatus(Action<InterProcessDataKey> callback)
		{
			// On an absent key, the seed writes false. ExistsValue becomes true, and the stored
			// value equals the fallback the getter would give anyway.
			if(!ExistsValue(InterProcessDataKey.LastSymbolViewToolTipStatus, false))
				ResetToDefaultLastSymbolViewToolTipStatus();
			Register(InterProcessDataKey.LastSymbolViewToolTipStatus, callback);
		}
		public void UnregisterNotifyLastSymbolViewToolTipStatus(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastSymbolViewToolTipStatus, callback);
		}
		/// <summary>
		/// This preview flag for the symbol view control data has its own key, separate from
		/// LastSymbolViewKnittingElementPreviewStatus further down. The two are stored and notified
		/// independently.
		/// </summary>
		public bool GetLastSymbolViewControlDataKnittingElementPreviewStatus()
		{
			return GetValue(InterProcessDataKey.LastSymbolViewControlDataKnittingElementPreviewStatus, false, false);
		}
		public void SetLastSymbolViewControlDataKnittingElementPreviewStatus(bool value)
		{
			SetValue(InterProcessDataKey.LastSymbolViewControlDataKnittingElementPreviewStatus, value, false);
		}
		public void ResetToDefaultLastSymbolViewControlDataKnittingElementPreviewStatus()
		{
			SetValue(InterProcessDataKey.LastSymbolViewControlDataKnittingElementPreviewStatus, false, false);
		}
		public void RegisterNotifyLastSymbolViewControlDataKnittingElementPreviewStatus(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastSymbolViewControlDataKnittingElementPreviewStatus, false))
				ResetToDefaultLastSymbolViewControlDataKnittingElementPreviewStatus();
			Register(InterProcessDataKey.LastSymbolViewControlDataKnittingElementPreviewStatus, callback);
		}
		public void UnregisterNotifyLastSymbolViewControlDataKnittingElementPreviewStatus(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastSymbolViewControlDataKnittingElementPreviewStatus, callback);
		}
		/// <summary>
		/// This tooltip flag for the control data is a separate key from
		/// LastSymbolViewToolTipStatus above. Both default to false.
		/// </summary>
		public bool GetLastSymbolViewControlDataToolTipStatus()
		{
			return GetValue(InterProcessDataKey.LastSymbolViewControlDataToolTipStatus, false, false);
		}
		public void SetLastSymbolViewControlDataToolTipStatus(bool value)
		{
			SetValue(InterProcessDataKey.LastSymbolViewControlDataToolTipStatus, value, false);
		}
		public void ResetToDefaultLastSymbolViewControlDataToolTipStatus()
		{
			SetValue(InterProcessDataKey.LastSymbolViewControlDataToolTipStatus, false, false);
		}
		public void RegisterNotifyLastSymbolViewControlDataToolTipStatus(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastSymbolViewControlDataToolTipStatus, false))
				ResetToDefaultLastSymbolViewControlDataToolTipStatus();
			Register(InterProcessDataKey.LastSymbolViewControlDataToolTipStatus, callback);
		}
		public void UnregisterNotifyLastSymbolViewControlDataToolTipStatus(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastSymbolViewControlDataToolTipStatus, callback);
		}
		/// <summary>
		/// This preview flag is distinct from the control-data preview key above. Changing one does
		/// not touch the other.
		/// </summary>
		public bool GetLastSymbolViewKnittingElementPreviewStatus()
		{
			return GetValue(InterProcessDataKey.LastSymbolViewKnittingElementPreviewStatus, false, false);
		}
		public void SetLastSymbolViewKnittingElementPreviewStatus(bool value)
		{
			SetValue(InterProcessDataKey.LastSymbolViewKnittingElementPreviewStatus, value, false);
		}
		public void ResetToDefaultLastSymbolViewKnittingElementPreviewStatus()
		{
			SetValue(InterProcessDataKey.LastSymbolViewKnittingElementPreviewStatus, false, false);
		}
		/// <summary>
		/// Seeds false on an absent key, then registers the callback.
		/// </summary>
		public void RegisterNotifyLastSymbolViewKnittingElementPreviewStatus(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.LastSymbolViewKnittingElementPreviewStatus, false))
				ResetToDefaultLastSymbolViewKnittingElementPreviewStatus();
			Register(InterProcessDataKey.LastSymbolViewKnittingElementPreviewStatus, callback);
		}
		public void UnregisterNotifyLastSymbolViewKnittingElementPreviewStatus(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastSymbolViewKnittingElementPreviewStatus, callback);
		}
		/// <summary>
		/// Folder setting under the M1PlusDirectoryForImport key. Like the other folders without an
		/// application directory, it uses the empty-string default.
		/// </summary>
		public string GetM1PlusDirectoryForImport()
		{
			return GetValue(InterProcessDataKey.M1PlusDirectoryForImport, false, string.Empty);
		}
		public void SetM1PlusDirectoryForImport(string value)
		{
			SetValue(InterProcessDataKey.M1PlusDirectoryForImport, value, false);
		}
		public void ResetToDefaultM1PlusDirectoryForImport()
		{
			SetValue(InterProcessDataKey.M1PlusDirectoryForImport, string.Empty, false);
		}
		public void RegisterNotifyM1PlusDirectoryForImport(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.M1PlusDirectoryForImport, false))
				ResetToDefaultM1PlusDirectoryForImport();
			Register(InterProcessDataKey.M1PlusDirectoryForImport, callback);
		}
		public void UnregisterNotifyM1PlusDirectoryForImport(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.M1PlusDirectoryForImport, callback);
		}
		/// <summary>
		/// The ribbon-minimized flags start here, with one key per window name. Each defaults to
		/// false through Get, through Reset, and through the first RegisterNotify on an absent key.
		/// </summary>
		public bool GetMainWindowGradingShapeIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowGradingShapeIsRibbonMinimized, false, false);
		}
		public void SetMainWindowGradingShapeIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowGradingShapeIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowGradingShapeIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowGradingShapeIsRibbonMinimized, false, false);
		}
		/// <summary>
		/// Trace: the first call on a store without this key gets false from ExistsValue, writes
		/// false, then registers. A second call finds the key present and only registers.
		/// </summary>
		public void RegisterNotifyMainWindowGradingShapeIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowGradingShapeIsRibbonMinimized, false))
				ResetToDefaultMainWindowGradingShapeIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowGradingShapeIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowGradingShapeIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowGradingShapeIsRibbonMinimized, callback);
		}
		public bool GetMainWindowKnittingElementIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowKnittingElementIsRibbonMinimized, false, false);
		}
		public void SetMainWindowKnittingElementIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowKnittingElementIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowKnittingElementIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowKnittingElementIsRibbonMinimized, false, false);
		}
		public void RegisterNotifyMainWindowKnittingElementIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowKnittingElementIsRibbonMinimized, false))
				ResetToDefaultMainWindowKnittingElementIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowKnittingElementIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowKnittingElementIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowKnittingElementIsRibbonMinimized, callback);
		}
		/// <summary>
		/// The Pattern ribbon flag is independent of the KwPattern key below, even though the names
		/// overlap.
		/// </summary>
		public bool GetMainWindowPatternIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowPatternIsRibbonMinimized, false, false);
		}
		public void SetMainWindowPatternIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowPatternIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowPatternIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowPatternIsRibbonMinimized, false, false);
		}
		public void RegisterNotifyMainWindowPatternIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowPatternIsRibbonMinimized, false))
				ResetToDefaultMainWindowPatternIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowPatternIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowPatternIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowPatternIsRibbonMinimized, callback);
		}
		/// <summary>
		/// Separate key from MainWindowPatternIsRibbonMinimized, so the two flags can hold
		/// different values.
		/// </summary>
		public bool GetMainWindowKwPatternIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowKwPatternIsRibbonMinimized, false, false);
		}
		public void SetMainWindowKwPatternIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowKwPatternIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowKwPatternIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowKwPatternIsRibbonMinimized, false, false);
		}
		public void RegisterNotifyMainWindowKwPatternIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowKwPatternIsRibbonMinimized, false))
				ResetToDefaultMainWindowKwPatternIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowKwPatternIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowKwPatternIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowKwPatternIsRibbonMinimized, callback);
		}
		public bool GetMainWindowPatternElementIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowPatternElementIsRibbonMinimized, false, false);
		}
		public void SetMainWindowPatternElementIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowPatternElementIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowPatternElementIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowPatternElementIsRibbonMinimized, false, false);
		}
		public void RegisterNotifyMainWindowPatternElementIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowPatternElementIsRibbonMinimized, false))
				ResetToDefaultMainWindowPatternElementIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowPatternElementIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowPatternElementIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowPatternElementIsRibbonMinimized, callback);
		}
		/// <summary>
		/// Same false-default pattern as the other ribbon flags, under the McJacquard key.
		/// </summary>
		public bool GetMainWindowMcJacquardIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowMcJacquardIsRibbonMinimized, false, false);
		}
		public void SetMainWindowMcJacquardIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowMcJacquardIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowMcJacquardIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowMcJacquardIsRibbonMinimized, false, false);
		}
		public void RegisterNotifyMainWindowMcJacquardIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowMcJacquardIsRibbonMinimized, false))
				ResetToDefaultMainWindowMcJacquardIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowMcJacquardIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowMcJacquardIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowMcJacquardIsRibbonMinimized, callback);
		}
		public bool GetMainWindowColorArrangeElementIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowColorArrangeElementIsRibbonMinimized, false, false);
		}
		public void SetMainWindowColorArrangeElementIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowColorArrangeElementIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowColorArrangeElementIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowColorArrangeElementIsRibbonMinimized, false, false);
		}
		public void RegisterNotifyMainWindowColorArrangeElementIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowColorArrangeElementIsRibbonMinimized, false))
				ResetToDefaultMainWindowColorArrangeElementIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowColorArrangeElementIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowColorArrangeElementIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowColorArrangeElementIsRibbonMinimized, callback);
		}
		/// <summary>
		/// Independent of the ColorArrangeElement flag above. Each arrange element window name has
		/// its own key.
		/// </summary>
		public bool GetMainWindowKnittingArrangeElementIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowKnittingArrangeElementIsRibbonMinimized, false, false);
		}
		public void SetMainWindowKnittingArrangeElementIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowKnittingArrangeElementIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowKnittingArrangeElementIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowKnittingArrangeElementIsRibbonMinimized, false, false);
		}
		public void RegisterNotifyMainWindowKnittingArrangeElementIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowKnittingArrangeElementIsRibbonMinimized, false))
				ResetToDefaultMainWindowKnittingArrangeElementIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowKnittingArrangeElementIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowKnittingArrangeElementIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowKnittingArrangeElementIsRibbonMinimized, callback);
		}
		/// <summary>
		/// The ShapeEditor and ShapeEditorKw flags below use two different keys, so minimizing one
		/// ribbon does not change the value stored for the other.
		/// </summary>
		public bool GetMainWindowShapeEditorIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowShapeEditorIsRibbonMinimized, false, false);
		}
		public void SetMainWindowShapeEditorIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowShapeEditorIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowShapeEditorIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowShapeEditorIsRibbonMinimized, false, false);
		}
		public void RegisterNotifyMainWindowShapeEditorIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowShapeEditorIsRibbonMinimized, false))
				ResetToDefaultMainWindowShapeEditorIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowShapeEditorIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowShapeEditorIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowShapeEditorIsRibbonMinimized, callback);
		}
		public bool GetMainWindowShapeEditorKwIsRibbonMinimized()
		{
			return GetValue(InterProcessDataKey.MainWindowShapeEditorKwIsRibbonMinimized, false, false);
		}
		public void SetMainWindowShapeEditorKwIsRibbonMinimized(bool value)
		{
			SetValue(InterProcessDataKey.MainWindowShapeEditorKwIsRibbonMinimized, value, false);
		}
		public void ResetToDefaultMainWindowShapeEditorKwIsRibbonMinimized()
		{
			SetValue(InterProcessDataKey.MainWindowShapeEditorKwIsRibbonMinimized, false, false);
		}
		/// <summary>
		/// As with every RegisterNotify here, the seeding write happens before Register, so this
		/// callback is not yet registered when the default is stored.
		/// </summary>
		public void RegisterNotifyMainWindowShapeEditorKwIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			if(!ExistsValue(InterProcessDataKey.MainWindowShapeEditorKwIsRibbonMinimized, false))
				ResetToDefaultMainWindowShapeEditorKwIsRibbonMinimized();
			Register(InterProcessDataKey.MainWindowShapeEditorKwIsRibbonMinimized, callback);
		}
		public void UnregisterNotifyMainWindowShapeEditorKwIsRibbonMinimized(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.MainWindowShapeEditorKwIsRibbonMinimized, callback);
		}
		/// <summary>
		/// Holds a string under MainWindowKnittingElementPositionSizeAndWindowsState and returns
		/// string.Empty when nothing is stored. The code here only reads and writes the string; it
		/// never parses its contents.
		/// </summary>
		public string GetMainWindowKnittingElementPositionSizeAndWindowsState()
		{
			return GetValue(InterProcessDataKey.MainWindowKnittingElementPositionSizeAndWindowsState, false, string.Empty);
		}
		/// <summary>
		/// Stores the string as given with the shared false flag. Nothing here checks its format.
		/// </summary>
		public void SetMainWindowKnittingElementPositionSizeAndWindowsState(string value)
		{
			SetValue(InterProcessDataKey.MainWindowKnittingElementPositionSizeAndWindowsState, value, false);
		}
	}
}
