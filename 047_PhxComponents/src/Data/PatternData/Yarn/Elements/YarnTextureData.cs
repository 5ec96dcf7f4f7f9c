/*
 * Holds a yarn texture's settings: a stored bitmap, its scale, image-filter values, hue and
 * saturation tables, and a list of color references. Each setter skips values that have not
 * changed. Otherwise it records the old and new value with the transaction manager, stores the new
 * value, marks the object modified and raises Changed, and most image settings also invalidate the
 * thumbnail. Process replays those records for undo and redo. Color references change only through
 * a private add/remove pair that records Added or Removed tasks and raises
 * ColorReferencesCollectionChanged. Save writes one of six versioned layouts that the storage
 * schema chooses, and Load reads any of them back straight into the fields.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary>
    /// Besides its own properties, the class relies on inherited members: Key, Id, SetModified,
    /// InvalidThumbnail, MetaDataInternal, and the base Save, Load and CopyTo. The two owned child
    /// objects, stitch geometry and yarn color collection, are assigned only in the constructor.
    /// CopyTo and Load therefore always write into those instances and never swap them, so a
    /// reference a caller holds to either child stays valid for the life of the texture.
    /// </summary>
    public class YarnTextureData : YarnBaseElementData, IYarnTextureData, IDataContractRef, IPhxCloneable<IYarnTextureData>, IPhxCloneable<YarnTextureData>
    {
        /// <summary>
        /// Subscriber store behind Changed. FireChangedEvent raises it with this object as sender
        /// and the single property that changed, once for each effective change made through a
        /// setter or through Process.
        /// </summary>
        private readonly Phx.Components.Infrastructure.WeakEvent changedEvent = new Phx.Components.Infrastructure.WeakEvent();
        /// <summary>
        /// Add and remove only forward to changedEvent, so subscription behaviour comes entirely
        /// from WeakEvent. Handlers receive a YarnTextureDataProperties value naming the property,
        /// but no old or new value, so they must read the property back. Values written by Load and
        /// InitDefaults go straight into the fields and never raise this event.
        /// </summary>
        public event EventHandler<EventArgs<YarnTextureDataProperties>> Changed
        {
            add
            {
                changedEvent.Add(value);
            }
            remove
            {
                changedEvent.Remove(value);
            }
        }

        /// <summary>
        /// A separate store for collection changes, so Changed handlers see only scalar property
        /// edits. It is raised only from the private add and remove methods, with the change type
        /// and the affected reference.
        /// </summary>
        private readonly Phx.Components.Infrastructure.WeakEvent colorReferencesCollectionChangedEvent = new Phx.Components.Infrastructure.WeakEvent();
        /// <summary>
        /// Handlers get Added or Removed plus the reference. For Added, the reference is already in
        /// the list when the event fires. For Removed, it has already been taken out of the list,
        /// and ResetParent runs only after the handlers return, so a handler still sees the removed
        /// reference with its old parent.
        /// </summary>
        public event EventHandler<EventArgs<YarnTextureDataColorReferencesCollectionChangeType, IYarnTextureColorReferenceData>> ColorReferencesCollectionChanged
        {
            add
            {
                colorReferencesCollectionChangedEvent.Add(value);
            }
            remove
            {
                colorReferencesCollectionChangedEvent.Remove(value);
            }
        }

        /// <summary>
        /// Owned stitch geometry, created in the constructor with this texture as owner and exposed
        /// only through a getter. Callers change its contents rather than replace it. Save writes
        /// it as child n0, and Load reads n0 back into this same instance.
        /// </summary>
        private IStitchGeometryData stitchGeometryData;
        public IStitchGeometryData StitchGeometryData { get { return stitchGeometryData; } }

        /// <summary>
        /// Owned yarn color collection, also created with this texture as owner and saved as child
        /// n1. CopyTo copies it into the target's own instance, so a clone does not share this
        /// object with its source.
        /// </summary>
        private IYarnColorCollectionData yarnColorCollectionData;
        public IYarnColorCollectionData YarnColorCollectionData { get { return yarnColorCollectionData; } }

        /// <summary>
        /// Unit that goes with Weight. It is saved as attribute a0 and read back with
        /// Enum.TryParse. InitDefaults sets it to NEC, together with a weight of 20. A bare
        /// constructed object keeps the enum's zero value.
        /// </summary>
        private YarnQualityUnit weightUnit; 
        /// <summary>
        /// Every scalar setter in this class follows this pattern. An equal value returns at once,
        /// with no record and no event. Otherwise the old and new values go to the transaction
        /// manager before the field is overwritten, because afterwards the old value would be lost.
        /// Then the object is marked modified and Changed is raised. WeightUnit and Weight do not
        /// invalidate the thumbnail.
        /// </summary>
        public YarnQualityUnit WeightUnit
        {
            get { return weightUnit; }
            set
            {
                // Enums compare by underlying value here, so assigning the member the field
                // already holds is a no-op.
                if (weightUnit != value)
                {
                    // The generic type is inferred as YarnQualityUnit, and Process casts the
                    // record back to IDataTaskRef<YarnQualityUnit> when replaying it.
                    AddTransactionTask(weightUnit, value, YarnTextureDataProperties.WeightUnit);
                    weightUnit = value;
                    // SetModified runs before FireChangedEvent, so the object's modified state is
                    // already updated when Changed handlers run.
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.WeightUnit);
                }
            }
        }

        /// <summary>
        /// Stored as double, unlike the float settings, so its undo record is an
        /// IDataTaskRef&lt;double&gt; and Process casts back to exactly that type. Saved as a1 and
        /// parsed with double.TryParse under invariant rules.
        /// </summary>
        private double weight;
        public double Weight
        {
            get { return weight; }
            set
            {
                // This uses plain != on a double. NaN never equals itself, so assigning NaN always
                // counts as a change here. The float setters differ because they compare with
                // Equals.
                if (weight != value)
                {
                    AddTransactionTask(weight, value, YarnTextureDataProperties.Weight);
                    weight = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.Weight);
                }
            }
        }

        /// <summary>
        /// Declared ahead of its property further down. It starts at 30 for every new object and is
        /// saved only from layout version 2 on, as attribute b7. Loading a version 1 node therefore
        /// keeps whatever value the object already held, which is 30 for a fresh instance.
        /// </summary>
        private float yarnBitmapLenghtInCentimeter = 30;
        /// <summary>
        /// Core radius. InitDefaults sets it to 1, while a bare constructed object has 0. It is
        /// saved as a2 after widening to double and read back with float.TryParse.
        /// </summary>
        private float coreRadius;
        public float CoreRadius
        {
            get { return coreRadius; }
            set
            {
                // float.Equals treats NaN as equal to NaN, so storing NaN a second time is not a
                // change and records nothing. A plain != would report a change every time. Every
                // float setter in this class compares this way, while 0f and -0f count as equal
                // under both forms.
                if (!coreRadius.Equals(value))
                {
                    AddTransactionTask(coreRadius, value, YarnTextureDataProperties.CoreRadius);
                    coreRadius = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.CoreRadius);
                    // The thumbnail is invalidated last, after Changed handlers have seen the new
                    // value. Every image-related float and bool setter ends this way. The
                    // dimension, weight, bitmap, maximum brightness and background-color setters
                    // do not.
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Saved as a3 and parsed with uint.TryParse. Text such as -1, or anything above
        /// 4294967295, is rejected on load and reported as an invalid value. Changing it records
        /// and raises Changed but does not invalidate the thumbnail.
        /// </summary>
        private uint originalBitmapWidth;
        public uint OriginalBitmapWidth
        {
            get { return originalBitmapWidth; }
            set
            {
                if (originalBitmapWidth != value)
                {
                    AddTransactionTask(originalBitmapWidth, value, YarnTextureDataProperties.OriginalBitmapWidth);
                    originalBitmapWidth = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.OriginalBitmapWidth);
                }
            }
        }

        /// <summary>
        /// Same handling as the width, under attribute a4. Neither dimension is checked against the
        /// length of CompressedBitmap anywhere in this class, so keeping the three consistent is up
        /// to the caller.
        /// </summary>
        private uint originalBitmapHeight;
        public uint OriginalBitmapHeight
        {
            get { return originalBitmapHeight; }
            set
            {
                if (originalBitmapHeight != value)
                {
                    AddTransactionTask(originalBitmapHeight, value, YarnTextureDataProperties.OriginalBitmapHeight);
                    originalBitmapHeight = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.OriginalBitmapHeight);
                }
            }
        }

        /// <summary>
        /// X scale of the texture. It is 1 after InitDefaults but 0 for an object that only went
        /// through the constructor. It is saved as a5 and is part of every layout from version 1.
        /// </summary>
        private float textureScaleX;
        public float TextureScaleX
        {
            get { return textureScaleX; }
            set
            {
                if (!textureScaleX.Equals(value))
                {
                    AddTransactionTask(textureScaleX, value, YarnTextureDataProperties.TextureScaleX);
                    textureScaleX = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.TextureScaleX);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Y counterpart of textureScaleX, with the same defaults, saved as a6. The two scales are
        /// independent: setting one records and raises Changed only for its own property, so
        /// changing both takes two undo records.
        /// </summary>
        private float textureScaleY;
        public float TextureScaleY
        {
            get { return textureScaleY; }
            set
            {
                if (!textureScaleY.Equals(value))
                {
                    AddTransactionTask(textureScaleY, value, YarnTextureDataProperties.TextureScaleY);
                    textureScaleY = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.TextureScaleY);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Backed by yarnBitmapLenghtInCentimeter, declared above. A change invalidates the
        /// thumbnail like the other texture settings, and Process restores it from a float record.
        /// </summary>
        public float YarnBitmapLenghtInCentimeter
        {
            get { return yarnBitmapLenghtInCentimeter; }
            set
            {
                if (!yarnBitmapLenghtInCentimeter.Equals(value))
                {
                    AddTransactionTask(yarnBitmapLenghtInCentimeter, value, YarnTextureDataProperties.YarnBitmapLenghtInCentimeter);
                    yarnBitmapLenghtInCentimeter = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.YarnBitmapLenghtInCentimeter);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Byte array held as given. Save passes it through CompressionHelper.Compress and Base64
        /// into attribute a7. Load applies Convert.FromBase64String and then
        /// CompressionHelper.Decompress before storing it here.
        /// </summary>
        private byte[] compressedBitmap;
        public byte[] CompressedBitmap
        {
            get { return compressedBitmap; }
            set
            {
                // This compares references, not contents. Editing the array in place and assigning
                // the same instance is no change, so nothing is recorded and no event is raised.
                // Assign a new array to get an undo step. Unlike most image settings, this setter
                // does not invalidate the thumbnail.
                if (compressedBitmap != value)
                {
                    AddTransactionTask(compressedBitmap, value, YarnTextureDataProperties.CompressedBitmap);
                    compressedBitmap = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.CompressedBitmap);
                }
            }
        }

        /// <summary>
        /// Saved as a8. There is a separate MaxBrightnessLimit, and nothing in this class enforces
        /// any order between the two values.
        /// </summary>
        private float brightnessLimit;
        public float BrightnessLimit
        {
            get { return brightnessLimit; }
            set
            {
                if (!brightnessLimit.Equals(value))
                {
                    AddTransactionTask(brightnessLimit, value, YarnTextureDataProperties.BrightnessLimit);
                    brightnessLimit = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.BrightnessLimit);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Saved as a9. Like the neighbouring float settings it is not range-checked, so any float,
        /// including negative values and NaN, is stored, recorded and saved.
        /// </summary>
        private float smoothen;
        public float Smoothen
        {
            get { return smoothen; }
            set
            {
                if (!smoothen.Equals(value))
                {
                    AddTransactionTask(smoothen, value, YarnTextureDataProperties.Smoothen);
                    smoothen = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.Smoothen);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Saved as b0. The attribute keys run a0 to a9, then b0 to b9, c0 to c2 and d0 to d2. Load
        /// maps each key to the same field in every layout version, so giving an existing key to
        /// another field would misread older files.
        /// </summary>
        private float straighten;
        public float Straighten
        {
            get { return straighten; }
            set
            {
                if (!straighten.Equals(value))
                {
                    AddTransactionTask(straighten, value, YarnTextureDataProperties.Straighten);
                    straighten = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.Straighten);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Saved as b1. It has the same handling as the other filter floats: an Equals check, then
        /// a record, a Changed event and thumbnail invalidation.
        /// </summary>
        private float indentation;
        public float Indentation
        {
            get { return indentation; }
            set
            {
                if (!indentation.Equals(value))
                {
                    AddTransactionTask(indentation, value, YarnTextureDataProperties.Indentation);
                    indentation = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.Indentation);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Saved as b2. It is separate from TransparencyThreshold, which is stored as c1 only from
        /// layout version 5 on.
        /// </summary>
        private float transparency;
        public float Transparency
        {
            get { return transparency; }
            set
            {
                if (!transparency.Equals(value))
                {
                    AddTransactionTask(transparency, value, YarnTextureDataProperties.Transparency);
                    transparency = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.Transparency);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// A bool saved as b3. It is read back with bool.TryParse, which accepts True or False in
        /// any letter case.
        /// </summary>
        private bool invert;
        public bool Invert
        {
            get { return invert; }
            set
            {
                if (invert != value)
                {
                    AddTransactionTask(invert, value, YarnTextureDataProperties.Invert);
                    invert = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.Invert);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// True after InitDefaults but false for a bare constructed object. Saved as b4 in every
        /// layout.
        /// </summary>
        private bool supressMoirePattern;
        public bool SupressMoirePattern
        {
            get { return supressMoirePattern; }
            set
            {
                if (supressMoirePattern != value)
                {
                    AddTransactionTask(supressMoirePattern, value, YarnTextureDataProperties.SupressMoirePattern);
                    supressMoirePattern = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.SupressMoirePattern);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Saved as b5. A change invalidates the thumbnail like the other image settings.
        /// </summary>
        private bool colorAnalysis;
        public bool ColorAnalysis
        {
            get { return colorAnalysis; }
            set
            {
                if (colorAnalysis != value)
                {
                    AddTransactionTask(colorAnalysis, value, YarnTextureDataProperties.ColorAnalysis);
                    colorAnalysis = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.ColorAnalysis);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Only layout version 6 stores this value, as attribute c2. Saving with an older version
        /// drops it, and loading an older node leaves the field as it was, which is the enum's zero
        /// value on a new object.
        /// </summary>
        private ColorDefinitionMode colorDefinitionMode;
        public ColorDefinitionMode ColorDefinitionMode
        {
            get { return colorDefinitionMode; }
            set
            {
                if (colorDefinitionMode != value)
                {
                    AddTransactionTask(colorDefinitionMode, value, YarnTextureDataProperties.ColorDefinitionMode);
                    colorDefinitionMode = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.ColorDefinitionMode);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Starts at 100 for every new object, whether or not InitDefaults runs. It is saved as b6
        /// from version 1 on.
        /// </summary>
        private float denoise = 100f;
        public float Denoise
        {
            get { return denoise; }
            set
            {
                if (!denoise.Equals(value))
                {
                    AddTransactionTask(denoise, value, YarnTextureDataProperties.Denoise);
                    denoise = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.Denoise);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Backing list for the color references. It is also the lock object for InitDefaults and
        /// the private add and remove methods. Its order is insertion order, and Save writes the n2
        /// children in that order, so Load re-adds them in the same order they appear in the file.
        /// </summary>
        private List<IYarnTextureColorReferenceData> colorReferences = new List<IYarnTextureColorReferenceData>();
        /// <summary>
        /// Returns the backing list itself, not a copy, so later adds and removes are visible
        /// through any reference a caller obtained earlier.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<IYarnTextureColorReferenceData> ColorReferences
        {
            get { return colorReferences; }
        }

        /// <summary>
        /// Starts at -1 for every new object and is saved as b8 only from layout version 3. A
        /// change records and raises Changed but does not invalidate the thumbnail.
        /// </summary>
        private float maxBrightnessLimit = -1;
        public float MaxBrightnessLimit
        {
            get { return maxBrightnessLimit; }
            set
            {
                if (!maxBrightnessLimit.Equals(value))
                {
                    AddTransactionTask(maxBrightnessLimit, value, YarnTextureDataProperties.MaxBrightnessLimit);
                    maxBrightnessLimit = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.MaxBrightnessLimit);
                }
            }
        }

        /// <summary>
        /// Starts at 10. Saved as b9 from layout version 3 on, so loading an older node keeps 10 on
        /// a fresh object.
        /// </summary>
        private float stitchLength = 10;
        public float StitchLength
        {
            get { return stitchLength; }
            set
            {
                if (!stitchLength.Equals(value))
                {
                    AddTransactionTask(stitchLength, value, YarnTextureDataProperties.StitchLength);
                    stitchLength = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.StitchLength);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Starts at 1. Saved as c0 from layout version 3 on.
        /// </summary>
        private float yarnWidth = 1;
        public float YarnWidth
        {
            get { return yarnWidth; }
            set
            {
                if (!yarnWidth.Equals(value))
                {
                    AddTransactionTask(yarnWidth, value, YarnTextureDataProperties.YarnWidth);
                    yarnWidth = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.YarnWidth);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Starts as an empty array from the constructor. From version 4 on, Save writes one d0
        /// child per entry, in array order, and skips the loop when the field is null.
        /// </summary>
        private float[] hueValues;
        public float[] HueValues
        {
            get { return hueValues; }
            set
            {
                // This compares references, like CompressedBitmap, so a changed table needs a new
                // array to be recorded and announced.
                if (hueValues != value)
                {
                    AddTransactionTask(hueValues, value, YarnTextureDataProperties.HueValues);
                    hueValues = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.HueValues);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Saturation table, written as d1 children. Nothing in this class requires it to have the
        /// same length as hueValues.
        /// </summary>
        private float[] saturationValues;
        public float[] SaturationValues
        {
            get { return saturationValues; }
            set
            {
                if (saturationValues != value)
                {
                    AddTransactionTask(saturationValues, value, YarnTextureDataProperties.SaturationValues);
                    saturationValues = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.SaturationValues);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Starts true. Saved as attribute d2 from layout version 4. It is one of the setters that
        /// does not invalidate the thumbnail.
        /// </summary>
        private bool findBackgroundColor = true;
        public bool FindBackgroundColor
        {
            get { return findBackgroundColor; }
            set
            {
                if (findBackgroundColor != value)
                {
                    AddTransactionTask(findBackgroundColor, value, YarnTextureDataProperties.FindBackgroundColor);
                    findBackgroundColor = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.FindBackgroundColor);
                }
            }
        }

        /// <summary>
        /// Never saved or loaded; it exists only in memory and in undo records. Any different
        /// value, for example going from 3 to 4, records a task, raises Changed and invalidates the
        /// thumbnail, even though no saved texture setting moved.
        /// </summary>
        private int forceUpdate;
        public int ForceUpdate
        {
            get { return forceUpdate; }
            set
            {
                if (forceUpdate != value)
                {
                    AddTransactionTask(forceUpdate, value, YarnTextureDataProperties.ForceUpdate);
                    forceUpdate = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.ForceUpdate);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Saved as c1 from layout version 5 on. Older layouts neither write nor read it.
        /// </summary>
        private float transparencyThreshold;
        public float TransparencyThreshold
        {
            get { return transparencyThreshold; }
            set
            {
                if (!transparencyThreshold.Equals(value))
                {
                    AddTransactionTask(transparencyThreshold, value, YarnTextureDataProperties.TransparencyThreshold);
                    transparencyThreshold = value;
                    SetModified();

                    FireChangedEvent(YarnTextureDataProperties.TransparencyThreshold);
                    InvalidThumbnail();
                }
            }
        }

        #region IPhxCloneable
        /// <summary>
        /// Direct cast. A target from another IYarnTextureData implementation throws
        /// InvalidCastException. A null target passes the cast and fails later inside CopyTo.
        /// </summary>
        void IYarnTextureData.CopyTo(IYarnTextureData target)
        {
            CopyTo((YarnTextureData)target);
        }

        /// <summary>
        /// Copies in three stages: the base data first, then the two owned child objects into the
        /// target's own instances, then every property through the target's public setters. Because
        /// the setters are used, the target records an undo task and raises Changed for each value
        /// that differs, and skips the equal ones. CompressedBitmap, HueValues and SaturationValues
        /// are reference assignments, so source and target share those arrays afterwards.
        /// </summary>
        internal void CopyTo(YarnTextureData target)
        {
            // The base part goes first, before any of this class's values reach the target.
            base.CopyTo(target);

            // The child objects copy into what the target already owns, rather than assigning this
            // object's instances, so ownership is not shared.
            this.stitchGeometryData.CopyTo(target.StitchGeometryData);
            this.yarnColorCollectionData.CopyTo(target.YarnColorCollectionData);

            // From here each assignment goes through a target setter, so a target whose value
            // already matches gets no record and no event for that property.
            target.WeightUnit = weightUnit;
            target.Weight = weight;
            target.CoreRadius = coreRadius;
            target.OriginalBitmapWidth = originalBitmapWidth;
            target.OriginalBitmapHeight = originalBitmapHeight;
            target.TextureScaleX = textureScaleX;
            target.TextureScaleY = textureScaleY;
            target.YarnBitmapLenghtInCentimeter = yarnBitmapLenghtInCentimeter;
            // This assigns the same array instance. Later in-place edits to the bytes would show
            // in both objects, while assigning a new array to either one separates them.
            target.CompressedBitmap = compressedBitmap;
            target.BrightnessLimit = brightnessLimit;
            target.Smoothen = smoothen;
            target.Straighten = straighten;
            target.Indentation = indentation;
            target.Transparency = transparency;
            target.Invert = invert;
            target.SupressMoirePattern = supressMoirePattern;
            target.ColorAnalysis = colorAnalysis;
            target.ColorDefinitionMode = colorDefinitionMode;
            target.Denoise = denoise;

            // Runs between Denoise and MaxBrightnessLimit. It empties the target's list and adds
            // clones, and each step raises collection events on the target.
            CopyColorReferencesCollection(target);

            target.MaxBrightnessLimit = maxBrightnessLimit;
            target.StitchLength = stitchLength;
            target.YarnWidth = yarnWidth;
            // As with the bitmap, the hue and saturation arrays are shared rather than duplicated.
            target.HueValues = hueValues;
            target.SaturationValues = saturationValues;
            target.FindBackgroundColor = findBackgroundColor;
            target.ForceUpdate = forceUpdate;
            target.TransparencyThreshold = transparencyThreshold;
        }
        #endregion

        #region IPhxCloneable
        /// <summary>
        /// Same steps as the public PhxClone, typed for the interface.
        /// </summary>
        IYarnTextureData IPhxCloneable<IYarnTextureData>.PhxClone()
        {
            YarnTextureData result = new YarnTextureData();
            CopyTo(result);

            return result;
        }
        #endregion

        #region IPhxCloneable
        /// <summary>
        /// Starts from a constructor-only instance, not one set up by InitDefaults, so the clone's
        /// color reference list is empty until CopyTo fills it with clones of the source's entries.
        /// Every property of this class then matches the source, with the three arrays shared.
        /// </summary>
        public YarnTextureData PhxClone()
        {
            YarnTextureData result = new YarnTextureData();
            CopyTo(result);

            return result;
        }
        #endregion

        /// <summary>
        /// Leaves the object in a minimal state: the owned children exist, the hue and saturation
        /// tables are empty rather than null, and there are no color references. InitDefaults
        /// supplies the starting values of a new texture: scale 1, NEC units with weight 20, core
        /// radius 1, moire suppression and one color reference.
        /// </summary>
        public YarnTextureData()
        {

            // The children receive this object as owner before anything else is set, so they exist
            // when CopyTo or Load writes into them.
            stitchGeometryData = new StitchGeometryData(this);
            yarnColorCollectionData = new YarnColorCollectionData(this);

            // Empty arrays rather than null. Load therefore takes its appending branch for d0 and
            // d1 children, adding each value to the end of the array that is present.
            hueValues = new float[0];
            saturationValues = new float[0];
        }

        /// <summary>
        /// Identifies this element as a yarn texture to code that handles base-class elements.
        /// </summary>
        public override YarnElementKind ElementKind { get { return YarnElementKind.YarnTexture; } }

        /// <summary>
        /// Raises Changed with this object as sender. It is called only after a field has actually
        /// changed, or from the base through the override below.
        /// </summary>
        private void FireChangedEvent(YarnTextureDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<YarnTextureDataProperties>(property));
        }

        /// <summary>
        /// Takes the concrete reference type but publishes it as the interface in the event
        /// arguments.
        /// </summary>
        private void FireColorReferencesCollectionChangedEvent(YarnTextureDataColorReferencesCollectionChangeType changeType, YarnTextureColorReferenceData item)
        {
            colorReferencesCollectionChangedEvent.FireEvent(this, new EventArgs<YarnTextureDataColorReferencesCollectionChangeType, IYarnTextureColorReferenceData>(changeType, item));
        }

        /// <summary>
        /// Base property codes are converted to YarnTextureDataProperties by numeric value, so a
        /// base property appears in Changed as the texture member with the same number. The two
        /// enums must keep matching values for this to name the right member.
        /// </summary>
        protected override void FireChangedEvent(YarnBaseElementDataProperties property)
        {
            FireChangedEvent((YarnTextureDataProperties)property);
        }

        /// <summary>
        /// Replays one recorded task. For property records, Undo restores OldValue and any other
        /// process type restores NewValue, through the public setters, so the restore itself marks
        /// the object modified and raises Changed. Collection records add or remove the recorded
        /// reference. A task whose Property is neither enum is ignored, while an unhandled member
        /// of either enum throws ArgumentOutOfRangeException.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Each cast to IDataTaskRef<T> must use the type that AddTransactionTask inferred when
            // recording: float for CoreRadius, double for Weight, uint for the bitmap sizes,
            // float[] for the tables. A mismatch throws InvalidCastException.
            if (dataTaskRef.Property is YarnTextureDataProperties)
                switch ((YarnTextureDataProperties)dataTaskRef.Property)
                {
                    // Key and Id are members of YarnTextureDataProperties, but their values live
                    // in inherited members, and their records carry Key16 and Guid values.
                    case YarnTextureDataProperties.Key:
                        this.Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.Id:
                        Id = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.WeightUnit:
                        WeightUnit = processType == ProcessType.Undo ? ((IDataTaskRef<YarnQualityUnit>)dataTaskRef).OldValue : ((IDataTaskRef<YarnQualityUnit>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.Weight:
                        // Example: changing Weight from 20 to 24 inside a transaction leaves a
                        // double record of (20, 24). Undo assigns 20 and Redo assigns 24, and each
                        // assignment passes the setter's equality check before it takes effect.
                        Weight = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.CoreRadius:
                        CoreRadius = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.OriginalBitmapWidth:
                        OriginalBitmapWidth = processType == ProcessType.Undo ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.OriginalBitmapHeight:
                        OriginalBitmapHeight = processType == ProcessType.Undo ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.TextureScaleX:
                        TextureScaleX = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.TextureScaleY:
                        TextureScaleY = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.YarnBitmapLenghtInCentimeter:
                        YarnBitmapLenghtInCentimeter = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.CompressedBitmap:
                        // Restores the recorded array instance, so undo returns the very object
                        // the field held before, not a copy of it.
                        CompressedBitmap = processType == ProcessType.Undo ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.BrightnessLimit:
                        BrightnessLimit = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.Smoothen:
                        Smoothen = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.Straighten:
                        Straighten = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.Indentation:
                        Indentation = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.Transparency:
                        Transparency = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.Invert:
                        Invert = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.SupressMoirePattern:
                        SupressMoirePattern = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.ColorAnalysis:
                        ColorAnalysis = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.ColorDefinitionMode:
                        ColorDefinitionMode = processType == ProcessType.Undo ? ((IDataTaskRef<ColorDefinitionMode>)dataTaskRef).OldValue : ((IDataTaskRef<ColorDefinitionMode>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.Denoise:
                        Denoise = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.MaxBrightnessLimit:
                        MaxBrightnessLimit = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.StitchLength:
                        StitchLength = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.YarnWidth:
                        YarnWidth = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.HueValues:
                        // The tables come back as the recorded array instances. An array edited in
                        // place after recording would be restored in its edited form.
                        HueValues = processType == ProcessType.Undo ? ((IDataTaskRef<float[]>)dataTaskRef).OldValue : ((IDataTaskRef<float[]>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.SaturationValues:
                        SaturationValues = processType == ProcessType.Undo ? ((IDataTaskRef<float[]>)dataTaskRef).OldValue : ((IDataTaskRef<float[]>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.FindBackgroundColor:
                        FindBackgroundColor = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.ForceUpdate:
                        // Uses an int record, matching the int field. The restored value triggers
                        // thumbnail invalidation like any other change.
                        ForceUpdate = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureDataProperties.TransparencyThreshold:
                        TransparencyThreshold = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    // Any member of YarnTextureDataProperties without a case here reaches this
                    // throw.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            else if (dataTaskRef.Property is YarnTextureDataColorReferencesCollectionChangeType)
            {
                // AddTransactionTask creates collection records with null on one side, which makes
                // T equal to YarnTextureColorReferenceData. The type tests in both cases rely on
                // that.
                switch ((YarnTextureDataColorReferencesCollectionChangeType)dataTaskRef.Property)
                {
                    case YarnTextureDataColorReferencesCollectionChangeType.Added:
                        // For an Added entry, undo removes the recorded instance and redo adds the
                        // same instance back. After a redo, the list therefore holds the object
                        // stored in the entry. Entries with a null NewValue, or of
                        // another generic type, are skipped.
                        if (dataTaskRef is IDataTaskRef<YarnTextureColorReferenceData> && ((IDataTaskRef<YarnTextureColorReferenceData>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                RemoveYarnTextureColorReferenceData(((IDataTaskRef<YarnTextureColorReferenceData>)dataTaskRef).NewValue);
                            else
                                AddYarnTextureColorReferenceData(((IDataTaskRef<YarnTextureColorReferenceData>)dataTaskRef).NewValue);
                        }
                        break;
                    case YarnTextureDataColorReferencesCollectionChangeType.Removed:
                        // Removed is the mirror of Added: redo removes the recorded instance, and
                        // undo restores that same instance.
                        if (dataTaskRef is IDataTaskRef<YarnTextureColorReferenceData> && ((IDataTaskRef<YarnTextureColorReferenceData>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Redo)
                                RemoveYarnTextureColorReferenceData(((IDataTaskRef<YarnTextureColorReferenceData>)dataTaskRef).OldValue);
                            else
                                AddYarnTextureColorReferenceData(((IDataTaskRef<YarnTextureColorReferenceData>)dataTaskRef).OldValue);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// T is inferred from the arguments, and that fixes the IDataTaskRef&lt;T&gt; type that
        /// Process later casts to. When TransactionManagerAccess.Instance is null, nothing is
        /// recorded and the change has no undo step.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // The element passed is this object, so Process on this same instance is what replays
            // the record.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Writes fields directly, so unlike the setters it records no undo task, raises no Changed
        /// or collection event and does not mark the object modified. It adds a color reference
        /// every time it runs, so calling it twice leaves two references.
        /// </summary>
        public void InitDefaults()
        {
            ((StitchGeometryData)this.stitchGeometryData).InitDefaults();
            // Locks on the list itself, the same object the private add and remove methods lock
            // on.
            lock (colorReferences)
            {
                // Added straight to the list, bypassing AddYarnTextureColorReferenceData, so this
                // first reference gets no Relocate call, no record and no event. It is constructed
                // with true, the same flag Load uses for its fallback reference.
                colorReferences.Add(new YarnTextureColorReferenceData(this, true));
            }

            // Starting values for a fresh texture: core radius 1, NEC units with weight 20, scale
            // 1 on both axes and moire suppression on. Fields not set here keep their declared
            // initial values, such as denoise 100 and stitch length 10.
            coreRadius = 1;
            weightUnit = YarnQualityUnit.NEC;
            weight = 20;
            textureScaleX = 1f;
            textureScaleY = 1f;
            coreRadius = 1;
            supressMoirePattern = true;
        }

        /// <summary>
        /// Explicit interface route to the private factory. The returned reference has this object
        /// as parent but is not in the list until it is added.
        /// </summary>
        IYarnTextureColorReferenceData IYarnTextureData.CreateNewYarnTextureColorReferenceData()
        {
            return CreateNewYarnTextureColorReferenceData();
        }

        /// <summary>
        /// Anything other than a YarnTextureColorReferenceData, including null, is ignored without
        /// error, because the type test is false for null.
        /// </summary>
        public void AddYarnTextureColorReferenceData(IYarnTextureColorReferenceData newItem)
        {
            if (newItem is YarnTextureColorReferenceData)
            {
                AddYarnTextureColorReferenceData((YarnTextureColorReferenceData)newItem);
            }
        }

        /// <summary>
        /// Same filtering as the add method: null or a foreign implementation is silently ignored.
        /// </summary>
        public void RemoveYarnTextureColorReferenceData(IYarnTextureColorReferenceData itemToRemove)
        {
            if (itemToRemove is YarnTextureColorReferenceData)
            {
                RemoveYarnTextureColorReferenceData((YarnTextureColorReferenceData)itemToRemove);
            }
        }

        /// <summary>
        /// Replaces the target's color references with clones of this object's references, so the
        /// two lists hold separate objects of equal content.
        /// </summary>
        private void CopyColorReferencesCollection(YarnTextureData target)
        {
            // ToList takes a snapshot because each removal edits target.colorReferences, and
            // iterating the live list while removing from it would throw
            // InvalidOperationException.
            foreach (IYarnTextureColorReferenceData data in target.colorReferences.ToList())
            {
                // The cast matches what the list holds: entries reach it only through the concrete
                // typed add method and InitDefaults, both of which use
                // YarnTextureColorReferenceData.
                target.RemoveYarnTextureColorReferenceData((YarnTextureColorReferenceData)data);
            }

            foreach (IYarnTextureColorReferenceData data in ColorReferences)
            {
                // Clones, not the source's own objects, are added, and
                // AddYarnTextureColorReferenceData relocates each clone to the target before
                // appending it.
                target.AddYarnTextureColorReferenceData((YarnTextureColorReferenceData)data.PhxClone());
            }
        }

        /// <summary>
        /// Parses a whole document from the stream into this object and returns Load's result.
        /// </summary>
        public override bool LoadFromFileStream(Stream stream)
        {
            // Rewinds first, so a stream that was already read or written is parsed from its
            // start. The stream must therefore support seeking.
            stream.Seek(0, SeekOrigin.Begin);
            // Sets the global loading flag only if it is not already set, and clears it in finally
            // only in that case. A nested load inside an outer load or clone leaves the outer flag
            // untouched, and an exception from parsing still resets a flag this call set.
            bool isInLoadingOrCloningState = IoStatus.IsLoadingOrCloningActive;
            if (!isInLoadingOrCloningState) IoStatus.IsLoadingOrCloningActive = true;
            bool result;
            try
            {
                // YDocument.Load reads the stream and Load parses the root element. Exceptions
                // from either propagate after the finally block restores the flag.
                result = Load(YDocument.Load(stream).Root);
            }
            finally
            {
                // Mirrors the test above, so only the call that raised the flag lowers it.
                if (!isInLoadingOrCloningState) IoStatus.IsLoadingOrCloningActive = false;
            }

            return result;
        }

        /// <summary>
        /// Asks the injected generator for an image of this texture and stores it as the thumbnail
        /// bytes. A null result keeps the old thumbnail, and any exception inside the try is
        /// swallowed, which also keeps the old thumbnail, so a failed render does not reach the
        /// caller.
        /// </summary>
        protected override void OnUpdateThumbnailRequest(object sender, EventArgs eventArgs)
        {
            // Resolved on each request rather than cached. It sits outside the try, so a failure
            // to resolve the generator does reach the caller.
            var generator = DependencyInjectionFactory.GetInstance<Phx.Components.Native.IYarnThumbnailGenerator2>();

            try
            {
                // The second argument is passed as -1 unchanged. Only a non-null result replaces
                // the thumbnail data.
                var bmpSource = generator.CreateBitmapSource(this, -1);
                if (bmpSource != null)
                    this.MetaDataInternal.Thumbnail.ThumbnailData = bmpSource.ToByteArray();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Writes this texture as a standalone document: a header, then a YarnTexture element
        /// filled by Save, under the root. It returns true whenever no exception is thrown.
        /// </summary>
        public override bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true)
        {
            // A Changed history entry is added only when both createMetaBlock and addHistory are
            // true; if either is false, this step is skipped.
            if (createMetaBlock && addHistory)
                this.MetaDataInternal.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));

            // The document is written from the stream's current position. Unlike
            // LoadFromFileStream, this method does not rewind the stream first.
            var xDocument = new YDocument();
            xDocument.WriteHeader();

            // The layout version written is whatever the schema gives for dataset344, so the same
            // object can produce different layouts under different schemas.
            xDocument.Root.Add(this.Save(schema, new YElement("YarnTexture")));

            // Writing happens only after the whole element tree is built, so a Save exception
            // leaves the stream untouched.
            xDocument.Save(stream);

            return true;
        }

        /// <summary>
        /// Order of steps: take the reference out of the list under the lock, record the removal
        /// with the reference as the old value, notify listeners, then detach its parent, mark the
        /// object modified and invalidate the thumbnail. Undo of this record adds the same instance
        /// back through the add method, which relocates it again.
        /// </summary>
        private void RemoveYarnTextureColorReferenceData(YarnTextureColorReferenceData elementToRemove)
        {
            lock (colorReferences)
            {
                // List.Remove drops only the first occurrence, so an instance that was added twice
                // stays in the list once.
                if (colorReferences.Contains(elementToRemove))
                    colorReferences.Remove(elementToRemove);
            }

            // Passing null as the new value makes T equal to YarnTextureColorReferenceData, and
            // Process reads OldValue from this record.
            AddTransactionTask(elementToRemove, null, YarnTextureDataColorReferencesCollectionChangeType.Removed);
            FireColorReferencesCollectionChangedEvent(YarnTextureDataColorReferencesCollectionChangeType.Removed, elementToRemove);
            // ResetParent comes after the event, so handlers still see the reference attached to
            // this texture.
            elementToRemove.ResetParent();
            this.SetModified();
            this.InvalidThumbnail();
        }

        /// <summary>
        /// Relocates the reference first, records it, appends it under the lock, then notifies
        /// listeners, marks the object modified and invalidates the thumbnail. There is no
        /// duplicate check, so adding an instance already in the list gives it a second entry.
        /// </summary>
        private void AddYarnTextureColorReferenceData(YarnTextureColorReferenceData newElement)
        {
            // Relocate runs before anything else, so the reference is already attached to this
            // texture when it is recorded and listed.
            newElement.Relocate(this);
            // The record is made before the reference enters the list. Process later reads
            // NewValue from it.
            AddTransactionTask(null, newElement, YarnTextureDataColorReferencesCollectionChangeType.Added);
            lock (colorReferences)
            {
                // Only the list mutation is inside the lock; the event and the follow-up calls run
                // outside it.
                colorReferences.Add(newElement);
            }
            FireColorReferencesCollectionChangedEvent(YarnTextureDataColorReferencesCollectionChangeType.Added, newElement);
            this.SetModified();
            this.InvalidThumbnail();
        }

        /// <summary>
        /// Built with false, unlike the references InitDefaults and Load create with true. The new
        /// reference is not added to the list.
        /// </summary>
        private YarnTextureColorReferenceData CreateNewYarnTextureColorReferenceData()
        {
            return new YarnTextureColorReferenceData(this, false);
        }

        /// <summary>
        /// Writes the fields in the layout the schema requests under dataset344. Every known layout
        /// writes children n0 and n1, attributes for the fields it knows, one n2 child per color
        /// reference, the base data as pb and the version as v. A version of -1 returns null, and
        /// an unknown version throws VersionNotFoundException naming the type and the number.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides the layout number. This class never chooses a version itself.
            var version = schema[StorageDataIdentifier.dataset344];
            // -1 returns before anything is added, so targetNode stays empty and the caller
            // receives null.
            if (version == -1)
                return null;
            switch (version)
            {
                // Layout 1: children n0 and n1, attributes a0 to a9, then b0 to b6, then the n2
                // references and pb. Float fields are widened to double before being stored. The
                // widening is exact, and Load parses them back with float.TryParse.
                case 1:
                    targetNode.Add(stitchGeometryData.Save(schema, new YElement("n0")));
                    targetNode.Add(yarnColorCollectionData.Save(schema, new YElement("n1")));
                    // The enum value goes into a0 as given, and Load parses it with Enum.TryParse.
                    targetNode.SetAttributeValue("a0", weightUnit);
                    targetNode.SetAttributeValue("a1", weight);
                    targetNode.SetAttributeValue("a2", (double)coreRadius);
                    targetNode.SetAttributeValue("a3", originalBitmapWidth);
                    targetNode.SetAttributeValue("a4", originalBitmapHeight);
                    targetNode.SetAttributeValue("a5", (double)textureScaleX);
                    targetNode.SetAttributeValue("a6", (double)textureScaleY);
                    // Compression and Base64 put the bytes into an attribute. Load reverses this
                    // with Convert.FromBase64String followed by Decompress.
                    targetNode.SetAttributeValue("a7", Convert.ToBase64String(CompressionHelper.Compress(this.compressedBitmap)));
                    targetNode.SetAttributeValue("a8", (double)brightnessLimit);
                    targetNode.SetAttributeValue("a9", (double)smoothen);
                    targetNode.SetAttributeValue("b0", (double)straighten);
                    targetNode.SetAttributeValue("b1", (double)indentation);
                    targetNode.SetAttributeValue("b2", (double)transparency);
                    targetNode.SetAttributeValue("b3", invert);
                    targetNode.SetAttributeValue("b4", supressMoirePattern);
                    targetNode.SetAttributeValue("b5", colorAnalysis);
                    targetNode.SetAttributeValue("b6", (double)denoise);
                    // Color references are saved in list order, each into a fresh n2 element
                    // filled by the reference's own Save.
                    foreach (var colorRef in colorReferences)
                    {
                        targetNode.Add(colorRef.Save(schema, new YElement("n2")));
                    }
                    // The base data is nested as a pb child rather than merged into this element's
                    // attributes.
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // v is set last. Because every case sets it, the HasAttributes check at the
                    // end succeeds for versions 1 to 6.
                    targetNode.SetAttributeValue("v", version);
                    break;
                // Layout 2 is layout 1 plus b7 for yarnBitmapLenghtInCentimeter.
                case 2:
                    targetNode.Add(stitchGeometryData.Save(schema, new YElement("n0")));
                    targetNode.Add(yarnColorCollectionData.Save(schema, new YElement("n1")));
                    targetNode.SetAttributeValue("a0", weightUnit);
                    targetNode.SetAttributeValue("a1", weight);
                    targetNode.SetAttributeValue("a2", (double)coreRadius);
                    targetNode.SetAttributeValue("a3", originalBitmapWidth);
                    targetNode.SetAttributeValue("a4", originalBitmapHeight);
                    targetNode.SetAttributeValue("a5", (double)textureScaleX);
                    targetNode.SetAttributeValue("a6", (double)textureScaleY);
                    targetNode.SetAttributeValue("a7", Convert.ToBase64String(CompressionHelper.Compress(this.compressedBitmap)));
                    targetNode.SetAttributeValue("a8", (double)brightnessLimit);
                    targetNode.SetAttributeValue("a9", (double)smoothen);
                    targetNode.SetAttributeValue("b0", (double)straighten);
                    targetNode.SetAttributeValue("b1", (double)indentation);
                    targetNode.SetAttributeValue("b2", (double)transparency);
                    targetNode.SetAttributeValue("b3", invert);
                    targetNode.SetAttributeValue("b4", supressMoirePattern);
                    targetNode.SetAttributeValue("b5", colorAnalysis);
                    targetNode.SetAttributeValue("b6", (double)denoise);
                    targetNode.SetAttributeValue("b7", (double)yarnBitmapLenghtInCentimeter);
                    foreach (var colorRef in colorReferences)
                    {
                        targetNode.Add(colorRef.Save(schema, new YElement("n2")));
                    }
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    targetNode.SetAttributeValue("v", version);
                    break;
                // Layout 3 adds b8, b9 and c0, for maxBrightnessLimit, stitchLength and yarnWidth,
                // to layout 2.
                case 3:
                    targetNode.Add(stitchGeometryData.Save(schema, new YElement("n0")));
                    targetNode.Add(yarnColorCollectionData.Save(schema, new YElement("n1")));
                    targetNode.SetAttributeValue("a0", weightUnit);
                    targetNode.SetAttributeValue("a1", weight);
                    targetNode.SetAttributeValue("a2", (double)coreRadius);
                    targetNode.SetAttributeValue("a3", originalBitmapWidth);
                    targetNode.SetAttributeValue("a4", originalBitmapHeight);
                    targetNode.SetAttributeValue("a5", (double)textureScaleX);
                    targetNode.SetAttributeValue("a6", (double)textureScaleY);
                    targetNode.SetAttributeValue("a7", Convert.ToBase64String(CompressionHelper.Compress(this.compressedBitmap)));
                    targetNode.SetAttributeValue("a8", (double)brightnessLimit);
                    targetNode.SetAttributeValue("a9", (double)smoothen);
                    targetNode.SetAttributeValue("b0", (double)straighten);
                    targetNode.SetAttributeValue("b1", (double)indentation);
                    targetNode.SetAttributeValue("b2", (double)transparency);
                    targetNode.SetAttributeValue("b3", invert);
                    targetNode.SetAttributeValue("b4", supressMoirePattern);
                    targetNode.SetAttributeValue("b5", colorAnalysis);
                    targetNode.SetAttributeValue("b6", (double)denoise);
                    targetNode.SetAttributeValue("b7", (double)yarnBitmapLenghtInCentimeter);
                    targetNode.SetAttributeValue("b8", (double)maxBrightnessLimit);
                    targetNode.SetAttributeValue("b9", (double)stitchLength);
                    targetNode.SetAttributeValue("c0", (double)yarnWidth);
                    foreach (var colorRef in colorReferences)
                    {
                        targetNode.Add(colorRef.Save(schema, new YElement("n2")));
                    }
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    targetNode.SetAttributeValue("v", version);
                    break;
                // Layout 4 adds the hue and saturation tables as repeated d0 and d1 child
                // elements, and findBackgroundColor as attribute d2.
                case 4:
                    targetNode.Add(stitchGeometryData.Save(schema, new YElement("n0")));
                    targetNode.Add(yarnColorCollectionData.Save(schema, new YElement("n1")));
                    targetNode.SetAttributeValue("a0", weightUnit);
                    targetNode.SetAttributeValue("a1", weight);
                    targetNode.SetAttributeValue("a2", (double)coreRadius);
                    targetNode.SetAttributeValue("a3", originalBitmapWidth);
                    targetNode.SetAttributeValue("a4", originalBitmapHeight);
                    targetNode.SetAttributeValue("a5", (double)textureScaleX);
                    targetNode.SetAttributeValue("a6", (double)textureScaleY);
                    targetNode.SetAttributeValue("a7", Convert.ToBase64String(CompressionHelper.Compress(this.compressedBitmap)));
                    targetNode.SetAttributeValue("a8", (double)brightnessLimit);
                    targetNode.SetAttributeValue("a9", (double)smoothen);
                    targetNode.SetAttributeValue("b0", (double)straighten);
                    targetNode.SetAttributeValue("b1", (double)indentation);
                    targetNode.SetAttributeValue("b2", (double)transparency);
                    targetNode.SetAttributeValue("b3", invert);
                    targetNode.SetAttributeValue("b4", supressMoirePattern);
                    targetNode.SetAttributeValue("b5", colorAnalysis);
                    targetNode.SetAttributeValue("b6", (double)denoise);
                    targetNode.SetAttributeValue("b7", (double)yarnBitmapLenghtInCentimeter);
                    targetNode.SetAttributeValue("b8", (double)maxBrightnessLimit);
                    targetNode.SetAttributeValue("b9", (double)stitchLength);
                    targetNode.SetAttributeValue("c0", (double)yarnWidth);
                    // A null table and an empty table both write no children, and Load treats both
                    // the same: with no d0 children present, the table stays as it was.
                    if (hueValues != null)
                    {
                        foreach (var hue in hueValues)
                        {
                            var hueValue = new YElement("d0");
                            // Invariant formatting keeps a period as the decimal separator
                            // whatever the current culture, matching the invariant parse in Load.
                            // For example, 0.25 is written as 0.25, never as 0,25.
                            hueValue.Value = hue.ToString(NumberFormatInfo.InvariantInfo);
                            targetNode.Add(hueValue);
                        }
                    }
                    if (saturationValues != null)
                    {
                        foreach (var saturation in saturationValues)
                        {
                            var saturationValue = new YElement("d1");
                            saturationValue.Value = saturation.ToString(NumberFormatInfo.InvariantInfo);
                            targetNode.Add(saturationValue);
                        }
                    }
                    // Stored as an attribute, unlike the two tables, because it is a single value.
                    targetNode.SetAttributeValue("d2", findBackgroundColor);
                    foreach (var colorRef in colorReferences)
                    {
                        targetNode.Add(colorRef.Save(schema, new YElement("n2")));
                    }
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    targetNode.SetAttributeValue("v", version);
                    break;
                // Layout 5 adds c1 for transparencyThreshold to layout 4.
                case 5:
                    targetNode.Add(stitchGeometryData.Save(schema, new YElement("n0")));
                    targetNode.Add(yarnColorCollectionData.Save(schema, new YElement("n1")));
                    targetNode.SetAttributeValue("a0", weightUnit);
                    targetNode.SetAttributeValue("a1", weight);
                    targetNode.SetAttributeValue("a2", (double)coreRadius);
                    targetNode.SetAttributeValue("a3", originalBitmapWidth);
                    targetNode.SetAttributeValue("a4", originalBitmapHeight);
                    targetNode.SetAttributeValue("a5", (double)textureScaleX);
                    targetNode.SetAttributeValue("a6", (double)textureScaleY);
                    targetNode.SetAttributeValue("a7", Convert.ToBase64String(CompressionHelper.Compress(this.compressedBitmap)));
                    targetNode.SetAttributeValue("a8", (double)brightnessLimit);
                    targetNode.SetAttributeValue("a9", (double)smoothen);
                    targetNode.SetAttributeValue("b0", (double)straighten);
                    targetNode.SetAttributeValue("b1", (double)indentation);
                    targetNode.SetAttributeValue("b2", (double)transparency);
                    targetNode.SetAttributeValue("b3", invert);
                    targetNode.SetAttributeValue("b4", supressMoirePattern);
                    targetNode.SetAttributeValue("b5", colorAnalysis);
                    targetNode.SetAttributeValue("b6", (double)denoise);
                    targetNode.SetAttributeValue("b7", (double)yarnBitmapLenghtInCentimeter);
                    targetNode.SetAttributeValue("b8", (double)maxBrightnessLimit);
                    targetNode.SetAttributeValue("b9", (double)stitchLength);
                    targetNode.SetAttributeValue("c0", (double)yarnWidth);
                    targetNode.SetAttributeValue("c1", (double)transparencyThreshold);
                    if (hueValues != null)
                    {
                        foreach (var hue in hueValues)
                        {
                            YElement hueValue = new YElement("d0");
                            hueValue.Value = hue.ToString(NumberFormatInfo.InvariantInfo);
                            targetNode.Add(hueValue);
                        }
                    }
                    if (saturationValues != null)
                    {
                        foreach (var saturation in saturationValues)
                        {
                            YElement saturationValue = new YElement("d1");
                            saturationValue.Value = saturation.ToString(NumberFormatInfo.InvariantInfo);
                            targetNode.Add(saturationValue);
                        }
                    }
                    targetNode.SetAttributeValue("d2", findBackgroundColor);
                    foreach (var colorRef in colorReferences)
                    {
                        targetNode.Add(colorRef.Save(schema, new YElement("n2")));
                    }
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    targetNode.SetAttributeValue("v", version);
                    break;
                // Layout 6 adds c2 for colorDefinitionMode and is the only layout that stores it.
                case 6:
                    targetNode.Add(stitchGeometryData.Save(schema, new YElement("n0")));
                    targetNode.Add(yarnColorCollectionData.Save(schema, new YElement("n1")));
                    targetNode.SetAttributeValue("a0", weightUnit);
                    targetNode.SetAttributeValue("a1", weight);
                    targetNode.SetAttributeValue("a2", (double)coreRadius);
                    targetNode.SetAttributeValue("a3", originalBitmapWidth);
                    targetNode.SetAttributeValue("a4", originalBitmapHeight);
                    targetNode.SetAttributeValue("a5", (double)textureScaleX);
                    targetNode.SetAttributeValue("a6", (double)textureScaleY);
                    targetNode.SetAttributeValue("a7", Convert.ToBase64String(CompressionHelper.Compress(this.compressedBitmap)));
                    targetNode.SetAttributeValue("a8", (double)brightnessLimit);
                    targetNode.SetAttributeValue("a9", (double)smoothen);
                    targetNode.SetAttributeValue("b0", (double)straighten);
                    targetNode.SetAttributeValue("b1", (double)indentation);
                    targetNode.SetAttributeValue("b2", (double)transparency);
                    targetNode.SetAttributeValue("b3", invert);
                    targetNode.SetAttributeValue("b4", supressMoirePattern);
                    targetNode.SetAttributeValue("b5", colorAnalysis);
                    targetNode.SetAttributeValue("b6", (double)denoise);
                    targetNode.SetAttributeValue("b7", (double)yarnBitmapLenghtInCentimeter);
                    targetNode.SetAttributeValue("b8", (double)maxBrightnessLimit);
                    targetNode.SetAttributeValue("b9", (double)stitchLength);
                    targetNode.SetAttributeValue("c0", (double)yarnWidth);
                    targetNode.SetAttributeValue("c1", (double)transparencyThreshold);
                    // The enum is written as given, and the layout 6 block of Load reads it back
                    // with Enum.TryParse.
                    targetNode.SetAttributeValue("c2", colorDefinitionMode);
                    if (hueValues != null)
                    {
                        foreach (var hue in hueValues)
                        {
                            YElement hueValue = new YElement("d0");
                            hueValue.Value = hue.ToString(NumberFormatInfo.InvariantInfo);
                            targetNode.Add(hueValue);
                        }
                    }
                    if (saturationValues != null)
                    {
                        foreach (var saturation in saturationValues)
                        {
                            YElement saturationValue = new YElement("d1");
                            saturationValue.Value = saturation.ToString(NumberFormatInfo.InvariantInfo);
                            targetNode.Add(saturationValue);
                        }
                    }
                    targetNode.SetAttributeValue("d2", findBackgroundColor);
                    foreach (var colorRef in colorReferences)
                    {
                        targetNode.Add(colorRef.Save(schema, new YElement("n2")));
                    }
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    targetNode.SetAttributeValue("v", version);
                    break;
                // A schema version of 0, or any value outside -1 to 6, throws rather than falling
                // back to another layout.
                default:
                    throw new System.Data.VersionNotFoundException($"{GetType().FullName}: {version}");
            }
            // Returns null for a node without attributes. Each handled version has set v, so in
            // those cases the node is returned.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads a node written by Save in any of layouts 1 to 6. Values parse straight into the
        /// fields, bypassing the setters, so they create no undo records, Changed events or
        /// thumbnail invalidation. Color references, in contrast, go through the recording add
        /// method. Bad attribute values are reported and loading continues, while a failing n0, n1,
        /// n2 or pb child returns false at once and keeps everything read before it.
        /// </summary>
        public override bool Load(YElement node)
        {
            // The version attribute selects one of the per-layout blocks below.
            var version = node.VersionAttribute();
            switch (version)
            {
                // A result of -1 is reported as WrongNode, and the load fails without reading
                // anything.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode);
                    return false;
                // Every layout block has the same shape: a pass over attributes, then a pass over
                // child elements, then the color-reference check. Within each pass, attributes and
                // elements are handled in the order the file holds them.
                case 1:
                    // The iterator yields one kind per attribute until it returns -1, and
                    // AttribIteratorValue supplies the text of the current attribute.
                    for (var atrKind = node.AttribIteratorXmlKindFirst(); (int)atrKind != -1; atrKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (atrKind)
                        {
                            // vers is passed over, because the version has already been read
                            // above.
                            case XmlKind.vers:
                                break;
                            case XmlKind.a0:
                                // A successful parse breaks out; a missing value or a failed parse
                                // falls through to an error entry. Enum.TryParse also accepts
                                // numeric text, so a number that matches no member is stored
                                // without an error.
                                if (node.AttribIteratorValue(out var a0Value) && Enum.TryParse(a0Value, out weightUnit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a1:
                                // Parsing allows a sign, a decimal point and an exponent under
                                // invariant rules, so 2E+1 gives 20, while thousands separators or
                                // surrounding spaces fail. On failure TryParse writes 0 into
                                // weight before the error is reported.
                                if (node.AttribIteratorValue(out var a1Value) && double.TryParse(a1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out weight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a2:
                                if (node.AttribIteratorValue(out var a2Value) && float.TryParse(a2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out coreRadius))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a3:
                                // uint.TryParse without explicit styles uses the current culture
                                // and integer style, unlike the invariant float parses around it.
                                if (node.AttribIteratorValue(out var a3Value) && uint.TryParse(a3Value, out originalBitmapWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a4:
                                if (node.AttribIteratorValue(out var a4Value) && uint.TryParse(a4Value, out originalBitmapHeight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a5:
                                if (node.AttribIteratorValue(out var a5Value) && float.TryParse(a5Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleX))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a6:
                                if (node.AttribIteratorValue(out var a6Value) && float.TryParse(a6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleY))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a7:
                                // Only the presence of the value is checked.
                                // Convert.FromBase64String throws FormatException on text that is
                                // not Base64, and that exception leaves Load instead of becoming a
                                // report entry.
                                if (node.AttribIteratorValue(out var a7Value))
                                    this.compressedBitmap = CompressionHelper.Decompress(Convert.FromBase64String(a7Value));
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a8:
                                if (node.AttribIteratorValue(out var a8Value) && float.TryParse(a8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out brightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a9:
                                if (node.AttribIteratorValue(out var a9Value) && float.TryParse(a9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out smoothen))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b0:
                                if (node.AttribIteratorValue(out var b0Value) && float.TryParse(b0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out straighten))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b1:
                                if (node.AttribIteratorValue(out var b1Value) && float.TryParse(b1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out indentation))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b2:
                                if (node.AttribIteratorValue(out var b2Value) && float.TryParse(b2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out transparency))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b3:
                                // bool.TryParse accepts True or False in any letter case, with
                                // surrounding spaces. Text such as 1 or 0 fails, sets the field to
                                // false and is reported.
                                if (node.AttribIteratorValue(out var b3Value) && bool.TryParse(b3Value, out invert))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b4:
                                if (node.AttribIteratorValue(out var b4Value) && bool.TryParse(b4Value, out supressMoirePattern))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b5:
                                if (node.AttribIteratorValue(out var b5Value) && bool.TryParse(b5Value, out colorAnalysis))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b6:
                                if (node.AttribIteratorValue(out var b6Value) && float.TryParse(b6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out denoise))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            // Attributes this layout does not know, such as b7 in a version 1
                            // node, are reported as ignored warnings, not as errors.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, atrKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // spanNode is the child that belongs to the current kind. Its position in the
                    // file decides the order in which references are added.
                    for (var elKind = node.ElementIteratorXmlKindFirst(out var spanNode); (int)elKind != -1; elKind = node.ElementIteratorXmlKindNext(spanNode))
                    {
                        switch (elKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.n0:
                                // A failing child stops the load with false; attributes and
                                // earlier children stay applied.
                                if (!stitchGeometryData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n1:
                                if (!yarnColorCollectionData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n2:
                                // A fresh reference parented to this texture loads the n2 child
                                // and is added through the recording add method only if that load
                                // succeeds. A failed reference is dropped, and Load returns false.
                                var yarnRef = this.CreateNewYarnTextureColorReferenceData();
                                if (!yarnRef.Load(spanNode)) return false;
                                this.AddYarnTextureColorReferenceData(yarnRef);
                                break;
                            case XmlKind.pb:
                                // pb holds the data written by base.Save.
                                if (!base.Load(spanNode)) return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // After all children, if no reference reports IsAlphaColorReference, one
                    // constructed with true, as InitDefaults does, is appended at the end through
                    // the recording add method.
                    if (!colorReferences.Any(itm => itm.IsAlphaColorReference))
                    {
                        this.AddYarnTextureColorReferenceData(new YarnTextureColorReferenceData(this, true));
                    }
                    break;
                // Layout 2 reads the same attributes and children as layout 1, plus b7.
                case 2:
                    for (var atrKind = node.AttribIteratorXmlKindFirst(); (int)atrKind != -1; atrKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (atrKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.a0:
                                if (node.AttribIteratorValue(out var a0Value) && Enum.TryParse(a0Value, out weightUnit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a1:
                                if (node.AttribIteratorValue(out var a1Value) && double.TryParse(a1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out weight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a2:
                                if (node.AttribIteratorValue(out var a2Value) && float.TryParse(a2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out coreRadius))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a3:
                                if (node.AttribIteratorValue(out var a3Value) && uint.TryParse(a3Value, out originalBitmapWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a4:
                                if (node.AttribIteratorValue(out var a4Value) && uint.TryParse(a4Value, out originalBitmapHeight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a5:
                                if (node.AttribIteratorValue(out var a5Value) && float.TryParse(a5Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleX))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a6:
                                if (node.AttribIteratorValue(out var a6Value) && float.TryParse(a6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleY))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a7:
                                if (node.AttribIteratorValue(out var a7Value))
                                    this.compressedBitmap = CompressionHelper.Decompress(Convert.FromBase64String(a7Value));
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a8:
                                if (node.AttribIteratorValue(out var a8Value) && float.TryParse(a8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out brightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a9:
                                if (node.AttribIteratorValue(out var a9Value) && float.TryParse(a9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out smoothen))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b0:
                                if (node.AttribIteratorValue(out var b0Value) && float.TryParse(b0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out straighten))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b1:
                                if (node.AttribIteratorValue(out var b1Value) && float.TryParse(b1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out indentation))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b2:
                                if (node.AttribIteratorValue(out var b2Value) && float.TryParse(b2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out transparency))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b3:
                                if (node.AttribIteratorValue(out var b3Value) && bool.TryParse(b3Value, out invert))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b4:
                                if (node.AttribIteratorValue(out var b4Value) && bool.TryParse(b4Value, out supressMoirePattern))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b5:
                                if (node.AttribIteratorValue(out var b5Value) && bool.TryParse(b5Value, out colorAnalysis))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b6:
                                if (node.AttribIteratorValue(out var b6Value) && float.TryParse(b6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out denoise))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b7:
                                // Without b7, as in a version 1 node, the field keeps its prior
                                // value, which is 30 for a new object.
                                if (node.AttribIteratorValue(out var b7Value) && float.TryParse(b7Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnBitmapLenghtInCentimeter))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, atrKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    for (var elKind = node.ElementIteratorXmlKindFirst(out var spanNode); (int)elKind != -1; elKind = node.ElementIteratorXmlKindNext(spanNode))
                    {
                        switch (elKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.n0:
                                if (!stitchGeometryData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n1:
                                if (!yarnColorCollectionData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n2:
                                var yarnRef = this.CreateNewYarnTextureColorReferenceData();
                                if (!yarnRef.Load(spanNode)) return false;
                                this.AddYarnTextureColorReferenceData(yarnRef);
                                break;
                            case XmlKind.pb:
                                if (!base.Load(spanNode)) return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    if (!colorReferences.Any(itm => itm.IsAlphaColorReference))
                    {
                        this.AddYarnTextureColorReferenceData(new YarnTextureColorReferenceData(this, true));
                    }
                    break;
                // Layout 3 extends layout 2's reading with b8, b9 and c0.
                case 3:
                    for (var atrKind = node.AttribIteratorXmlKindFirst(); (int)atrKind != -1; atrKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (atrKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.a0:
                                if (node.AttribIteratorValue(out var a0Value) && Enum.TryParse(a0Value, out weightUnit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a1:
                                if (node.AttribIteratorValue(out var a1Value) && double.TryParse(a1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out weight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a2:
                                if (node.AttribIteratorValue(out var a2Value) && float.TryParse(a2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out coreRadius))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a3:
                                if (node.AttribIteratorValue(out var a3Value) && uint.TryParse(a3Value, out originalBitmapWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a4:
                                if (node.AttribIteratorValue(out var a4Value) && uint.TryParse(a4Value, out originalBitmapHeight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a5:
                                if (node.AttribIteratorValue(out var a5Value) && float.TryParse(a5Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleX))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a6:
                                if (node.AttribIteratorValue(out var a6Value) && float.TryParse(a6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleY))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a7:
                                if (node.AttribIteratorValue(out var a7Value))
                                    this.compressedBitmap = CompressionHelper.Decompress(Convert.FromBase64String(a7Value));
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a8:
                                if (node.AttribIteratorValue(out var a8Value) && float.TryParse(a8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out brightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a9:
                                if (node.AttribIteratorValue(out var a9Value) && float.TryParse(a9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out smoothen))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b0:
                                if (node.AttribIteratorValue(out var b0Value) && float.TryParse(b0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out straighten))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b1:
                                if (node.AttribIteratorValue(out var b1Value) && float.TryParse(b1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out indentation))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b2:
                                if (node.AttribIteratorValue(out var b2Value) && float.TryParse(b2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out transparency))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b3:
                                if (node.AttribIteratorValue(out var b3Value) && bool.TryParse(b3Value, out invert))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b4:
                                if (node.AttribIteratorValue(out var b4Value) && bool.TryParse(b4Value, out supressMoirePattern))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b5:
                                if (node.AttribIteratorValue(out var b5Value) && bool.TryParse(b5Value, out colorAnalysis))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b6:
                                if (node.AttribIteratorValue(out var b6Value) && float.TryParse(b6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out denoise))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b7:
                                if (node.AttribIteratorValue(out var b7Value) && float.TryParse(b7Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnBitmapLenghtInCentimeter))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b8:
                                // When the node lacks b8, maxBrightnessLimit stays at -1 on a new
                                // object.
                                if (node.AttribIteratorValue(out var b8Value) && float.TryParse(b8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out maxBrightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b9:
                                if (node.AttribIteratorValue(out var b9Value) && float.TryParse(b9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchLength))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.c0:
                                if (node.AttribIteratorValue(out var c0Value) && float.TryParse(c0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, atrKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    for (var elKind = node.ElementIteratorXmlKindFirst(out var spanNode); (int)elKind != -1; elKind = node.ElementIteratorXmlKindNext(spanNode))
                    {
                        switch (elKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.n0:
                                if (!stitchGeometryData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n1:
                                if (!yarnColorCollectionData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n2:
                                var yarnRef = this.CreateNewYarnTextureColorReferenceData();
                                if (!yarnRef.Load(spanNode)) return false;
                                this.AddYarnTextureColorReferenceData(yarnRef);
                                break;
                            case XmlKind.pb:
                                if (!base.Load(spanNode)) return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    if (!colorReferences.Any(itm => itm.IsAlphaColorReference))
                    {
                        this.AddYarnTextureColorReferenceData(new YarnTextureColorReferenceData(this, true));
                    }
                    break;
                // Layout 4 adds the d2 attribute and the d0 and d1 child elements to layout 3's
                // reading.
                case 4:
                    for (var atrKind = node.AttribIteratorXmlKindFirst(); (int)atrKind != -1; atrKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (atrKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.a0:
                                if (node.AttribIteratorValue(out var a0Value) && Enum.TryParse(a0Value, out weightUnit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a1:
                                if (node.AttribIteratorValue(out var a1Value) && double.TryParse(a1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out weight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a2:
                                if (node.AttribIteratorValue(out var a2Value) && float.TryParse(a2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out coreRadius))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a3:
                                if (node.AttribIteratorValue(out var a3Value) && uint.TryParse(a3Value, out originalBitmapWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a4:
                                if (node.AttribIteratorValue(out var a4Value) && uint.TryParse(a4Value, out originalBitmapHeight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a5:
                                if (node.AttribIteratorValue(out var a5Value) && float.TryParse(a5Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleX))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a6:
                                if (node.AttribIteratorValue(out var a6Value) && float.TryParse(a6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleY))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a7:
                                if (node.AttribIteratorValue(out var a7Value))
                                    this.compressedBitmap = CompressionHelper.Decompress(Convert.FromBase64String(a7Value));
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a8:
                                if (node.AttribIteratorValue(out var a8Value) && float.TryParse(a8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out brightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a9:
                                if (node.AttribIteratorValue(out var a9Value) && float.TryParse(a9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out smoothen))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b0:
                                if (node.AttribIteratorValue(out var b0Value) && float.TryParse(b0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out straighten))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b1:
                                if (node.AttribIteratorValue(out var b1Value) && float.TryParse(b1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out indentation))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b2:
                                if (node.AttribIteratorValue(out var b2Value) && float.TryParse(b2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out transparency))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b3:
                                if (node.AttribIteratorValue(out var b3Value) && bool.TryParse(b3Value, out invert))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b4:
                                if (node.AttribIteratorValue(out var b4Value) && bool.TryParse(b4Value, out supressMoirePattern))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b5:
                                if (node.AttribIteratorValue(out var b5Value) && bool.TryParse(b5Value, out colorAnalysis))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b6:
                                if (node.AttribIteratorValue(out var b6Value) && float.TryParse(b6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out denoise))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b7:
                                if (node.AttribIteratorValue(out var b7Value) && float.TryParse(b7Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnBitmapLenghtInCentimeter))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b8:
                                if (node.AttribIteratorValue(out var b8Value) && float.TryParse(b8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out maxBrightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b9:
                                if (node.AttribIteratorValue(out var b9Value) && float.TryParse(b9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchLength))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.c0:
                                if (node.AttribIteratorValue(out var c0Value) && float.TryParse(c0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            // Read only from layout 4 on. Older nodes leave findBackgroundColor at
                            // its starting value of true on a new object.
                            case XmlKind.d2:
                                if (node.AttribIteratorValue(out var d2Value) && bool.TryParse(d2Value, out findBackgroundColor))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, atrKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    for (var elKind = node.ElementIteratorXmlKindFirst(out var spanNode); (int)elKind != -1; elKind = node.ElementIteratorXmlKindNext(spanNode))
                    {
                        switch (elKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.n0:
                                if (!stitchGeometryData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n1:
                                if (!yarnColorCollectionData.Load(spanNode)) return false;
                                break;
                            // Each d0 child appends one entry to the end of hueValues. For
                            // example, with [0.1, 0.2] already loaded, a d0 child of 0.3 gives
                            // [0.1, 0.2, 0.3].
                            case XmlKind.d0:
                                if (!float.TryParse(spanNode.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out float tempHueValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, elKind, FileReport.ErrorType.InvalidValue);
                                }
                                // The null branch covers a table set to null through the setter. A
                                // new object starts with an empty array and takes the else branch.
                                if (this.hueValues == null)
                                {
                                    this.hueValues = new float[] { tempHueValue };
                                }
                                else
                                {
                                    // A fresh array is built for each entry, so any reference a
                                    // caller took to the old array before loading no longer
                                    // matches the field.
                                    List<float> tempHueValues = new List<float>();
                                    tempHueValues.AddRange(this.hueValues);
                                    tempHueValues.Add(tempHueValue);
                                    this.hueValues = tempHueValues.ToArray();
                                }
                                break;
                            // Saturation entries are appended the same way, independently of hue,
                            // so each table ends with as many entries as it has child elements.
                            case XmlKind.d1:
                                if (!float.TryParse(spanNode.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out float tempSaturationValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, elKind, FileReport.ErrorType.InvalidValue);
                                }
                                if (this.saturationValues == null)
                                {
                                    this.saturationValues = new float[] { tempSaturationValue };
                                }
                                else
                                {
                                    List<float> tempSaturationValues = new List<float>();
                                    tempSaturationValues.AddRange(this.saturationValues);
                                    tempSaturationValues.Add(tempSaturationValue);
                                    this.saturationValues = tempSaturationValues.ToArray();
                                }
                                break;
                            case XmlKind.n2:
                                var yarnRef = this.CreateNewYarnTextureColorReferenceData();
                                if (!yarnRef.Load(spanNode)) return false;
                                this.AddYarnTextureColorReferenceData(yarnRef);
                                break;
                            case XmlKind.pb:
                                if (!base.Load(spanNode)) return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // Same check as in the other layouts: an entry is appended only when no loaded
                    // reference reports IsAlphaColorReference.
                    if (!colorReferences.Any(itm => itm.IsAlphaColorReference))
                    {
                        this.AddYarnTextureColorReferenceData(new YarnTextureColorReferenceData(this, true));
                    }
                    break;

                // Layout 5 adds c1 to layout 4's reading; the children are handled as in layout 4.
                case 5:
                    for (var atrKind = node.AttribIteratorXmlKindFirst(); (int)atrKind != -1; atrKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (atrKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.a0:
                                if (node.AttribIteratorValue(out var a0Value) && Enum.TryParse(a0Value, out weightUnit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a1:
                                if (node.AttribIteratorValue(out var a1Value) && double.TryParse(a1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out weight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a2:
                                if (node.AttribIteratorValue(out var a2Value) && float.TryParse(a2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out coreRadius))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a3:
                                if (node.AttribIteratorValue(out var a3Value) && uint.TryParse(a3Value, out originalBitmapWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a4:
                                if (node.AttribIteratorValue(out var a4Value) && uint.TryParse(a4Value, out originalBitmapHeight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a5:
                                if (node.AttribIteratorValue(out var a5Value) && float.TryParse(a5Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleX))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a6:
                                if (node.AttribIteratorValue(out var a6Value) && float.TryParse(a6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleY))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a7:
                                if (node.AttribIteratorValue(out var a7Value))
                                    this.compressedBitmap = CompressionHelper.Decompress(Convert.FromBase64String(a7Value));
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a8:
                                if (node.AttribIteratorValue(out var a8Value) && float.TryParse(a8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out brightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a9:
                                if (node.AttribIteratorValue(out var a9Value) && float.TryParse(a9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out smoothen))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b0:
                                if (node.AttribIteratorValue(out var b0Value) && float.TryParse(b0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out straighten))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b1:
                                if (node.AttribIteratorValue(out var b1Value) && float.TryParse(b1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out indentation))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b2:
                                if (node.AttribIteratorValue(out var b2Value) && float.TryParse(b2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out transparency))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b3:
                                if (node.AttribIteratorValue(out var b3Value) && bool.TryParse(b3Value, out invert))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b4:
                                if (node.AttribIteratorValue(out var b4Value) && bool.TryParse(b4Value, out supressMoirePattern))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b5:
                                if (node.AttribIteratorValue(out var b5Value) && bool.TryParse(b5Value, out colorAnalysis))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b6:
                                if (node.AttribIteratorValue(out var b6Value) && float.TryParse(b6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out denoise))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b7:
                                if (node.AttribIteratorValue(out var b7Value) && float.TryParse(b7Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnBitmapLenghtInCentimeter))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b8:
                                if (node.AttribIteratorValue(out var b8Value) && float.TryParse(b8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out maxBrightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b9:
                                if (node.AttribIteratorValue(out var b9Value) && float.TryParse(b9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchLength))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.c0:
                                if (node.AttribIteratorValue(out var c0Value) && float.TryParse(c0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            // transparencyThreshold is read only from layout 5 on, and on older
                            // nodes it keeps its prior value.
                            case XmlKind.c1:
                                if (node.AttribIteratorValue(out var c1Value) && float.TryParse(c1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out transparencyThreshold))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.d2:
                                if (node.AttribIteratorValue(out var d2Value) && bool.TryParse(d2Value, out findBackgroundColor))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, atrKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    for (var elKind = node.ElementIteratorXmlKindFirst(out var spanNode); (int)elKind != -1; elKind = node.ElementIteratorXmlKindNext(spanNode))
                    {
                        switch (elKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.n0:
                                if (!stitchGeometryData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n1:
                                if (!yarnColorCollectionData.Load(spanNode)) return false;
                                break;
                            case XmlKind.d0:
                                if (!float.TryParse(spanNode.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out float tempHueValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, elKind, FileReport.ErrorType.InvalidValue);
                                }
                                if (this.hueValues == null)
                                {
                                    this.hueValues = new float[] { tempHueValue };
                                }
                                else
                                {
                                    List<float> tempHueValues = new List<float>();
                                    tempHueValues.AddRange(this.hueValues);
                                    tempHueValues.Add(tempHueValue);
                                    this.hueValues = tempHueValues.ToArray();
                                }
                                break;
                            case XmlKind.d1:
                                if (!float.TryParse(spanNode.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out float tempSaturationValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, elKind, FileReport.ErrorType.InvalidValue);
                                }
                                if (this.saturationValues == null)
                                {
                                    this.saturationValues = new float[] { tempSaturationValue };
                                }
                                else
                                {
                                    List<float> tempSaturationValues = new List<float>();
                                    tempSaturationValues.AddRange(this.saturationValues);
                                    tempSaturationValues.Add(tempSaturationValue);
                                    this.saturationValues = tempSaturationValues.ToArray();
                                }
                                break;
                            case XmlKind.n2:
                                var yarnRef = this.CreateNewYarnTextureColorReferenceData();
                                if (!yarnRef.Load(spanNode)) return false;
                                this.AddYarnTextureColorReferenceData(yarnRef);
                                break;
                            case XmlKind.pb:
                                if (!base.Load(spanNode)) return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    if (!colorReferences.Any(itm => itm.IsAlphaColorReference))
                    {
                        this.AddYarnTextureColorReferenceData(new YarnTextureColorReferenceData(this, true));
                    }
                    break;
                // Layout 6 adds c2 and is the only block that reads colorDefinitionMode.
                case 6:

                    for (var atrKind = node.AttribIteratorXmlKindFirst(); (int)atrKind != -1; atrKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (atrKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.a0:
                                if (node.AttribIteratorValue(out var a0Value) && Enum.TryParse(a0Value, out weightUnit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a1:
                                if (node.AttribIteratorValue(out var a1Value) && double.TryParse(a1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out weight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a2:
                                if (node.AttribIteratorValue(out var a2Value) && float.TryParse(a2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out coreRadius))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a3:
                                if (node.AttribIteratorValue(out var a3Value) && uint.TryParse(a3Value, out originalBitmapWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a4:
                                if (node.AttribIteratorValue(out var a4Value) && uint.TryParse(a4Value, out originalBitmapHeight))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a5:
                                if (node.AttribIteratorValue(out var a5Value) && float.TryParse(a5Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleX))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a6:
                                if (node.AttribIteratorValue(out var a6Value) && float.TryParse(a6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out textureScaleY))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a7:
                                if (node.AttribIteratorValue(out var a7Value))
                                    this.compressedBitmap = CompressionHelper.Decompress(Convert.FromBase64String(a7Value));
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a8:
                                if (node.AttribIteratorValue(out var a8Value) && float.TryParse(a8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out brightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a9:
                                if (node.AttribIteratorValue(out var a9Value) && float.TryParse(a9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out smoothen))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b0:
                                if (node.AttribIteratorValue(out var b0Value) && float.TryParse(b0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out straighten))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b1:
                                if (node.AttribIteratorValue(out var b1Value) && float.TryParse(b1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out indentation))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b2:
                                if (node.AttribIteratorValue(out var b2Value) && float.TryParse(b2Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out transparency))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b3:
                                if (node.AttribIteratorValue(out var b3Value) && bool.TryParse(b3Value, out invert))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b4:
                                if (node.AttribIteratorValue(out var b4Value) && bool.TryParse(b4Value, out supressMoirePattern))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b5:
                                if (node.AttribIteratorValue(out var b5Value) && bool.TryParse(b5Value, out colorAnalysis))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b6:
                                if (node.AttribIteratorValue(out var b6Value) && float.TryParse(b6Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out denoise))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b7:
                                if (node.AttribIteratorValue(out var b7Value) && float.TryParse(b7Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnBitmapLenghtInCentimeter))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b8:
                                if (node.AttribIteratorValue(out var b8Value) && float.TryParse(b8Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out maxBrightnessLimit))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.b9:
                                if (node.AttribIteratorValue(out var b9Value) && float.TryParse(b9Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchLength))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.c0:
                                if (node.AttribIteratorValue(out var c0Value) && float.TryParse(c0Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out yarnWidth))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.c1:
                                if (node.AttribIteratorValue(out var c1Value) && float.TryParse(c1Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out transparencyThreshold))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.c2:
                                // Enum.TryParse accepts the member name that Save wrote. On
                                // failure the field becomes the enum's zero value and an error is
                                // reported.
                                if (node.AttribIteratorValue(out var c2Value) && Enum.TryParse(c2Value, out colorDefinitionMode))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.d2:
                                if (node.AttribIteratorValue(out var d2Value) && bool.TryParse(d2Value, out findBackgroundColor))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, atrKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    for (var elKind = node.ElementIteratorXmlKindFirst(out var spanNode); (int)elKind != -1; elKind = node.ElementIteratorXmlKindNext(spanNode))
                    {
                        switch (elKind)
                        {
                            case XmlKind.vers:
                                break;
                            case XmlKind.n0:
                                if (!stitchGeometryData.Load(spanNode)) return false;
                                break;
                            case XmlKind.n1:
                                if (!yarnColorCollectionData.Load(spanNode)) return false;
                                break;
                            case XmlKind.d0:
                                if (!float.TryParse(spanNode.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out float tempHueValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, elKind, FileReport.ErrorType.InvalidValue);
                                }
                                if (this.hueValues == null)
                                {
                                    this.hueValues = new float[] { tempHueValue };
                                }
                                else
                                {
                                    List<float> tempHueValues = new List<float>();
                                    tempHueValues.AddRange(this.hueValues);
                                    tempHueValues.Add(tempHueValue);
                                    this.hueValues = tempHueValues.ToArray();
                                }
                                break;
                            case XmlKind.d1:
                                if (!float.TryParse(spanNode.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out float tempSaturationValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, elKind, FileReport.ErrorType.InvalidValue);
                                }
                                if (this.saturationValues == null)
                                {
                                    this.saturationValues = new float[] { tempSaturationValue };
                                }
                                else
                                {
                                    List<float> tempSaturationValues = new List<float>();
                                    tempSaturationValues.AddRange(this.saturationValues);
                                    tempSaturationValues.Add(tempSaturationValue);
                                    this.saturationValues = tempSaturationValues.ToArray();
                                }
                                break;
                            case XmlKind.n2:
                                var yarnRef = this.CreateNewYarnTextureColorReferenceData();
                                if (!yarnRef.Load(spanNode)) return false;
                                this.AddYarnTextureColorReferenceData(yarnRef);
                                break;
                            case XmlKind.pb:
                                if (!base.Load(spanNode)) return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    if (!colorReferences.Any(itm => itm.IsAlphaColorReference))
                    {
                        this.AddYarnTextureColorReferenceData(new YarnTextureColorReferenceData(this, true));
                    }
                    break;
                // An unsupported version is reported, and Load still returns true, with no field
                // of this class changed.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            // Reached by every layout block that did not stop on a failing child, however many
            // attribute errors were reported along the way.
            return true;
        }
    }
}
