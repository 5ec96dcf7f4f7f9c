using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Business.Drawing;

/// <summary>The rotate selection drawing.</summary>
internal sealed class DrawingRotateSelection : Phx.Components.Business.Drawing.Drawing
{
    /// <summary>
    /// Each row of the transformed area is a bit mask for one pixel row. Runs of set bits become
    /// spans, and a null area counts as empty.
    /// </summary>
    private Key16 fillColorKey;
    private UnionKeKeyOrId? fillElementId;
    private bool isFillOriginalArea;
    private bool isFixedAngle;
    private bool isOnlySelection;
    private int rotationAngle;
    private BitArray[] transformedArea;

    /// <summary>The sizeOfRotatedDrawingElement.</summary>
    private Dimension<int> sizeOfRotatedDrawingElement;

    /// <summary>Initializes a new instance of the <see cref="DrawingRotateSelection" /> class.</summary>
    public DrawingRotateSelection()
    {
        ThicknessMode = ThicknessMode.Auto;
        ThicknessAdjustment = Adjustment.Centered;
        ParityModeX = Parity.Undefined;
        ParityModeY = Parity.Undefined;
    }

    /// <summary>Gets or sets the key of the selected fill color item.</summary>
    public Key16 FillColorKey
    {
        get => fillColorKey;
        set
        {
            // Only the Key is compared, so a value with the same key but other fields is neither
            // stored nor raised as a change.
            if (this.fillColorKey.Key != value.Key)
            {
                this.fillColorKey = value;
                this.OnChanged(DrawingProperty.DrawingRotateFillColorKey);
            }
        }
    }

    /// <summary>Gets or sets the id of the selected fill element.</summary>
    public UnionKeKeyOrId? FillElementId
    {
        get => fillElementId;
        set
        {
            if (fillElementId != value)
            {
                fillElementId = value;
                OnChanged(DrawingProperty.DrawingRotateFillElementId);
            }
        }
    }

    /// <summary>Gets a value indicating whether the drawing always has a fixed number of graspers.</summary>
    public override bool HasFixedNumberOfGraspers => true;

    /// <summary>Gets or sets a value indicating whether the original selection should also be filled.</summary>
    public bool IsFillOriginalArea
    {
        get => isFillOriginalArea;
        set
        {
            if (this.isFillOriginalArea != value)
            {
                this.isFillOriginalArea = value;
                this.OnChanged(DrawingProperty.DrawingRotateIsFillOriginalArea);
            }
        }
    }

    /// <summary>Gets or sets a value indicating whether the user can only rotate 45 or 90 degree.</summary>
    public bool IsFixedAngle
    {
        get => isFixedAngle;
        set
        {
            if (this.isFixedAngle != value)
            {
                this.isFixedAngle = value;

                // Update rotation angle
                if (this.isFixedAngle)
                {
                    // Turning fixed angles on snaps the current angle at once. Assigning through
                    // the property reapplies the same rounding.
                    this.RotationAngle = this.CalculateFixedAngel(this.RotationAngle);
                }

                this.OnChanged(DrawingProperty.DrawingRotateIsFixedAngle);
            }
        }
    }

    /// <summary>Gets or sets a value indicating whether only the selection but not the rotated image should be used.</summary>
    public bool IsOnlySelection
    {
        get => isOnlySelection;
        set
        {
            if (this.isOnlySelection != value)
            {
                this.isOnlySelection = value;
                this.OnChanged(DrawingProperty.DrawingRotateIsOnlySelection);
            }
        }
    }

    /// <summary>Gets or sets the sizeOfRotatedDrawingElement.</summary>
    public Dimension<int> SizeOfRotatedDrawingElement
    {
        get => sizeOfRotatedDrawingElement;
        set
        {
            if (sizeOfRotatedDrawingElement != value)
            {
                this.sizeOfRotatedDrawingElement = value;
                this.OnChanged(DrawingProperty.DrawingRotateSizeOfRotatedDrawingElement);
            }
        }
    }

