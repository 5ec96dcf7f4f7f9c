/*
 * Keeps a reference to an image, held as a Key16, on a print item and stores it in the versioned
 * storage format. Save writes the key as attribute i0 and the base item's data under a child b,
 * but only when the schema enables dataset180. Load reads both back and sends unreadable or
 * unknown input to FileReportWriter. Edits reach the key through the Image setter, or through a
 * customized copy that GetWritable returns.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.PrintData
{
  class PrintItemImage : PrintItemBase, IPrintItemImage, IPrintItemImageRw
  {
    /// <summary>
    /// A key whose Key is 0 is left out of the saved node.
    /// </summary>
    Key16 imageKey;

    public PrintItemImage ( PrintItems presenter, bool isCustomized = false )
      : base ( presenter, isCustomized )
    {
    }

    public Key16 Image
    {
      get
      {
        return this.imageKey;
      }
      set
      {
        this.imageKey = value;
        // Every assignment marks the presenter modified, even one that stores the same key.
        this.Presenter.SetModified ( );
      }
    }

    public IPrintItemImageRw GetWritable ( )
    {
      // The clone keeps the same field values and presenter, and only IsCustomized changes, which
      // flags the copy as edited.
      PrintItemImage printItemImage = (PrintItemImage) this.MemberwiseClone ( );
      printItemImage.IsCustomized = true;
      return printItemImage;
    }

    public override YElement Save ( IStorageSchema schema, YElement targetNode )
    {
      // The schema gives the version to write for each dataset; -1 means this item is not stored,
      // and the method returns null.
      int version = schema[ StorageDataIdentifier.dataset180 ];
      if ( version == -1 )
        return (YElement) null;
      switch ( version )
      {
        case 1:
          if ( this.imageKey.Key != (ushort) 0 )
            targetNode.SetAttributeValue ( "i0", (object) ( int ) this.imageKey.Key );
          targetNode.Add ( base.Save ( schema, new YElement ( "b" ) ) );
          // v is set only when the key or the base data produced output, so an item with nothing
          // to save returns null below.
          if ( targetNode.HasAttributes || targetNode.HasElements )
            targetNode.SetAttributeValue ( "v", ( object ) version );
          break;
        default:
          throw new VersionNotFoundException ( this.GetType ( ).FullName + ": " + (object) version );
      }
      if ( !targetNode.HasAttributes && !targetNode.HasElements )
        return (YElement) null;
      return targetNode;
    }

    public override bool Load ( YElement node )
    {
      int version = node.VersionAttribute ( );
      switch ( version )
      {
        case -1:
          // A node without a version counts as the wrong node and stops the whole load with false.
          FileReportWriter.AddError ( node.Name.LocalName, node.Name.ToString ( ), FileReport.ErrorType.WrongNode, true );
          return false;
        case 1:
          for ( System.Xml.Linq.XmlKind ki1 = node.AttribIteratorXmlKindFirst ( ); ki1 != System.Xml.Linq.XmlKind.None; ki1 = node.AttribIteratorXmlKindNext ( ) )
          {
            switch ( ki1 )
            {
              case System.Xml.Linq.XmlKind.v:
                continue;
              case System.Xml.Linq.XmlKind.i0:
                // An unreadable key is reported, and the loop goes on to the next attribute.
                if ( !node.AttribIteratorValue ( out this.imageKey ) )
                {
                  FileReportWriter.AddError ( node.Name.LocalName, ( System.Enum ) ki1, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                continue;
              default:
                FileReportWriter.AddWarning ( node.Name.LocalName, ( System.Enum ) ki1, FileReport.WarningType.ValueIgnored );
                continue;
            }
          }
          System.Xml.Linq.XmlKind ki2 = node.ElementIteratorXmlKindFirst ( out YElement element );
          while ( ki2 != System.Xml.Linq.XmlKind.None )
          {
            switch ( ki2 )
            {
              case System.Xml.Linq.XmlKind.b:
                // If the base data fails to load, the whole load returns false.
                if ( !base.Load ( element ) )
                  return false;
                break;
              default:
                FileReportWriter.AddWarning ( node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored );
                break;
            }
            ki2 = node.ElementIteratorXmlKindNext ( element );
          }
          break;
        default:
          // An unsupported version is reported, but Load still returns true and leaves the item
          // unchanged.
          FileReportWriter.AddError ( node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported );
          break;
      }
      return true;
    }
  }
}
