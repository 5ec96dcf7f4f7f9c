/*
 * Holds one yarn carrier's control settings as plain fields behind get/set properties. These cover
 * the border position, clamp instruction, color keys, absolute and maximum carrier positions, left
 * and right needle, offset, correction and optimize values, home positions and a set of flags.
 * GetWriteable returns a shallow copy whenever IsUndoAbility or IsDefaultBuffer is set, so edits
 * do not reach the shared instance. The == operator compares nearly all stored values, and Equals
 * goes through it. Save writes only non-default fields as short attributes for format version 3.
 * Load fills fields from a version 2 or 3 node attribute by attribute, reporting bad values to
 * FileReportWriter instead of stopping.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Provides control data for the Yarn Carrier signal combiners (#FTs). Its values determine, when
    /// the Yarn Carrier moves or stop (to the left,right or at a specified 'aki' position), what color its yarn has and
    /// whether or not the yarns of more than one Yarn Carrier shall be combined.
    /// </summary>
    internal class ControlDataYc : IControlDataYc, IDataContract, IControlDataYcRw
    {
        #region non-overridden equality operators

        /// <summary>
        /// Compares value by value: the border, clamp and position fields, the Key property of
        /// three of the color keys, every flag, every needle, offset, correction and optimize
        /// value, and the home positions with their process-unit flags. usedDesignColorKey is not
        /// among the compared fields, so two instances that differ only there count as equal.
        /// Because IsUndoAbility and IsDefaultBuffer are left out, a copy made by GetWriteable
        /// equals its source until one of its values changes. The nullable home positions compare
        /// with lifted ==, so null equals only null.
        /// </summary>
        public static bool operator ==(ControlDataYc a, ControlDataYc b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b)) return true;

            // If one is null, but not both, return false.
            if (a is null || b is null) return false;

            // do not compare isDefaultControlData and isUndoAbility: these items change the instance
            return a.borderPos == b.borderPos
                   && a.borderPosOffsetNeedle == b.borderPosOffsetNeedle
                   && a.clamp == b.clamp
                   && a.clampOffsetRow == b.clampOffsetRow
                   && a.ycColorKey.Key == b.ycColorKey.Key
                   && a.usedYcPlatingColorKey.Key == b.usedYcPlatingColorKey.Key
                   && a.usedYcDefinitionColorKey.Key == b.usedYcDefinitionColorKey.Key

                   && a.isOutside == b.isOutside
                   && a.absoluteYcPosNic32 == b.absoluteYcPosNic32
                   && a.absoluteYcStartPosNic32 == b.absoluteYcStartPosNic32
                   && a.maxAbsoluteYcPosNic32 == b.maxAbsoluteYcPosNic32
                   && a.replacingColorId == b.replacingColorId
                   && a.isReverseRun == b.isReverseRun
                   && a.isSwing == b.isSwing
                   && a.isPlatingAutarc == b.isPlatingAutarc
                   && a.isWeft == b.isWeft
                   && a.isQs == b.isQs
                   && a.isNoAutarcicMovement == b.isNoAutarcicMovement
                   && a.colorPosLeftNeedle == b.colorPosLeftNeedle
                   && a.colorPosRightNeedle == b.colorPosRightNeedle
                   && a.offsetLeftDeziNic == b.offsetLeftDeziNic
                   && a.offsetRightDeziNic == b.offsetRightDeziNic
                   && a.maxOffsetLeftDeziNic == b.maxOffsetLeftDeziNic
                   && a.maxOffsetRightDeziNic == b.maxOffsetRightDeziNic
                   && a.correctionLeftDeziNic == b.correctionLeftDeziNic
                   && a.correctionRightDeziNic == b.correctionRightDeziNic
                   && a.ydOptimizeLeftDeziNic == b.ydOptimizeLeftDeziNic
                   && a.ydOptimizeRightDeziNic == b.ydOptimizeRightDeziNic
                   && a.homePosLeft == b.homePosLeft
                   && a.homePosRight == b.homePosRight
                   && a.isHomePosLeftSetByProcessUnit == b.isHomePosLeftSetByProcessUnit
                   && a.isHomePosRightSetByProcessUnit == b.isHomePosRightSetByProcessUnit
                ;
        }

        /// <summary>
        /// Plain negation of ==, so it has the same field list and the same null rules: two null
        /// references give false, and exactly one null gives true.
        /// </summary>
        public static bool operator !=(ControlDataYc a, ControlDataYc b)
        {
            return !(a == b);
        }

        #endregion
        #region fields
        /// <summary>
        /// Not part of equality and never written or read by Save and Load. When set, GetWriteable
        /// returns a copy instead of this instance even if IsUndoAbility is false.
        /// </summary>
        public bool IsDefaultBuffer;
        /// <summary>
        /// Save compares borderPos with 0 and omits t8 for the enum member whose value is 0.
        /// </summary>
        IControlDataEnums.YCBorderPos borderPos;
        UInt16 borderPosOffsetNeedle;
        ClampInstruction clamp;
        UInt16 clampOffsetRow = 0;
        /// <summary>
        /// Key16 values take part in == and Save only through their Key property, and Save treats a
        /// Key of 0 as nothing to write.
        /// </summary>
        Key16 ycColorKey;
        Key16 usedYcPlatingColorKey;
        /// <summary>
        /// This is the only color key with no part in ==, yet Save still writes it as t6 when its
        /// Key is not 0.
        /// </summary>
        Key16 usedDesignColorKey = new Key16();
        Key16 usedYcDefinitionColorKey = new Key16();
        bool isOutside;
        /// <summary>
        /// Save writes each of the three Nic32 positions only when it is not 0 (p5, u1, p6), so 0
        /// doubles as the empty value for them.
        /// </summary>
        Int16 absoluteYcPosNic32;
        Int16 absoluteYcStartPosNic32 = 0;
        Int16 maxAbsoluteYcPosNic32;
        /// <summary>
        /// 65535, the UInt16 maximum, marks the needle position as empty. IsColorPosLeftNeedleEmpty
        /// tests for it and Save skips p9 while it holds, so 65535 can never serve as a real needle
        /// number. The right side follows the same rule with k0.
        /// </summary>
        UInt16 colorPosLeftNeedle = 65535;
        UInt16 colorPosRightNeedle = 65535;
        /// <summary>
        /// For the correction, offset, max offset and optimize values 0 means empty: their
        /// Is...Empty properties test for 0 and Save omits them at 0, so a real value of 0 cannot
        /// be told apart from an unset one.
        /// </summary>
        Int16 correctionLeftDeziNic;
        Int16 correctionRightDeziNic;
        Int16 offsetLeftDeziNic;
        Int16 offsetRightDeziNic;
        Int16 maxOffsetLeftDeziNic;
        Int16 maxOffsetRightDeziNic;
        byte replacingColorId;
        bool isReverseRun;
        bool isSwing;
        Int16 ydOptimizeLeftDeziNic;
        Int16 ydOptimizeRightDeziNic;

        /// <summary>
        /// Nullable so that "no home position" is separate from position 0. The Empty properties
        /// test HasValue, Save writes k7 and k8 only with a value, and Load sets them only after a
        /// successful read.
        /// </summary>
        byte? homePosLeft;
        byte? homePosRight;
        /// <summary>
        /// These start as true, and Save writes t4 and t5 only when they are false. That is the
        /// reverse of the other flags, which are written only when true.
        /// </summary>
        bool isHomePosLeftSetByProcessUnit = true;
        bool isHomePosRightSetByProcessUnit = true;

        bool isPlatingAutarc;

        bool isWeft;

        bool isQs;

        bool isNoAutarcicMovement;
        #endregion

        #region constructors
        /// <summary>
        /// IsUndoAbility starts as true, so by default every GetWriteable call returns a copy. All
        /// other fields keep their declared defaults, such as 65535 for both color needle positions
        /// and true for both process-unit flags.
        /// </summary>
        public ControlDataYc()
        {
            this.IsUndoAbility = true;
        }
        #endregion

        #region methods
        /// <summary>
        /// Decides whether a caller may edit this instance directly. With IsUndoAbility true (the
        /// constructor default) or IsDefaultBuffer true, it returns a new shallow copy from Clone,
        /// so changes leave this instance as it was; only with both false does it return this. The
        /// copy carries the same IsUndoAbility and IsDefaultBuffer values, so calling GetWriteable
        /// on it again makes yet another copy.
        /// </summary>
        public IControlDataYcRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (IControlDataYcRw)Clone();
            }
            else if (IsDefaultBuffer)
            {
                return (IControlDataYcRw)Clone();
            }
            else
            {
                // With both flags false the caller edits this very instance, so every holder of
                // this reference sees the change at once.
                return this;
            }
        }
        /// <summary>
        /// Not compared by ==, not saved and not loaded; within this class only GetWriteable reads
        /// it.
        /// </summary>
        public bool IsUndoAbility { get; set; }
        #endregion

        #region IControlDataYc Members
        #region properties
        public IControlDataEnums.YCBorderPos BorderPos
        {
            get { return borderPos; }
            set { borderPos = value; }
        }
        public UInt16 BorderPosOffsetNeedle
        {
            get { return borderPosOffsetNeedle; }
            set { borderPosOffsetNeedle = value; }
        }
        public ClampInstruction Clamp
        {
            get { return clamp; }
            set { clamp = value; }
        }
        public UInt16 ClampOffsetRow
        {
            get { return clampOffsetRow; }
            set { clampOffsetRow = value; }
        }
        public Key16 YcColorKey
        {
            get { return ycColorKey; }
            set { ycColorKey = value; }
        }
        public Key16 UsedYcPlatingColorKey
        {
            get { return usedYcPlatingColorKey; }
            set { usedYcPlatingColorKey = value; }
        }
        public Key16 UsedYcDefinitionColorKey
        {
            get { return usedYcDefinitionColorKey; }
            set { usedYcDefinitionColorKey = value; }
        }
        public Key16 UsedDesignColorKey
        {
            get { return usedDesignColorKey; }
            set { usedDesignColorKey = value; }
        }
        public bool IsOutside
        {
            get { return isOutside; }
            set { isOutside = value; }
        }
        public Int16 AbsoluteYcPosNic32
        {
            get { return absoluteYcPosNic32; }
            set { absoluteYcPosNic32 = value; }
        }
        public Int16 AbsoluteYcStartPosNic32
        {
            get { return absoluteYcStartPosNic32; }
            set { absoluteYcStartPosNic32 = value; }
        }
        public Int16 MaxAbsoluteYcPosNic32
        {
            get { return maxAbsoluteYcPosNic32; }
            set { maxAbsoluteYcPosNic32 = value; }
        }
        public UInt16 ColorPosLeftNeedle
        {
            get { return colorPosLeftNeedle; }
            set { colorPosLeftNeedle = value; }
        }
        /// <summary>
        /// True while the needle holds 65535, the value the field starts with; setting
        /// ColorPosLeftNeedle to any other number makes it false.
        /// </summary>
        public bool IsColorPosLeftNeedleEmpty
        {
            get { return (colorPosLeftNeedle == 65535); }
        }
        public Int16 CorrectionLeftDeziNic
        {
            get { return correctionLeftDeziNic; }
            set { correctionLeftDeziNic = value; }
        }
        /// <summary>
        /// 0 counts as empty here, so a correction of exactly 0 and an unset correction look the
        /// same both to callers and to Save.
        /// </summary>
        public bool IsCorrectionLeftDeziNicEmpty
        {
            get { return (correctionLeftDeziNic == 0); }
        }
        public byte? HomePosLeft
        {
            get
            {
                return homePosLeft;
            }
            set
            {
                homePosLeft = value;
            }
        }
        /// <summary>
        /// Reflects HasValue only. A home position of 0 is therefore not empty, unlike the Int16
        /// values, whose Empty checks test for 0.
        /// </summary>
        public bool IsHomePosLeftEmpty
        {
            get
            {
                return
                    !homePosLeft.HasValue;
            }
        }
        public bool IsHomePosLeftSetByProcessUnit
        {
            get
            {
                return isHomePosLeftSetByProcessUnit;
            }
            set
            {
                isHomePosLeftSetByProcessUnit = value;
            }
        }
        /// <summary>
        /// Exposes offsetLeftDeziNic under the name OffsetPosLeftDeziNic; Load fills the same field
        /// from the OffsetPosLeftDeziNic attribute kind and Save writes it as k3.
        /// </summary>
        public Int16 OffsetPosLeftDeziNic
        {
            get
            {
                return offsetLeftDeziNic;
            }
            set
            {
                offsetLeftDeziNic = value;
            }
        }
        public Int16 MaxOffsetPosLeftDeziNic
        {
            get
            {
                return maxOffsetLeftDeziNic;
            }
            set
            {
                maxOffsetLeftDeziNic = value;
            }
        }
        public bool IsOffsetPosLeftDeziNicEmpty
        {
            get
            {
                return
                    (offsetLeftDeziNic == 0);
            }
        }
        public byte ReplacingColorId
        {
            get { return replacingColorId; }
            set { replacingColorId = value; }
        }
        public bool IsReverseRun
        {
            get { return isReverseRun; }
            set { isReverseRun = value; }
        }
        public UInt16 ColorPosRightNeedle
        {
            get { return colorPosRightNeedle; }
            set { colorPosRightNeedle = value; }
        }
        /// <summary>
        /// Same rule as the left side: true only while the field still holds 65535.
        /// </summary>
        public bool IsColorPosRightNeedleEmpty
        {
            get { return (colorPosRightNeedle == 65535); }
        }
        public Int16 CorrectionRightDeziNic
        {
            get { return correctionRightDeziNic; }
            set { correctionRightDeziNic = value; }
        }
        public bool IsCorrectionRightDeziNicEmpty
        {
            get { return (correctionRightDeziNic == 0); }
        }
        public byte? HomePosRight
        {
            get
            {
                return homePosRight;
            }
            set
            {
                homePosRight = value;
            }
        }
        /// <summary>
        /// Same HasValue rule as IsHomePosLeftEmpty, applied to the right home position.
        /// </summary>
        public bool IsHomePosRightEmpty
        {
            get
            {
                return
                    !homePosRight.HasValue;
            }
        }
        public bool IsHomePosRightSetByProcessUnit
        {
            get
            {
                return isHomePosRightSetByProcessUnit;
            }
            set
            {
                isHomePosRightSetByProcessUnit = value;
            }
        }
        public Int16 OffsetPosRightDeziNic
        {
            get
            {
                return offsetRightDeziNic;
            }
            set
            {
                offsetRightDeziNic = value;
            }
        }
        public Int16 MaxOffsetPosRightDeziNic
        {
            get
            {
                return maxOffsetRightDeziNic;
            }
            set
            {
                maxOffsetRightDeziNic = value;
            }
        }
        public bool IsOffsetPosRightDeziNicEmpty
        {
            get
            {
                return
                    (offsetRightDeziNic == 0);
            }
        }
        /// <summary>
        /// Each of these flags is compared by == and saved only when true (t1, t0, k9, u2, u3), so
        /// false is what an absent attribute stands for.
        /// </summary>
        public bool IsSwing
        {
            get { return isSwing; }
            set { isSwing = value; }
        }

        public bool IsPlatingAutarc
        {
            get { return isPlatingAutarc; }
            set { isPlatingAutarc = value; }
        }

        public bool IsWeft
        {
            get { return isWeft; }
            set { isWeft = value; }
        }

        public bool IsQs
        {
            get { return isQs; }
            set { isQs = value; }
        }

        public bool IsNoAutarcicMovement
        {
            get { return isNoAutarcicMovement; }
            set { isNoAutarcicMovement = value; }
        }
        #endregion
        #endregion

        #region ICloneable Members
        /// <summary>
        /// MemberwiseClone copies every field value into a new instance, including IsUndoAbility
        /// and IsDefaultBuffer, while fields of reference type would share their objects with the
        /// source. GetWriteable casts the result to IControlDataYcRw, which this class implements.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
        #region IControlDataYc2 メンバ
        /// <summary>
        /// <para>Beschreibung: Position der Nadel, an dem links beginnend das Portal geschlossen wird  (C7419) und Yc-Optimierung</para>
        /// <para>Einheit: dezi-nic</para>
        /// </summary>
        public Int16 YdOptimizeLeftDeziNic
        {
            get { return ydOptimizeLeftDeziNic; }
            set { ydOptimizeLeftDeziNic = value; }
        }
        /// <summary>
        /// <para>Beschreibung: Position der Nadel, an der links beginnend das Portal geschlossen wird (C7419) und Yc-Optimierung (C7419)</para>
        /// <para>Einheit: dezi-nic</para></summary>
        public bool IsYdOptimizeLeftDeziNicEmpty
        {
            get
            {
                // Reads through the property rather than the field. 0 counts as empty, matching
                // Save, which omits t2 at 0.
                return (YdOptimizeLeftDeziNic == 0);
            }
        }
        /// <summary>
        /// <para>Beschreibung: Position der Nadel, an dem rechts beginnend das Portal geschlossen wird (C7419) und Yc-Optimierung (C7419)</para>
        /// <para>Einheit: dezi-nic</para></summary>
        public Int16 YdOptimizeRightDeziNic
        {
            get { return ydOptimizeRightDeziNic; }
            set { ydOptimizeRightDeziNic = value; }
        }

        public bool IsMovementToClampPos()
        {
            return
            (
                false /* clamp == ClampInstruction.ClampLeft: other version, no such member here */ || false /* clamp == ClampInstruction.ClampRight: other version, no such member here */
            );
        }
        /// <summary>
        /// <para>Beschreibung: Position der Nadel, an der rechts beginnend das Portal geschlossen wird (C7419) und Yc-Optimierung</para>
        /// <para>Einheit: dezi-nic</para></summary>
        public bool IsYdOptimizeRightDeziNicEmpty
        {
            get
            {
                return (YdOptimizeRightDeziNic == 0);
            }
        }
        #endregion
        #region IDataContract メンバ
        /// <summary>
        /// Writes this instance as attributes onto targetNode, in the format version the schema
        /// gives for dataset159. For -1 it writes nothing and returns null; for 3 it writes v plus
        /// one attribute per field that differs from its default; any other number throws
        /// VersionNotFoundException. The result is targetNode when anything beyond v was written,
        /// otherwise null. Example: if every field holds the value Save skips, only v=3 is written
        /// and null comes back; setting ClampOffsetRow to 3 adds p1=3 and the node is returned.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The version comes from the schema, not from this object, so one schema gives the
            // same format to every instance it saves.
            int version = schema[StorageDataIdentifier.dataset159];
            switch (version)
            {
                case -1: // unknown version
                    // Returning here leaves targetNode untouched; not even v is set.
                    return null;
                case 3:
                    // v goes first and is always written for version 3, which is why the final
                    // check looks only at attributes other than v.
                    targetNode.SetAttributeValue("v", version);
                    // From here, each attribute is written only when its field differs from its
                    // default: 0 for numbers and keys, false for most flags, 65535 for the two
                    // color needle positions, null for the home positions and true for the two
                    // process-unit flags. Load leaves a field as it is when its attribute is
                    // absent.
                    if (this.clampOffsetRow != 0)
                    {
                        targetNode.SetAttributeValue("p1", this.clampOffsetRow);
                    }
                    if (this.ycColorKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("p2", this.ycColorKey.Key);
                    }
                    if (this.usedYcPlatingColorKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("p3", this.usedYcPlatingColorKey.Key);
                    }
                    if (this.isOutside)
                    {
                        targetNode.SetAttributeValue("p4", this.isOutside);
                    }
                    if (this.absoluteYcPosNic32 != 0)
                    {
                        targetNode.SetAttributeValue("p5", this.absoluteYcPosNic32);
                    }
                    if (this.maxAbsoluteYcPosNic32 != 0)
                    {
                        targetNode.SetAttributeValue("p6", this.maxAbsoluteYcPosNic32);
                    }
                    if (this.replacingColorId != 0)
                    {
                        targetNode.SetAttributeValue("p7", this.replacingColorId);
                    }
                    if (this.isReverseRun)
                    {
                        targetNode.SetAttributeValue("p8", this.isReverseRun);
                    }
                    // 65535 is the empty marker for the needle positions, so it is left out just
                    // as 0 is for the other numbers.
                    if (this.colorPosLeftNeedle != 65535)
                    {
                        targetNode.SetAttributeValue("p9", this.colorPosLeftNeedle);
                    }
                    if (this.isPlatingAutarc)
                    {
                        targetNode.SetAttributeValue("t0", this.isPlatingAutarc);
                    }
                    if (this.isSwing)
                    {
                        targetNode.SetAttributeValue("t1", this.isSwing);
                    }
                    if (this.ydOptimizeLeftDeziNic != 0)
                    {
                        targetNode.SetAttributeValue("t2", this.ydOptimizeLeftDeziNic);
                    }
                    if (this.ydOptimizeRightDeziNic != 0)
                    {
                        targetNode.SetAttributeValue("t3", this.ydOptimizeRightDeziNic);
                    }
                    // This test is inverted because the flag defaults to true: only false is worth
                    // writing, and the attribute then holds false.
                    if (!this.isHomePosLeftSetByProcessUnit)
                    {
                        targetNode.SetAttributeValue("t4", this.isHomePosLeftSetByProcessUnit);
                    }
                    if (!this.isHomePosRightSetByProcessUnit)
                    {
                        targetNode.SetAttributeValue("t5", this.isHomePosRightSetByProcessUnit);
                    }
                    if (this.usedDesignColorKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t6", this.usedDesignColorKey.Key);
                    }
                    // borderPos and clamp are enums compared with the literal 0, so whichever
                    // member has value 0 is the one left unwritten.
                    if (this.borderPos != 0)
                    {
                        targetNode.SetAttributeValue("t8", this.borderPos);
                    }
                    if (this.borderPosOffsetNeedle != 0)
                    {
                        targetNode.SetAttributeValue("t9", this.borderPosOffsetNeedle);
                    }
                    if (this.clamp != 0)
                    {
                        targetNode.SetAttributeValue("p0", this.clamp);
                    }
                    if (this.colorPosRightNeedle != 65535)
                    {
                        targetNode.SetAttributeValue("k0", this.colorPosRightNeedle);
                    }
                    if (this.correctionLeftDeziNic != 0)
                    {
                        targetNode.SetAttributeValue("k1", this.correctionLeftDeziNic);
                    }
                    if (this.correctionRightDeziNic != 0)
                    {
                        targetNode.SetAttributeValue("k2", this.correctionRightDeziNic);
                    }
                    if (this.offsetLeftDeziNic != 0)
                    {
                        targetNode.SetAttributeValue("k3", this.offsetLeftDeziNic);
                    }
                    if (this.offsetRightDeziNic != 0)
                    {
                        targetNode.SetAttributeValue("k4", this.offsetRightDeziNic);
                    }
                    if (this.maxOffsetLeftDeziNic != 0)
                    {
                        targetNode.SetAttributeValue("k5", this.maxOffsetLeftDeziNic);
                    }
                    if (this.maxOffsetRightDeziNic != 0)
                    {
                        targetNode.SetAttributeValue("k6", this.maxOffsetRightDeziNic);
                    }
                    // Only a set home position is written; HasValue has already ruled out null
                    // before the nullable is passed on.
                    if (this.homePosLeft.HasValue)
                    {
                        targetNode.SetAttributeValue("k7", this.homePosLeft);
                    }
                    if (this.homePosRight.HasValue)
                    {
                        targetNode.SetAttributeValue("k8", this.homePosRight);
                    }
                    if (this.isWeft)
                    {
                        targetNode.SetAttributeValue("k9", this.isWeft);
                    }
                    if (this.isWeft)
                    {
                        targetNode.SetAttributeValue("k9", this.isWeft);
                    }
                    if (this.usedYcDefinitionColorKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("u0", this.usedYcDefinitionColorKey.Key);
                    }
                    if (this.absoluteYcStartPosNic32 != 0)
                    {
                        targetNode.SetAttributeValue("u1", this.absoluteYcStartPosNic32);
                    }
                    if (this.isQs)
                    {
                        targetNode.SetAttributeValue("u2", this.isQs);
                    }
                    if (this.isNoAutarcicMovement)
                    {
                        targetNode.SetAttributeValue("u3", this.isNoAutarcicMovement);
                    }
                    // Only version 3 reaches the check below; -1 has already returned and other
                    // versions have thrown.
                    break;
                default:
                    // VersionNotFoundException comes from System.Data, which is why that namespace
                    // is imported; it stops the save instead of writing a format this method does
                    // not know.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
            }
            // With nothing but v on the node, the instance carries no information, so null is
            // returned even though v stays set on targetNode.
            if (targetNode.HasElementsOrAttributesExceptV)
                return targetNode;
            else
                return null;
        }
        /// <summary>
        /// Reads the node's version and fills fields from each attribute in turn, for formats 2 and
        /// 3. Fields are not reset first: an absent attribute leaves its field as it was, so
        /// loading into a fresh instance gives the constructor defaults for missing values. Bad
        /// values and unknown attribute kinds are reported to FileReportWriter, and reading carries
        /// on with the next attribute. Only version -1 makes the method return false; any other
        /// version, even one it does not handle, returns true.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                // The whole node is reported with ErrorType.WrongNode, and loading stops with
                // false before any field is touched.
                case -1: // unknown version
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                // Version 2 knows the same attribute kinds as version 3 except Flag3 and
                // noAutarcic. Those fall to default and are reported, so isQs and
                // isNoAutarcicMovement keep their current values. Version 2 also accepts il, which
                // version 3 reports.
                case 2:
                    {
                        // The node holds its own iterator position. AttribIteratorXmlKindFirst
                        // starts it, AttribIteratorXmlKindNext advances it and XmlKind.End ends
                        // the loop, while AttribIteratorValue in the body reads the attribute the
                        // loop is currently on.
                        for (XmlKind aIt = node.AttribIteratorXmlKindFirst(); aIt != XmlKind.End; aIt = node.AttribIteratorXmlKindNext())
                        {
                            switch (aIt)
                            {
                                // v was already read by VersionAttribute, so it is passed over
                                // here rather than reported as an unknown kind.
                                case XmlKind.v:
                                    break;
                                    
                                // il is accepted and ignored in version 2 only; nothing is stored
                                // for it.
                                case XmlKind.il:
                                    break;

                                case XmlKind.Position:
                                    // If the value cannot be read, the && stops before parsing and
                                    // borderPos keeps its old value. If the text does not parse,
                                    // Enum.TryParse sets borderPos to the enum's 0 member. Both
                                    // cases are reported. Enum.TryParse also accepts a numeric
                                    // text such as "5" even when no member has that value, and
                                    // then stores that number.
                                    if(!(node.AttribIteratorValue(out string borderPosText) && Enum.TryParse(borderPosText, out borderPos)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.Clamp:
                                    // When parsing fails, clamp is already reset to its 0 member
                                    // by Enum.TryParse, and the text is reported. (The old text
                                    // "ClampAfterRows" is reported too: other version, its
                                    // ClampWithOffsetRow has no member here.)
                                    if (node.AttribIteratorValue(out string clampText) && Enum.TryParse(clampText, out clamp))
                                    {}
                                    // other version: else if(clampText == "ClampAfterRows")
                                    // other version: {
                                    // other version:     clamp = ClampInstruction.ClampWithOffsetRow; (no such instruction here)
                                    // other version: }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                // The value is read straight into the field through the out
                                // parameter, so after a failed read the field holds whatever
                                // AttribIteratorValue assigned, not its earlier value. The same
                                // holds for every case below that passes a field directly.
                                case XmlKind.platingautarc:
                                    if (!node.AttribIteratorValue(out isPlatingAutarc))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.swing:
                                    if (!node.AttribIteratorValue(out isSwing))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.BorderPosOffsetNeedle:
                                    if (!node.AttribIteratorValue(out borderPosOffsetNeedle))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                // Reading 65535 here puts the needle back into its empty state,
                                // the same result as leaving the attribute out.
                                case XmlKind.ColorPosLeftNeedle:
                                    if (!node.AttribIteratorValue(out colorPosLeftNeedle))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.ColorPosRightNeedle:
                                    if (!node.AttribIteratorValue(out colorPosRightNeedle))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.CorrectionLeftDeziNic:
                                    if (!node.AttribIteratorValue(out correctionLeftDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.CorrectionRightDeziNic:
                                    if (!node.AttribIteratorValue(out correctionRightDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.OffsetPosLeftDeziNic:
                                    if (!node.AttribIteratorValue(out offsetLeftDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.MaxOffsetPosLeftDeziNic:
                                    if (!node.AttribIteratorValue(out maxOffsetLeftDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.OffsetPosRightDeziNic:
                                    if (!node.AttribIteratorValue(out offsetRightDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.MaxOffsetPosRightDeziNic:
                                    if (!node.AttribIteratorValue(out maxOffsetRightDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.YdOptimizeLeftDeziNic:
                                    if (!node.AttribIteratorValue(out ydOptimizeLeftDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.YdOptimizeRightDeziNic:
                                    if (!node.AttribIteratorValue(out ydOptimizeRightDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.ClampOffsetRow:
                                    if (!node.AttribIteratorValue(out clampOffsetRow))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.ycColorKey:
                                    if (!node.AttribIteratorValue(out ycColorKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.usedYcPlatingColorKey:
                                    if (!node.AttribIteratorValue(out usedYcPlatingColorKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.usedDesignColorKey:
                                    if (!node.AttribIteratorValue(out usedDesignColorKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.replacingColorId:
                                    if (!node.AttribIteratorValue(out replacingColorId))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                // Unlike the cases above, the value goes into a local first, and
                                // the field is set only after a successful read. A bad value
                                // therefore leaves homePosLeft as it was, null included, and the
                                // break inside the if skips the assignment.
                                case XmlKind.HomePosLeft:
                                    if (!(node.AttribIteratorValue(out byte tempHomePosLeft)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    // The byte is lifted into byte?, so from here on
                                    // IsHomePosLeftEmpty is false.
                                    homePosLeft = tempHomePosLeft;
                                    break;

                                case XmlKind.HomePosRight:
                                    if (!(node.AttribIteratorValue(out byte tempHomePosRight)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    homePosRight = tempHomePosRight;
                                    break;
                                // A missing attribute keeps this flag at its current value, which
                                // is true on a freshly constructed instance.
                                case XmlKind.HomePosLeftSetByProcessUnit:
                                    if (!node.AttribIteratorValue(out isHomePosLeftSetByProcessUnit))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.HomePosRightSetByProcessUnit:
                                    if (!node.AttribIteratorValue(out isHomePosRightSetByProcessUnit))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                // The Flag1 kind fills isOutside.
                                case XmlKind.Flag1:
                                    if (!node.AttribIteratorValue(out isOutside))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.AbsoluteYcPosNic32:
                                    if (!node.AttribIteratorValue(out absoluteYcPosNic32))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.MaxAbsoluteYcPosNic32:
                                    if (!node.AttribIteratorValue(out maxAbsoluteYcPosNic32))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.isReverseRun:
                                    if (!node.AttribIteratorValue(out isReverseRun))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.isWeft:
                                    if (!node.AttribIteratorValue(out isWeft))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                // The Flag2 kind fills usedYcDefinitionColorKey, a Key16 rather
                                // than a bool.
                                case XmlKind.Flag2:
                                    if (!node.AttribIteratorValue(out usedYcDefinitionColorKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                // The usedAbsoluteYcPosNic32 kind fills absoluteYcStartPosNic32,
                                // not absoluteYcPosNic32, which has its own AbsoluteYcPosNic32
                                // case above.
                                case XmlKind.usedAbsoluteYcPosNic32:
                                    if (!node.AttribIteratorValue(out absoluteYcStartPosNic32))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

								// Every kind without its own case is reported as an invalid value,
								// Flag3 and noAutarcic included in this version, and the loop goes
								// on with the next attribute.
								default:
									FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
									break;
							}
						}
					}
					break;
                // Version 3 reads the same kinds as version 2, minus il, which now reaches default
                // and is reported. It adds Flag3 for isQs and noAutarcic for isNoAutarcicMovement.
                case 3:
                    {
                        for (XmlKind aIt = node.AttribIteratorXmlKindFirst(); aIt != XmlKind.End; aIt = node.AttribIteratorXmlKindNext())
                        {
                            switch (aIt)
                            {
                                case XmlKind.v:
                                    break;
                                // As in version 2, an unreadable value leaves borderPos as it was,
                                // while text that does not parse resets it to the 0 member.
                                case XmlKind.Position:
                                    if (!(node.AttribIteratorValue(out string borderPosText) && Enum.TryParse(borderPosText, out borderPos)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.Clamp:
                                    // Same handling as version 2: bad texts (the old
                                    // "ClampAfterRows" too) reset clamp to its 0 member and are
                                    // reported.
                                    if (node.AttribIteratorValue(out string clampText) && Enum.TryParse(clampText, out clamp))
                                    {}
                                    // other version: else if (clampText == "ClampAfterRows")
                                    // other version: {
                                    // other version:     clamp = ClampInstruction.ClampWithOffsetRow; (no such instruction here)
                                    // other version: }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.platingautarc:
                                    if (!node.AttribIteratorValue(out isPlatingAutarc))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.swing:
                                    if (!node.AttribIteratorValue(out isSwing))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.BorderPosOffsetNeedle:
                                    if (!node.AttribIteratorValue(out borderPosOffsetNeedle))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.ColorPosLeftNeedle:
                                    if (!node.AttribIteratorValue(out colorPosLeftNeedle))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.ColorPosRightNeedle:
                                    if (!node.AttribIteratorValue(out colorPosRightNeedle))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.CorrectionLeftDeziNic:
                                    if (!node.AttribIteratorValue(out correctionLeftDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.CorrectionRightDeziNic:
                                    if (!node.AttribIteratorValue(out correctionRightDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.OffsetPosLeftDeziNic:
                                    if (!node.AttribIteratorValue(out offsetLeftDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.MaxOffsetPosLeftDeziNic:
                                    if (!node.AttribIteratorValue(out maxOffsetLeftDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.OffsetPosRightDeziNic:
                                    if (!node.AttribIteratorValue(out offsetRightDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.MaxOffsetPosRightDeziNic:
                                    if (!node.AttribIteratorValue(out maxOffsetRightDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.YdOptimizeLeftDeziNic:
                                    if (!node.AttribIteratorValue(out ydOptimizeLeftDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.YdOptimizeRightDeziNic:
                                    if (!node.AttribIteratorValue(out ydOptimizeRightDeziNic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.ClampOffsetRow:
                                    if (!node.AttribIteratorValue(out clampOffsetRow))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.ycColorKey:
                                    if (!node.AttribIteratorValue(out ycColorKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.usedYcPlatingColorKey:
                                    if (!node.AttribIteratorValue(out usedYcPlatingColorKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.usedDesignColorKey:
                                    if (!node.AttribIteratorValue(out usedDesignColorKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.replacingColorId:
                                    if (!node.AttribIteratorValue(out replacingColorId))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                // Again read through a local, so a failed read leaves homePosLeft
                                // unset or at its earlier value.
                                case XmlKind.HomePosLeft:
                                    if (!(node.AttribIteratorValue(out byte tempHomePosLeft)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    homePosLeft = tempHomePosLeft;
                                    break;

                                case XmlKind.HomePosRight:
                                    if (!(node.AttribIteratorValue(out byte tempHomePosRight)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    homePosRight = tempHomePosRight;
                                    break;
                                case XmlKind.HomePosLeftSetByProcessUnit:
                                    if (!node.AttribIteratorValue(out isHomePosLeftSetByProcessUnit))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.HomePosRightSetByProcessUnit:
                                    if (!node.AttribIteratorValue(out isHomePosRightSetByProcessUnit))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.Flag1:
                                    if (!node.AttribIteratorValue(out isOutside))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.AbsoluteYcPosNic32:
                                    if (!node.AttribIteratorValue(out absoluteYcPosNic32))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.MaxAbsoluteYcPosNic32:
                                    if (!node.AttribIteratorValue(out maxAbsoluteYcPosNic32))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.isReverseRun:
                                    if (!node.AttribIteratorValue(out isReverseRun))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.isWeft:
                                    if (!node.AttribIteratorValue(out isWeft))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.Flag2:
                                    if (!node.AttribIteratorValue(out usedYcDefinitionColorKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.usedAbsoluteYcPosNic32:
                                    if (!node.AttribIteratorValue(out absoluteYcStartPosNic32))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                // The Flag3 kind carries isQs and is handled only in version 3.
                                case XmlKind.Flag3:
                                    if (!node.AttribIteratorValue(out isQs))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.noAutarcic:
                                    if (!node.AttribIteratorValue(out isNoAutarcicMovement))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                // Unknown kinds, il among them in version 3, are reported without
                                // touching any field.
                                default:
                                    FileReportWriter.AddError(node.Name.LocalName, aIt, FileReport.ErrorType.InvalidValue);
                                    break;
                            }
                        }
                    }
                    break;
                // A version other than -1, 2 or 3 is reported once against VersionAttribute, no
                // attribute is read, and the method still returns true.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                    break;
            }

            // true means only that the node's version was not -1. Reported attribute errors do not
            // change the result; they reach the caller only through FileReportWriter.
            return true;
        }
        /// <summary>Bestimmt, ob das angegebene <see cref="T:System.Object"></see> gleich dem aktuellen <see cref="T:System.Object"></see> ist.</summary>
        /// <param name="obj">Das Objekt, das mit dem aktuellen <see cref="T:System.Object"></see> verglichen werden soll.</param>
        /// <returns>true, wenn das angegebene <see cref="T:System.Object"></see> Gleichheit mit dem aktuellen <see cref="T:System.Object"></see> aufweist, andernfalls false.</returns>
        public override bool Equals(object obj)
        {
            // as yields null both for null and for any object that is not a ControlDataYc.
            ControlDataYc other = obj as ControlDataYc;
            // The cast selects the overloaded == with both sides typed ControlDataYc. With other
            // null, that operator returns true through ReferenceEquals; with other set, the
            // one-null test gives false. A null other therefore makes Equals answer false.
            if (other == (ControlDataYc)null)
            {
                return false;
            }

            // Delegates to the field-by-field operator, so Equals and == agree on every pair of
            // instances.
            return this == other;
        }
        /// <summary>Gibt den Hashcode für dieses Objekt zurück.</summary>
        /// <returns>Ein 32-Bit-Zeichenkettencodewert.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