    /// <summary>Gets the maximum graspers.</summary>
    public override int MaxGraspers => 2;

    /// <summary>Gets or sets the rotation angle.</summary>
    public int RotationAngle
    {
        get => rotationAngle;
        set
        {
            if (rotationAngle != value)
            {
                // Fix angle
                this.rotationAngle = this.IsFixedAngle ? this.CalculateFixedAngel(value) : value;

                this.OnChanged(DrawingProperty.DrawingRotateRotationAngle);
            }
        }
    }

    /// <summary>Gets or sets the transformed area.</summary>
    [Description("Transformed area")]
    [Category("Other")]
    public BitArray[] TransformedArea
    {
        get => this.transformedArea ?? new BitArray[0];
        set
        {
            // There is no equality check here, so every assignment raises a change, even when the
            // same array is set again.
            this.transformedArea = value;
            this.OnChanged(DrawingProperty.DrawingRotateTransformedArea);
        }
    }

    /// <summary>Gets the render drawing.</summary>
    protected override Dictionary<int, List<PhxSpan<int>>> RenderDrawing
    {
        get
        {
            var pixelSpans = new Dictionary<int, List<PhxSpan<int>>>();

            // Delete old hit point data
            this.HitPointsBoundingLeft = int.MaxValue;
            this.HitPointsBoundingRight = int.MinValue;
            this.HitPointsBoundingBottom = int.MaxValue;
            this.HitPointsBoundingTop = int.MinValue;

            for (int i = 0; i < this.TransformedArea.Length; i++)
            {
                BitArray span = this.TransformedArea[i];
                int size = span.Count;
                // Empty rows add no spans, but the row index still moves on, so row i always maps
                // to y = i.
                if (size != 0)
                {
                    // The run state starts from the first bit. If that bit is set, the run starts
                    // at index 0 with a length of 0, and the loop then counts it to 1.
                    bool isInSelection = span[0];
                    int firstActive = 0;
                    int length = 0;

                    for (int j = 0; j < size; j++)
                    {
                        if (span[j])
                        {
                            if (isInSelection)
                            {
                                length++;
                            }
                            else
                            {
                                length = 1;
                                firstActive = j;
                                isInSelection = true;
                            }
                        }
                        else
                        {
                            if (isInSelection)
                            {
                                this.InsertInPixelSpans(pixelSpans, i, firstActive, length);
                                isInSelection = false;
                            }
                        }
                    }

                    // Handling last span (end of line with isInSelection)
                    if (isInSelection)
                    {
                        this.InsertInPixelSpans(pixelSpans, i, firstActive, length);
                    }
                }
            }

            if (this.HalfGaugeColumns == HalfGaugeType.Variable || this.HalfGaugeRows == HalfGaugeType.Variable)
            {
                this.CalculateHalfGauge(ref pixelSpans);
            }

            return pixelSpans;
        }
    }

    /// <summary>Determines whether or not the drawing element has settings that can be reset.</summary>
    /// <returns>Returns true of the settings can be reset.</returns>
    public override bool CanResetSettings()
    {
        // The fill selections are not checked, so they alone do not make the settings count as
        // resettable.
        return this.RotationAngle != 0 || this.IsFixedAngle || this.IsFillOriginalArea;
    }

    /// <summary>Resets all settings to default.</summary>
    internal override void LoadDefaultSettings()
    {
        this.RotationAngle = 0;
        this.IsFixedAngle = false;
        this.IsFillOriginalArea = false;
        this.FillElementId = null;
        this.FillColorKey = Key16.Empty;
    }

    /// <summary>The calculate fix angel.</summary>
    /// <param name="value">The value.</param>
    /// <returns>The <see cref="int" />.</returns>
    private int CalculateFixedAngel(int value)
    {
        // The angle is rounded to the nearest multiple of 45, with halves rounded away from zero.
        // For example, 22 gives 0, 23 gives 45, and -68 gives -90.
        int sign = Math.Sign(value);

        return ((value + sign * 22) / 45) * 45;
    }
}
