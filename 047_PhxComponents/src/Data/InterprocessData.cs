/*
 * Provides one typed accessor group per setting, each addressed by an InterProcessDataKey value,
 * on top of the class's generic helpers GetValue, SetValue, ExistsValue, Register and Unregister.
 * A group usually has five methods: read, write, reset, register for change notification and
 * unregister. The read method and the reset method carry the same default, so a maintainer
 * changing a default must change both. Registration checks whether the key exists, writes the
 * default if it does not, and only then attaches the callback. Every helper call here passes false
 * as its flag argument, and the groups share no state apart from the store behind those helpers.
 */
namespace Phx.Components.Data
{
    using System;
    using System.Xml.Linq;

    public partial class InterprocessData : IInterProcessData
    {
        #region members

        /// <summary>
        /// Readonly, so it can only be assigned in a field initializer or constructor. None of the
        /// accessor methods below read it; they reach stored values only through the generic
        /// helpers.
        /// </summary>
        private readonly RegistryMonitor monitorVersionIndepended;
        /// <summary>
        /// Declared next to monitorVersionIndepended with the same type and the same readonly rule.
        /// The accessors in this part of the class do not use it either.
        /// </summary>
        private readonly RegistryMonitor monitorVersionDepended;


        private int increasedNextKnittingElementNumber;
        private int increasedNextPatternNumber;
        private int increasedNextShapeNumber;
        private int increasedNextColorArrangementNumber;
        private int increasedIncreasedNextModuleArrangementNumber;
        private int increasedIncreasedNextPatternElementNumber;
        #endregion

        #region IInterProcessData Members

        #region ClosePageAfterProjectLoad

        /// <summary>
        /// The explicit type argument fixes the stored type as bool. The third argument, true, is
        /// the same value that ResetToDefaultClosePageAfterProjectLoad writes, so the read default
        /// and the reset value agree.
        /// </summary>
        public bool GetClosePageAfterProjectLoad()
        {
            return GetValue<bool>(InterProcessDataKey.ClosePageAfterProjectLoad, false, true);
        }

        /// <summary>
        /// The type argument is inferred from the bool parameter, so this writes under the same key
        /// and type that GetClosePageAfterProjectLoad reads. The flag is false, as in the getter;
        /// keep the two calls consistent.
        /// </summary>
        public void SetClosePageAfterProjectLoad(bool value)
        {
            SetValue(InterProcessDataKey.ClosePageAfterProjectLoad, value, false);
        }

        /// <summary>
        /// Writes the literal true instead of reading the getter's default. Changing the default in
        /// one place without the other would let a reset and a first read disagree.
        /// </summary>
        public void ResetToDefaultClosePageAfterProjectLoad()
        {
            SetValue(InterProcessDataKey.ClosePageAfterProjectLoad, true, false);
        }

        /// <summary>
        /// Registration is done in two steps. If the key is absent, the default is written first;
        /// then the callback is attached. For example, on a fresh store ExistsValue returns false,
        /// so true is stored before the callback is registered. If a value is already stored, it is
        /// left untouched and only the callback is added.
        /// </summary>
        public void RegisterNotifyClosePageAfterProjectLoad(System.Action<InterProcessDataKey> callback)
        {
            // The existence check uses the same false flag as the read and write calls. A flag
            // that differed between them could test a different place from the one the getter
            // reads.
            if (!ExistsValue(InterProcessDataKey.ClosePageAfterProjectLoad, false))
            {
                ResetToDefaultClosePageAfterProjectLoad();
            }

            // Attaching the callback after the seeding write means that write happens before this
            // callback is registered.
            Register(InterProcessDataKey.ClosePageAfterProjectLoad, callback);
        }

        /// <summary>
        /// Only the callback is detached. The stored value and any other registrations for this key
        /// are not touched here, and there is no existence check, unlike the register method.
        /// </summary>
        public void UnregisterNotifyClosePageAfterProjectLoad(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ClosePageAfterProjectLoad, callback);
        }

        #endregion

        #region CloseTechnicDialogAfterComplete

        /// <summary>
        /// Reads a bool whose default is true. The value is stored under a key separate from
        /// ClosePageAfterProjectLoad, even though the two groups have the same shape.
        /// </summary>
        public bool GetCloseTechnicDialogAfterComplete()
        {
            return GetValue<bool>(InterProcessDataKey.CloseTechnicDialogAfterComplete, false, true);
        }

        /// <summary>
        /// Writes under the same key and with the same false flag as the getter. The bool type is
        /// inferred from the parameter.
        /// </summary>
        public void SetCloseTechnicDialogAfterComplete(bool value)
        {
            SetValue(InterProcessDataKey.CloseTechnicDialogAfterComplete, value, false);
        }

