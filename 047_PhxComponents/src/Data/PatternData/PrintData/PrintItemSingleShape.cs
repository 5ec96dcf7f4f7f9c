/*
 * Bundles six sub-items of a single shape's printout on top of this item's own base data. Each
 * sub-item is a plain PrintItemBase that shares this item's presenter. Explicit interface getters
 * hand the sub-items out as read-only IPrintItemBase, and the public properties return the same
 * objects as IPrintItemBaseRw. GetWritable builds a customized copy with the sub-items passed
 * through PhxClone. Save nests the sub-items under t0 to t5 and the base data under b; Load
 * dispatches child elements by tag in any order and stops at the first one that fails.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.PrintData
{
  class PrintItemSingleShape : PrintItemBase, IPrintItemSingleShape, IPrintItemSingleShapeRw
  {
    /// <summary>
    /// The constructor creates all six, so Save and Load call them without null checks.
    /// </summary>
    PrintItemBase  baseContourTextItem;
    PrintItemBase  startTextItem;
    PrintItemBase  summaryTextItem;
    PrintItemBase  vectorItem;
    PrintItemBase marksTextItem;
    PrintItemBase knittingRangesTextItem;

    public PrintItemSingleShape ( PrintItems presenter, bool isCustomized = false )
      : base ( presenter, isCustomized )
    {
      // Sub-items take the parent's presenter and customized flag, so they report to the same
      // presenter.
      this.baseContourTextItem = new PrintItemBase ( presenter, isCustomized );
      this.startTextItem = new PrintItemBase ( presenter, isCustomized );
      this.summaryTextItem = new PrintItemBase ( presenter, isCustomized );
      this.vectorItem = new PrintItemBase ( presenter, isCustomized );
      this.marksTextItem   = new PrintItemBase ( presenter, isCustomized );
      this.knittingRangesTextItem   = new PrintItemBase ( presenter, isCustomized );
    }

    public Guid Id
    {
      get
      {
        return base.Id;
      }
      set
      {
        base.Id = value;
      }
    }

    public IPrintItemBaseRw BaseContourText
    {
      get
      {
        return this.baseContourTextItem;
      }
    }

    /// <summary>
    /// Each explicit getter returns the same object as the public property of the same name, typed
    /// for read-only callers.
    /// </summary>
    IPrintItemBase IPrintItemSingleShape.BaseContourText
    {
      get
      {
        return this.baseContourTextItem;
      }
    }

    public IPrintItemBaseRw StartText
    {
      get
      {
        return this.startTextItem;
      }
    }

    IPrintItemBase IPrintItemSingleShape.StartText
    {
      get
      {
        return this.startTextItem;
      }
    }

    public IPrintItemBaseRw SummaryText
    {
      get
      {
        return this.summaryTextItem;
      }
    }

    IPrintItemBase IPrintItemSingleShape.SummaryText
    {
      get
      {
        return this.summaryTextItem;
      }
    }

    public IPrintItemBaseRw MarksText
    {
      get
      {
        return this.marksTextItem;
      }
    }

    IPrintItemBase IPrintItemSingleShape.MarksText
    {
      get
      {
        return this.marksTextItem;
      }
    }

    public IPrintItemBaseRw KnittingRangesText
    {
      get
      {
        return this.knittingRangesTextItem;
      }
    }

    IPrintItemBase IPrintItemSingleShape.KnittingRangesText
    {
      get
      {
        return this.knittingRangesTextItem;
      }
    }

    IPrintItemBase IPrintItemSingleShape.Vector
    {
      get
      {
        return (IPrintItemBase) this.vectorItem;
      }
    }

    public IPrintItemBaseRw Vector
    {
      get
      {
        return (IPrintItemBaseRw) this.vectorItem;
      }
    }

    public IPrintItemSingleShapeRw GetWritable ( )
    {
      // The constructor first builds fresh sub-items, and the initializer then replaces them with
      // PhxClone results taken from this item's sub-items. IsCustomized starts as false through
      // the constructor and is then set to true.
      return (IPrintItemSingleShapeRw) new PrintItemSingleShape ( this.Presenter )
      {
        Id = this.Id,
        Rotation = this.Rotation,
        Scaling = this.Scaling,
        Position = Position,
        IsCustomized = true,
        baseContourTextItem = this.baseContourTextItem.PhxClone ( ),
        startTextItem = this.startTextItem.PhxClone ( ),
        summaryTextItem = this.summaryTextItem.PhxClone ( ),
        marksTextItem   = this.marksTextItem   .PhxClone ( ),
        knittingRangesTextItem = this.knittingRangesTextItem   .PhxClone ( ),
        vectorItem = this.vectorItem.PhxClone ( )
      };
    }

    public override YElement Save ( IStorageSchema schema, YElement targetNode )
    {
      // dataset236 controls saving, and -1 skips the item entirely.
      int version = schema[ StorageDataIdentifier.dataset236 ];
      if ( version == -1 )
        return (YElement) null;
      switch ( version )
      {
        case 1:
          // Each sub-item saves itself under a fixed tag, and Load maps t0 to t5 back to the same
          // fields, so tags and fields must stay paired.
          targetNode.Add ( (object) this.baseContourTextItem.Save ( schema, new YElement ( "t0" ) ) );
          targetNode.Add ( (object) this.startTextItem.Save ( schema, new YElement ( "t1" ) ) );
          targetNode.Add ( (object) this.summaryTextItem.Save ( schema, new YElement ( "t2" ) ) );
          targetNode.Add ( (object) this.vectorItem.Save ( schema, new YElement ( "t3" ) ) );
          targetNode.Add ( (object) this.marksTextItem.Save ( schema, new YElement ( "t4" ) ) );
          targetNode.Add ( (object) this.knittingRangesTextItem.Save ( schema, new YElement ( "t5" ) ) );
          // The version is recorded when at least one sub-item wrote an element.
          if ( targetNode.HasElements )
            targetNode.SetAttributeValue ( "v", ( object ) version );
          break;
        default:
          throw new VersionNotFoundException ( this.GetType ( ).FullName + ": " + (object) version );
      }
      // The base data goes under its own child b.
      targetNode.Add ( (object) base.Save ( schema, new YElement ( "b" ) ) );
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
          FileReportWriter.AddError ( node.Name.LocalName, node.Name.ToString ( ), FileReport.ErrorType.WrongNode, true );
          return false;
        case 1:
          // Children are handled in document order, whatever order Save wrote them in.
          System.Xml.Linq.XmlKind ki1 = node.ElementIteratorXmlKindFirst ( out YElement element );
          while ( ki1 != System.Xml.Linq.XmlKind.None )
          {
            switch ( ki1 )
            {
              case System.Xml.Linq.XmlKind.b:
                // Any child that fails, whether base or sub-item, ends the load with false;
                // children handled before it keep their loaded data.
                if ( !base.Load ( element ) )
                  return false;
                break;
              case System.Xml.Linq.XmlKind.t0:
                if ( !this.baseContourTextItem.Load ( element ) )
                  return false;
                break;
              case System.Xml.Linq.XmlKind.t1:
                if ( !this.startTextItem.Load ( element ) )
                  return false;
                break;
              case System.Xml.Linq.XmlKind.t2:
                if ( !this.summaryTextItem.Load ( element ) )
                  return false;
                break;
              case System.Xml.Linq.XmlKind.t3:
                if ( !this.vectorItem.Load ( element ) )
                  return false;
                break;
              case System.Xml.Linq.XmlKind.t4:
                if ( !this.marksTextItem.Load ( element ) )
                  return false;
                break;
              case System.Xml.Linq.XmlKind.t5:
                if ( !this.knittingRangesTextItem.Load ( element ) )
                  return false;
                break;
              default:
                // Unknown child tags are ignored, with a warning.
                FileReportWriter.AddWarning ( node.Name.LocalName, ( System.Enum ) ki1, FileReport.WarningType.ValueIgnored );
                break;
            }
            ki1 = node.ElementIteratorXmlKindNext ( element );
          }
          break;
        default:
          // An unsupported version is reported, but the method still returns true.
          FileReportWriter.AddError ( node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported );
          break;
      }
      return true;
    }
  }
}
