/*
 * Keeps the header data of a grading: a delivery date, a knitting technology, a gauge id, ten text
 * fields, up to three images held as byte arrays, and an ordered list of named customer fields.
 * Each value setter ignores an unchanged value; otherwise it hands the old and new value to the
 * transaction manager, stores the new one, flags the owning GradingData as modified and raises
 * Changed with the property's id, in that order. Process replays a recorded old or new value
 * through those same setters for undo and redo. Save and Load map the fields to YElement
 * attributes and child elements per format version; Load writes the fields directly, so it records
 * no transaction and raises no event, except for version 1 image elements. The Bitmap properties
 * convert between the stored bytes and GDI+ bitmaps, and the BitmapSource properties build WPF
 * previews no larger than 300 by 200 pixels.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.Serialization;

using Phx.Components.Infrastructure;

using Image = System.Drawing.Image;

namespace Phx.Components.Data.PatternData.Grading;

/// <summary>
/// Every persisted value lives in a private field. The public setters are the only path that
/// records undo data and notifies listeners. Load and the field initialisers bypass that path on
/// purpose, so a fresh or freshly loaded definition starts with no recorded history.
/// </summary>
internal class GradingDefinition : IGradingDefinition
    {
        #region contants

        /// <summary>
        /// Size of the preview box used by GetBitmapImageFromBitmap. An image larger than this in
        /// either direction is scaled to fit and centred on a canvas of exactly this size. An image
        /// that already fits is passed through unchanged, with no padding.
        /// </summary>
        private const int MAX_IMAGE_WIDTH = 300;
        private const int MAX_IMAGE_HEIGHT = 200;

        #endregion
        /// <summary>
        /// Backs the Changed event. FireChangedEvent raises it with this instance as sender and the
        /// changed property's id as argument, so one handler can tell which field moved.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Owner that is told about every accepted change through SetModified. Every setter calls
        /// it with the null-conditional operator, so a definition built with a null owner still
        /// works and simply marks nothing as modified.
        /// </summary>
        private readonly GradingData gradingData;

        /// <summary>
        /// Starts as an empty array rather than null, so Save, SetCustomerField and the other
        /// customer-field methods can iterate without a null check. Each method that changes the
        /// list builds a new array and swaps it in, which leaves the previous array untouched for
        /// use as the recorded old value.
        /// </summary>
        private (string FieldName, string FieldValue)[] customerFields = Array.Empty<(string FieldName, string FieldValue)>();

        /// <summary>
        /// Defaults to the current time, so a new definition has non-zero ticks and Save writes it.
        /// Only a value of zero ticks is left out of the saved node.
        /// </summary>
        private DateTime deliverDate = DateTime.Now;
        private KnittingTechnology knittingTechnology;

        /// <summary>
        /// Zero counts as unset for storage: Save writes the gauge id only when it is non-zero.
        /// </summary>
        private byte gaugeId;

        /// <summary>
        /// Text fields start empty, never null. Save skips any that are null or empty, so an empty
        /// field leaves no attribute and loading that node keeps whatever the field already holds.
        /// </summary>
        private string season = string.Empty;
        private string styleNumber = string.Empty;
        private string customerNumber = string.Empty;
        private string customer = string.Empty;
        private string articleDescription = string.Empty;
        private string retailer = string.Empty;
        private string technician = string.Empty;

        private string linkingGauge = string.Empty;
        private string linkingMaterial = string.Empty;
        private string comment = string.Empty;

        /// <summary>
        /// Raw image bytes; null means no image. Bytes set through the Bitmap properties are
        /// PNG-encoded. Load stores Base64-decoded bytes exactly as they were saved, in whatever
        /// format they were written.
        /// </summary>
        private byte[]? image1AsData;
        private byte[]? image2AsData;
        private byte[]? imageCompanyLogoAsData;

        /// <summary>
        /// Delegates to the shared changedEvent. A subscriber receives the
        /// GradingDefinitionProperties value of the field that changed, after the new value has
        /// been stored.
        /// </summary>
        public event EventHandler<EventArgs<GradingDefinitionProperties>>? Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        /// <summary>
        /// Only the owner is taken here. Every other field starts from its initialiser until a
        /// setter or Load fills it.
        /// </summary>
        public GradingDefinition(GradingData gradingData) => this.gradingData = gradingData;

        #region IGradingDefinition

        /// <summary>
        /// Model for all value setters below. The transaction task is added before the field is
        /// overwritten, because the old value is read from the field at that moment. The event
        /// fires last, so a handler that reads the property already sees the new value. An equal
        /// value returns early and records nothing.
        /// </summary>
        public DateTime DeliverDate
        {
            get => this.deliverDate;
            set
            {
                if (this.deliverDate != value)
                {
                    this.AddTransactionTask(deliverDate, value, GradingDefinitionProperties.DeliverDate);
                    this.deliverDate = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.DeliverDate);
                }
            }
        }

        /// <summary>
        /// Enum values compare by their underlying number. Load can also leave this field at the
        /// enum's default when parsing fails, because Enum.TryParse writes default on failure.
        /// </summary>
        public KnittingTechnology KnittingTechnology
        {
            get => this.knittingTechnology;
            set
            {
                if (this.knittingTechnology != value)
                {
                    this.AddTransactionTask(knittingTechnology, value, GradingDefinitionProperties.KnittingTechnology);
                    this.knittingTechnology = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.KnittingTechnology);
                }
            }
        }

        /// <summary>
        /// Stored as a single byte, so values range from 0 to 255, and 0 is not written by Save.
        /// </summary>
        public byte GaugeId
        {
            get => this.gaugeId;
            set
            {
                if (this.gaugeId != value)
                {
                    this.AddTransactionTask(gaugeId, value, GradingDefinitionProperties.GaugeId);
                    this.gaugeId = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.GaugeId);
                }
            }
        }

        /// <summary>
        /// String inequality here is ordinal and by value. A change of letter case alone counts as
        /// a change and is recorded.
        /// </summary>
        public string Season
        {
            get => this.season;
            set
            {
                if (this.season != value)
                {
                    this.AddTransactionTask(season, value, GradingDefinitionProperties.Season);
                    this.season = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.Season);
                }
            }
        }

        /// <summary>
        /// Same record, store, mark and notify sequence as DeliverDate. Process restores it from an
        /// IDataTaskRef&lt;string&gt;.
        /// </summary>
        public string StyleNumber
        {
            get => this.styleNumber;
            set
            {
                if (this.styleNumber != value)
                {
                    this.AddTransactionTask(styleNumber, value, GradingDefinitionProperties.StyleNumber);
                    this.styleNumber = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.StyleNumber);
                }
            }
        }

        public string CustomerNumber
        {
            get => this.customerNumber;
            set
            {
                if (this.customerNumber != value)
                {
                    this.AddTransactionTask(customerNumber, value, GradingDefinitionProperties.CustomerNumber);
                    this.customerNumber = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.CustomerNumber);
                }
            }
        }

        public string Customer
        {
            get => this.customer;
            set
            {
                if (this.customer != value)
                {
                    this.AddTransactionTask(customer, value, GradingDefinitionProperties.Customer);
                    this.customer = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.Customer);
                }
            }
        }

        public string ArticleDescription
        {
            get => this.articleDescription;
            set
            {
                if (this.articleDescription != value)
                {
                    this.AddTransactionTask(articleDescription, value, GradingDefinitionProperties.ArticleDescription);
                    this.articleDescription = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.ArticleDescription);
                }
            }
        }
        public string Retailer
        {
            get => this.retailer;
            set
            {
                if (this.retailer != value)
                {
                    this.AddTransactionTask(retailer, value, GradingDefinitionProperties.Retailer);
                    this.retailer = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.Retailer);
                }
            }
        }

        public string Technician
        {
            get => this.technician;
            set
            {
                if (this.technician != value)
                {
                    this.AddTransactionTask(technician, value, GradingDefinitionProperties.Technician);
                    this.technician = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.Technician);
                }
            }
        }

        /// <summary>
        /// Held as free text, unlike GaugeId, which is a byte. Save writes it under "k0", and
        /// version 1 files read it from "L".
        /// </summary>
        public string LinkingGauge
        {
            get => this.linkingGauge;
            set
            {
                if (this.linkingGauge != value)
                {
                    this.AddTransactionTask(linkingGauge, value, GradingDefinitionProperties.LinkingGauge);
                    this.linkingGauge = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.LinkingGauge);
                }
            }
        }

        public string LinkingMaterial
        {
            get => this.linkingMaterial;
            set
            {
                if (this.linkingMaterial != value)
                {
                    this.AddTransactionTask(linkingMaterial, value, GradingDefinitionProperties.LinkingMaterial);
                    this.linkingMaterial = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.LinkingMaterial);
                }
            }
        }

        /// <summary>
        /// Stored in Save under "k2". Version 1 files read it from "E", and versions 2 to 4 read it
        /// from XmlKind.comment.
        /// </summary>
        public string Comment
        {
            get => this.comment;
            set
            {
                if (this.comment != value)
                {
                    this.AddTransactionTask(comment, value, GradingDefinitionProperties.Comment);
                    this.comment = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.Comment);
                }
            }
        }


        /// <summary>
        /// XmlIgnore keeps XmlSerializer away from the GDI+ object. The byte array property next to
        /// it carries the same picture as serialisable data.
        /// </summary>
        [XmlIgnore]
        public Bitmap? Image1
        {
            // Decodes the stored bytes on every read and returns a new Bitmap that the caller owns
            // and should dispose. Null bytes give null, not an empty image.
            get
            {
                Bitmap? result;
                if (this.image1AsData != null)
                {
                    // GDI+ requires the source stream to stay open for the life of an image made
                    // by Image.FromStream. Copying into a new Bitmap detaches the result, so both
                    // the stream and the temporary image can be disposed here.
                    using (var ms = new MemoryStream(this.image1AsData))
                    using (var image = Image.FromStream(ms))
                    {
                        result = new Bitmap(image);
                    }
                }
                else
                {
                    return null;
                }
                return result;
            }
            // Re-encodes any bitmap as PNG and stores the bytes through Image1AsData. The change
            // therefore goes through the transaction, modified flag and event path. Assigning null
            // clears the image by the same path.
            set
            {
                if (value != null)
                {
                    // Convert Bitmap to ByteArray
                    using (var newBitmap = new Bitmap(value))
                    {
                        using (var ms = new MemoryStream())
                        {
                            // Each call produces a new array. Because the byte-array setter
                            // compares references, assigning the same picture again still counts
                            // as a change.
                            newBitmap.Save(ms, ImageFormat.Png);
                            this.Image1AsData = ms.ToArray();
                        }
                    }
                }
                else
                {
                    this.Image1AsData = null;
                }
            }
        }

        /// <summary>
        /// The inequality test compares array references, not contents. Two arrays with identical
        /// bytes are treated as different, while reassigning the very same array instance is
        /// ignored.
        /// </summary>
        public byte[]? Image1AsData
        {
            get => this.image1AsData;
            set
            {
                if (this.image1AsData != value)
                {
                    this.AddTransactionTask(image1AsData, value, GradingDefinitionProperties.Image1AsData);
                    this.image1AsData = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.Image1AsData);
                }
            }
        }


        /// <summary>
        /// Computed on each read: the bytes are decoded into a Bitmap, then converted into a scaled
        /// WPF image. A binding that reads this twice gets two separate objects.
        /// </summary>
        public BitmapSource? ImageSource1 => GetBitmapImageFromBitmap(this.Image1);

        /// <summary>
        /// Same decode-on-read and PNG-on-write handling as Image1, backed by image2AsData.
        /// </summary>
        [XmlIgnore]
        public Bitmap? Image2
        {
            get
            {
                Bitmap? result;
                if (this.image2AsData != null)
                {
                    using (var ms = new MemoryStream(this.image2AsData))
                    using (var image = Image.FromStream(ms))
                    {
                        result = new Bitmap(image);
                    }
                }
                else
                {
                    return null;
                }
                return result;
            }
            // Routes through Image2AsData, so undo, the modified flag and the Image2AsData change
            // event all apply. No separate event exists for the Bitmap view.
            set
            {
                if (value != null)
                {
                    // Convert Bitmap to ByteArray
                    using (var newBitmap = new Bitmap(value))
                    {
                        using (var ms = new MemoryStream())
                        {
                            newBitmap.Save(ms, ImageFormat.Png);
                            this.Image2AsData = ms.ToArray();
                        }
                    }
                }
                else
                {
                    this.Image2AsData = null;
                }
            }
        }

        /// <summary>
        /// Reference comparison as for Image1AsData. Process restores the recorded array for undo
        /// and redo.
        /// </summary>
        public byte[]? Image2AsData
        {
            get => this.image2AsData;
            set
            {
                if (this.image2AsData != value)
                {
                    this.AddTransactionTask(image2AsData, value, GradingDefinitionProperties.Image2AsData);
                    this.image2AsData = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.Image2AsData);
                }
            }
        }


        /// <summary>
        /// Preview of Image2, rebuilt on every read through GetBitmapImageFromBitmap.
        /// </summary>
        public BitmapSource? ImageSource2 => GetBitmapImageFromBitmap(this.Image2);

        /// <summary>
        /// Third picture slot, handled like Image1 and Image2. Only format version 4 saves and
        /// loads it.
        /// </summary>
        [XmlIgnore]
        public Bitmap? ImageCompanyLogo
        {
            get
            {
                Bitmap? result;


                if (this.imageCompanyLogoAsData != null)
                {
                    // Reads through the public property, which returns the same field that was
                    // just null-checked.
                    using (var ms = new MemoryStream(this.ImageCompanyLogoAsData!))
                    using (var image = Image.FromStream(ms))
                    {
                        result = new Bitmap(image);
                    }
                }
                else
                {
                    return null;
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // Convert Bitmap to ByteArray
                    using (var newBitmap = new Bitmap(value))
                    {
                        using (var ms = new MemoryStream())
                        {
                            newBitmap.Save(ms, ImageFormat.Png);
                            this.ImageCompanyLogoAsData = ms.ToArray();
                        }
                    }
                }
                else
                {
                    this.ImageCompanyLogoAsData = null;
                }
            }
        }

        /// <summary>
        /// Saved as attribute "k5" in version 4 only. Version 3 saving drops it, and loading
        /// version 1 to 3 leaves whatever value is already present.
        /// </summary>
        public byte[]? ImageCompanyLogoAsData
        {
            get => this.imageCompanyLogoAsData;
            set
            {
                if (this.imageCompanyLogoAsData != value)
                {
                    this.AddTransactionTask(imageCompanyLogoAsData, value, GradingDefinitionProperties.ImageCompanyLogoAsData);
                    this.imageCompanyLogoAsData = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.ImageCompanyLogoAsData);
                }
            }
        }

        /// <summary>
        /// Logo preview, scaled and centred into the 300 by 200 box when larger than that.
        /// </summary>
        public BitmapSource? ImageCompanyLogoSource => GetBitmapImageFromBitmap(this.ImageCompanyLogo);

        /// <summary>
        /// Internal setter used by Process and CopyTo to swap in a whole array. The inequality test
        /// compares references, so an array with equal content still counts as a change.
        /// </summary>
        public (string FieldName, string FieldValue)[] CustomerFields
        {
            get => this.customerFields;
            internal set
            {
                if (this.customerFields != value)
                {
                    this.AddTransactionTask(customerFields, value, GradingDefinitionProperties.CustomerFields);
                    this.customerFields = value;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.CustomerFields);
                }
            }
        }

        /// <summary>
        /// Updates the first entry whose name matches, or appends a new entry. For [("Size","M")],
        /// calling with ("Size","L") replaces index 0 and returns false. Calling with
        /// ("Color","red") appends and returns true. Calling with ("Size","M") changes nothing,
        /// records nothing and returns false. So true means only that an entry was added.
        /// </summary>
        public bool SetCustomerField(string fieldName, string value)
        {
            // Works on a copy, so the array still held in customerFields can be handed to the
            // transaction as the unchanged old value.
            var newCustomerFields = this.customerFields.ToArray();

            for (var i = 0; i < newCustomerFields.Length; i++)
            {
                // Indexes into the original array, which has the same length and order as the
                // copy. The loop returns at the first match, so of duplicate names only the first
                // is updated.
                if (this.customerFields[i].FieldName == fieldName)
                {
                    if (this.customerFields[i].FieldValue == value)
                    {
                        return false;
                    }
                    this.AddTransactionTask(customerFields, newCustomerFields, GradingDefinitionProperties.CustomerFields);
                    // Tuples are value types, so this writes into the copy's element only; the
                    // original array keeps the old value.
                    newCustomerFields[i].FieldValue = value;
                    this.customerFields = newCustomerFields;
                    this.gradingData?.SetModified();
                    this.FireChangedEvent(GradingDefinitionProperties.CustomerFields);
                    return false;
                }
            }

            // No name matched, so the new entry goes to the end and the existing order is kept for
            // Save.
            newCustomerFields = this.customerFields.Append((fieldName, value)).ToArray();
            this.AddTransactionTask(customerFields, newCustomerFields, GradingDefinitionProperties.CustomerFields);
            this.customerFields = newCustomerFields;
            this.gradingData?.SetModified();
            this.FireChangedEvent(GradingDefinitionProperties.CustomerFields);
            return true;
        }

        /// <summary>
        /// Drops every entry with this name, not just the first. For
        /// [("A","1"),("B","2"),("A","3")], removing "A" leaves [("B","2")] and returns true. An
        /// unknown name leaves the array, history and event untouched and returns false.
        /// </summary>
        public bool RemoveCustomerField(string fieldName)
        {
            var newCustomerFields = this.customerFields.Where(f => f.FieldName != fieldName).ToArray();
            // A length difference is the only sign that something was removed, since the filtered
            // array is always a new instance.
            if (this.customerFields.Length != newCustomerFields.Length)
            {
                this.AddTransactionTask(customerFields, newCustomerFields, GradingDefinitionProperties.CustomerFields);
                this.customerFields = newCustomerFields;
                this.gradingData?.SetModified();
                this.FireChangedEvent(GradingDefinitionProperties.CustomerFields);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Renames every entry with the old name and keeps each entry's position and value. For
        /// [("A","1"),("B","2")], renaming "A" to "C" yields [("C","1"),("B","2")] and returns
        /// true. The result can hold duplicate names if the new name already exists.
        /// </summary>
        public bool RenameCustomerField(string oldFieldName, string newFieldName)
        {
            var anyRenamed = false;
            var newCustomerFields = new List<(string FieldName, string FieldValue)>();
            foreach (var (fieldName, fieldValue) in this.customerFields)
            {
                if (fieldName != oldFieldName)
                {
                    newCustomerFields.Add((fieldName, fieldValue));
                }
                else
                {
                    newCustomerFields.Add((newFieldName, fieldValue));
                    anyRenamed = true;
                }
            }
            // Only a real match records a transaction and raises the event. Otherwise the method
            // returns false and changes nothing.
            if (anyRenamed)
            {
                var newCustomerFieldsArray = newCustomerFields.ToArray();
                AddTransactionTask(customerFields, newCustomerFieldsArray, GradingDefinitionProperties.CustomerFields);
                this.customerFields = newCustomerFieldsArray;
                this.gradingData?.SetModified();
                this.FireChangedEvent(GradingDefinitionProperties.CustomerFields);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assigns through the target's public setters, so each differing value is recorded in the
        /// target's transaction history and raises the target's Changed event. The final line casts
        /// to GradingDefinition, so a target of any other IGradingDefinition type throws
        /// InvalidCastException after all other values have been copied.
        /// </summary>
        public void CopyTo(IGradingDefinition targetGradingDefinition)
        {
            targetGradingDefinition.DeliverDate = this.DeliverDate;
            targetGradingDefinition.KnittingTechnology = this.KnittingTechnology;
            targetGradingDefinition.GaugeId = this.GaugeId;

            targetGradingDefinition.Season = this.Season;
            targetGradingDefinition.StyleNumber = this.StyleNumber;
            targetGradingDefinition.CustomerNumber = this.CustomerNumber;
            targetGradingDefinition.Customer = this.Customer;
            targetGradingDefinition.ArticleDescription = this.ArticleDescription;
            targetGradingDefinition.Retailer = this.Retailer;
            targetGradingDefinition.Technician = this.Technician;

            targetGradingDefinition.LinkingGauge = this.LinkingGauge;
            targetGradingDefinition.LinkingMaterial = this.LinkingMaterial;
            targetGradingDefinition.Comment = this.Comment;

            // Image byte arrays are assigned by reference, so source and target share the same
            // arrays. The customer fields, by contrast, are copied with ToArray.
            targetGradingDefinition.Image1AsData = this.Image1AsData;
            targetGradingDefinition.Image2AsData = this.Image2AsData;
            targetGradingDefinition.ImageCompanyLogoAsData = this.ImageCompanyLogoAsData;

            ((GradingDefinition)targetGradingDefinition).CustomerFields = this.customerFields.ToArray();
        }

        #endregion

        /// <summary>
        /// Turns a GDI+ bitmap into a WPF BitmapImage for display. Null input gives null. An image
        /// within 300 by 200 keeps its own size; a larger one is scaled to fit while keeping its
        /// aspect ratio and is centred on a 300 by 200 canvas.
        /// </summary>
        private BitmapImage? GetBitmapImageFromBitmap(Bitmap? origBitmap)
        {
            if (origBitmap != null)
            {
                var colorSavedBitmap = origBitmap;
                // Oversized in either direction triggers scaling. For example, 320 by 100 is
                // scaled although it is not too tall.
                if (origBitmap.Width > MAX_IMAGE_WIDTH || origBitmap.Height > MAX_IMAGE_HEIGHT)
                {
                    // Compares the two aspect ratios by cross-multiplying, which avoids
                    // floating-point division. Integer division in the size calculations truncates
                    // toward zero.
                    int x, y, imageWidth, imageHeight;

                    // An image narrower than 3:2 is fitted to the height and centred horizontally.
                    // For example, 200 x 400 becomes 100 x 200, drawn at x = (300 - 100) / 2 = 100.
                    if (origBitmap.Height * MAX_IMAGE_WIDTH > origBitmap.Width * MAX_IMAGE_HEIGHT)
                    {
                        imageWidth = origBitmap.Width * MAX_IMAGE_HEIGHT / origBitmap.Height;
                        imageHeight = MAX_IMAGE_HEIGHT;
                        x = (MAX_IMAGE_WIDTH - imageWidth) / 2;
                        y = 0;
                    }
                    else
                    {
                        // An image at least as wide as 3:2 is fitted to the width and centred
                        // vertically. For example, 600 by 200 becomes 300 by 100 at y = (200 -
                        // 100) / 2 = 50. An exact 3:2 image such as 600 by 400 lands here and
                        // fills the canvas at 0, 0.
                        imageWidth = MAX_IMAGE_WIDTH;
                        imageHeight = origBitmap.Height * MAX_IMAGE_WIDTH / origBitmap.Width;
                        x = 0;
                        y = (MAX_IMAGE_HEIGHT - imageHeight) / 2;
                    }
                    // The new canvas is the full box, so the strips left beside or above the
                    // scaled picture stay at the new bitmap's initial pixel value.
                    colorSavedBitmap = new Bitmap(MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT);
                    using (var gr = Graphics.FromImage(colorSavedBitmap))
                    {
                        // Bicubic interpolation with high-quality compositing keeps downscaled
                        // pictures smooth instead of using the cheaper default sampling.
                        gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        gr.DrawImage(origBitmap, x, y, imageWidth, imageHeight);
                    }
                }

                // The result is filled from a stream in BMP format. WPF requires StreamSource and
                // the options to be set between BeginInit and EndInit.
                var result = new BitmapImage();

                var ms = new MemoryStream();
                // Save leaves the stream positioned at its end. Resetting Position to 0 lets the
                // decoder read the picture from the start instead of finding no data.
                colorSavedBitmap.Save(ms, ImageFormat.Bmp);
                ms.Position = 0;
                result.BeginInit();
                result.StreamSource = ms;
                result.CreateOptions = BitmapCreateOptions.None;
                result.CacheOption = BitmapCacheOption.Default;
                result.EndInit();
                return result;
            }
            return null;
        }
        /// <summary>
        /// Single place that raises Changed. Every accepted change passes its property id here
        /// after the new value is stored.
        /// </summary>
        private void FireChangedEvent(GradingDefinitionProperties property) => this.changedEvent.FireEvent(this, new EventArgs<GradingDefinitionProperties>(property));

        #region ITransactionProcessor implementation
        /// <summary>
        /// Undo assigns the recorded old value and any other process type assigns the new one, each
        /// through the public setter for the recorded property. The cast in each case must match
        /// the type that setter passes to AddTransactionTask; changing a field's type means
        /// changing both places.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            var dataContractProperties = dataTaskRef.Property;
            // A task whose property is not a GradingDefinitionProperties value is ignored without
            // error.
            if (dataContractProperties is GradingDefinitionProperties)
            {
                switch ((GradingDefinitionProperties)dataContractProperties)
                {
                    case GradingDefinitionProperties.DeliverDate:
                        // For example, if DeliverDate was changed from A to B, Undo sets it back
                        // to A and redo sets B. The setter's equality check skips the work when
                        // the value already matches.
                        this.DeliverDate = processType == ProcessType.Undo ? ((IDataTaskRef<DateTime>)dataTaskRef).OldValue : ((IDataTaskRef<DateTime>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.KnittingTechnology:
                        this.KnittingTechnology = processType == ProcessType.Undo ? ((IDataTaskRef<KnittingTechnology>)dataTaskRef).OldValue : ((IDataTaskRef<KnittingTechnology>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.GaugeId:
                        this.GaugeId = processType == ProcessType.Undo ? ((IDataTaskRef<byte>)dataTaskRef).OldValue : ((IDataTaskRef<byte>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.Season:
                        this.Season = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.StyleNumber:
                        this.StyleNumber = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.CustomerNumber:
                        this.CustomerNumber = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.Customer:
                        this.Customer = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.ArticleDescription:
                        this.ArticleDescription = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.Retailer:
                        this.Retailer = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.Technician:
                        this.Technician = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.LinkingGauge:
                        this.LinkingGauge = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.LinkingMaterial:
                        this.LinkingMaterial = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.Comment:
                        this.Comment = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.Image1AsData:
                        // Image tasks carry the byte array as recorded. Undo restores that array
                        // instance, including null when no image existed before.
                        this.Image1AsData = processType == ProcessType.Undo ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.Image2AsData:
                        this.Image2AsData = processType == ProcessType.Undo ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.ImageCompanyLogoAsData:
                        this.ImageCompanyLogoAsData = processType == ProcessType.Undo ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue;
                        break;
                    case GradingDefinitionProperties.CustomerFields:
                        // Customer-field tasks hold whole arrays, so one undo restores the
                        // complete list as it stood before a SetCustomerField, RemoveCustomerField
                        // or RenameCustomerField call.
                        this.CustomerFields = processType == ProcessType.Undo ? ((IDataTaskRef<(string FieldName, string FieldValue)[]>)dataTaskRef).OldValue : ((IDataTaskRef<(string FieldName, string FieldValue)[]>)dataTaskRef).NewValue;
                        break;
                    default:
                        // A GradingDefinitionProperties value without a case here throws. A new
                        // property needs its own case in this switch.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        /// <summary>
        /// Forwards every change to the shared transaction manager together with this processor,
        /// which the manager can later call back through Process.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When no manager instance exists, the null-conditional call does nothing and the
            // change is simply not recorded.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        #endregion

        #region Implementing ISchemaProcessor
        /// <summary>
        /// Writes the fields as attributes and customer fields as "n0" child elements of
        /// targetNode, in the layout of the format version the schema selects. It returns the node
        /// when anything was written, null when the schema turns this data off, and throws for a
        /// version it does not know.
        /// </summary>
        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema entry selects the layout. -1 means this data is not stored; 3 and 4
            // differ only in the logo attribute.
            switch (schema[StorageDataIdentifier.dataset062])
            {
                // Returns before touching targetNode, so the caller receives null and the node
                // stays empty.
                case -1:
                    return null;
                case 3:
                    // Zero ticks are left out, so loading such a node keeps the delivery date
                    // already in the object.
                    if (this.DeliverDate.Ticks != 0)
                    {
                        targetNode.SetAttributeValue("s0", this.DeliverDate.Ticks);
                    }
                    if (true /* this.knittingTechnology != KnittingTechnology.NotAssigned: other version, KnittingTechnology holds no NotAssigned */)
                    {
                        targetNode.SetAttributeValue("s1", this.knittingTechnology);
                    }
                    // A gauge id of zero is skipped, matching the unset value of the field.
                    if (this.gaugeId != 0)
                    {
                        targetNode.SetAttributeValue("s2", this.gaugeId);
                    }
                    // Each text field is written only when non-empty, so attribute count varies
                    // with content.
                    if (!string.IsNullOrEmpty(this.season))
                    {
                        targetNode.SetAttributeValue("s3", this.season);
                    }
                    if (!string.IsNullOrEmpty(this.styleNumber))
                    {
                        targetNode.SetAttributeValue("s4", this.styleNumber);
                    }
                    if (!string.IsNullOrEmpty(this.customerNumber))
                    {
                        targetNode.SetAttributeValue("s5", this.customerNumber);
                    }
                    if (!string.IsNullOrEmpty(this.customer))
                    {
                        targetNode.SetAttributeValue("s6", this.customer);
                    }
                    if (!string.IsNullOrEmpty(this.articleDescription))
                    {
                        targetNode.SetAttributeValue("s7", this.articleDescription);
                    }
                    if (!string.IsNullOrEmpty(this.retailer))
                    {
                        targetNode.SetAttributeValue("s8", this.retailer);
                    }
                    if (!string.IsNullOrEmpty(this.technician))
                    {
                        targetNode.SetAttributeValue("s9", this.technician);
                    }
                    if (!string.IsNullOrEmpty(this.linkingGauge))
                    {
                        targetNode.SetAttributeValue("k0", this.linkingGauge);
                    }
                    if (!string.IsNullOrEmpty(this.linkingMaterial))
                    {
                        targetNode.SetAttributeValue("k1", this.linkingMaterial);
                    }
                    if (!string.IsNullOrEmpty(this.comment))
                    {
                        targetNode.SetAttributeValue("k2", this.comment);
                    }
                    // Images are stored as Base64 text inside attributes. Version 3 writes only
                    // the first two; the logo has no slot in this layout.
                    if (this.image1AsData != null)
                    {
                        targetNode.SetAttributeValue("k3", Convert.ToBase64String(this.image1AsData));
                    }
                    if (this.image2AsData != null)
                    {
                        targetNode.SetAttributeValue("k4", Convert.ToBase64String(this.image2AsData));
                    }
                    // Each customer field becomes one "n0" child with the name in attribute "k5"
                    // and the value as element text. Order is preserved, and an empty value still
                    // produces an element.
                    foreach (var (fieldName, fieldValue) in this.customerFields)
                    {
                        var customerFieldElement = new YElement("n0");
                        customerFieldElement.SetAttributeValue("k5", fieldName);
                        customerFieldElement.Value = fieldValue;
                        targetNode.Add(customerFieldElement);
                    }
                    // Stamps the schema version into "v" only when something was written, so an
                    // empty node stays without attributes.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset062]);
                    }
                    break;
                // Same layout as version 3 plus the company logo in attribute "k5" of the node
                // itself.
                case 4:
                    if (this.DeliverDate.Ticks != 0)
                    {
                        targetNode.SetAttributeValue("s0", this.DeliverDate.Ticks);
                    }
                    if (true /* this.knittingTechnology != KnittingTechnology.NotAssigned: other version, KnittingTechnology holds no NotAssigned */)
                    {
                        targetNode.SetAttributeValue("s1", this.knittingTechnology);
                    }
                    if (this.gaugeId != 0)
                    {
                        targetNode.SetAttributeValue("s2", this.gaugeId);
                    }
                    if (!string.IsNullOrEmpty(this.season))
                    {
                        targetNode.SetAttributeValue("s3", this.season);
                    }
                    if (!string.IsNullOrEmpty(this.styleNumber))
                    {
                        targetNode.SetAttributeValue("s4", this.styleNumber);
                    }
                    if (!string.IsNullOrEmpty(this.customerNumber))
                    {
                        targetNode.SetAttributeValue("s5", this.customerNumber);
                    }
                    if (!string.IsNullOrEmpty(this.customer))
                    {
                        targetNode.SetAttributeValue("s6", this.customer);
                    }
                    if (!string.IsNullOrEmpty(this.articleDescription))
                    {
                        targetNode.SetAttributeValue("s7", this.articleDescription);
                    }
                    if (!string.IsNullOrEmpty(this.retailer))
                    {
                        targetNode.SetAttributeValue("s8", this.retailer);
                    }
                    if (!string.IsNullOrEmpty(this.technician))
                    {
                        targetNode.SetAttributeValue("s9", this.technician);
                    }
                    if (!string.IsNullOrEmpty(this.linkingGauge))
                    {
                        targetNode.SetAttributeValue("k0", this.linkingGauge);
                    }
                    if (!string.IsNullOrEmpty(this.linkingMaterial))
                    {
                        targetNode.SetAttributeValue("k1", this.linkingMaterial);
                    }
                    if (!string.IsNullOrEmpty(this.comment))
                    {
                        targetNode.SetAttributeValue("k2", this.comment);
                    }
                    if (this.image1AsData != null)
                    {
                        targetNode.SetAttributeValue("k3", Convert.ToBase64String(this.image1AsData));
                    }
                    if (this.image2AsData != null)
                    {
                        targetNode.SetAttributeValue("k4", Convert.ToBase64String(this.image2AsData));
                    }
                    if (this.imageCompanyLogoAsData != null)
                    {
                        targetNode.SetAttributeValue("k5", Convert.ToBase64String(this.imageCompanyLogoAsData));
                    }
                    // The "k5" used on each "n0" child belongs to that child element, so it does
                    // not collide with the logo attribute of the same name on targetNode.
                    foreach (var (fieldName, fieldValue) in this.customerFields)
                    {
                        var customerFieldElement = new YElement("n0");
                        customerFieldElement.SetAttributeValue("k5", fieldName);
                        customerFieldElement.Value = fieldValue;
                        targetNode.Add(customerFieldElement);
                    }
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset062]);
                    }
                    break;
                default:
                    // An unknown version aborts the save with an exception naming this type and
                    // the version number.
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + schema[StorageDataIdentifier.dataset062]);
            }
            // In versions 3 and 4 "s1" is set unconditionally, so after those cases the node has
            // attributes and is returned.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads the node in the layout given by its version and assigns the fields directly,
        /// without transactions, modified flag or events, except for version 1 image elements.
        /// Fields missing from the file keep their current values. Only a node without a version
        /// returns false; an unsupported version is reported but still returns true.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                // No version on the node: an error is logged as a wrong node and nothing is read.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Version 1 uses single-letter attribute names, plus "t0" and "t1" for images.
                // Unknown attributes are ignored here without a warning, unlike in the later
                // versions.
                case 1:
                    for (var moreAttributes = node.AttribIteratorFirst(); moreAttributes; moreAttributes = node.AttribIteratorNext())
                    {
                        var attributeName = node.AttribIteratorName;
                        switch (attributeName)
                        {
                            case "D":
                                // continue skips the rest of this attribute and moves the outer
                                // loop on to the next one, so the field keeps its previous value.
                                if (!node.AttribIteratorValue(out long value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                // Ticks outside the range DateTime accepts make the constructor
                                // throw ArgumentOutOfRangeException, which is not caught here.
                                this.deliverDate = new DateTime(value);
                                break;
                            case "K":
                                // Enum.TryParse also accepts numeric text and sets the field to
                                // the enum's default when it fails. An invalid value is therefore
                                // reported, and the field is left at that default.
                                if (!node.AttribIteratorValue(out string knittingTechnology) || !Enum.TryParse(knittingTechnology, out this.knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "G":
                                if (!node.AttribIteratorValue(out this.gaugeId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "S":
                                if (!node.AttribIteratorValue(out this.season))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "N":
                                if (!node.AttribIteratorValue(out this.styleNumber))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "B":
                                if (!node.AttribIteratorValue(out this.customerNumber))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "C":
                                if (!node.AttribIteratorValue(out this.customer))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "A":
                                if (!node.AttribIteratorValue(out this.articleDescription))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "R":
                                if (!node.AttribIteratorValue(out this.retailer))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "T":
                                if (!node.AttribIteratorValue(out this.technician))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "L":
                                if (!node.AttribIteratorValue(out this.linkingGauge))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "M":
                                if (!node.AttribIteratorValue(out this.linkingMaterial))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "E":
                                if (!node.AttribIteratorValue(out this.comment))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case "t0":
                                if (!node.AttribIteratorValue(out string data1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                // Convert.FromBase64String throws FormatException on malformed
                                // text; only a missing or unreadable attribute is reported through
                                // FileReportWriter.
                                this.image1AsData = Convert.FromBase64String(data1);
                                break;
                            case "t1":
                                if (!node.AttribIteratorValue(out string data2))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.image2AsData = Convert.FromBase64String(data2);
                                break;
                            default:
                                break;
                        }
                    }
                    // Version 1 can also hold images as "I1" and "I2" child elements. These run
                    // after the attributes, so they replace "t0" and "t1" when both exist.
                    foreach (var subNode in node.Elements())
                    {
                        switch (subNode.Name.LocalName)
                        {
                            case "I1":
                                // Unlike the rest of Load, this goes through the Image1 setter.
                                // The picture is re-encoded as PNG, recorded with the transaction
                                // manager, marks the owner modified and raises Changed.
                                this.Image1 = new Bitmap(new MemoryStream(Convert.FromBase64String(subNode.Value)));
                                break;
                            case "I2":
                                this.Image2 = new Bitmap(new MemoryStream(Convert.FromBase64String(subNode.Value)));
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // Version 2 identifies attributes by XmlKind instead of by name. It has no
                // customer fields or logo, so those keep their current values.
                case 2:
                    // The iterator yields XmlKind.NotAssigned once all attributes have been
                    // visited, which ends the loop.
                    for (var attributeId = node.AttribIteratorXmlKindFirst(); attributeId != XmlKind.NotAssigned; attributeId = node.AttribIteratorXmlKindNext())
                    {
                        switch (attributeId)
                        {
                            // The version attribute was already consumed by the outer switch and
                            // carries no field value.
                            case XmlKind.VERSION:
                                break;
                            case XmlKind.deliver_date:
                                if (!node.AttribIteratorValue(out long value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.deliverDate = new DateTime(value);
                                break;
                            case XmlKind.knitting_tech:
                                if (!node.AttribIteratorValue(out string knittingTechnology) || !Enum.TryParse(knittingTechnology, out this.knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.gauge_id:
                                if (!node.AttribIteratorValue(out this.gaugeId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.season:
                                if (!node.AttribIteratorValue(out this.season))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.style_number:
                                if (!node.AttribIteratorValue(out this.styleNumber))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.customer_nbr:
                                if (!node.AttribIteratorValue(out this.customerNumber))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.customer:
                                if (!node.AttribIteratorValue(out this.customer))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.art_field:
                                if (!node.AttribIteratorValue(out this.articleDescription))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.retailer:
                                if (!node.AttribIteratorValue(out this.retailer))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.technician:
                                if (!node.AttribIteratorValue(out this.technician))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.linking_gauge:
                                if (!node.AttribIteratorValue(out this.linkingGauge))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.linking_material:
                                if (!node.AttribIteratorValue(out this.linkingMaterial))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.comment:
                                if (!node.AttribIteratorValue(out this.comment))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                break;
                            case XmlKind.data:
                                if (!node.AttribIteratorValue(out string data1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.image1AsData = Convert.FromBase64String(data1);
                                break;
                            case XmlKind.data_2:
                                if (!node.AttribIteratorValue(out string data2))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.image2AsData = Convert.FromBase64String(data2);
                                break;
                            default:
                                // An unrecognised attribute is kept out of the object but reported
                                // as a warning, so a newer or damaged file shows in the file
                                // report.
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeId, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                // Version 3 reads the same attributes as version 2 plus the "n0" customer-field
                // children.
                case 3:
                    // The list is collected first and assigned once the children are read, so
                    // customerFields is replaced by exactly the fields in the file.
                    var tempCustomerFields = new List<(string FieldName, string FieldValue)>();
                    {
                        for (var attributeId = node.AttribIteratorXmlKindFirst(); attributeId != XmlKind.NotAssigned; attributeId = node.AttribIteratorXmlKindNext())
                        {
                            switch (attributeId)
                            {
                                case XmlKind.VERSION:
                                    break;
                                case XmlKind.deliver_date:
                                    if (!node.AttribIteratorValue(out long value))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    this.deliverDate = new DateTime(value);
                                    break;
                                case XmlKind.knitting_tech:
                                    if (!node.AttribIteratorValue(out string knittingTechnology) || !Enum.TryParse(knittingTechnology, out this.knittingTechnology))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.gauge_id:
                                    if (!node.AttribIteratorValue(out this.gaugeId))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.season:
                                    if (!node.AttribIteratorValue(out this.season))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.style_number:
                                    if (!node.AttribIteratorValue(out this.styleNumber))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.customer_nbr:
                                    if (!node.AttribIteratorValue(out this.customerNumber))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.customer:
                                    if (!node.AttribIteratorValue(out this.customer))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.art_field:
                                    if (!node.AttribIteratorValue(out this.articleDescription))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.retailer:
                                    if (!node.AttribIteratorValue(out this.retailer))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.technician:
                                    if (!node.AttribIteratorValue(out this.technician))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.linking_gauge:
                                    if (!node.AttribIteratorValue(out this.linkingGauge))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.linking_material:
                                    if (!node.AttribIteratorValue(out this.linkingMaterial))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.comment:
                                    if (!node.AttribIteratorValue(out this.comment))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.data:
                                    if (!node.AttribIteratorValue(out string data1))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    this.image1AsData = Convert.FromBase64String(data1);
                                    break;
                                case XmlKind.data_2:
                                    if (!node.AttribIteratorValue(out string data2))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    this.image2AsData = Convert.FromBase64String(data2);
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attributeId, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        // Walks the child elements by XmlKind; subNode refers to the current child
                        // on each pass.
                        for (var subNodeId = node.ElementIteratorXmlKindFirst(out YElement subNode); subNodeId != XmlKind.NotAssigned; subNodeId = node.ElementIteratorXmlKindNext(subNode))
                        {
                            switch (subNodeId)
                            {
                                case XmlKind.n0:
                                    // Moves the child's attribute cursor to its first attribute so
                                    // the following read takes that attribute's value as the field
                                    // name.
                                    subNode.AttribIteratorFirst();
                                    if (subNode.AttribIteratorValue(out string fieldName))
                                    {
                                        // The element text becomes the field value. A child whose
                                        // attribute cannot be read is dropped without a report.
                                        tempCustomerFields.Add((fieldName, subNode.Value));
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        // Replaces the whole array, even with an empty one when the node has no
                        // "n0" children.
                        this.customerFields = tempCustomerFields.ToArray();
                    }
                    break;
                // Version 4 adds the logo as XmlKind.data_3. C# switch sections share one scope,
                // so the list declared in case 3 is reused here by assignment.
                case 4:
                    tempCustomerFields = new List<(string FieldName, string FieldValue)>();
                    {
                        for (var attributeId = node.AttribIteratorXmlKindFirst(); attributeId != XmlKind.NotAssigned; attributeId = node.AttribIteratorXmlKindNext())
                        {
                            switch (attributeId)
                            {
                                case XmlKind.VERSION:
                                    break;
                                case XmlKind.deliver_date:
                                    if (!node.AttribIteratorValue(out long value))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    this.deliverDate = new DateTime(value);
                                    break;
                                case XmlKind.knitting_tech:
                                    if (!node.AttribIteratorValue(out string knittingTechnology) || !Enum.TryParse(knittingTechnology, out this.knittingTechnology))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.gauge_id:
                                    if (!node.AttribIteratorValue(out this.gaugeId))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.season:
                                    if (!node.AttribIteratorValue(out this.season))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.style_number:
                                    if (!node.AttribIteratorValue(out this.styleNumber))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.customer_nbr:
                                    if (!node.AttribIteratorValue(out this.customerNumber))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.customer:
                                    if (!node.AttribIteratorValue(out this.customer))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.art_field:
                                    if (!node.AttribIteratorValue(out this.articleDescription))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.retailer:
                                    if (!node.AttribIteratorValue(out this.retailer))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.technician:
                                    if (!node.AttribIteratorValue(out this.technician))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.linking_gauge:
                                    if (!node.AttribIteratorValue(out this.linkingGauge))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.linking_material:
                                    if (!node.AttribIteratorValue(out this.linkingMaterial))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.comment:
                                    if (!node.AttribIteratorValue(out this.comment))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    break;
                                case XmlKind.data:
                                    if (!node.AttribIteratorValue(out string data1))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    this.image1AsData = Convert.FromBase64String(data1);
                                    break;
                                case XmlKind.data_2:
                                    if (!node.AttribIteratorValue(out string data2))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    this.image2AsData = Convert.FromBase64String(data2);
                                    break;
                                case XmlKind.data_3:
                                    if (!node.AttribIteratorValue(out string data3))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeId, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    // The logo bytes are stored as decoded. A malformed Base64
                                    // value throws FormatException as for the other images.
                                    this.imageCompanyLogoAsData = Convert.FromBase64String(data3);
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attributeId, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        for (var subNodeId = node.ElementIteratorXmlKindFirst(out YElement subNode); subNodeId != XmlKind.NotAssigned; subNodeId = node.ElementIteratorXmlKindNext(subNode))
                        {
                            switch (subNodeId)
                            {
                                case XmlKind.n0:
                                    subNode.AttribIteratorFirst();
                                    if (subNode.AttribIteratorValue(out string fieldName))
                                    {
                                        tempCustomerFields.Add((fieldName, subNode.Value));
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        this.customerFields = tempCustomerFields.ToArray();
                    }
                    break;
                default:
                    // An unknown version is reported, and no field is changed.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            // Reached for every handled version, including after invalid values and unsupported
            // versions; callers learn about those only from the file report.
            return true;
        }
        #endregion
    }
