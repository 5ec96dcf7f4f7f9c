/*
 * Stores and watches per-document view settings and flags in a shared keyed store, reached through
 * GetValue, SetValue, ExistsValue, Register and Unregister, with each call naming one
 * InterProcessDataKey. Each region wraps one key in up to five thin methods: a typed getter, a
 * setter, a reset that writes a fixed baseline value, and a register/unregister pair for change
 * callbacks. A register method first asks ExistsValue about the key. Only when the key is absent
 * does it run the matching reset, so the key holds its baseline before the callback reaches
 * Register. String keys use string.Empty as their baseline, the display-option getters pass
 * "Main", and the WasDocument...OpenBefore keys are booleans whose baseline is false. Every store
 * call here passes a literal false right after the key (GetValue, ExistsValue) or after the value
 * (SetValue).
 */
using System;
using System.Data;

namespace Phx.Components.Data
{
    public partial class InterprocessData : IInterProcessData
    {
        #region RasterViewModuleArrangement
        /// <summary>
        /// In this file, this reset is the only method that writes
        /// DefaultRasterViewModuleArrangementOption, and it always writes string.Empty, the same
        /// baseline used by the other string options below.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewModuleArrangementOption()
        {
            // The trailing false is the same literal that ExistsValue gets for this key in the
            // register method below, so the seed write and the presence check are made with
            // matching arguments.
            this.SetValue(InterProcessDataKey.DefaultRasterViewModuleArrangementOption, string.Empty, false);
        }
        /// <summary>
        /// Registration seeds the key only when it is absent. With a fresh store, ExistsValue
        /// returns false, string.Empty is written, and then the callback is added. If another
        /// caller already wrote a value, nothing is overwritten and only the callback is added.
        /// </summary>
        public void RegisterNotifyDefaultRasterViewModuleArrangementOption(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewModuleArrangementOption, false))
            {
                ResetToDefaultDefaultRasterViewModuleArrangementOption();
            }
            // Register runs after the optional seed, so the seeding SetValue has already completed
            // before the store receives this callback. If Register were moved above the check, the
            // callback would already be in place during that seed write.
            this.Register(InterProcessDataKey.DefaultRasterViewModuleArrangementOption, callback);
        }
        /// <summary>
        /// Unregister forwards straight to the store. It has none of the presence check or seeding
        /// that registration performs, and this method itself makes no SetValue call.
        /// </summary>
        public void UnregisterNotifyDefaultRasterViewModuleArrangementOption(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewModuleArrangementOption, callback);
        }
        #endregion
        #region RasterViewPatternElementState
        /// <summary>
        /// Returns the pattern-element state option as a string. GetValue receives string.Empty as
        /// its third argument, which is the same value
        /// ResetToDefaultDefaultRasterViewPatternElementStateOption writes, so getter and reset
        /// agree on the baseline.
        /// </summary>
        public string GetDefaultRasterViewPatternElementStateOption()
        {
            return this.GetValue(InterProcessDataKey.DefaultRasterViewPatternElementStateOption, false, string.Empty);
        }
        /// <summary>
        /// The value goes to SetValue with no check or conversion here, so null, empty or any other
        /// string is handed to the store exactly as the caller passed it.
        /// </summary>
        public void SetDefaultRasterViewPatternElementStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewPatternElementStateOption, value, false);
        }
        /// <summary>
        /// The reset differs from the setter only in the value it passes:
        /// SetDefaultRasterViewPatternElementStateOption(string.Empty) produces the same SetValue
        /// call as this method.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewPatternElementStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewPatternElementStateOption, string.Empty, false);
        }
        /// <summary>
        /// Trace: with no entry for this key, ExistsValue returns false, the reset writes
        /// string.Empty, and the callback is registered. A second registration then finds the key
        /// present, skips the write, and only adds its callback.
        /// </summary>
        public void RegisterNotifyDefaultRasterViewPatternElementStateOption(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewPatternElementStateOption, false))
            {
                ResetToDefaultDefaultRasterViewPatternElementStateOption();
            }
            this.Register(InterProcessDataKey.DefaultRasterViewPatternElementStateOption, callback);
        }
        /// <summary>
        /// Passing a callback that was never registered still just forwards to Unregister. This
        /// method does nothing else, so how such a call is handled depends entirely on the store.
        /// </summary>
        public void UnregisterNotifyDefaultRasterViewPatternElementStateOption(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewPatternElementStateOption, callback);
        }
        #endregion
        #region RasterViewPatternElementRasterformState
        /// <summary>
        /// Rasterform state is a separate key from the pattern-element state above. Writing one
        /// through these methods leaves the other's stored value untouched, and each is registered
        /// under its own key.
        /// </summary>
        public string GetDefaultRasterViewPatternElementRasterformStateOption()
        {
            return this.GetValue(InterProcessDataKey.DefaultRasterViewPatternElementRasterformStateOption, false, string.Empty);
        }
        /// <summary>
        /// Like the other string setters, this hands the caller's string to SetValue unchanged,
        /// with the same trailing false the getter and existence check use.
        /// </summary>
        public void SetDefaultRasterViewPatternElementRasterformStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewPatternElementRasterformStateOption, value, false);
        }
        public void ResetToDefaultDefaultRasterViewPatternElementRasterformStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewPatternElementRasterformStateOption, string.Empty, false);
        }
        /// <summary>
        /// This method seeds only on absence: if the rasterform key already holds a non-empty
        /// string, that string stays, and the callback is registered without any SetValue call.
        /// </summary>
        public void RegisterNotifyDefaultRasterViewPatternElementRasterformStateOption(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewPatternElementRasterformStateOption, false))
            {
                ResetToDefaultDefaultRasterViewPatternElementRasterformStateOption();
            }
            this.Register(InterProcessDataKey.DefaultRasterViewPatternElementRasterformStateOption, callback);
        }
        public void UnregisterNotifyDefaultRasterViewPatternElementRasterformStateOption(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewPatternElementRasterformStateOption, callback);
        }
        #endregion
        #region RasterViewYarnCarrier
        /// <summary>
        /// Reads the yarn-carrier option. Its third GetValue argument, string.Empty, matches what
        /// ResetToDefaultDefaultRasterViewYarnCarrierOption writes.
        /// </summary>
        public string GetDefaultRasterViewYarnCarrierOption()
        {
            return this.GetValue(InterProcessDataKey.DefaultRasterViewYarnCarrierOption, false, string.Empty);
        }
        public void SetDefaultRasterViewYarnCarrierOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewYarnCarrierOption, value, false);
        }
        /// <summary>
        /// After this reset, the yarn-carrier key holds string.Empty. Callers who need to tell
        /// "reset" apart from "never set" get no help from these methods, because both the seed and
        /// the reset write the same value.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewYarnCarrierOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewYarnCarrierOption, string.Empty, false);
        }
        /// <summary>
        /// The reset call inside the if block is the only write this method can make, and it
        /// happens before Register, so the yarn-carrier key exists by the time the callback is
        /// attached.
        /// </summary>
        public void RegisterNotifyDefaultRasterViewYarnCarrierOption(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewYarnCarrierOption, false))
            {
                ResetToDefaultDefaultRasterViewYarnCarrierOption();
            }
            this.Register(InterProcessDataKey.DefaultRasterViewYarnCarrierOption, callback);
        }
        public void UnregisterNotifyDefaultRasterViewYarnCarrierOption(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewYarnCarrierOption, callback);
        }
        #endregion
        #region FabricViewExpandedState
        /// <summary>
        /// Returns the fabric-view expanded-state option. The design variant below reads
        /// DefaultFabricViewExpandedStateOptionDesign, a different key, so the two options are
        /// stored and registered separately.
        /// </summary>
        public string GetDefaultFabricViewExpandedStateOption()
        {
            return this.GetValue(InterProcessDataKey.DefaultFabricViewExpandedStateOption, false, string.Empty);
        }
        public void SetDefaultFabricViewExpandedStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultFabricViewExpandedStateOption, value, false);
        }
        /// <summary>
        /// The reset writes string.Empty to the plain fabric expanded key only. The design-expanded
        /// key keeps whatever it holds.
        /// </summary>
        public void ResetToDefaultDefaultFabricViewExpandedStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultFabricViewExpandedStateOption, string.Empty, false);
        }
        /// <summary>
        /// Registering here attaches the callback to DefaultFabricViewExpandedStateOption only. A
        /// caller interested in the design variant must also call
        /// RegisterNotifyDefaultFabricViewExpandedStateOptionDesign.
        /// </summary>
        public void RegisterNotifyDefaultFabricViewExpandedStateOption(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultFabricViewExpandedStateOption, false))
            {
                ResetToDefaultDefaultFabricViewExpandedStateOption();
            }
            this.Register(InterProcessDataKey.DefaultFabricViewExpandedStateOption, callback);
        }
        public void UnregisterNotifyDefaultFabricViewExpandedStateOption(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultFabricViewExpandedStateOption, callback);
        }
        #endregion
        #region FabricViewDesignExpandedState
        /// <summary>
        /// Method names in this region end in OptionDesign, following the key
        /// DefaultFabricViewExpandedStateOptionDesign rather than the region label
        /// FabricViewDesignExpandedState.
        /// </summary>
        public string GetDefaultFabricViewExpandedStateOptionDesign()
        {
            return this.GetValue(InterProcessDataKey.DefaultFabricViewExpandedStateOptionDesign, false, string.Empty);
        }
        public void SetDefaultFabricViewExpandedStateOptionDesign(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultFabricViewExpandedStateOptionDesign, value, false);
        }
        public void ResetToDefaultDefaultFabricViewExpandedStateOptionDesign()
        {
            this.SetValue(InterProcessDataKey.DefaultFabricViewExpandedStateOptionDesign, string.Empty, false);
        }
        /// <summary>
        /// Same seed-then-register order as the other keys: an absent design-expanded key gets
        /// string.Empty first, then the callback is added.
        /// </summary>
        public void RegisterNotifyDefaultFabricViewExpandedStateOptionDesign(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultFabricViewExpandedStateOptionDesign, false))
            {
                ResetToDefaultDefaultFabricViewExpandedStateOptionDesign();
            }
            this.Register(InterProcessDataKey.DefaultFabricViewExpandedStateOptionDesign, callback);
        }
        public void UnregisterNotifyDefaultFabricViewExpandedStateOptionDesign(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultFabricViewExpandedStateOptionDesign, callback);
        }
        #endregion
        #region FabricViewTechnicState
        /// <summary>
        /// Returns the fabric technic state option, with string.Empty as the third argument to
        /// GetValue, matching its reset.
        /// </summary>
        public string GetDefaultFabricViewTechnicStateOption()
        {
            return this.GetValue(InterProcessDataKey.DefaultFabricViewTechnicStateOption, false, string.Empty);
        }
        public void SetDefaultFabricViewTechnicStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultFabricViewTechnicStateOption, value, false);
        }
        public void ResetToDefaultDefaultFabricViewTechnicStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultFabricViewTechnicStateOption, string.Empty, false);
        }
        /// <summary>
        /// Example: a store that already holds a technic state string for this key skips the reset
        /// branch entirely, so registration never replaces an existing technic setting with an
        /// empty one.
        /// </summary>
        public void RegisterNotifyDefaultFabricViewTechnicStateOption(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultFabricViewTechnicStateOption, false))
            {
                ResetToDefaultDefaultFabricViewTechnicStateOption();
            }
            this.Register(InterProcessDataKey.DefaultFabricViewTechnicStateOption, callback);
        }
        public void UnregisterNotifyDefaultFabricViewTechnicStateOption(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultFabricViewTechnicStateOption, callback);
        }
        #endregion
        #region LineShapeViewState
        /// <summary>
        /// The getter name follows the key DefaultLineShapeViewOption rather than the region label
        /// LineShapeViewState. Callers must use these method names, not the region name.
        /// </summary>
        public string GetDefaultLineShapeViewOption()
        {
            return this.GetValue(InterProcessDataKey.DefaultLineShapeViewOption, false, string.Empty);
        }
        public void SetDefaultLineShapeViewOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultLineShapeViewOption, value, false);
        }
        public void ResetToDefaultDefaultLineShapeViewOption()
        {
            this.SetValue(InterProcessDataKey.DefaultLineShapeViewOption, string.Empty, false);
        }
        /// <summary>
        /// An absent line-shape key is seeded with string.Empty before the callback is added. A
        /// present key is left exactly as stored.
        /// </summary>
        public void RegisterNotifyDefaultLineShapeViewOption(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultLineShapeViewOption, false))
            {
                ResetToDefaultDefaultLineShapeViewOption();
            }
            this.Register(InterProcessDataKey.DefaultLineShapeViewOption, callback);
        }
        public void UnregisterNotifyDefaultLineShapeViewOption(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultLineShapeViewOption, callback);
        }
        #endregion
        #region RequestLicenseDialog
        /// <summary>
        /// The license-dialog methods take their names from a key without a Default prefix, so the
        /// reset reads ResetToDefaultRequestLicenseDialog with one Default, unlike the view-option
        /// resets above.
        /// </summary>
        public string GetRequestLicenseDialog()
        {
            return this.GetValue(InterProcessDataKey.RequestLicenseDialog, false, string.Empty);
        }
        /// <summary>
        /// The stored value is a plain string, and this code neither parses nor checks its content
        /// on the way in or out.
        /// </summary>
        public void SetRequestLicenseDialog(string value)
        {
            this.SetValue(InterProcessDataKey.RequestLicenseDialog, value, false);
        }
        public void ResetToDefaultRequestLicenseDialog()
        {
            this.SetValue(InterProcessDataKey.RequestLicenseDialog, string.Empty, false);
        }
        /// <summary>
        /// As elsewhere, presence is checked before registering, and an absent RequestLicenseDialog
        /// key is first set to string.Empty.
        /// </summary>
        public void RegisterNotifyRequestLicenseDialog(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.RequestLicenseDialog, false))
            {
                ResetToDefaultRequestLicenseDialog();
            }
            this.Register(InterProcessDataKey.RequestLicenseDialog, callback);
        }
        public void UnregisterNotifyRequestLicenseDialog(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.RequestLicenseDialog, callback);
        }
        #endregion
        #region WebRequestLicenseDialog
        /// <summary>
        /// WebRequestLicenseDialog is a separate key from RequestLicenseDialog, so each has its own
        /// stored string and its own callback registrations.
        /// </summary>
        public string GetWebRequestLicenseDialog()
        {
            return this.GetValue(InterProcessDataKey.WebRequestLicenseDialog, false, string.Empty);
        }
        public void SetWebRequestLicenseDialog(string value)
        {
            this.SetValue(InterProcessDataKey.WebRequestLicenseDialog, value, false);
        }
        public void ResetToDefaultWebRequestLicenseDialog()
        {
            this.SetValue(InterProcessDataKey.WebRequestLicenseDialog, string.Empty, false);
        }
        /// <summary>
        /// Registering for the web dialog key does not touch the RequestLicenseDialog key. Only the
        /// web key can be seeded here.
        /// </summary>
        public void RegisterNotifyWebRequestLicenseDialog(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WebRequestLicenseDialog, false))
            {
                ResetToDefaultWebRequestLicenseDialog();
            }
            this.Register(InterProcessDataKey.WebRequestLicenseDialog, callback);
        }
        public void UnregisterNotifyWebRequestLicenseDialog(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WebRequestLicenseDialog, callback);
        }
        #endregion
        #region WebRequestLicenseLastCode
        /// <summary>
        /// Returns the last code as a string, with string.Empty as GetValue's third argument, the
        /// same value the reset writes.
        /// </summary>
        public string GetWebRequestLicenseLastCode()
        {
            return this.GetValue(InterProcessDataKey.WebRequestLicenseLastCode, false, string.Empty);
        }
        public void SetWebRequestLicenseLastCode(string value)
        {
            this.SetValue(InterProcessDataKey.WebRequestLicenseLastCode, value, false);
        }
        /// <summary>
        /// Resetting writes string.Empty, so afterwards the getter and the seed path both leave
        /// this key holding an empty string.
        /// </summary>
        public void ResetToDefaultWebRequestLicenseLastCode()
        {
            this.SetValue(InterProcessDataKey.WebRequestLicenseLastCode, string.Empty, false);
        }
        public void RegisterNotifyWebRequestLicenseLastCode(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WebRequestLicenseLastCode, false))
            {
                ResetToDefaultWebRequestLicenseLastCode();
            }
            this.Register(InterProcessDataKey.WebRequestLicenseLastCode, callback);
        }
        public void UnregisterNotifyWebRequestLicenseLastCode(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WebRequestLicenseLastCode, callback);
        }
        #endregion
        #region ImportSHPShapeDialogPosition

        /// <summary>
        /// The dialog position is kept as a string. Nothing here splits or validates it, so its
        /// format is whatever callers agree to write and read.
        /// </summary>
        public string GetImportSHPShapeDialogPosition()
        {
            return this.GetValue(InterProcessDataKey.ImportSHPShapeDialogPosition, false, string.Empty);
        }
        public void SetImportSHPShapeDialogPosition(string value)
        {
            this.SetValue(InterProcessDataKey.ImportSHPShapeDialogPosition, value, false);
        }
        /// <summary>
        /// The position reset writes string.Empty, the same baseline the register method seeds. Any
        /// caller that parses the position must therefore handle an empty string.
        /// </summary>
        public void ResetToDefaultImportSHPShapeDialogPosition()
        {
            this.SetValue(InterProcessDataKey.ImportSHPShapeDialogPosition, string.Empty, false);
        }
        /// <summary>
        /// With no stored position, the call sequence is ExistsValue → SetValue(string.Empty) →
        /// Register. With a stored position, it is ExistsValue → Register.
        /// </summary>
        public void RegisterNotifyImportSHPShapeDialogPosition(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.ImportSHPShapeDialogPosition, false))
            {
                ResetToDefaultImportSHPShapeDialogPosition();
            }
            this.Register(InterProcessDataKey.ImportSHPShapeDialogPosition, callback);
        }
        public void UnregisterNotifyImportSHPShapeDialogPosition(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.ImportSHPShapeDialogPosition, callback);
        }

        #endregion
        #region WasDocumentRasterViewDesignStateOpenBefore
        /// <summary>
        /// The first boolean flag. GetValue receives false both as the literal after the key and as
        /// the third argument, and the latter is the same false the reset writes. The return type
        /// bool matches that third argument, just as the string getters return string for a string
        /// third argument.
        /// </summary>
        public bool GetWasDocumentRasterViewDesignStateOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentRasterViewDesignStateOpenBefore, false, false);
        }
        /// <summary>
        /// The setter forwards the bool unchanged. Both true and false go to SetValue, followed by
        /// the same trailing false used by every call in this file.
        /// </summary>
        public void SetWasDocumentRasterViewDesignStateOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentRasterViewDesignStateOpenBefore, value, false);
        }
        /// <summary>
        /// The reset is equivalent to calling SetWasDocumentRasterViewDesignStateOpenBefore(false).
        /// </summary>
        public void ResetToDefaultWasDocumentRasterViewDesignStateOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentRasterViewDesignStateOpenBefore, false, false);
        }
        /// <summary>
        /// A key already holding true stays true. Only an absent key is seeded with false before
        /// the callback is registered, so registration never clears a flag that is already set.
        /// </summary>
        public void RegisterNotifyWasDocumentRasterViewDesignStateOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentRasterViewDesignStateOpenBefore, false))
            {
                ResetToDefaultWasDocumentRasterViewDesignStateOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentRasterViewDesignStateOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentRasterViewDesignStateOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentRasterViewDesignStateOpenBefore, callback);
        }
        #endregion
        #region WasDocumentRasterViewDesignKwStateOpenBefore
        /// <summary>
        /// The Kw design flag has its own key, separate from
        /// WasDocumentRasterViewDesignStateOpenBefore, so setting one through these methods leaves
        /// the other's stored value as it was.
        /// </summary>
        public bool GetWasDocumentRasterViewDesignKwStateOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentRasterViewDesignKwStateOpenBefore, false, false);
        }
        public void SetWasDocumentRasterViewDesignKwStateOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentRasterViewDesignKwStateOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentRasterViewDesignKwStateOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentRasterViewDesignKwStateOpenBefore, false, false);
        }
        /// <summary>
        /// An absent Kw flag is seeded with false, then the callback is registered. The Kw and
        /// non-Kw design flags each need their own registration.
        /// </summary>
        public void RegisterNotifyWasDocumentRasterViewDesignKwStateOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentRasterViewDesignKwStateOpenBefore, false))
            {
                ResetToDefaultWasDocumentRasterViewDesignKwStateOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentRasterViewDesignKwStateOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentRasterViewDesignKwStateOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentRasterViewDesignKwStateOpenBefore, callback);
        }
        #endregion
        #region WasDocumentRasterViewTechnicStateOpenBefore
        /// <summary>
        /// The raster technic flag is distinct from WasDocumentFabricViewTechnicOpenBefore below.
        /// The two are read, written and registered under different keys.
        /// </summary>
        public bool GetWasDocumentRasterViewTechnicStateOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentRasterViewTechnicStateOpenBefore, false, false);
        }
        public void SetWasDocumentRasterViewTechnicStateOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentRasterViewTechnicStateOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentRasterViewTechnicStateOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentRasterViewTechnicStateOpenBefore, false, false);
        }
        /// <summary>
        /// Seeding writes false only when ExistsValue reports the raster technic key absent.
        /// Otherwise the existing true or false is kept.
        /// </summary>
        public void RegisterNotifyWasDocumentRasterViewTechnicStateOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentRasterViewTechnicStateOpenBefore, false))
            {
                ResetToDefaultWasDocumentRasterViewTechnicStateOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentRasterViewTechnicStateOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentRasterViewTechnicStateOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentRasterViewTechnicStateOpenBefore, callback);
        }
        #endregion
        #region WasDocumentFabricViewTechnicOpenBefore
        /// <summary>
        /// The key name here ends in TechnicOpenBefore without "State", unlike the raster technic
        /// key above. The method names follow each key exactly.
        /// </summary>
        public bool GetWasDocumentFabricViewTechnicOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentFabricViewTechnicOpenBefore, false, false);
        }
        public void SetWasDocumentFabricViewTechnicOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentFabricViewTechnicOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentFabricViewTechnicOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentFabricViewTechnicOpenBefore, false, false);
        }
        /// <summary>
        /// Trace for a fresh store: ExistsValue false →
        /// ResetToDefaultWasDocumentFabricViewTechnicOpenBefore writes false → callback registered.
        /// </summary>
        public void RegisterNotifyWasDocumentFabricViewTechnicOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentFabricViewTechnicOpenBefore, false))
            {
                ResetToDefaultWasDocumentFabricViewTechnicOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentFabricViewTechnicOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentFabricViewTechnicOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentFabricViewTechnicOpenBefore, callback);
        }
        #endregion
        #region WasDocumentRasterViewExpandedStateOpenBefore
        /// <summary>
        /// The raster expanded flag is paired by name with WasDocumentFabricViewExpandedOpenBefore
        /// below, but each has its own key and its own accessors.
        /// </summary>
        public bool GetWasDocumentRasterViewExpandedStateOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentRasterViewExpandedStateOpenBefore, false, false);
        }
        public void SetWasDocumentRasterViewExpandedStateOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentRasterViewExpandedStateOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentRasterViewExpandedStateOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentRasterViewExpandedStateOpenBefore, false, false);
        }
        /// <summary>
        /// As with every key here, the callback is registered after any seeding, so the seeding
        /// write of false happens before the store knows this callback.
        /// </summary>
        public void RegisterNotifyWasDocumentRasterViewExpandedStateOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentRasterViewExpandedStateOpenBefore, false))
            {
                ResetToDefaultWasDocumentRasterViewExpandedStateOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentRasterViewExpandedStateOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentRasterViewExpandedStateOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentRasterViewExpandedStateOpenBefore, callback);
        }
        #endregion
        #region WasDocumentFabricViewExpandedOpenBefore
        /// <summary>
        /// Returns the fabric expanded flag, with false as GetValue's third argument, matching the
        /// value this region's reset writes.
        /// </summary>
        public bool GetWasDocumentFabricViewExpandedOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentFabricViewExpandedOpenBefore, false, false);
        }
        public void SetWasDocumentFabricViewExpandedOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentFabricViewExpandedOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentFabricViewExpandedOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentFabricViewExpandedOpenBefore, false, false);
        }
        /// <summary>
        /// A key already set to true is not reset by registering, so a caller can register at any
        /// time without clearing the recorded state.
        /// </summary>
        public void RegisterNotifyWasDocumentFabricViewExpandedOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentFabricViewExpandedOpenBefore, false))
            {
                ResetToDefaultWasDocumentFabricViewExpandedOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentFabricViewExpandedOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentFabricViewExpandedOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentFabricViewExpandedOpenBefore, callback);
        }
        #endregion
        #region WasDocumentLineShapeEditorOpenBefore
        /// <summary>
        /// The line-shape editor flag is separate from the DefaultLineShapeViewOption string key
        /// above. One is a bool, the other a string, and they share no methods.
        /// </summary>
        public bool GetWasDocumentLineShapeEditorOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentLineShapeEditorOpenBefore, false, false);
        }
        public void SetWasDocumentLineShapeEditorOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentLineShapeEditorOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentLineShapeEditorOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentLineShapeEditorOpenBefore, false, false);
        }
        /// <summary>
        /// Registration seeds false only on absence. Example: after
        /// SetWasDocumentLineShapeEditorOpenBefore(true), a later register call keeps true.
        /// </summary>
        public void RegisterNotifyWasDocumentLineShapeEditorOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentLineShapeEditorOpenBefore, false))
            {
                ResetToDefaultWasDocumentLineShapeEditorOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentLineShapeEditorOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentLineShapeEditorOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentLineShapeEditorOpenBefore, callback);
        }
        #endregion
        #region WasDocumentSyntaxEditorOpenBefore
        /// <summary>
        /// Returns the syntax-editor flag as bool, with false passed as the third argument, the
        /// same value its reset writes.
        /// </summary>
        public bool GetWasDocumentSyntaxEditorOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentSyntaxEditorOpenBefore, false, false);
        }
        public void SetWasDocumentSyntaxEditorOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentSyntaxEditorOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentSyntaxEditorOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentSyntaxEditorOpenBefore, false, false);
        }
        /// <summary>
        /// The seed-then-register sequence is the same as for the other flags. Only this key is
        /// written, and only when it is absent.
        /// </summary>
        public void RegisterNotifyWasDocumentSyntaxEditorOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentSyntaxEditorOpenBefore, false))
            {
                ResetToDefaultWasDocumentSyntaxEditorOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentSyntaxEditorOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentSyntaxEditorOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentSyntaxEditorOpenBefore, callback);
        }
        #endregion
        #region WasDocumentKnittingElementOpenBefore
        /// <summary>
        /// The knitting-element flag follows the same Get/Set/Reset/Register/Unregister shape, with
        /// false as its baseline.
        /// </summary>
        public bool GetWasDocumentKnittingElementOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentKnittingElementOpenBefore, false, false);
        }
        public void SetWasDocumentKnittingElementOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentKnittingElementOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentKnittingElementOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentKnittingElementOpenBefore, false, false);
        }
        /// <summary>
        /// If ExistsValue finds no knitting-element entry, false is written first. Callbacks are
        /// attached only after that, whichever branch was taken.
        /// </summary>
        public void RegisterNotifyWasDocumentKnittingElementOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentKnittingElementOpenBefore, false))
            {
                ResetToDefaultWasDocumentKnittingElementOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentKnittingElementOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentKnittingElementOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentKnittingElementOpenBefore, callback);
        }
        #endregion
        #region WasDocumentPatternElementOpenBefore
        /// <summary>
        /// The pattern-element flag is a bool key separate from the string key
        /// DefaultRasterViewPatternElementStateOption. Setting this flag does not change that
        /// option through these methods.
        /// </summary>
        public bool GetWasDocumentPatternElementOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentPatternElementOpenBefore, false, false);
        }
        public void SetWasDocumentPatternElementOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentPatternElementOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentPatternElementOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentPatternElementOpenBefore, false, false);
        }
        /// <summary>
        /// On an absent key the reset writes false. On a present key no write occurs. In both cases
        /// the call ends with Register for this key.
        /// </summary>
        public void RegisterNotifyWasDocumentPatternElementOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentPatternElementOpenBefore, false))
            {
                ResetToDefaultWasDocumentPatternElementOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentPatternElementOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentPatternElementOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentPatternElementOpenBefore, callback);
        }
        #endregion
        #region WasDocumentJacquardOpenBefore
        /// <summary>
        /// Returns the jacquard flag, with false as both the literal after the key and the third
        /// argument.
        /// </summary>
        public bool GetWasDocumentJacquardOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentJacquardOpenBefore, false, false);
        }
        public void SetWasDocumentJacquardOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentJacquardOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentJacquardOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentJacquardOpenBefore, false, false);
        }
        /// <summary>
        /// Registering twice for the jacquard key writes at most once: the first call may seed
        /// false, and the second finds the key present.
        /// </summary>
        public void RegisterNotifyWasDocumentJacquardOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentJacquardOpenBefore, false))
            {
                ResetToDefaultWasDocumentJacquardOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentJacquardOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentJacquardOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentJacquardOpenBefore, callback);
        }
        #endregion
        #region WasDocumentColorArrangementOpenBefore
        /// <summary>
        /// The color-arrangement flag is stored as bool, with false as its baseline, just like the
        /// other OpenBefore keys.
        /// </summary>
        public bool GetWasDocumentColorArrangementOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentColorArrangementOpenBefore, false, false);
        }
        public void SetWasDocumentColorArrangementOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentColorArrangementOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentColorArrangementOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentColorArrangementOpenBefore, false, false);
        }
        /// <summary>
        /// The presence check precedes Register, so an absent color-arrangement key holds false
        /// before any callback for it is added.
        /// </summary>
        public void RegisterNotifyWasDocumentColorArrangementOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentColorArrangementOpenBefore, false))
            {
                ResetToDefaultWasDocumentColorArrangementOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentColorArrangementOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentColorArrangementOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentColorArrangementOpenBefore, callback);
        }
        #endregion
        #region WasDocumentModuleArrangementOpenBefore
        /// <summary>
        /// This bool flag is distinct from the DefaultRasterViewModuleArrangementOption string key
        /// in the first region. The two are read and written through different methods.
        /// </summary>
        public bool GetWasDocumentModuleArrangementOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentModuleArrangementOpenBefore, false, false);
        }
        public void SetWasDocumentModuleArrangementOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentModuleArrangementOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentModuleArrangementOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentModuleArrangementOpenBefore, false, false);
        }
        /// <summary>
        /// Seeding writes false for the module-arrangement flag only. The string module-arrangement
        /// option is not touched here.
        /// </summary>
        public void RegisterNotifyWasDocumentModuleArrangementOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentModuleArrangementOpenBefore, false))
            {
                ResetToDefaultWasDocumentModuleArrangementOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentModuleArrangementOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentModuleArrangementOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentModuleArrangementOpenBefore, callback);
        }
        #endregion
        #region WasDocumentYarnCarrierViewOpenBefore
        /// <summary>
        /// The yarn-carrier view flag is separate from the string key
        /// DefaultRasterViewYarnCarrierOption, so each keeps its own stored value and
        /// registrations.
        /// </summary>
        public bool GetWasDocumentYarnCarrierViewOpenBefore()
        {
            return this.GetValue(InterProcessDataKey.WasDocumentYarnCarrierViewOpenBefore, false, false);
        }
        public void SetWasDocumentYarnCarrierViewOpenBefore(bool value)
        {
            this.SetValue(InterProcessDataKey.WasDocumentYarnCarrierViewOpenBefore, value, false);
        }
        public void ResetToDefaultWasDocumentYarnCarrierViewOpenBefore()
        {
            this.SetValue(InterProcessDataKey.WasDocumentYarnCarrierViewOpenBefore, false, false);
        }
        /// <summary>
        /// With no stored yarn-carrier flag, false is written before registering. An existing flag
        /// is left as is.
        /// </summary>
        public void RegisterNotifyWasDocumentYarnCarrierViewOpenBefore(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.WasDocumentYarnCarrierViewOpenBefore, false))
            {
                ResetToDefaultWasDocumentYarnCarrierViewOpenBefore();
            }
            this.Register(InterProcessDataKey.WasDocumentYarnCarrierViewOpenBefore, callback);
        }
        public void UnregisterNotifyWasDocumentYarnCarrierViewOpenBefore(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WasDocumentYarnCarrierViewOpenBefore, callback);
        }
        #endregion
        #region DisplayOptionDocumentWindowRasterViewDesignState
        /// <summary>
        /// Unlike the string options above, GetValue here receives "Main" as its third argument,
        /// which is also what this region's reset writes, so this key's baseline is "Main" rather
        /// than an empty string.
        /// </summary>
        public string GetDisplayOptionDocumentWindowRasterViewDesignState()
        {
            return this.GetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignState, false, "Main");
        }
        public void SetDisplayOptionDocumentWindowRasterViewDesignState(string value)
        {
            this.SetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignState, value, false);
        }
        /// <summary>
        /// The reset writes "Main", matching the getter's third argument, so after a reset or a
        /// first registration on an absent key the stored value is "Main".
        /// </summary>
        public void ResetToDefaultDisplayOptionDocumentWindowRasterViewDesignState()
        {
            this.SetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignState, "Main", false);
        }
        /// <summary>
        /// Trace: on a fresh store, ExistsValue returns false, "Main" is written, and then the
        /// callback is registered. An existing value, including an empty string, is left untouched.
        /// </summary>
        public void RegisterNotifyDisplayOptionDocumentWindowRasterViewDesignState(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignState, false))
            {
                ResetToDefaultDisplayOptionDocumentWindowRasterViewDesignState();
            }
            this.Register(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignState, callback);
        }
        public void UnregisterNotifyDisplayOptionDocumentWindowRasterViewDesignState(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignState, callback);
        }
        #endregion
        #region DisplayOptionDocumentWindowRasterViewDesignKwState
        /// <summary>
        /// Reads the Kw display option with "Main" as GetValue's third argument, the same value the
        /// design-state display getter uses.
        /// </summary>
        public string GetDisplayOptionDocumentWindowRasterViewDesignKwState()
        {
            return this.GetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignKwState, false, "Main");
        }
        /// <summary>
        /// In this file, only this setter and the getter above call the store with the Kw display
        /// key. Nothing here seeds it, so "Main" appears only as the getter's third argument.
        /// </summary>
        public void SetDisplayOptionDocumentWindowRasterViewDesignKwState(string value)
        {
            this.SetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignKwState, value, false);
        }

        #endregion
    }
}
