/*
 * Holds a pattern's thumbnail images as byte arrays (a main image, a fabric image and an original
 * fabric image), together with two user-defined flags, and stores them in XML attributes as Base64
 * text. Flag changes go through setters that hand an undo/redo task to the transaction manager,
 * mark the parent modified and raise Changed; Process replays those tasks. The main image is lazy:
 * SetDirty or Cleanup drops it, and the next read of ThumbnailData raises UpdateThumbnailRequest
 * so a listener can supply a new one. Load writes fields directly, so it raises no events, records
 * no tasks and marks nothing modified.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData
{
  /// <summary>
  /// Thumbnail Implementation.
  /// </summary>
  internal class Thumbnail : IThumbnail, ICleanup
  {
    /// <summary>
    /// The change event.
    /// </summary>
    private readonly WeakEvent changedEvent = new WeakEvent ( "Thumbnail Change Event" );

    /// <summary>
    /// The modification interface.
    /// </summary>
    private readonly IModifyEnqueue modifyParent;

    /// <summary>
    /// Set to true by SetDirty and never reset within this class.
    /// </summary>
    private bool isDirty = false;

    /// <summary>
    /// Value.
    /// </summary>
    private byte[] thumbnailData;

    /// <summary>
    /// Value.
    /// </summary>
    private byte[] thumbnailDataFabric;

    /// <summary>
    /// Value.
    /// </summary>
    private byte[] thumbnailDataFabricOriginal;

    /// <summary>
    /// Value.
    /// </summary>
    private bool isUserDefined;

    /// <summary>
    /// indicated this is a user defined
    /// </summary>
    private bool isUserDefinedFabric;

    /// <summary>
    /// Initializes a new instance of the <see cref="Thumbnail"/> class.
    /// </summary>
    /// <param name="modifyParent">The modification interface.</param>
    public Thumbnail(IModifyEnqueue modifyParent)
    {
      // May be null, since the parameterless constructor passes null; every use below goes through
      // ?., so a detached thumbnail still fires Changed but marks nothing modified.
      this.modifyParent = modifyParent;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Thumbnail"/> class.
    /// </summary>
    public Thumbnail()
        : this(null)
    {
    }

    /// <summary>
    /// Drops the references to all three images. The next ThumbnailData read then raises
    /// UpdateThumbnailRequest, while the fabric images stay null until they are set or loaded
    /// again. No event is fired and nothing is marked modified.
    /// </summary>
    public void Cleanup ()
    {
      if (this.thumbnailData != null)
      {
        this.thumbnailData = null;
      }

      if ( this.thumbnailDataFabric != null )
      {
        this.thumbnailDataFabric = null;
      }

      if ( this.thumbnailDataFabricOriginal != null )
      {
        this.thumbnailDataFabricOriginal = null;
      }
    }

    #region Events

    /// <summary>
    /// Raised when value of a properties has changed.
    /// </summary>
    public event EventHandler<EventArgs<ThumbnailProperties>> Changed
    {
      add
      {
        this.changedEvent.Add(value);
      }

      remove
      {
        this.changedEvent.Remove(value);
      }
    }

    /// <summary>
    /// Raised when value of a properties has changed.
    /// </summary>
    public event EventHandler UpdateThumbnailRequest;

    #endregion Events

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether the zone material pattern is valid.
    /// </summary>
    public byte[] ThumbnailData
    {
      // Lazy read: when no image is held, UpdateThumbnailRequest is raised first. If a handler
      // assigns ThumbnailData synchronously, those bytes become the result; otherwise null is
      // returned.
      get
      {
        if (this.thumbnailData == null)
        {
          this.UpdateThumbnailRequest?.Invoke ( this, EventArgs.Empty );
        }
        return this.thumbnailData;
      }

      set
      {
        // Arrays are compared by reference, so a new array with identical bytes still counts as a
        // change and fires Changed.
        if (this.thumbnailData != value)
        {
          this.thumbnailData = value;
          this.FireChangedEvent(ThumbnailProperties.ThumbnailImage);
          // Only a user-defined image marks the parent modified; a generated one just fires
          // Changed, and no undo task is recorded in either case.
          if (isUserDefined==true)
          {
            this.modifyParent?.SetModified();
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the zone material pattern is valid.
    /// </summary>
    public byte[] ThumbnailDataFabric
    {
      get
      {
        return this.thumbnailDataFabric;
      }

      set
      {
        // Compared by reference as for ThumbnailData, but any change of the fabric image marks the
        // parent modified regardless of IsUserDefinedFabric, and it records no undo task.
        if (this.thumbnailDataFabric != value)
        {
          this.thumbnailDataFabric = value;
          // if in fabric edit -> init FabricOriginal with data (until now only used for svg)
          if ( false /* ApplicationSettings.ApplicationKind == ApplicationKind.V3EditorFabric: other version, no such member here */
            && this.thumbnailDataFabricOriginal == null
             )
            this.thumbnailDataFabricOriginal = value;

          this.FireChangedEvent ( ThumbnailProperties.FabricThumbnailImage );
          this.modifyParent?.SetModified ();
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the zone material pattern is valid.
    /// </summary>
    public byte[] ThumbnailDataFabricOriginal
    {
      // Read-only. Apart from Cleanup, it gets its value only from CopyTo or from a version 3
      // Load, the only schema that stores it.
      get
      {
        return this.thumbnailDataFabricOriginal;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the thumbnails are user defined.
    /// </summary>
    /// <value>
    ///   <c>true</c> if is user defined; otherwise, <c>false</c>.
    /// </value>
    public bool IsUserDefined
    {
      get
      {
        return this.isUserDefined;
      }

      set
      {
        if (this.isUserDefined != value)
        {
          // The undo task receives the old and the new value before the field is overwritten;
          // Process later replays it through this same setter.
          this.AddTransactionTask (this.isUserDefined, value, ThumbnailProperties.IsUserDefined);
          this.isUserDefined = value;
          this.modifyParent?.SetModified();
          this.FireChangedEvent(ThumbnailProperties.IsUserDefined);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the thumbnails are user defined.
    /// </summary>
    public bool IsUserDefinedFabric
    {
      get
      {
        return this.isUserDefinedFabric;
      }

      set
      {
        if ( this.isUserDefinedFabric != value )
        {
          // Same order as IsUserDefined: hand over the undo task, store the value, mark the parent
          // modified, then fire Changed tagged IsUserDefinedFabric.
          this.AddTransactionTask ( this.isUserDefinedFabric, value, ThumbnailProperties.IsUserDefinedFabric );
          this.isUserDefinedFabric = value;
          this.modifyParent?.SetModified ();
          this.FireChangedEvent ( ThumbnailProperties.IsUserDefinedFabric );
        }
      }
    }

    /// <summary>
    /// a dirty flag for the pattern browser (only in Design view)
    /// </summary>
    public bool IsDirty
    {
      get { return this.isDirty; }
    }

    /// <summary>
    /// Invalidates a generated main image and leaves a user-defined one untouched. It hands over a
    /// task tagged ThumbnailImage holding the current dirty flag and its negation (false then true
    /// on the first call), sets the flag, drops the cached bytes so the next ThumbnailData read
    /// requests a new image, and fires Changed without marking the parent modified.
    /// </summary>
    public void SetDirty()
    {
      if (this.isUserDefined == false)
      {
        this.AddTransactionTask(this.isDirty, !this.isDirty, ThumbnailProperties.ThumbnailImage);
        if (this.isDirty == false)
        {
          this.isDirty = true;
        }

        this.thumbnailData = null;
        this.FireChangedEvent(ThumbnailProperties.ThumbnailImage);
      }
    }
    #endregion Properties

    #region Methods

    /// <summary>
    /// Copies to.
    /// </summary>
    /// <param name="target">The copy.</param>
    void IThumbnail.CopyTo(IThumbnail target)
    {
      // The cast throws InvalidCastException if target is another IThumbnail implementation;
      // copies made through the interface raise no extra image events.
      this.CopyTo((Thumbnail)target, false);
    }

    /// <summary>
    /// Copies to.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="isEventRequired">if set to <c>true</c> [is event required].</param>
    internal void CopyTo(Thumbnail target, bool isEventRequired)
    {
      // The flags go through the target's setters, so a differing value hands over an undo task,
      // marks the target's parent modified and fires the target's Changed event.
      target.IsUserDefined = this.isUserDefined;
      target.IsUserDefinedFabric = this.isUserDefinedFabric;
      // The image arrays are assigned to fields directly, so source and target share the same
      // arrays, and the target raises no event and no modification for them.
      target.thumbnailData = this.thumbnailData;
      target.thumbnailDataFabric = this.thumbnailDataFabric; // this is used to copy the svgFabric
      target.thumbnailDataFabricOriginal = this.thumbnailDataFabricOriginal; // copy the original

      // When requested, the two image Changed events are raised on this source instance, not on
      // the target.
      if (isEventRequired == true)
      {
        this.FireChangedEvent ( ThumbnailProperties.ThumbnailImage );
        this.FireChangedEvent ( ThumbnailProperties.FabricThumbnailImage );
      }
    }

    /// <summary>
    /// Raises the changed event.
    /// </summary>
    /// <param name="property">The property.</param>
    private void FireChangedEvent(ThumbnailProperties property)
    {
      this.changedEvent.FireEvent(this, new EventArgs<ThumbnailProperties>(property));
    }

    /// <summary>
    /// Called when [property changed].
    /// </summary>
    /// <param name="dataTaskRef">The data task reference.</param>
    /// <param name="processType">Type of the process.</param>
    /// <exception cref="System.ArgumentOutOfRangeException"></exception>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      // Tasks tagged with another enum type are ignored; an unlisted ThumbnailProperties value
      // throws ArgumentOutOfRangeException.
      if (dataTaskRef.Property is ThumbnailProperties property)
      {
        switch (property)
        {
          // Image tasks carry no bytes, so undo and redo both just invalidate the generated image
          // through SetDirty. SetDirty does nothing for a user-defined thumbnail and otherwise
          // hands a new task of its own to the manager.
          case ThumbnailProperties.ThumbnailImage:
            this.SetDirty();
            break;
          case ThumbnailProperties.FabricThumbnailImage:
            this.SetDirty ();
            break;
          case ThumbnailProperties.IsUserDefined:
            // Undo applies OldValue and redo applies NewValue. The cast requires the task to
            // implement IDataTaskRef<bool>, and going through the public setter again hands over a
            // task and marks the parent modified.
            this.IsUserDefined = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case ThumbnailProperties.IsUserDefinedFabric:
            this.IsUserDefinedFabric = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          default:
            throw new ArgumentOutOfRangeException ();
        }
      }
    }

    /// <summary>
    /// Adds the transaction task.
    /// </summary>
    /// <typeparam name="T">The type type of the property values.</typeparam>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    /// <param name="property">The property.</param>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      // Does nothing when TransactionManagerAccess has no instance; otherwise this object, both
      // values and the property tag are passed to the manager.
      TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Saves.
    /// </summary>
    /// <param name="schema">The schema.</param>
    /// <param name="targetNode">The target node.</param>
    /// <returns><c>Node</c> or null in the failure event.</returns>
    /// <exception cref="VersionNotFoundException">
    /// </exception>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
      // The schema maps dataset258 to the format version to write; -1 means this data is not
      // stored, and null is returned.
      int version = schema[StorageDataIdentifier.dataset258];
      if (version != -1)
      {
        switch (version)
        {
          case 2:
            // Flags are written only when true and images only when non-null, so default values
            // leave no attribute; images are stored as Base64 text.
            if (this.isUserDefined)
            {
              targetNode.SetAttributeValue(XmlKind.ThumbnailIsUserDefinedAttribute, this.isUserDefined);
            }

            if (this.thumbnailData != null)
            {
              string value = Convert.ToBase64String(this.thumbnailData);
              targetNode.SetAttributeValue(XmlKind.ThumbnailImageAttribute, value);
            }
            if ( this.isUserDefinedFabric )
            {
              targetNode.SetAttributeValue ( XmlKind.ThumbnailIsUserDefinedFabricAttribute, this.isUserDefinedFabric );
            }

            if ( this.thumbnailDataFabric != null )
            {
              string value = Convert.ToBase64String ( this.thumbnailDataFabric );
              targetNode.SetAttributeValue ( XmlKind.ThumbnailImageFabricAttribute, value );
            }

            // The version attribute is added only if something else was written, so an all-default
            // thumbnail on an empty node yields no attributes and Save returns null.
            if (targetNode.HasAttributes)
            {
              targetNode.SetAttributeValue(XmlKind.VersionAttribute, version);
            }

            break;
          // Version 3 writes everything version 2 does plus the original fabric image. For
          // example, holding only 3 bytes of main image, it writes the image and version
          // attributes and returns the node.
          case 3:
            if (this.isUserDefined)
            {
              targetNode.SetAttributeValue ( XmlKind.ThumbnailIsUserDefinedAttribute, this.isUserDefined );
            }

            if (this.thumbnailData != null)
            {
              string value = Convert.ToBase64String(this.thumbnailData);
              targetNode.SetAttributeValue(XmlKind.ThumbnailImageAttribute, value);
            }

            if ( this.isUserDefinedFabric )
            {
              targetNode.SetAttributeValue ( XmlKind.ThumbnailIsUserDefinedFabricAttribute, this.isUserDefinedFabric );
            }

            if ( this.thumbnailDataFabric != null )
            {
              string value = Convert.ToBase64String ( this.thumbnailDataFabric );
              targetNode.SetAttributeValue ( XmlKind.ThumbnailImageFabricAttribute, value );
            }

            if (this.thumbnailDataFabricOriginal != null)
            {
              string value = Convert.ToBase64String(this.thumbnailDataFabricOriginal);
              targetNode.SetAttributeValue(XmlKind.ThumbnailImageFabricOriginalAttribute, value);
            }

            if ( targetNode.HasAttributes )
            {
              targetNode.SetAttributeValue ( XmlKind.VersionAttribute, version );
            }

            break;

          default:
            // Any version other than 2 or 3 throws VersionNotFoundException, naming this type and
            // the version.
            throw new VersionNotFoundException (this.GetType().FullName + ": " + version);
        }

        if (!(targetNode.HasAttributes))
        {
          return null;
        }

        return targetNode;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Loads from the specified node.
    /// </summary>
    /// <param name="node">The node to load from.</param>
    /// <returns><c>True</c> to continue reading after error. Otherwise <c>false</c> immediately abort reading.</returns>
    public bool Load(YElement node)
    {
      // The version found on the node decides which attributes are understood. Fields are assigned
      // directly, so loading fires no Changed event, hands over no undo task and marks nothing
      // modified.
      int schemaVersion = node.VersionAttribute();
      switch (schemaVersion)
      {
        case -1:
          // A node without a version attribute is reported as a fatal WrongNode error, and
          // returning false aborts reading.
          FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
          return false;

        case 1:
          // The attribute iterator yields XmlKind values until it returns -1; any kind without its
          // own case is reported as a ValueIgnored warning and skipped.
          for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (xmlKind)
            {
              case XmlKind.VersionAttribute:
                break;

              // Version 1 skips this flag silently, with no warning, and leaves
              // isUserDefinedFabric unchanged.
              case XmlKind.ThumbnailIsUserDefinedFabricAttribute:
                break;

              case XmlKind.ThumbnailIsUserDefinedAttribute:
                // An unreadable value is reported as InvalidValue, and reading continues with the
                // next attribute.
                if (!node.AttribIteratorValue(out isUserDefined))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.ThumbnailImageAttribute:
                if (node.AttribIteratorValue(out string base64Image))
                {
                  // Convert.FromBase64String throws FormatException on malformed Base64; that
                  // exception is not caught here, unlike a value that cannot be read at all, which
                  // is only reported.
                  this.thumbnailData = Convert.FromBase64String(base64Image);
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              default:
                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          break;
        case 2:
          for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (xmlKind)
            {
              case XmlKind.VersionAttribute:
                break;

              case XmlKind.ThumbnailIsUserDefinedAttribute:
                if (!node.AttribIteratorValue(out isUserDefined))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.ThumbnailImageAttribute:
                if (node.AttribIteratorValue(out string base64Image))
                {
                  this.thumbnailData = Convert.FromBase64String(base64Image);
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              // Version 2 adds the fabric flag and the fabric image to what version 1 reads.
              case XmlKind.ThumbnailIsUserDefinedFabricAttribute:
                if (!node.AttribIteratorValue(out isUserDefinedFabric))
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              case XmlKind.ThumbnailImageFabricAttribute:
                if (node.AttribIteratorValue(out string base64ImageFabric))
                {
                  this.thumbnailDataFabric = Convert.FromBase64String(base64ImageFabric);
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                }
                break;

              default:
                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          break;
        case 3:
          for ( XmlKind xmlKind = node.AttribIteratorXmlKindFirst (); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext () )
          {
            switch ( xmlKind )
            {
              case XmlKind.VersionAttribute:
                break;

              case XmlKind.ThumbnailIsUserDefinedAttribute:
                if ( !node.AttribIteratorValue ( out isUserDefined ) )
                {
                  FileReportWriter.AddError ( node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue );
                }
                break;

              case XmlKind.ThumbnailImageAttribute:
                if ( node.AttribIteratorValue ( out string base64Image ) )
                {
                  this.thumbnailData = Convert.FromBase64String ( base64Image );
                }
                else
                {
                  FileReportWriter.AddError ( node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue );
                }
                break;

              case XmlKind.ThumbnailIsUserDefinedFabricAttribute:
                if ( !node.AttribIteratorValue ( out isUserDefinedFabric ) )
                {
                  FileReportWriter.AddError ( node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue );
                }
                break;

              case XmlKind.ThumbnailImageFabricAttribute:
                if ( node.AttribIteratorValue ( out string base64ImageFabric ) )
                {
                  this.thumbnailDataFabric = Convert.FromBase64String ( base64ImageFabric );
                }
                else
                {
                  FileReportWriter.AddError ( node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue );
                }
                break;

              // Only version 3 reads the original fabric image, matching what Save writes for
              // version 3.
              case XmlKind.ThumbnailImageFabricOriginalAttribute:
                if ( node.AttribIteratorValue ( out string base64ImageFabricOriginal ) )
                {
                  this.thumbnailDataFabricOriginal = Convert.FromBase64String ( base64ImageFabricOriginal );
                }
                else
                {
                  FileReportWriter.AddError ( node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue );
                }
                break;

              default:
                FileReportWriter.AddWarning ( node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored );
                break;
            }
          }

          break;
        default:
          // An unknown version is reported as a non-fatal VersionUnsupported error; the fields
          // stay as they were and reading continues.
          FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
          break;
      }
      // Returning true lets the caller continue even when errors were reported for single
      // attributes.
      return true;
    }
    #endregion Methods
  }
}
