/*
 * Keeps a text print item's content as raw bytes together with a width correction value, and
 * stores both in the versioned storage format. The setters notify the presenter of changes, and
 * GetWritable returns a customized shallow copy. Save writes the correction as i0, the content as
 * base64 element n0 and the base data under b when dataset164 is enabled. Load accepts the content
 * under either e or n0, and reports malformed base64 rather than letting the exception escape.
 */
using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.PrintData
{
  class PrintItemText : PrintItemBase, IPrintItemText, IPrintItemTextRw
  {
    double widthCorrection;
    /// <summary>
    /// Null means there is no content, and Save then writes no n0 element.
    /// </summary>
    byte[] content;

    public PrintItemText ( PrintItems presenter, bool isCustomized = false )
      : base ( presenter, isCustomized )
    {
    }

    public byte[] Content
    {
      get
      {
        return this.content;
      }
      set
      {
        this.content = value;
        // Any assignment marks the item modified, even one that stores the same array.
        this.Presenter.SetModified ( );
      }
    }

    public double WidthCorrection
    {
      get
      {
        return this.widthCorrection;
      }
      set
      {
        // double.Equals treats NaN as equal to NaN, so setting NaN a second time does not mark the
        // item modified again.
        if ( this.widthCorrection.Equals ( value ) )
          return;
        this.widthCorrection = value;
        this.Presenter.SetModified ( );
      }
    }

    public IPrintItemTextRw GetWritable ( )
    {
      // A shallow copy: the content array stays shared with the original until either side assigns
      // a new one.
      PrintItemText printItemText = ( PrintItemText ) this.MemberwiseClone ( );
      printItemText.IsCustomized = true;
      return ( IPrintItemTextRw ) printItemText;
    }

    public override YElement Save ( IStorageSchema schema, YElement targetNode )
    {
      int version = schema[ StorageDataIdentifier.dataset164 ];
      if ( version == -1 )
        return (YElement) null;
      switch ( version )
      {
        case 1:
          // Zero is left out, so a missing i0 leaves widthCorrection at whatever value it already
          // holds when loaded.
          if ( !this.widthCorrection.Equals ( 0.0 ) )
            targetNode.SetAttributeValue ( "i0", this.widthCorrection );
          if ( this.content != null )
            targetNode.Add ( (object) new YElement ( "n0", (object) System.Convert.ToBase64String ( this.content ) ) );
          if ( targetNode.HasAttributes || targetNode.HasElements )
            targetNode.SetAttributeValue ( "v", ( object ) version );
          break;
        default:
          throw new VersionNotFoundException ( this.GetType ( ).FullName + ": " + (object) version );
      }
      targetNode.Add ( (object) base.Save ( schema, new YElement ( "b" ) ) );
      if ( !targetNode.HasAttributes && !targetNode.HasElements )
        return (YElement) null;
      // Any node that is returned carries v, including one that holds only base data.
      targetNode.SetAttributeValue ( "v", ( object ) version );
      return targetNode;
    }

    public override bool Load ( YElement node )
    {
      int version = node.VersionAttribute ( );
      switch ( version )
      {
        case -1:
          FileReportWriter.AddError ( node.Name.LocalName, node.Name.ToString ( ), FileReport.ErrorType.WrongNode, true );
          return false;
        case 1:
          for ( System.Xml.Linq.XmlKind ki = node.AttribIteratorXmlKindFirst ( ); ki != System.Xml.Linq.XmlKind.None; ki = node.AttribIteratorXmlKindNext ( ) )
          {
            switch ( ki )
            {
              case System.Xml.Linq.XmlKind.v:
                continue;
              case System.Xml.Linq.XmlKind.i0:
                if ( !node.AttribIteratorValue ( out this.widthCorrection ) )
                {
                  FileReportWriter.AddError ( node.Name.LocalName, ( System.Enum ) ki, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                continue;
              default:
                FileReportWriter.AddWarning ( node.Name.LocalName, ( System.Enum ) ki, FileReport.WarningType.ValueIgnored );
                continue;
            }
          }
          // Children are matched here by local name, whereas the attribute loop above works by
          // XmlKind.
          foreach ( YElement element in node.Elements ( ) )
          {
            string localName = element.Name.LocalName;
            switch ( localName )
            {
              case "b":
                if ( !base.Load ( element ) )
                  return false;
                continue;
              // Both e and n0 fill content, and if both appear the later one wins.
              case "e":
              case "n0":
                try
                {
                  this.content = System.Convert.FromBase64String ( element.Value );
                }
                catch
                {
                  // Bad base64 is reported, and content keeps its previous value.
                  FileReportWriter.AddError ( node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.InvalidValue );
                }
                continue;
              default:
                FileReportWriter.AddWarning ( node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored );
                continue;
            }
          }
          break;
        default:
          FileReportWriter.AddError ( node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported );
          break;
      }
      return true;
    }
  }
}
