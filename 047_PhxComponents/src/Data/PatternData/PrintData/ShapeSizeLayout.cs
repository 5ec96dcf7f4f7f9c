/*
 * Holds the print layout of one shape size: a paper id, header and footer heights, and three
 * PrintItems collections for the header, footer and body. Each collection is built with this
 * object as its presenter, and SetModified passes change notices on to the owning ShapeSizeData.
 * Create fills everything from a default layout. Update pulls in only the three collections again
 * and then prunes or flags items the default lacks. CopyTo duplicates the layout into another
 * instance. Save and Load keep the scalar values as attributes and the collections as children e0,
 * e1 and e2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.PrintData
{
  class ShapeSizeLayout : IShapeSizeLayout, IDataContract, IPrintItemsPresenter
  {
    [NotNull]
    private readonly PrintItems printItemsHeader;
    [NotNull]
    private readonly PrintItems printItemsFooter;
    [NotNull]
    private readonly PrintItems printItems;
    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    private string paperId = string.Empty;
    /// <summary>
    /// Heights of 0.0 are not saved, so a missing attribute leaves the field unchanged on load.
    /// </summary>
    private double headerHeight;
    private double footerHeight;

    IShapeSizeData IShapeSizeLayout.ShapeSize
    {
      get
      {
        return (IShapeSizeData) this.ShapeSize;
      }
    }

    /// <summary>
    /// The owning shape size, set once in the constructor; the explicit interface property returns
    /// it as IShapeSizeData.
    /// </summary>
    [NotNull]
    internal ShapeSizeData ShapeSize {get;}

    public ShapeSizeLayout ( [NotNull] ShapeSizeData presenter )
    {
      this.ShapeSize = presenter;
      // Each collection gets this layout as its presenter, which is how edits inside it reach
      // SetModified below.
      this.printItemsHeader = new PrintItems ( (IPrintItemsPresenter) this );
      this.printItemsFooter = new PrintItems ( (IPrintItemsPresenter) this );
      this.printItems = new PrintItems ( (IPrintItemsPresenter) this );
    }

    public string PaperId
    {
      get
      {
        return this.paperId;
      }
    }

    public IPrintItems PrintItemsHeader
    {
      get
      {
        return (IPrintItems) this.printItemsHeader;
      }
    }

    public IPrintItems PrintItemsFooter
    {
      get
      {
        return (IPrintItems) this.printItemsFooter;
      }
    }

    public double HeaderHeight
    {
      get
      {
        return this.headerHeight;
      }
      set
      {
        this.headerHeight = value;
      }
    }

    public double FooterHeight
    {
      get
      {
        return this.footerHeight;
      }
      set
      {
        this.footerHeight = value;
      }
    }

    public IPrintItems PrintItems
    {
      get
      {
        return (IPrintItems) this.printItems;
      }
    }

    public void SetModified ( )
    {
      // Passes the change notice on to the owning shape size.
      this.ShapeSize.SetModified ( );
    }

    public void Create ( IDefaultLayout defaultLayout )
    {
      // Create copies the scalar values as well as the collections, while Update below copies only
      // the collections.
      this.paperId = defaultLayout.PaperId;
      this.headerHeight = defaultLayout.HeaderHeight;
      this.footerHeight = defaultLayout.FooterHeight;
      // The casts require the default layout's collections to be PrintItems instances; any other
      // implementation throws InvalidCastException.
      this.printItemsHeader.CopyFrom ( ( PrintItems ) defaultLayout.PrintItemsHeader );
      this.printItemsFooter.CopyFrom ( ( PrintItems ) defaultLayout.PrintItemsFooter );
      this.printItems.CopyFrom ( ( PrintItems ) defaultLayout.PrintItems );
    }

    public void Update ( IDefaultLayout defaultLayout )
    {
      this.printItemsHeader.CopyFrom ( ( PrintItems ) defaultLayout.PrintItemsHeader );
      this.printItemsFooter.CopyFrom ( ( PrintItems ) defaultLayout.PrintItemsFooter );
      this.printItems.CopyFrom ( ( PrintItems ) defaultLayout.PrintItems );
      // The loop runs over a ToList snapshot because Remove changes the collection. For each item
      // whose Id is missing from the default's header, a hidden item is removed and a visible item
      // that is not customized gets IsCustomized set. For example, with default header [A] and
      // local header [A, hidden B, visible C], B is removed, C is flagged and A is untouched.
      foreach ( IPrintItemBase printItemBase in this.printItemsHeader.Items.ToList<IPrintItemBase> ( ) )
      {
        if ( printItemBase.IsHidden && ( ( PrintItems ) defaultLayout.PrintItemsHeader ).Items.All<IPrintItemBase> ( ( Func<IPrintItemBase, bool> ) ( a => a.Id != printItemBase.Id ) ) )
          this.printItemsHeader.Remove ( printItemBase );
        if ( !printItemBase.IsHidden && !printItemBase.IsCustomized && ( ( PrintItems ) defaultLayout.PrintItemsHeader ).Items.All<IPrintItemBase> ( ( Func<IPrintItemBase, bool> ) ( a => a.Id != printItemBase.Id ) ) )
          ( printItemBase as IPrintItemBaseRw ).IsCustomized = true;
      }
      // The same rule applies to the body items, checked against the default's PrintItems.
      foreach ( IPrintItemBase printItemBase in this.printItems.Items.ToList<IPrintItemBase> ( ) )
      {
        if ( printItemBase.IsHidden && ( ( PrintItems ) defaultLayout.PrintItems ).Items.All<IPrintItemBase> ( ( Func<IPrintItemBase, bool> ) ( a => a.Id != printItemBase.Id ) ) )
          this.printItems.Remove ( printItemBase );
        if ( !printItemBase.IsHidden && !printItemBase.IsCustomized && ( ( PrintItems ) defaultLayout.PrintItems ).Items.All<IPrintItemBase> ( ( Func<IPrintItemBase, bool> ) ( a => a.Id != printItemBase.Id ) ) )
          ( printItemBase as IPrintItemBaseRw ).IsCustomized = true;
      }
      // The same rule applies to the footer items, checked against the default's footer.
      foreach ( IPrintItemBase printItemBase in this.printItemsFooter.Items.ToList<IPrintItemBase> ( ) )
      {
        if ( printItemBase.IsHidden && ( ( PrintItems ) defaultLayout.PrintItemsFooter ).Items.All<IPrintItemBase> ( ( Func<IPrintItemBase, bool> ) ( a => a.Id != printItemBase.Id ) ) )
          this.printItemsFooter.Remove ( printItemBase );
        if ( !printItemBase.IsHidden && !printItemBase.IsCustomized && ( ( PrintItems ) defaultLayout.PrintItemsFooter ).Items.All<IPrintItemBase> ( ( Func<IPrintItemBase, bool> ) ( a => a.Id != printItemBase.Id ) ) )
          ( printItemBase as IPrintItemBaseRw ).IsCustomized = true;
      }
    }

    public void CopyTo ( IShapeSizeLayout targetLayout )
    {
      // The target must be a ShapeSizeLayout. Its scalar fields are written directly, and its
      // collections take their contents through CopyFrom.
      ShapeSizeLayout shapeSizeLayout = (ShapeSizeLayout) targetLayout;
      shapeSizeLayout.paperId = this.paperId;
      shapeSizeLayout.footerHeight = this.footerHeight;
      shapeSizeLayout.headerHeight = this.headerHeight;
      shapeSizeLayout.printItemsHeader.CopyFrom ( this.printItemsHeader );
      shapeSizeLayout.printItemsFooter.CopyFrom ( this.printItemsFooter );
      shapeSizeLayout.printItems.CopyFrom ( this.printItems );
    }

    public YElement Save ( IStorageSchema schema, YElement targetNode )
    {
      // There is no early return for -1 here, so any version other than 1, including -1, throws
      // below.
      int version = schema[ StorageDataIdentifier.dataset167 ];
      switch ( version )
      {
        case 1:
          // t0 is written even when paperId is empty, while the heights are skipped when they are
          // 0.0.
          targetNode.SetAttributeValue ( "t0", ( object ) this.paperId );
          if ( !this.headerHeight.Equals ( 0.0 ) )
            targetNode.SetAttributeValue ( "t2", ( object ) this.headerHeight );
          if ( !this.footerHeight.Equals ( 0.0 ) )
            targetNode.SetAttributeValue ( "t3", ( object ) this.footerHeight );
          targetNode.Add ( ( object ) this.printItemsHeader.Save ( schema, new YElement ( "e0" ) ) );
          targetNode.Add ( ( object ) this.printItemsFooter.Save ( schema, new YElement ( "e1" ) ) );
          targetNode.Add ( ( object ) this.printItems.Save ( schema, new YElement ( "e2" ) ) );
          if ( targetNode.HasAttributes || targetNode.HasElements )
            targetNode.SetAttributeValue ( "v", ( object ) version );
          break;
        default:
          throw new VersionNotFoundException ( this.GetType ( ).FullName + ": " + (object) version );
      }
      // Only attributes decide whether a node is returned; the child collections alone do not keep
      // it.
      if ( !targetNode.HasAttributes )
        return (YElement) null;
      return targetNode;
    }

    public bool Load ( YElement node )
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
              case System.Xml.Linq.XmlKind.t0:
                if ( !node.AttribIteratorValue ( out this.paperId ) )
                {
                  // This error names the attribute by the iterator's name rather than by its kind.
                  FileReportWriter.AddError ( node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                continue;
              case System.Xml.Linq.XmlKind.t2:
                if ( !node.AttribIteratorValue ( out this.headerHeight ) )
                {
                  FileReportWriter.AddError ( node.Name.LocalName, ( System.Enum ) ki, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                continue;
              case System.Xml.Linq.XmlKind.t3:
                if ( !node.AttribIteratorValue ( out this.footerHeight ) )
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
          for ( System.Xml.Linq.XmlKind ki = node.ElementIteratorXmlKindFirst ( out YElement element ); ki != System.Xml.Linq.XmlKind.None; ki = node.ElementIteratorXmlKindNext ( element ) )
          {
            switch ( ki )
            {
              case System.Xml.Linq.XmlKind.e0:
                // Each collection is cleared before loading, so the saved items replace the
                // current ones instead of being merged with them.
                this.printItemsHeader.Clear ( );
                if ( !this.printItemsHeader.Load ( element ) )
                  return false;
                continue;
              case System.Xml.Linq.XmlKind.e1:
                this.printItemsFooter.Clear ( );
                if ( !this.printItemsFooter.Load ( element ) )
                  return false;
                continue;
              case System.Xml.Linq.XmlKind.e2:
                this.printItems.Clear ( );
                if ( !this.printItems.Load ( element ) )
                  return false;
                continue;
              default:
                FileReportWriter.AddWarning ( node.Name.LocalName, ( System.Enum ) ki, FileReport.WarningType.ValueIgnored );
                continue;
            }
          }
          break;
        default:
          // An unsupported version is reported, but Load still returns true and leaves the layout
          // as it was.
          FileReportWriter.AddError ( node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported );
          break;
      }
      return true;
    }
  }
}