        /// <summary>
        /// Stores true, which matches the third argument of GetCloseTechnicDialogAfterComplete;
        /// change both together.
        /// </summary>
        public void ResetToDefaultCloseTechnicDialogAfterComplete()
        {
            SetValue(InterProcessDataKey.CloseTechnicDialogAfterComplete, true, false);
        }

        /// <summary>
        /// On the first registration against an empty store, true is written and then the callback
        /// is attached. A value already present is kept as it is.
        /// </summary>
        public void RegisterNotifyCloseTechnicDialogAfterComplete(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.CloseTechnicDialogAfterComplete, false))
            {
                ResetToDefaultCloseTechnicDialogAfterComplete();
            }

            Register(InterProcessDataKey.CloseTechnicDialogAfterComplete, callback);
        }

        /// <summary>
        /// Detaches the callback without changing the stored flag.
        /// </summary>
        public void UnregisterNotifyCloseTechnicDialogAfterComplete(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.CloseTechnicDialogAfterComplete, callback);
        }

        #endregion

        #region CommaToolTipConfiguration

        /// <summary>
        /// Reads a string. The value passed as the default is string.Empty, which is also what the
        /// reset method stores.
        /// </summary>
        public string GetCommaToolTipConfiguration()
        {
            return GetValue<string>(InterProcessDataKey.CommaToolTipConfiguration, false, string.Empty);
        }

        /// <summary>
        /// The string type is inferred from the parameter. Nothing in this method checks or trims
        /// the value before it is handed to SetValue.
        /// </summary>
        public void SetCommaToolTipConfiguration(string value)
        {
            SetValue(InterProcessDataKey.CommaToolTipConfiguration, value, false);
        }

        /// <summary>
        /// Writes the same value the getter supplies as its default, so after a reset the group is
        /// in the same state as on a first read.
        /// </summary>
        public void ResetToDefaultCommaToolTipConfiguration()
        {
            SetValue(InterProcessDataKey.CommaToolTipConfiguration, string.Empty, false);
        }

        /// <summary>
        /// Writes string.Empty before attaching the callback when the key is missing. This is the
        /// same seed-then-register order the other groups use.
        /// </summary>
        public void RegisterNotifyCommaToolTipConfiguration(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.CommaToolTipConfiguration, false))
            {
                ResetToDefaultCommaToolTipConfiguration();
            }

            Register(InterProcessDataKey.CommaToolTipConfiguration, callback);
        }

        public void UnregisterNotifyCommaToolTipConfiguration(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.CommaToolTipConfiguration, callback);
        }

        #endregion

        #region CompoundFabricPiecesDialogPosition
        /// <summary>
        /// String setting with string.Empty as its default. Its shape matches the other
        /// position-style string groups: get, set, reset, register and unregister.
        /// </summary>
        public string GetCompoundFabricPiecesDialogPosition()
        {
            return GetValue<string>(InterProcessDataKey.CompoundFabricPiecesDialogPosition, false, string.Empty);
        }

        /// <summary>
        /// Forwards the value unchanged to SetValue, with the type inferred as string.
        /// </summary>
        public void SetCompoundFabricPiecesDialogPosition(string value)
        {
            SetValue(InterProcessDataKey.CompoundFabricPiecesDialogPosition, value, false);
        }

        /// <summary>
        /// Resets to string.Empty, which matches the getter's third argument.
        /// </summary>
        public void ResetToDefaultCompoundFabricPiecesDialogPosition()
        {
            SetValue(InterProcessDataKey.CompoundFabricPiecesDialogPosition, string.Empty, false);
        }

        /// <summary>
        /// Seeds string.Empty only when ExistsValue reports the key as absent. A position stored
        /// earlier survives registration.
        /// </summary>
        public void RegisterNotifyCompoundFabricPiecesDialogPosition(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.CompoundFabricPiecesDialogPosition, false))
            {
                ResetToDefaultCompoundFabricPiecesDialogPosition();
            }

            Register(InterProcessDataKey.CompoundFabricPiecesDialogPosition, callback);
        }

        public void UnregisterNotifyCompoundFabricPiecesDialogPosition(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.CompoundFabricPiecesDialogPosition, callback);
        }
        #endregion

        #region ControlColumnUserLayoutV2

        /// <summary>
        /// Reads an XElement with null as the default argument, so a caller must be ready to
        /// receive null. The reset method writes the same null.
        /// </summary>
        public XElement GetControlColumnUserLayoutV2()
        {
            return GetValue<XElement>(InterProcessDataKey.ControlColumnUserLayoutV2, false, null);
        }

        /// <summary>
        /// The XElement is handed straight to SetValue. This method makes no copy and does no
        /// validation.
        /// </summary>
        public void SetControlColumnUserLayoutV2(XElement value)
        {
            SetValue(InterProcessDataKey.ControlColumnUserLayoutV2, value, false);
        }

        /// <summary>
        /// The explicit XElement type argument is needed here: a bare null literal gives the
        /// compiler nothing to infer the generic parameter from.
        /// </summary>
        public void ResetToDefaultControlColumnUserLayoutV2()
        {
            SetValue<XElement>(InterProcessDataKey.ControlColumnUserLayoutV2, null, false);
        }

        /// <summary>
        /// If the layout key is absent, a null XElement is stored first, then the callback is
        /// registered. A stored layout is left alone.
        /// </summary>
        public void RegisterNotifyControlColumnUserLayoutV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.ControlColumnUserLayoutV2, false))
            {
                ResetToDefaultControlColumnUserLayoutV2();
            }

            Register(InterProcessDataKey.ControlColumnUserLayoutV2, callback);
        }

        public void UnregisterNotifyControlColumnUserLayoutV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ControlColumnUserLayoutV2, callback);
        }

        #endregion

        #region ControlDataSelectorPopupPositionAndSize

        /// <summary>
        /// String setting whose default argument is string.Empty, the same value the reset method
        /// writes.
        /// </summary>
        public string GetControlDataSelectorPopupPositionAndSize()
        {
            return GetValue<string>(InterProcessDataKey.ControlDataSelectorPopupPositionAndSize, false, string.Empty);
        }

        public void SetControlDataSelectorPopupPositionAndSize(string value)
        {
            SetValue(InterProcessDataKey.ControlDataSelectorPopupPositionAndSize, value, false);
        }

        /// <summary>
        /// Keeps the reset value equal to the getter's default; if one changes, the other must
        /// follow.
        /// </summary>
        public void ResetToDefaultControlDataSelectorPopupPositionAndSize()
        {
            SetValue(InterProcessDataKey.ControlDataSelectorPopupPositionAndSize, string.Empty, false);
        }

        /// <summary>
        /// Applies the same existence check, seed and register sequence as every other register
        /// method here.
        /// </summary>
        public void RegisterNotifyControlDataSelectorPopupPositionAndSize(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.ControlDataSelectorPopupPositionAndSize, false))
            {
                ResetToDefaultControlDataSelectorPopupPositionAndSize();
            }

            Register(InterProcessDataKey.ControlDataSelectorPopupPositionAndSize, callback);
        }

        public void UnregisterNotifyControlDataSelectorPopupPositionAndSize(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ControlDataSelectorPopupPositionAndSize, callback);
        }
        #endregion

        #region CreateSintralSequenceAllDialogPosition
        /// <summary>
        /// Reads a string with string.Empty as the default argument. The read, write and existence
        /// calls all use the same key and the same false flag.
        /// </summary>
        public string GetCreateSintralSequenceAllDialogPosition()
        {
            return GetValue<string>(InterProcessDataKey.CreateSintralSequenceAllDialogPosition, false, string.Empty);
        }

        public void SetCreateSintralSequenceAllDialogPosition(string value)
        {
            SetValue(InterProcessDataKey.CreateSintralSequenceAllDialogPosition, value, false);
        }

        /// <summary>
        /// Writes string.Empty, which mirrors GetCreateSintralSequenceAllDialogPosition's default.
        /// </summary>
        public void ResetToDefaultCreateSintralSequenceAllDialogPosition()
        {
            SetValue(InterProcessDataKey.CreateSintralSequenceAllDialogPosition, string.Empty, false);
        }

        /// <summary>
        /// Seeds the default only if the key does not exist, then attaches the callback.
        /// </summary>
        public void RegisterNotifyCreateSintralSequenceAllDialogPosition(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.CreateSintralSequenceAllDialogPosition, false))
            {
                ResetToDefaultCreateSintralSequenceAllDialogPosition();
            }

            Register(InterProcessDataKey.CreateSintralSequenceAllDialogPosition, callback);
        }

        public void UnregisterNotifyCreateSintralSequenceAllDialogPosition(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.CreateSintralSequenceAllDialogPosition, callback);
        }
        #endregion

        #region CurrentThemeId
        /// <summary>
        /// Reads a Guid with Guid.Empty as the default argument. Guid is a value type, so this
        /// getter never returns null.
        /// </summary>
        public Guid GetCurrentThemeId()
        {
            return GetValue<Guid>(InterProcessDataKey.CurrentThemeId, false, Guid.Empty);
        }

        /// <summary>
        /// The type is inferred as Guid from the parameter, so it matches the explicit Guid type
        /// argument in the getter.
        /// </summary>
        public void SetCurrentThemeId(Guid value)
        {
            SetValue(InterProcessDataKey.CurrentThemeId, value, false);
        }

        /// <summary>
        /// Writes Guid.Empty, which matches the getter's third argument.
        /// </summary>
        public void ResetToDefaultCurrentThemeId()
        {
            SetValue(InterProcessDataKey.CurrentThemeId, Guid.Empty, false);
        }

        /// <summary>
        /// Stores Guid.Empty first when the key is absent, then registers the callback. An existing
        /// theme id is kept.
        /// </summary>
        public void RegisterNotifyCurrentThemeId(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.CurrentThemeId, false))
            {
                ResetToDefaultCurrentThemeId();
            }

            Register(InterProcessDataKey.CurrentThemeId, callback);
        }

        public void UnregisterNotifyCurrentThemeId(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.CurrentThemeId, callback);
        }
        #endregion

        #region CurrentToolTipConfigurationType
        /// <summary>
        /// Unlike most string groups here, the default is the non-empty literal "Dot". If the key
        /// is absent, the value passed as the default is "Dot" rather than an empty string.
        /// </summary>
        public string GetCurrentToolTipConfigurationType()
        {
            return GetValue<string>(InterProcessDataKey.CurrentToolTipConfigurationType, false, "Dot");
        }

        /// <summary>
        /// Stores the given string unchanged. The getter's "Dot" default does not restrict which
        /// strings can be written.
        /// </summary>
        public void SetCurrentToolTipConfigurationType(string value)
        {
            SetValue(InterProcessDataKey.CurrentToolTipConfigurationType, value, false);
        }

        /// <summary>
        /// Writes "Dot". The reset literal and the getter literal are duplicated, so both must be
        /// edited together.
        /// </summary>
        public void ResetToDefaultCurrentToolTipConfigurationType()
        {
            SetValue(InterProcessDataKey.CurrentToolTipConfigurationType, "Dot", false);
        }

        /// <summary>
        /// For example, with no stored value, ExistsValue returns false, the reset writes "Dot",
        /// and then the callback is attached. With a value already stored, only the callback is
        /// added.
        /// </summary>
        public void RegisterNotifyCurrentToolTipConfigurationType(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.CurrentToolTipConfigurationType, false))
            {
                ResetToDefaultCurrentToolTipConfigurationType();
            }

            Register(InterProcessDataKey.CurrentToolTipConfigurationType, callback);
        }

        public void UnregisterNotifyCurrentToolTipConfigurationType(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.CurrentToolTipConfigurationType, callback);
        }
        #endregion

        #region CustomerKnittingElementDatabase

        /// <summary>
        /// The default argument is the literal ".sdf", the same literal that
        /// ResetToDefaultCustomerKnittingElementDatabase writes.
        /// </summary>
        public string GetCustomerKnittingElementDatabase()
        {
            return GetValue<string>(InterProcessDataKey.CustomerKnittingElementDatabase, false, ".sdf");
        }

        /// <summary>
        /// The string is stored as given, with no check on its content.
        /// </summary>
        public void SetCustomerKnittingElementDatabase(string value)
        {
            SetValue(InterProcessDataKey.CustomerKnittingElementDatabase, value, false);
        }

        /// <summary>
        /// Writes ".sdf" and so stays in step with the getter's default.
        /// </summary>
        public void ResetToDefaultCustomerKnittingElementDatabase()
        {
            SetValue(InterProcessDataKey.CustomerKnittingElementDatabase, ".sdf", false);
        }

        /// <summary>
        /// Seeds ".sdf" when the key is missing, then attaches the callback.
        /// </summary>
        public void RegisterNotifyCustomerKnittingElementDatabase(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.CustomerKnittingElementDatabase, false))
            {
                ResetToDefaultCustomerKnittingElementDatabase();
            }

            Register(InterProcessDataKey.CustomerKnittingElementDatabase, callback);
        }

        public void UnregisterNotifyCustomerKnittingElementDatabase(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.CustomerKnittingElementDatabase, callback);
        }

        #endregion

        #region CustomerMachineDatabase
        /// <summary>
        /// Unlike the knitting-element group above, this string's default is string.Empty, not
        /// ".sdf".
        /// </summary>
        public string GetCustomerMachineDatabase()
        {
            return GetValue<string>(InterProcessDataKey.CustomerMachineDatabase, false, string.Empty);
        }

        public void SetCustomerMachineDatabase(string value)
        {
            SetValue(InterProcessDataKey.CustomerMachineDatabase, value, false);
        }

        /// <summary>
        /// Stores string.Empty, which matches the getter's default argument.
        /// </summary>
        public void ResetToDefaultCustomerMachineDatabase()
        {
            SetValue(InterProcessDataKey.CustomerMachineDatabase, string.Empty, false);
        }

        /// <summary>
        /// Runs the existence check and the seeding write before the callback is attached.
        /// </summary>
        public void RegisterNotifyCustomerMachineDatabase(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.CustomerMachineDatabase, false))
            {
                ResetToDefaultCustomerMachineDatabase();
            }

            Register(InterProcessDataKey.CustomerMachineDatabase, callback);
        }

        public void UnregisterNotifyCustomerMachineDatabase(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.CustomerMachineDatabase, callback);
        }
        #endregion

        #region DotToolTipConfiguration

        /// <summary>
        /// Reads a string with string.Empty as the default. This key is separate from
        /// CommaToolTipConfiguration, even though the two groups have the same shape.
        /// </summary>
        public string GetDotToolTipConfiguration()
        {
            return GetValue<string>(InterProcessDataKey.DotToolTipConfiguration, false, string.Empty);
        }

        public void SetDotToolTipConfiguration(string value)
        {
            SetValue(InterProcessDataKey.DotToolTipConfiguration, value, false);
        }

        /// <summary>
        /// The reset value equals the getter's default of string.Empty.
        /// </summary>
        public void ResetToDefaultDotToolTipConfiguration()
        {
            SetValue(InterProcessDataKey.DotToolTipConfiguration, string.Empty, false);
        }

        /// <summary>
        /// Seeds the default only when the key is missing, then registers the callback.
        /// </summary>
        public void RegisterNotifyDotToolTipConfiguration(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DotToolTipConfiguration, false))
            {
                ResetToDefaultDotToolTipConfiguration();
            }

            Register(InterProcessDataKey.DotToolTipConfiguration, callback);
        }

        public void UnregisterNotifyDotToolTipConfiguration(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DotToolTipConfiguration, callback);
        }
        #endregion

        #region DrawingAttributesPanelPosition
        /// <summary>
        /// String setting with string.Empty as both the getter's default and the reset value.
        /// </summary>
        public string GetDrawingAttributesPanelPosition()
        {
            return GetValue<string>(InterProcessDataKey.DrawingAttributesPanelPosition, false, string.Empty);
        }

        public void SetDrawingAttributesPanelPosition(string value)
        {
            SetValue(InterProcessDataKey.DrawingAttributesPanelPosition, value, false);
        }

        public void ResetToDefaultDrawingAttributesPanelPosition()
        {
            SetValue(InterProcessDataKey.DrawingAttributesPanelPosition, string.Empty, false);
        }

        /// <summary>
        /// Follows the same sequence: check existence, write the default if needed, then register.
        /// </summary>
        public void RegisterNotifyDrawingAttributesPanelPosition(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingAttributesPanelPosition, false))
            {
                ResetToDefaultDrawingAttributesPanelPosition();
            }

            Register(InterProcessDataKey.DrawingAttributesPanelPosition, callback);
        }

        public void UnregisterNotifyDrawingAttributesPanelPosition(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingAttributesPanelPosition, callback);
        }
        #endregion

        #region DrawingCircleOptionV2

        /// <summary>
        /// This is the first of a run of XElement groups that share one pattern. The default is
        /// null, and reset writes a typed null through SetValue&lt;XElement&gt;.
        /// </summary>
        public XElement GetDrawingCircleOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingCircleOptionV2, false, null);
        }

        public void SetDrawingCircleOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingCircleOptionV2, value, false);
        }

        public void ResetToDefaultDrawingCircleOptionV2()
        {
            // The explicit type argument lets null be passed, because inference cannot work from a
            // null literal.
            SetValue<XElement>(InterProcessDataKey.DrawingCircleOptionV2, null, false);
        }

        /// <summary>
        /// When the key is absent, a null XElement is written before registration.
        /// </summary>
        public void RegisterNotifyDrawingCircleOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingCircleOptionV2, false))
            {
                ResetToDefaultDrawingCircleOptionV2();
            }

            Register(InterProcessDataKey.DrawingCircleOptionV2, callback);
        }

        public void UnregisterNotifyDrawingCircleOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingCircleOptionV2, callback);
        }

        #endregion

        #region DrawingDeleteNeedleOptionV2

        /// <summary>
        /// Reads an XElement with a null default argument; callers must handle null.
        /// </summary>
        public XElement GetDrawingDeleteNeedleOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingDeleteNeedleOptionV2, false, null);
        }

        public void SetDrawingDeleteNeedleOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingDeleteNeedleOptionV2, value, false);
        }

        public void ResetToDefaultDrawingDeleteNeedleOptionV2()
        {
            // Writes a typed null, which matches the getter's default.
            SetValue<XElement>(InterProcessDataKey.DrawingDeleteNeedleOptionV2, null, false);
        }

        /// <summary>
        /// Seeds null for a missing key, then attaches the callback.
        /// </summary>
        public void RegisterNotifyDrawingDeleteNeedleOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingDeleteNeedleOptionV2, false))
            {
                ResetToDefaultDrawingDeleteNeedleOptionV2();
            }

            Register(InterProcessDataKey.DrawingDeleteNeedleOptionV2, callback);
        }

        public void UnregisterNotifyDrawingDeleteNeedleOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingDeleteNeedleOptionV2, callback);
        }

        #endregion

        #region DrawingDeleteRowOptionV2

        /// <summary>
        /// XElement setting with a null default. It uses the same flag and key discipline as the
        /// other groups.
        /// </summary>
        public XElement GetDrawingDeleteRowOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingDeleteRowOptionV2, false, null);
        }

        public void SetDrawingDeleteRowOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingDeleteRowOptionV2, value, false);
        }

        public void ResetToDefaultDrawingDeleteRowOptionV2()
        {
            // The explicit XElement type argument is needed for the null literal.
            SetValue<XElement>(InterProcessDataKey.DrawingDeleteRowOptionV2, null, false);
        }

        /// <summary>
        /// Existence check, then a null seed, then callback registration.
        /// </summary>
        public void RegisterNotifyDrawingDeleteRowOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingDeleteRowOptionV2, false))
            {
                ResetToDefaultDrawingDeleteRowOptionV2();
            }

            Register(InterProcessDataKey.DrawingDeleteRowOptionV2, callback);
        }

        public void UnregisterNotifyDrawingDeleteRowOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingDeleteRowOptionV2, callback);
        }

        #endregion

        #region DrawingFillingManualOptionV2

        /// <summary>
        /// Returns the stored XElement, or uses null as the default argument when reading.
        /// </summary>
        public XElement GetDrawingFillingManualOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingFillingManualOptionV2, false, null);
        }

        public void SetDrawingFillingManualOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingFillingManualOptionV2, value, false);
        }

        public void ResetToDefaultDrawingFillingManualOptionV2()
        {
            // Reset writes a typed null that mirrors the getter.
            SetValue<XElement>(InterProcessDataKey.DrawingFillingManualOptionV2, null, false);
        }

        /// <summary>
        /// For a key that does not exist yet, a null XElement is stored before the callback is
        /// attached.
        /// </summary>
        public void RegisterNotifyDrawingFillingManualOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingFillingManualOptionV2, false))
            {
                ResetToDefaultDrawingFillingManualOptionV2();
            }

            Register(InterProcessDataKey.DrawingFillingManualOptionV2, callback);
        }

        public void UnregisterNotifyDrawingFillingManualOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingFillingManualOptionV2, callback);
        }

        #endregion

        #region DrawingFillingOptionV2

        /// <summary>
        /// XElement setting read with a null default, separate from the manual-filling and
        /// line-filling keys.
        /// </summary>
        public XElement GetDrawingFillingOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingFillingOptionV2, false, null);
        }

        public void SetDrawingFillingOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingFillingOptionV2, value, false);
        }

        public void ResetToDefaultDrawingFillingOptionV2()
        {
            // Writes a typed null, as the other XElement resets do.
            SetValue<XElement>(InterProcessDataKey.DrawingFillingOptionV2, null, false);
        }

        /// <summary>
        /// Seeds null only if the key is missing, then registers.
        /// </summary>
        public void RegisterNotifyDrawingFillingOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingFillingOptionV2, false))
            {
                ResetToDefaultDrawingFillingOptionV2();
            }

            Register(InterProcessDataKey.DrawingFillingOptionV2, callback);
        }

        public void UnregisterNotifyDrawingFillingOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingFillingOptionV2, callback);
        }

        #endregion

        #region DrawingFillingLineOptionV2

        /// <summary>
        /// XElement read with a null default under its own key.
        /// </summary>
        public XElement GetDrawingFillingLineOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingFillingLineOptionV2, false, null);
        }

        public void SetDrawingFillingLineOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingFillingLineOptionV2, value, false);
        }

        public void ResetToDefaultDrawingFillingLineOptionV2()
        {
            // The reset writes a null XElement, which matches the getter's default.
            SetValue<XElement>(InterProcessDataKey.DrawingFillingLineOptionV2, null, false);
        }

        /// <summary>
        /// Uses the same seed-then-register order, so the key exists before the callback is
        /// attached.
        /// </summary>
        public void RegisterNotifyDrawingFillingLineOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingFillingLineOptionV2, false))
            {
                ResetToDefaultDrawingFillingLineOptionV2();
            }

            Register(InterProcessDataKey.DrawingFillingLineOptionV2, callback);
        }

        public void UnregisterNotifyDrawingFillingLineOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingFillingLineOptionV2, callback);
        }

        #endregion

        #region DrawingInsertNeedleOptionV2

        /// <summary>
        /// Reads an XElement; null is the default argument.
        /// </summary>
        public XElement GetDrawingInsertNeedleOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingInsertNeedleOptionV2, false, null);
        }

        public void SetDrawingInsertNeedleOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingInsertNeedleOptionV2, value, false);
        }

        public void ResetToDefaultDrawingInsertNeedleOptionV2()
        {
            // Typed null reset; the explicit type argument is needed for inference.
            SetValue<XElement>(InterProcessDataKey.DrawingInsertNeedleOptionV2, null, false);
        }

        /// <summary>
        /// Writes null first when the key is absent, then attaches the callback.
        /// </summary>
        public void RegisterNotifyDrawingInsertNeedleOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingInsertNeedleOptionV2, false))
            {
                ResetToDefaultDrawingInsertNeedleOptionV2();
            }

            Register(InterProcessDataKey.DrawingInsertNeedleOptionV2, callback);
        }

        public void UnregisterNotifyDrawingInsertNeedleOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingInsertNeedleOptionV2, callback);
        }

        #endregion

        #region DrawingInsertRowOptionV2

        /// <summary>
        /// XElement setting with a null default, using the same pattern as the insert-needle group.
        /// </summary>
        public XElement GetDrawingInsertRowOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingInsertRowOptionV2, false, null);
        }

        public void SetDrawingInsertRowOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingInsertRowOptionV2, value, false);
        }

        public void ResetToDefaultDrawingInsertRowOptionV2()
        {
            // Resets to a typed null XElement.
            SetValue<XElement>(InterProcessDataKey.DrawingInsertRowOptionV2, null, false);
        }

        /// <summary>
        /// Existence check, then default write, then registration.
        /// </summary>
        public void RegisterNotifyDrawingInsertRowOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingInsertRowOptionV2, false))
            {
                ResetToDefaultDrawingInsertRowOptionV2();
            }

            Register(InterProcessDataKey.DrawingInsertRowOptionV2, callback);
        }

        public void UnregisterNotifyDrawingInsertRowOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingInsertRowOptionV2, callback);
        }

        #endregion

        #region DrawingLineOptionV2

        /// <summary>
        /// Reads an XElement with null as the default argument.
        /// </summary>
        public XElement GetDrawingLineOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingLineOptionV2, false, null);
        }

        public void SetDrawingLineOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingLineOptionV2, value, false);
        }

        public void ResetToDefaultDrawingLineOptionV2()
        {
            // Stores a typed null, in line with the getter.
            SetValue<XElement>(InterProcessDataKey.DrawingLineOptionV2, null, false);
        }

        /// <summary>
        /// Seeds null for a missing key before registering the callback.
        /// </summary>
        public void RegisterNotifyDrawingLineOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingLineOptionV2, false))
            {
                ResetToDefaultDrawingLineOptionV2();
            }

            Register(InterProcessDataKey.DrawingLineOptionV2, callback);
        }

        public void UnregisterNotifyDrawingLineOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingLineOptionV2, callback);
        }

        #endregion

        #region DrawingMoveOptionV2

        /// <summary>
        /// XElement setting with a null default.
        /// </summary>
        public XElement GetDrawingMoveOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingMoveOptionV2, false, null);
        }

        public void SetDrawingMoveOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingMoveOptionV2, value, false);
        }

        public void ResetToDefaultDrawingMoveOptionV2()
        {
            // Reset writes null through the explicit XElement type argument.
            SetValue<XElement>(InterProcessDataKey.DrawingMoveOptionV2, null, false);
        }

        /// <summary>
        /// Same sequence as the others: check, seed if absent, register.
        /// </summary>
        public void RegisterNotifyDrawingMoveOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingMoveOptionV2, false))
            {
                ResetToDefaultDrawingMoveOptionV2();
            }

            Register(InterProcessDataKey.DrawingMoveOptionV2, callback);
        }

        public void UnregisterNotifyDrawingMoveOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingMoveOptionV2, callback);
        }

        #endregion

        #region DrawingMultiCopyOptionV2

        /// <summary>
        /// Reads an XElement; null is passed as the default argument.
        /// </summary>
        public XElement GetDrawingMultiCopyOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingMultiCopyOptionV2, false, null);
        }

        public void SetDrawingMultiCopyOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingMultiCopyOptionV2, value, false);
        }

        public void ResetToDefaultDrawingMultiCopyOptionV2()
        {
            // Typed null reset, which matches the getter's default.
            SetValue<XElement>(InterProcessDataKey.DrawingMultiCopyOptionV2, null, false);
        }

        /// <summary>
        /// Seeds null when the key does not exist, then attaches the callback.
        /// </summary>
        public void RegisterNotifyDrawingMultiCopyOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingMultiCopyOptionV2, false))
            {
                ResetToDefaultDrawingMultiCopyOptionV2();
            }

            Register(InterProcessDataKey.DrawingMultiCopyOptionV2, callback);
        }

        public void UnregisterNotifyDrawingMultiCopyOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingMultiCopyOptionV2, callback);
        }

        #endregion

        #region DrawingPencilOptionV2

        /// <summary>
        /// XElement setting with a null default.
        /// </summary>
        public XElement GetDrawingPencilOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingPencilOptionV2, false, null);
        }

        public void SetDrawingPencilOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingPencilOptionV2, value, false);
        }

        public void ResetToDefaultDrawingPencilOptionV2()
        {
            // Writes a typed null XElement.
            SetValue<XElement>(InterProcessDataKey.DrawingPencilOptionV2, null, false);
        }

        /// <summary>
        /// The callback is attached only after the key is guaranteed to hold at least the default.
        /// </summary>
        public void RegisterNotifyDrawingPencilOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingPencilOptionV2, false))
            {
                ResetToDefaultDrawingPencilOptionV2();
            }

            Register(InterProcessDataKey.DrawingPencilOptionV2, callback);
        }

        public void UnregisterNotifyDrawingPencilOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingPencilOptionV2, callback);
        }

        #endregion

        #region DrawingPolygonOptionV2

        /// <summary>
        /// Reads an XElement with null as the default argument.
        /// </summary>
        public XElement GetDrawingPolygonOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingPolygonOptionV2, false, null);
        }

        public void SetDrawingPolygonOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingPolygonOptionV2, value, false);
        }

        public void ResetToDefaultDrawingPolygonOptionV2()
        {
            // Reset writes a null XElement; the type argument is required for the null literal.
            SetValue<XElement>(InterProcessDataKey.DrawingPolygonOptionV2, null, false);
        }

        /// <summary>
        /// Existence check and null seed come before registration.
        /// </summary>
        public void RegisterNotifyDrawingPolygonOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingPolygonOptionV2, false))
            {
                ResetToDefaultDrawingPolygonOptionV2();
            }

            Register(InterProcessDataKey.DrawingPolygonOptionV2, callback);
        }

        public void UnregisterNotifyDrawingPolygonOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingPolygonOptionV2, callback);
        }

        #endregion

        #region DrawingSplineOptionV2

        /// <summary>
        /// XElement setting with a null default, under its own key.
        /// </summary>
        public XElement GetDrawingSplineOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingSplineOptionV2, false, null);
        }

        public void SetDrawingSplineOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingSplineOptionV2, value, false);
        }

        public void ResetToDefaultDrawingSplineOptionV2()
        {
            // Stores a typed null, as the getter's default does.
            SetValue<XElement>(InterProcessDataKey.DrawingSplineOptionV2, null, false);
        }

        /// <summary>
        /// Seeds null if the key is missing, then registers the callback.
        /// </summary>
        public void RegisterNotifyDrawingSplineOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingSplineOptionV2, false))
            {
                ResetToDefaultDrawingSplineOptionV2();
            }

            Register(InterProcessDataKey.DrawingSplineOptionV2, callback);
        }

        public void UnregisterNotifyDrawingSplineOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingSplineOptionV2, callback);
        }

        #endregion

        #region DrawingRotateOptionV2

        /// <summary>
        /// Reads an XElement; null is the default argument.
        /// </summary>
        public XElement GetDrawingRotateOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingRotateOptionV2, false, null);
        }

        public void SetDrawingRotateOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingRotateOptionV2, value, false);
        }

        public void ResetToDefaultDrawingRotateOptionV2()
        {
            // Typed null reset, which mirrors the getter.
            SetValue<XElement>(InterProcessDataKey.DrawingRotateOptionV2, null, false);
        }

        /// <summary>
        /// Writes the default before attaching the callback when the key is absent.
        /// </summary>
        public void RegisterNotifyDrawingRotateOptionV2(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DrawingRotateOptionV2, false))
            {
                ResetToDefaultDrawingRotateOptionV2();
            }

            Register(InterProcessDataKey.DrawingRotateOptionV2, callback);
        }

        public void UnregisterNotifyDrawingRotateOptionV2(System.Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DrawingRotateOptionV2, callback);
        }

        #endregion

        #region DrawingScaleOptionV2

        /// <summary>
        /// Reads an XElement with a null default. This group provides read, write and reset methods
        /// but no register or unregister method.
        /// </summary>
        public XElement GetDrawingScaleOptionV2()
        {
            return GetValue<XElement>(InterProcessDataKey.DrawingScaleOptionV2, false, null);
        }

        /// <summary>
        /// Forwards the XElement unchanged, with the type inferred from the parameter.
        /// </summary>
        public void SetDrawingScaleOptionV2(XElement value)
        {
            SetValue(InterProcessDataKey.DrawingScaleOptionV2, value, false);
        }

        /// <summary>
        /// Writes a typed null, which matches the getter's default argument; the explicit type
        /// argument is needed for the null literal.
        /// </summary>
        public void ResetToDefaultDrawingScaleOptionV2()
        {
            SetValue<XElement>(InterProcessDataKey.DrawingScaleOptionV2, null, false);
        }

        #endregion

        #endregion

    }


}
