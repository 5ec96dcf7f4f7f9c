/*
 * Holds the descriptive metadata of one pattern collection and makes edits to it undoable and
 * observable. The metadata covers name, paths, id, customer and order fields, up to three images,
 * free key/value customer fields, a capped edit history and a thumbnail. Most setters compare the
 * new value with the old one, record both through AddTransactionTask, mark the owning
 * PatternCollection modified and raise Changed with the property that changed; Process later
 * replays those recorded values for undo or redo by assigning through the same setters. Images are
 * stored as encoded byte arrays and decoded into fresh Bitmap or scaled BitmapImage copies on each
 * read. Save writes the fields as short-named XML attributes and child elements in format version
 * 2 or 3, chosen by the storage schema, and Load reads them straight back into the fields, so
 * loading records no undo steps and raises no events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.Serialization;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;

// ReSharper disable RedundantEmptySwitchSection
// ReSharper disable InconsistentNaming

namespace Phx.Components.Data.PatternData.Pattern
{
    internal class PatternCollectionMetaData : IPatternCollectionMetaData, IDataContractRef, IDataContract
    {
        /// <summary>
        /// The owner passed to the constructor; most setters call its SetModified so that the
        /// collection learns about metadata edits.
        /// </summary>
        private readonly PatternCollection patternCollection;
        /// <summary>
        /// Created once for the same collection and never replaced; Load and CopyTo fill this same
        /// instance in place.
        /// </summary>
        private readonly Thumbnail         thumbnail;

        /// <summary>
        /// Holds the Changed subscribers; FireChangedEvent raises through it, passing the property
        /// that changed.
        /// </summary>
        private readonly WeakEvent changedEvent               = new WeakEvent();

        /// <summary>
        /// Edit log, trimmed to 20 entries by AddModificationToHistory; Load and CopyTo clear and
        /// refill it directly, without that trim and without raising events.
        /// </summary>
        private readonly List<ModificationHistoryItem> modificationHistory = new List<ModificationHistoryItem>();

        private string name              = string.Empty;
        private string filePath          = string.Empty;
        /// <summary>
        /// A new random id for each instance; Load replaces it from attribute m4, and CopyTo leaves
        /// the target's own id in place.
        /// </summary>
        private Guid   id                = Guid.NewGuid();

        private string     description    = string.Empty;

        #region New Properties for v3

        /// <summary>
        /// Bounds of the preview built by GetBitmapImageFromBitmap; larger images are fitted into a
        /// canvas of exactly this size.
        /// </summary>
        private const int MAX_IMAGE_WIDTH = 300;
        private const int MAX_IMAGE_HEIGHT = 200;
        /// <summary>
        /// Ordered key/value pairs whose keys are not forced to be unique. Each change through the
        /// methods below builds a new array and passes the previous array to AddTransactionTask as
        /// the old value.
        /// </summary>
        private (string Key, string Value)[]      customerFields = Array.Empty<(string, string)>();
        /// <summary>
        /// Starts as the local time of construction; Save writes it as a tick count under m5
        /// whenever that count is nonzero.
        /// </summary>
        private DateTime                          deliverDate    = DateTime.Now;
        private string                            season         = string.Empty;
        private string                            styleNumber    = string.Empty;
        private string                            customerNumber = string.Empty;
        private string                            customer       = string.Empty;
        private string                            articleDescription       = string.Empty;
        private string                            retailer       = string.Empty;
        private string                            technician     = string.Empty;
        /// <summary>
        /// Encoded image bytes, null when no image is set; the Bitmap and BitmapSource properties
        /// decode from these bytes on every read.
        /// </summary>
        private byte[]                            image1AsData;
        private byte[]                            image2AsData;
        /// <summary>
        /// Unlike the string fields above, this starts as null, and its setter stores null
        /// unchanged instead of turning it into an empty string.
        /// </summary>
        private string                            originalFilePath;
        private byte[]                            imageCompanyLogoAsData;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The thumbnail is bound to the same collection; every other field starts at its declared
        /// default, including a new random id.
        /// </summary>
        public PatternCollectionMetaData( PatternCollection patternCollection )
        {
            this.patternCollection = patternCollection;
            this.thumbnail         = new Thumbnail(this.patternCollection);
        }

        #endregion

        /// <summary>
        /// Subscribers receive the PatternCollectionMetaDataProperties value that names what
        /// changed, and are called only after the field already holds its new value.
        /// </summary>
        public event EventHandler<EventArgs<PatternCollectionMetaDataProperties>> Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        public string Name
        {
            get => this.name;

            // Null is stored as an empty string, so setting null on an empty name does nothing.
            // The steps run in a fixed order: the old and new values are recorded for undo before
            // the field is overwritten, then the collection is marked modified, then Changed
            // fires, so listeners read the new value.
            set
            {
                if( this.name == ( value ?? string.Empty ) )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.name,
                                        value ?? string.Empty,
                                        PatternCollectionMetaDataProperties.Name);

                this.name = value ?? string.Empty;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.Name );
            }
        }

        /// <summary>
        /// XmlIgnore keeps this out of XmlSerializer output. Save never writes it and Load never
        /// reads it, so it does not survive a save and load.
        /// </summary>
        [XmlIgnore]
        public string FilePath
        {
            get => this.filePath;

            // Follows the same steps as Name except that SetModified is not called, so changing
            // only the file path does not mark the collection modified.
            set
            {
                if( this.filePath == ( value ?? string.Empty ) )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.filePath,
                                        value ?? string.Empty,
                                        PatternCollectionMetaDataProperties.FilePath);

                this.filePath = value ?? string.Empty;
                this.FireChangedEvent( PatternCollectionMetaDataProperties.FilePath );
            }
        }

        public string OriginalFilePath 
        { 
            get => this.originalFilePath;

            // Null is accepted and stored as it is; Save writes m3 only when the value is neither
            // null nor empty.
            set
            { 
                if( this.originalFilePath == value )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.originalFilePath,
                                        value,
                                        PatternCollectionMetaDataProperties.OriginalFilePath);

                this.originalFilePath = value;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.OriginalFilePath );
            }
        }

        /// <summary>
        /// Read-only here; the value changes only when Load reads attribute m4.
        /// </summary>
        public Guid Id => this.id;

        /// <summary>
        /// Returns a new array snapshot on each call, so callers cannot change the internal list
        /// through the result.
        /// </summary>
        public IModificationHistoryItem[] ModificationHistory =>
            this.modificationHistory.Cast<IModificationHistoryItem>().ToArray();

        /// <summary>
        /// Appends the item, then trims. Once the count exceeds 20, the entry at index 1 is
        /// removed, so the first entry ever added stays and the second-oldest is dropped. Example:
        /// with 20 entries, adding a 21st removes the entry at index 1 and leaves 20. Only Changed
        /// fires; no undo task is recorded and the collection is not marked modified.
        /// </summary>
        internal void AddModificationToHistory( ModificationHistoryItem item )
        {
            this.modificationHistory.Add( item );
            if( this.modificationHistory.Count > 20 )
            {
                this.modificationHistory.RemoveAt( 1 );
            }

            this.FireChangedEvent( PatternCollectionMetaDataProperties.ModificationHistory );
        }

        #region IPatternCollectionMetaData Members

        #region New Properties for v3

        public string Description
        {
            get => this.description;

            // Null is normalised to an empty string, the same as Name; Save omits m2 when the
            // description is empty.
            set
            {
                if( this.description == ( value ?? string.Empty ) )
                {
                    return;
                }
                
                this.AddTransactionTask(
                                        this.description,
                                        value ?? string.Empty,
                                        PatternCollectionMetaDataProperties.Description);

                this.description = value ?? string.Empty;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.Description );
            }
        }

        public DateTime DeliverDate
        {
            get => this.deliverDate;
            set
            {
                // DateTime equality compares ticks only, so a value that differs only in
                // DateTimeKind counts as equal and is ignored.
                if (this.deliverDate == value)
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.deliverDate,
                                        value,
                                        PatternCollectionMetaDataProperties.DeliverDate);

                this.deliverDate = value;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.DeliverDate );
            }
        }

        public string Season
        {
            get => this.season;
            // Null is not normalised here, unlike Name; Save treats null and empty alike and
            // leaves m6 out.
            set
            {
                if( this.season == value )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.season,
                                        value,
                                        PatternCollectionMetaDataProperties.Season);

                this.season = value;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.Season );
            }
        }

        public string StyleNumber
        {
            get => this.styleNumber;
            // Like Season, null is stored as it is, and Save leaves m7 out for both null and
            // empty.
            set
            {
                if( this.styleNumber == value )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.styleNumber,
                                        value,
                                        PatternCollectionMetaDataProperties.StyleNumber);

                this.styleNumber = value;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.StyleNumber );
            }
        }

        public string CustomerNumber
        {
            get => this.customerNumber;

            // Null becomes an empty string; Save writes m8 only when the result is non-empty.
            set
            {
                if( this.customerNumber == ( value ?? string.Empty ) )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.customerNumber,
                                        value ?? string.Empty,
                                        PatternCollectionMetaDataProperties.CustomerNumber);

                this.customerNumber = value ?? string.Empty;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.CustomerNumber );
            }
        }

        public string Customer
        {
            get => this.customer;

            set
            {
                if( this.customer == ( value ?? string.Empty ) )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.customer,
                                        value ?? string.Empty,
                                        PatternCollectionMetaDataProperties.Customer);

                this.customer = value ?? string.Empty;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.Customer );
            }
        }

        /// <summary>
        /// A decoded view of ImageCompanyLogoAsData; with XmlIgnore, only the byte form is visible
        /// to XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public Bitmap? ImageCompanyLogo
        {
            get
            {
                if( this.imageCompanyLogoAsData == null )
                {
                    return null;
                }

                // Each read decodes the bytes again and returns a separate Bitmap, which the
                // caller then owns.
                using( MemoryStream? ms = new MemoryStream( this.ImageCompanyLogoAsData ) )
                using( Image img = Image.FromStream( ms ) )
                {
                    // A copy is returned, because an image read from a stream needs that stream
                    // open for its whole life.
                    return new Bitmap( img );
                }
            }

            // The incoming image is copied into a new Bitmap and encoded as PNG, and the bytes are
            // assigned through the ImageCompanyLogoAsData setter, which records the undo task,
            // calls SetModified and raises Changed. That setter compares arrays by reference, so
            // assigning the same picture again still counts as a change.
            set
            {
                if( value != null )
                {
                    using( Bitmap tempBitmap = new Bitmap( (Image)value ) )
                    {
                        // Privately used stream
                        using( MemoryStream? stream = new MemoryStream() )
                        {
                            tempBitmap.Save( stream, ImageFormat.Png );
                            this.ImageCompanyLogoAsData = stream.ToArray();
                        }
                    }
                }
                else
                {
                    // Null clears the stored bytes through the same setter, which does nothing if
                    // they are already null.
                    this.ImageCompanyLogoAsData = null;
                }

            }
        }


        /// <summary>
        /// The raw encoded bytes, saved as base64 under s7. The equality check compares array
        /// references, not contents.
        /// </summary>
        public byte[] ImageCompanyLogoAsData
        {
            get => this.imageCompanyLogoAsData;

            set
            {
                if( this.imageCompanyLogoAsData == value )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.imageCompanyLogoAsData,
                                        value,
                                        PatternCollectionMetaDataProperties.ImageCompanyLogoAsData);

                this.imageCompanyLogoAsData = value;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.ImageCompanyLogoAsData );
            }
        }

        /// <summary>
        /// Decodes and, if needed, scales the logo on each access; when no logo is stored the
        /// helper receives null and returns null.
        /// </summary>
        public BitmapSource ImageCompanyLogoSource => GetBitmapImageFromBitmap( this.ImageCompanyLogo );


        public string ArticleDescription
        {
            get => this.articleDescription;
            set
            {
                // Null becomes an empty string here; Save writes s6 only when the text is
                // non-empty.
                if( this.articleDescription == ( value ?? string.Empty ) )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.articleDescription,
                                        value ?? string.Empty,
                                        PatternCollectionMetaDataProperties.ArticleDescription);

                this.articleDescription = value ?? string.Empty;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.ArticleDescription );
            }
        }

        public string Retailer
        {
            get => this.retailer;
            set
            {
                // Null becomes an empty string; the value is saved under s1 when non-empty.
                if( this.retailer == ( value ?? string.Empty ) )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.retailer,
                                        value ?? string.Empty,
                                        PatternCollectionMetaDataProperties.Retailer);

                this.retailer = value ?? string.Empty;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.Retailer );
            }
        }

        public string Technician
        {
            get => this.technician;
            set
            {
                // Null becomes an empty string; the value is saved under s2 when non-empty.
                if( this.technician == ( value ?? string.Empty ) )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.technician,
                                        value ?? string.Empty,
                                        PatternCollectionMetaDataProperties.Technician);

                this.technician = value ?? string.Empty;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.Technician );
            }
        }

        /// <summary>
        /// A decoded view of Image1AsData, hidden from XmlSerializer like the logo.
        /// </summary>
        [XmlIgnore]
        public Bitmap? Image1
        {
            get
            {
                if( this.image1AsData == null )
                {
                    return null;
                }

                // As with the logo, every read decodes again and hands back a separate Bitmap.
                using( MemoryStream? ms = new MemoryStream( this.image1AsData ) )
                using( Image img = Image.FromStream( ms ) )
                {
                    return new Bitmap( img );
                }
            }

            // The image is re-encoded as PNG and stored through Image1AsData, so the undo record
            // and Changed event come from that setter; the new array always differs by reference
            // from the old one.
            set
            {
                if( value != null )
                {
                    using( Bitmap tempBitmap = new Bitmap( (Image)value ) )
                    {
                        // Privately used stream
                        using( MemoryStream? stream = new MemoryStream() )
                        {
                            tempBitmap.Save( stream, ImageFormat.Png );
                            this.Image1AsData = stream.ToArray();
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
        /// Saved as base64 under s3 in version 3 only; compared by reference in the check below.
        /// </summary>
        public byte[]? Image1AsData
        {
            get => this.image1AsData;

            set
            {
                if (this.image1AsData == value)
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.image1AsData,
                                        value,
                                        PatternCollectionMetaDataProperties.Image1AsData);

                this.image1AsData = value;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.Image1AsData );
            }
        }

        /// <summary>
        /// Each access decodes Image1 and builds a new preview of at most 300 by 200.
        /// </summary>
        public BitmapSource ImageSource1 => GetBitmapImageFromBitmap( this.Image1 );


        /// <summary>
        /// A decoded view of Image2AsData, hidden from XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public Bitmap? Image2
        {
            get
            {
                if( this.image2AsData == null )
                {
                    return null;
                }

                using( MemoryStream? ms = new MemoryStream( this.image2AsData ) )
                using( Image img = Image.FromStream( ms ) )
                {
                    return new Bitmap( img );
                }
            }

            // Same PNG round trip as Image1, stored through Image2AsData.
            set
            {
                if( value != null )
                {
                    using( Bitmap tempBitmap = new Bitmap( (Image)value ) )
                    {
                        // Privately used stream
                        using( MemoryStream? stream = new MemoryStream() )
                        {
                            tempBitmap.Save( stream, ImageFormat.Png );
                            this.Image2AsData = stream.ToArray();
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
        /// Saved as base64 under s4 in version 3 only.
        /// </summary>
        public byte[]? Image2AsData
        {
            get => this.image2AsData;

            set
            {
                if( this.image2AsData == value )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.image2AsData,
                                        value,
                                        PatternCollectionMetaDataProperties.Image2AsData);

                this.image2AsData = value;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.Image2AsData );
            }
        }

        /// <summary>
        /// Each access decodes Image2 and builds a new preview.
        /// </summary>
        public BitmapSource ImageSource2 => GetBitmapImageFromBitmap( this.Image2 );

        /// <summary>
        /// The explicit interface member returns the same Thumbnail instance as the public
        /// property.
        /// </summary>
        IThumbnail IPatternCollectionMetaData.Thumbnail => this.thumbnail;

        public Thumbnail Thumbnail => this.thumbnail;

        /// <summary>
        /// The cast requires the target to be a PatternCollectionMetaData; any other implementation
        /// makes it throw InvalidCastException.
        /// </summary>
        void IPatternCollectionMetaData.CopyTo( IPatternCollectionMetaData target ) => this.CopyTo( (PatternCollectionMetaData)target );
        
        /// <summary>
        /// The setter is internal, so outside callers change fields through SetCustomerField,
        /// RemoveCustomerField and RenameCustomerField. Equality is by array reference, so a new
        /// array holding the same pairs still records a change.
        /// </summary>
        public (string Key, string Value)[] CustomerFields
        {
            get => this.customerFields;
            internal set
            {
                if( this.customerFields == value )
                {
                    return;
                }

                this.AddTransactionTask(
                                        this.customerFields,
                                        value,
                                        PatternCollectionMetaDataProperties.CustomerFields);

                this.customerFields = value;
                this.patternCollection.SetModified();

                this.FireChangedEvent( PatternCollectionMetaDataProperties.CustomerFields );
            }
        }
        /// <summary>
        /// Updates the first pair whose key matches, or appends a new pair at the end. Returns true
        /// only when a pair was appended; both updating an existing key and finding the same value
        /// already there return false. Example: with [("A","1")], SetCustomerField("A","2") gives
        /// [("A","2")] and false, while SetCustomerField("B","3") gives [("A","1"),("B","3")] and
        /// true.
        /// </summary>
        public bool SetCustomerField(string fieldName, string value)
        {
            // ReSharper disable ArrangeObjectCreationWhenTypeEvident
            (string Key, string Value)[] newFields = this.customerFields.ToArray();
            // ReSharper restore ArrangeObjectCreationWhenTypeEvident

            for (int i = 0; i < newFields.Length; i++)
            {
                // Reads from the current array while the copy is being changed, so the comparisons
                // always see the values as they were before this call.
                if (this.customerFields[i].Key == fieldName)
                {
                    if (this.customerFields[i].Value == value)
                    {
                        return false;
                    }

                    this.AddTransactionTask(
                                    this.customerFields,
                                    newFields,
                                    PatternCollectionMetaDataProperties.CustomerFields);

                    // Value tuples are structs, so assigning through the array element changes the
                    // copy in place and leaves the previous array, taken earlier by ToArray,
                    // unchanged.
                    newFields[i].Value = value;
                    this.customerFields = newFields;
                    this.patternCollection.SetModified();

                    this.FireChangedEvent(PatternCollectionMetaDataProperties.CustomerFields);

                    return false;
                }
            }

            // ReSharper disable ArrangeObjectCreationWhenTypeEvident
            newFields = this.customerFields.Append((fieldName, value)).ToArray();
            // ReSharper restore ArrangeObjectCreationWhenTypeEvident

            this.AddTransactionTask(
                                    this.customerFields,
                                    newFields,
                                    PatternCollectionMetaDataProperties.CustomerFields);

            // Reached only when no key matched; the appended array replaces the old one, which has
            // already been passed to AddTransactionTask as the undo value.
            this.customerFields = newFields;
            this.patternCollection.SetModified();

            this.FireChangedEvent(PatternCollectionMetaDataProperties.CustomerFields);

            return true;
        }

        /// <summary>
        /// Removes every pair with that key, not just the first, and returns true when at least one
        /// was removed. Comparing lengths detects this: filtering keys A, B, A for A leaves 1 pair
        /// against 3.
        /// </summary>
        public bool RemoveCustomerField(string fieldName)
        {
            (string Key, string Value)[] newFields = this.customerFields.Where(f => f.Key != fieldName).ToArray();
            if (this.customerFields.Length != newFields.Length)
            {
                this.AddTransactionTask(
                                        this.customerFields,
                                        newFields,
                                        PatternCollectionMetaDataProperties.CustomerFields);

                this.customerFields = newFields;
                this.patternCollection.SetModified();

                this.FireChangedEvent(PatternCollectionMetaDataProperties.CustomerFields);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Renames every pair that carries oldFieldName and keeps each pair's position and value.
        /// Nothing checks whether newFieldName is already in use, so two pairs can end up with the
        /// same key, and SetCustomerField then acts only on the first. When oldFieldName is absent,
        /// nothing changes and the method returns false.
        /// </summary>
        public bool RenameCustomerField(string oldFieldName, string newFieldName)
        {
            bool found = false;
            // The tuple element names differ from those of customerFields, but tuple names do not
            // affect conversion, so the list converts straight to the field's array type.
            List<(string Field, string Value)> newFields = new List<(string Field, string Value)>();
            foreach ((string Field, string Value) field in this.customerFields)
            {
                if (field.Field != oldFieldName)
                {
                    newFields.Add(field);
                }
                else
                {
                    newFields.Add( (newFieldName, field.Value) );
                    found = true;
                }
            }

            if (found)
            {
                (string Field, string Value)[] newFieldsArray = newFields.ToArray();

                this.AddTransactionTask(
                                this.customerFields,
                                newFieldsArray,
                                PatternCollectionMetaDataProperties.CustomerFields);

                this.customerFields = newFieldsArray;
                this.patternCollection.SetModified();

                this.FireChangedEvent(PatternCollectionMetaDataProperties.CustomerFields);

                return true;
            }

            return false;
        }

        #endregion


        #endregion

        /// <summary>
        /// Copies through the target's public setters, so each changed property on the target goes
        /// through the usual setter steps: undo record, modified flag and Changed event. Values
        /// already equal are skipped by the setters' checks. The id is not copied. Image byte
        /// arrays are shared by reference, while the customer fields get a fresh array.
        /// </summary>
        internal void CopyTo( PatternCollectionMetaData target )
        {
            this.thumbnail.CopyTo(target.Thumbnail, false);

            target.Name              = this.name;
            target.FilePath          = this.filePath;
            target.OriginalFilePath  = this.originalFilePath;
            target.Description       = this.description;
            target.DeliverDate       = this.DeliverDate;
            target.Season            = this.Season;
            target.StyleNumber       = this.StyleNumber;
            target.CustomerNumber    = this.CustomerNumber;
            target.Customer          = this.Customer;
            target.ImageCompanyLogoAsData    = this.ImageCompanyLogoAsData;
            target.ArticleDescription      = this.ArticleDescription;
            target.Retailer          = this.Retailer;
            target.Technician        = this.Technician;
            target.Image1AsData      = this.Image1AsData;
            target.Image2AsData      = this.Image2AsData;
            target.CustomerFields    = this.customerFields.ToArray();
            // History is cleared and refilled with clones directly on the list, bypassing
            // AddModificationToHistory, so no Changed event fires for it and no trim to 20 is
            // applied.
            target.modificationHistory.Clear();
            foreach( ModificationHistoryItem item in this.modificationHistory )
            {
                target.modificationHistory.Add( item.CreateClone() );
            }
        }

        /// <summary>
        /// Builds a preview no larger than 300x200. Larger images are scaled to fit with their
        /// aspect ratio kept and centred on a fixed 300x200 canvas. Smaller images are passed
        /// through unscaled.
        /// </summary>
        private BitmapImage? GetBitmapImageFromBitmap( Bitmap? origBitmap )
        {
            if (origBitmap == null)
            {
                return null;
            }

            Bitmap bitmap = origBitmap;

            // Images inside both bounds skip this block; a 200 by 100 image, for example, is
            // encoded at its own size.
            if (origBitmap.Width > MAX_IMAGE_WIDTH || origBitmap.Height > MAX_IMAGE_HEIGHT)
            {
                int xBorder, yBorder, widthNew, heightNew;

                // Compares aspect ratios without dividing: Height/Width greater than 200/300 means
                // the image is relatively taller than the canvas, so height is the limit. Example:
                // 100 by 400 gives 400*300=120000 > 100*200=20000, so widthNew=100*200/400=50,
                // heightNew=200 and xBorder=(300-50)/2=125.
                if (origBitmap.Height * MAX_IMAGE_WIDTH > origBitmap.Width * MAX_IMAGE_HEIGHT)
                {
                    // Von der Höhe auf den Aufbau von max. Höhe skalieren, Breite entsprechend anpassen und Rest zentrieren
                    widthNew = origBitmap.Width * MAX_IMAGE_HEIGHT / origBitmap.Height;
                    heightNew = MAX_IMAGE_HEIGHT;
                    xBorder = (MAX_IMAGE_WIDTH - widthNew) / 2;
                    yBorder = 0;
                }
                else
                {
                    // Von der Breite auf den Aufbau von max. Breite skalieren, Höhe entsprechend anpassen und Rest zentrieren
                    widthNew = MAX_IMAGE_WIDTH;
                    // Example: 600 by 200 gives 200*300=60000, which is not above 600*200=120000,
                    // so widthNew=300, heightNew=200*300/600=100 and yBorder=(200-100)/2=50.
                    // Integer division truncates every result here.
                    heightNew = origBitmap.Height * MAX_IMAGE_WIDTH / origBitmap.Width;
                    xBorder = 0;
                    yBorder = (MAX_IMAGE_HEIGHT - heightNew) / 2;
                }

                // Eigentliche Skalierung
                bitmap = new Bitmap( MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT );
                // Only the computed rectangle is drawn; the border strips keep the new bitmap's
                // initial pixels.
                using (Graphics g = Graphics.FromImage( bitmap ))
                {
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage( origBitmap, xBorder, yBorder, widthNew, heightNew );
                }
            }
            // The scaled or original bitmap is encoded as BMP into a memory stream, and that
            // stream becomes the BitmapImage's source inside BeginInit and EndInit.
            BitmapImage image    = new BitmapImage();
            MemoryStream stream = new MemoryStream();

            bitmap.Save( stream, ImageFormat.Bmp );
            // Save leaves the stream positioned at its end; rewinding to 0 lets the decoder read
            // the data from the first byte.
            stream.Position = 0;
            image.BeginInit();
            image.StreamSource   = stream;
            image.CreateOptions  = BitmapCreateOptions.None;
            image.CacheOption    = BitmapCacheOption.Default;
            image.EndInit();

            return image;
        }

        /// <summary>
        /// Raises Changed with this instance as the sender and the given property in the event
        /// arguments.
        /// </summary>
        private void FireChangedEvent( PatternCollectionMetaDataProperties property ) => this.changedEvent.FireEvent( this, new EventArgs<PatternCollectionMetaDataProperties>( property ) );

        /// <summary>
        /// Replays a recorded edit: Undo assigns the stored OldValue, and any other ProcessType
        /// assigns NewValue. Tasks whose Property is not a PatternCollectionMetaDataProperties
        /// value are ignored. Each case casts to IDataTaskRef&lt;T&gt; with the same T that the
        /// matching setter passed to AddTransactionTask, so the types string, DateTime, byte[] and
        /// the pair array must stay in step with those setters.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is not PatternCollectionMetaDataProperties props)
            {
                return;
            }

            switch( props )
            {
                case PatternCollectionMetaDataProperties.Name:
                    // Assigning through the public setter repeats its equality check, modified
                    // flag and Changed event, so views update after undo and redo just as after an
                    // edit.
                    this.Name            = processType == ProcessType.Undo
                                                            ? ( (IDataTaskRef<string>)dataTaskRef ).OldValue
                                                            : ( (IDataTaskRef<string>)dataTaskRef ).NewValue;
                    break;
                case PatternCollectionMetaDataProperties.FilePath:
                    this.FilePath            = processType == ProcessType.Undo
                                                            ? ( (IDataTaskRef<string>)dataTaskRef ).OldValue
                                                            : ( (IDataTaskRef<string>)dataTaskRef ).NewValue;
                    break;
                case PatternCollectionMetaDataProperties.OriginalFilePath:
                    this.OriginalFilePath            = processType == ProcessType.Undo
                                                            ? ( (IDataTaskRef<string>)dataTaskRef ).OldValue
                                                            : ( (IDataTaskRef<string>)dataTaskRef ).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.Description:
                    this.Description = processType == ProcessType.Undo
                        ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                        : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.DeliverDate:
                    this.DeliverDate = processType == ProcessType.Undo
                        ? ((IDataTaskRef<DateTime>)dataTaskRef).OldValue
                        : ((IDataTaskRef<DateTime>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.Season:
                    this.Season = processType == ProcessType.Undo
                        ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                        : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case PatternCollectionMetaDataProperties.StyleNumber:
                    this.StyleNumber = processType == ProcessType.Undo
                        ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                        : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.CustomerNumber:
                    this.CustomerNumber = processType == ProcessType.Undo
                        ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                        : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.Customer:
                    this.Customer = processType == ProcessType.Undo
                        ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                        : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.ImageCompanyLogoAsData:
                    // The stored byte array itself is assigned back, so the reference check in the
                    // setter sees it as a change from whatever array is current.
                    this.ImageCompanyLogoAsData = processType == ProcessType.Undo
                        ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue
                        : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.ArticleDescription:
                    this.ArticleDescription = processType == ProcessType.Undo
                        ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                        : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.Retailer:
                    this.Retailer = processType == ProcessType.Undo
                        ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                        : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.Technician:
                    this.Technician = processType == ProcessType.Undo
                        ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                        : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.Image1AsData:
                    this.Image1AsData = processType == ProcessType.Undo
                        ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue
                        : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.Image2AsData:
                    this.Image2AsData = processType == ProcessType.Undo
                        ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue
                        : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue;
                    break;

                case PatternCollectionMetaDataProperties.CustomerFields:
                    // Goes through the internal setter, which takes the recorded array itself
                    // rather than a copy.
                    this.CustomerFields = processType == ProcessType.Undo
                        ? ((IDataTaskRef<(string Key, string Value)[]>)dataTaskRef).OldValue
                        : ((IDataTaskRef<(string Key, string Value)[]>)dataTaskRef).NewValue;
                    break;

                // A property with no case here, such as ModificationHistory, throws; any property
                // recorded through AddTransactionTask needs a matching case or replaying it fails.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// When TransactionManagerAccess.Instance is null, the edit is not recorded at all;
        /// otherwise the old value, the new value and the property are handed to the manager
        /// together with this instance.
        /// </summary>
        private void AddTransactionTask<T>( T oldValue, T newValue, Enum property )
            => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        
        /// <summary>
        /// Returns null when the schema gives -1 for this data set, and throws
        /// VersionNotFoundException for any version other than -1, 2 and 3. Empty or default fields
        /// are left out rather than written as empty attributes, and Load keeps a field's current
        /// value when its attribute is absent.
        /// </summary>
        public YElement? Save( IStorageSchema schema, YElement targetNode )
        {
            int version = schema[StorageDataIdentifier.dataset263 /* PatternCollectionMetaData: chosen, the free number after the collections' 260-262 */];
            switch( version )
            {
                case -1:
                    return null;

                // Version 2 writes only the name, description, original path, id, history and
                // thumbnail; all the other fields are dropped when saving in this format.
                case 2:
                    //
                    //  Version 2.00
                    //
                    if( this.name.Length != 0 )
                    {
                        targetNode.SetAttributeValue( "m0", this.name );
                    }

                    //
                    //  description                     m2 
                    //
                    if( this.description.Length != 0 )
                    {
                        targetNode.SetAttributeValue( "m2", this.description );
                    }

                    //
                    //  originalFilePath                m3
                    //
                    if( string.IsNullOrEmpty( this.originalFilePath ) == false )
                    {
                        targetNode.SetAttributeValue( "m3", this.originalFilePath );
                    }

                    //
                    //  Id                              m4
                    //
                    if( this.id != Guid.Empty )
                    {
                        // Load reads this attribute back with Guid.TryParse.
                        targetNode.SetAttributeValue( "m4", this.id );
                    }

                    //
                    //  ModificationHistory             n0
                    //
                    foreach (ModificationHistoryItem item in this.modificationHistory)
                    {
                        // Writes one n0 child per history entry in list order, and Load appends
                        // them back in the same order.
                        targetNode.Add(item.Save( schema, new YElement("n0" )));
                    }

                    //
                    //  Thumbnail                       n1
                    //
                    targetNode.Add(this.thumbnail.Save( schema, new YElement( "n1" ) ) );

                    // The version attribute v is added only when something was written; Load
                    // switches on it to choose which reader to use.
                    if ( targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue( "v", version );
                    }

                    break;
                // Version 3 repeats the version 2 attributes and adds the order fields, images,
                // customer fields and article description under their own names.
                case 3:
                    //
                    //  Version 3.00
                    //
                    if( this.name.Length != 0 )
                    {
                        targetNode.SetAttributeValue( "m0", this.name );
                    }

                    //
                    //  description                     m2 
                    //
                    if( this.description.Length != 0 )
                    {
                        targetNode.SetAttributeValue( "m2", this.description );
                    }

                    //
                    //  originalFilePath                m3
                    //
                    if( string.IsNullOrEmpty( this.originalFilePath ) == false )
                    {
                        targetNode.SetAttributeValue( "m3", this.originalFilePath );
                    }

                    //
                    //  Id                              m4
                    //
                    if( this.id != Guid.Empty )
                    {
                        targetNode.SetAttributeValue( "m4", this.id );
                    }
            
                    //
                    //  DeliverDate                     m5
                    //
                    if (this.deliverDate.Ticks != 0)
                    {
                        // Stores the raw tick count, which Load turns back with new
                        // DateTime(ticks); DateTimeKind is not stored, so it comes back as
                        // Unspecified.
                        targetNode.SetAttributeValue("m5", this.deliverDate.Ticks);
                    }

                    //
                    //  Season                          m6
                    //
                    if (string.IsNullOrEmpty(this.season) == false)
                    {
                        targetNode.SetAttributeValue("m6", this.season);
                    }

                    //
                    //  styleNumber                     m7
                    //
                    if (string.IsNullOrEmpty(this.styleNumber) == false)
                    {
                        targetNode.SetAttributeValue("m7", this.styleNumber);
                    }

                    //
                    //  customerNumber                  m8
                    //
                    if (string.IsNullOrEmpty(this.customerNumber) == false)
                    {
                        targetNode.SetAttributeValue("m8", this.customerNumber);
                    }

                    //
                    //  customer                        m9
                    //
                    if (string.IsNullOrEmpty(this.customer) == false)
                    {
                        targetNode.SetAttributeValue("m9", this.customer);
                    }

                    //
                    //  retailer                        s1
                    //
                    if (string.IsNullOrEmpty(this.retailer) == false)
                    {
                        targetNode.SetAttributeValue("s1", this.retailer);
                    }

                    //
                    //  technician                      s2   
                    //
                    if (string.IsNullOrEmpty(this.technician) == false)
                    {
                        targetNode.SetAttributeValue("s2", this.technician);
                    }

                    //
                    //  Image1AsData                    s3
                    //
                    if (this.image1AsData != null)
                    {
                        // The image bytes are written as base64 attribute text, and Load decodes
                        // them with Convert.FromBase64String.
                        targetNode.SetAttributeValue("s3", Convert.ToBase64String(this.image1AsData));
                    }

                    //
                    //  Image2AsData                    s4
                    //
                    if (this.image2AsData != null)
                    {
                        targetNode.SetAttributeValue("s4", Convert.ToBase64String(this.image2AsData));
                    }

                    // CustomerFields               Element n2
                    // CustomerFields[i].Key        s5        
                    // CustomerFields[i].Value      InMemory   
                    foreach (var field in this.customerFields)
                    {
                        // Each pair becomes an n2 child with the key as attribute s5 and the value
                        // as element text, in array order; Load rebuilds the array in the same
                        // order.
                        YElement? pcmdFieldNode = new YElement("n2");
                        pcmdFieldNode.SetAttributeValue("s5", field.Key);
                        pcmdFieldNode.Value = field.Value;
                        targetNode.Add(pcmdFieldNode);
                    }

                    //
                    //  articleDescription              s6
                    //
                    if (string.IsNullOrEmpty(this.articleDescription) == false)
                    {
                        targetNode.SetAttributeValue("s6", this.articleDescription);
                    }

                    //
                    //  imageCompanyLogoAsData          s7
                    //
                    if (this.imageCompanyLogoAsData != null)
                    {
                        // Like the other images, the logo is written only when bytes are present,
                        // so a null logo leaves s7 out.
                        targetNode.SetAttributeValue("s7", Convert.ToBase64String(this.imageCompanyLogoAsData));
                    }

                    //
                    //  ModificationHistory             n0
                    //
                    foreach( ModificationHistoryItem item in this.modificationHistory )
                    {
                        targetNode.Add(item.Save( schema, new YElement("n0" )));
                    }

                    //
                    //  Thumbnail                       n1
                    //
                    targetNode.Add(this.thumbnail.Save( schema, new YElement( "n1" ) ) );


                    if ( targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue( "v", version );
                    }
                    break;

                default:
                    throw new System.Data.VersionNotFoundException( GetType().FullName + ": " + version );
            }

            // Since v is set whenever anything was written, this returns null only for a node left
            // entirely empty.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads straight into the private fields, bypassing the setters, so no undo task,
        /// SetModified call or Changed event results. Returns false for a node whose version is
        /// DataVersionState.Missing, or when a history entry or the thumbnail fails to load; any
        /// fields read before that point keep their new values. An unknown version is reported but
        /// still returns true with nothing read.
        /// </summary>
        public bool Load( YElement node )
        {
            int version = node.VersionAttribute();
            switch( version )
            {
                case (int)DataVersionState.Missing:
                    //
                    //  Version 1.00
                    //
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return ( false );

                case 2:
                    //
                    //  Version 2
                    //
                    for( XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Void;
                         xmlKind = node.AttribIteratorXmlKindNext() )
                    {
                        switch( xmlKind )
                        {
                            // VERSION is the v attribute itself; skipping it here stops it from
                            // being reported as an ignored value.
                            case XmlKind.VERSION: // Very important
                                continue;
                            case XmlKind.m0:
                                // In version 2, a failed read is reported and the suffix removal
                                // below is skipped.
                                if( !node.AttribIteratorValue( out this.name ) )
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                // Fix old bug
                                if (this.name.Contains(".spf"))
                                {
                                    this.name = this.name.Replace(".spf", string.Empty);
                                }

                                if (this.name.Contains(".sdpf"))
                                {
                                    this.name = this.name.Replace(".sdpf", string.Empty);
                                }
                                continue;
                            case XmlKind.m2:
                                if( !node.AttribIteratorValue( out this.description ) )
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                continue;
                            case XmlKind.m3:
                                if( !node.AttribIteratorValue( out this.originalFilePath ) )
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                continue;
                            case XmlKind.m4:
                                // When TryParse fails it still writes Guid.Empty into the id
                                // through its out argument, so the random id created at
                                // construction is lost and the failure is reported.
                                if( !node.AttribIteratorValue( out string valueAsString ) ||
                                    !Guid.TryParse( valueAsString, out this.id ) )
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                continue;

                            default:
                                // Attributes this version does not know produce a warning and are
                                // skipped, so version 3 attributes in a version 2 node are
                                // ignored.
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }
                    // Move this inside the for loop if other elements are added
                    this.modificationHistory.Clear();
                    for( XmlKind xmlKind = node.ElementIteratorXmlKindFirst( out YElement childNode );
                         xmlKind != XmlKind.Void;
                         xmlKind = node.ElementIteratorXmlKindNext( childNode ) )
                    {
                        switch( xmlKind )
                        {
                            case XmlKind.VERSION: // Very important
                                continue;
                            case XmlKind.n0:
                                // A history child that cannot be parsed stops the whole load with
                                // false and leaves the history partly filled.
                                ModificationHistoryItem? pdsEdit = ModificationHistoryItem.CreateFromXml( childNode );
                                if( pdsEdit == null )
                                {
                                    return ( false );
                                }

                                this.modificationHistory.Add( pdsEdit );
                                continue;
                            case XmlKind.n1:
                                // A failing thumbnail also stops the load with false, after any
                                // earlier children have already been applied.
                                if( !this.thumbnail.Load( childNode ) )
                                {
                                    return ( false );
                                }

                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }
                    break;
                case 3:
                    //
                    //  Version 3
                    //
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Void; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.VERSION: // Very important
                                continue;
                            case XmlKind.m0:
                                // In version 3 a failed read is reported and the loop continues
                                // with the next attribute instead of stopping.
                                if (node.AttribIteratorValue(out this.name) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.m2:
                                if( !node.AttribIteratorValue( out this.description ) )
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.m3:
                                if( !node.AttribIteratorValue( out this.originalFilePath ) )
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.m4:
                                if( !node.AttribIteratorValue( out string valueAsString ) ||
                                    !Guid.TryParse( valueAsString, out this.id ) )
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.m5:
                                // On a failed read deliverDate keeps its previous value; new
                                // DateTime throws ArgumentOutOfRangeException for a tick count
                                // outside the DateTime range.
                                if( !node.AttribIteratorValue( out long ticks ) )
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.deliverDate = new DateTime(ticks);
                                continue;

                            case XmlKind.m6:
                                if (node.AttribIteratorValue(out this.season) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.m7:
                                if (node.AttribIteratorValue(out this.styleNumber) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.m8:
                                if (node.AttribIteratorValue(out this.customerNumber) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.m9:
                                if (node.AttribIteratorValue(out this.customer) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.s1:
                                if (node.AttribIteratorValue(out this.retailer) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.s2:
                                if (node.AttribIteratorValue(out this.technician) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.s3:
                                if (node.AttribIteratorValue(out string valueAsString_s3) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                // Convert.FromBase64String throws FormatException on text that is
                                // not valid base64, and nothing in Load catches it.
                                this.image1AsData = Convert.FromBase64String(valueAsString_s3);
                                continue;

                            case XmlKind.s4:
                                if (node.AttribIteratorValue(out string valueAsString_s4) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.image2AsData = Convert.FromBase64String(valueAsString_s4);
                                continue;

                            case XmlKind.s6:
                                if (node.AttribIteratorValue(out this.articleDescription) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.s7:
                                if (node.AttribIteratorValue(out string valueAsString_s7) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                // The logo bytes are decoded in the same way as the two images
                                // above, with the same behaviour on invalid text.
                                this.imageCompanyLogoAsData = Convert.FromBase64String(valueAsString_s7);
                                continue;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    //ModificationHistory
                    // Move this inside the for loop if other elements are added
                    this.modificationHistory.Clear();
 
                    // Customer
                    List<(string Key, string Value)> customerFieldList = new List<(string key, string value)>();

                    // History entries, the thumbnail and customer-field children may appear in any
                    // order; customer fields are collected in document order.
                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement childNode); xmlKind != XmlKind.Void; xmlKind = node.ElementIteratorXmlKindNext(childNode))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.n0:
                                ModificationHistoryItem? pdsEdit = ModificationHistoryItem.CreateFromXml(childNode);
                                if( pdsEdit == null )
                                {
                                    return ( false );
                                }

                                this.modificationHistory.Add(pdsEdit);
                                continue;

                            case XmlKind.n1:
                                if( !this.thumbnail.Load( childNode ) )
                                {
                                    return ( false );
                                }

                                continue;

                            case XmlKind.n2:
                                {
                                    // Only the first attribute is read, as the key; a child
                                    // without one is skipped without any report.
                                    childNode.AttribIteratorFirst();
                                    if (childNode.AttribIteratorValue(out string key) == false)
                                    {
                                        continue;
                                    }

                                    // Value as element
                                    string value = childNode.Value;

                                    // The element text becomes the value, paired with the key read
                                    // above.
                                    customerFieldList.Add((key, value));
                                    continue;
                                }

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    // Replaces the array as a whole, so a version 3 node with no n2 children
                    // leaves no customer fields. Version 2 nodes never reach this line and leave
                    // the existing array in place.
                    this.customerFields = customerFieldList.ToArray();

                    break;

                default:
                    // An unsupported version is only reported; Load still returns true, and every
                    // field keeps the value it had.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }
    }
}
