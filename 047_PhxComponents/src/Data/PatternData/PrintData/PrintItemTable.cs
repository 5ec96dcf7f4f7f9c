/*
 * Holds a table's column widths, row heights and one byte array per cell, and stores them in the
 * versioned storage format. AddColumn, AddRow, RemoveColumn and RemoveRow grow or shrink the
 * position arrays and the content grid together, always at the end. GetContent and SetContent read
 * and write single cells and ignore indices past the end. GetWritable gives a customized copy
 * whose rows are new lists. Save writes the arrays as ';'-separated attributes and each row as an
 * e0 element of base64 e1 cells. Load appends the rows it reads to the existing grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Extensions;

namespace Phx.Components.Data.PatternData.PrintData
{
  class PrintItemTable : PrintItemBase, IPrintItemTable, IPrintItemTableRw
  {
    /// <summary>
    /// Null until the first AddColumn. Its length is the column count that each content row is
    /// built to match.
    /// </summary>
    double[] columnWidthPositions;
    /// <summary>
    /// Starts with one entry, so a new table has one row height but no columns and no content rows
    /// until AddColumn is called.
    /// </summary>
    double[] rowHeightPositions;
    /// <summary>
    /// The outer list holds rows and each inner list holds that row's cells by column; null stands
    /// for an empty cell.
    /// </summary>
    List<List<byte[]>> content = new List<List<byte[]>> ( );

    public PrintItemTable ( PrintItems presenter, bool isCustomized = false )
      : base ( presenter, isCustomized )
    {
      this.rowHeightPositions = new double[] { 30.0 };
    }

    public double[] ColumnWidthPositions
    {
      get
      {
        return this.columnWidthPositions;
      }
      set
      {
        // The comparison is by reference: assigning the same array instance does nothing, while a
        // new array with equal values still marks the item modified.
        if ( this.columnWidthPositions == value )
          return;
        this.columnWidthPositions = value;
        this.Presenter.SetModified ( );
      }
    }

    public double[] RowHeightPositions
    {
      get
      {
        return this.rowHeightPositions;
      }
      set
      {
        if ( this.rowHeightPositions == value )
          return;
        this.rowHeightPositions = value;
        this.Presenter.SetModified ( );
      }
    }

    public void AddColumn ( )
    {
      double[] positions;
      // When columns already exist, each existing row gets a null cell at its end.
      if ( this.columnWidthPositions != null )
      {
        positions = new double[ this.columnWidthPositions.Length + 1 ];
        System.Array.Copy ( ( Array ) this.columnWidthPositions, ( Array ) positions, this.columnWidthPositions.Length );
        foreach ( List<byte[]> list in this.content )
          list.Add ( ( byte[] ) null );
      }
      else
      {
        // For the first column the grid is created as one row with one null cell, which matches
        // the single row height set by the constructor. For example, a new table after AddColumn
        // has columns [100], rows [30] and content [[null]].
        positions = new double[1];
        this.content.Add ( new List<byte[]>() { ( byte[] ) null } );
      }
      // A new column's width is 100.0, and the earlier widths are kept as they were.
      positions[ positions.Length - 1 ] = 100.0;
      this.columnWidthPositions = positions;
    }

    public void RemoveColumn ( )
    {
      // The last column width and the last cell of each row are dropped. An empty array throws an
      // overflow here.
      double[] positions = new double[ this.columnWidthPositions.Length - 1 ];
      System.Array.Copy ( ( Array ) this.columnWidthPositions, ( Array ) positions, positions.Length );
      this.columnWidthPositions = positions;
      foreach ( List<byte[]> list in this.content )
        list.RemoveAt ( list.Count - 1 );
    }

    public void AddRow ( )
    {
      // Needs columnWidthPositions to be set, because the new row gets one null cell per column
      // width. For example, columns [100, 100] and rows [30] become rows [30, 30] with the new
      // content row [null, null].
      double[] positions = new double[ this.rowHeightPositions.Length + 1 ];
      System.Array.Copy ( ( Array ) this.rowHeightPositions, ( Array ) positions, this.rowHeightPositions.Length );
      List<byte[]> columnList = new List<byte[]>();
      this.columnWidthPositions.ForEach ( ( Action< double >) (( double _ ) => columnList.Add ( (byte[]) null) ));
      this.content.Add ( columnList );
      positions[ positions.Length - 1 ] = 30.0;
      this.rowHeightPositions = positions;
    }

    public void RemoveRow ( )
    {
      // The last row height and the last content row are removed.
      double[] positions = new double[ this.rowHeightPositions.Length - 1 ];
      System.Array.Copy ( ( Array ) this.rowHeightPositions, ( Array ) positions, positions.Length );
      this.rowHeightPositions = positions;
      this.content.RemoveAt ( this.content.Count - 1 );
    }

    public byte[] GetContent ( int row, int column )
    {
      // Rows or cells past the end return null. Negative indices are not checked and reach the
      // list indexer.
      if ( row < this.content.Count )
      {
        List<byte[]> rowContent = this.content[ row ];
        if ( column < rowContent.Count )
          return rowContent[ column ];
      }
      return ( byte[] ) null;
    }

    public void SetContent ( int row, int column, byte[] newContent )
    {
      // Writes only into cells that already exist; targets past the end are ignored, so SetContent
      // never grows the grid.
      if ( row >= this.content.Count )
        return;
      List<byte[]> rowContent = this.content[ row ];
      if ( column >= rowContent.Count )
        return;
      rowContent[ column ] = newContent;
    }

    public IPrintItemTableRw GetWritable ( )
    {
      // MemberwiseClone leaves the position arrays shared with this item, but the add and remove
      // methods swap in new arrays rather than writing into the old ones. The content rows are
      // rebuilt as new lists because AddColumn, RemoveColumn and SetContent change lists in place;
      // the cell byte arrays themselves stay shared.
      PrintItemTable printItemTable = ( PrintItemTable ) this.MemberwiseClone ( );
      printItemTable.content = new List<List<byte[]>> ( );
      foreach ( List<byte[]> sourceList in this.content )
        printItemTable.content.Add ( sourceList.ToList ( ) );
      printItemTable.IsCustomized = true;
      return ( IPrintItemTableRw ) printItemTable;
    }

    public override YElement Save ( IStorageSchema schema, YElement targetNode )
    {
      // dataset169 controls saving, and -1 skips the item.
      int version = schema[ StorageDataIdentifier.dataset169 ];
      if ( version == -1 )
        return (YElement) null;
      switch ( version )
      {
        case 1:
          if ( this.columnWidthPositions != null )
            targetNode.SetAttributeValue ( "t0", ( object ) this.columnWidthPositions.ToString ( ';' ) );
          if ( this.rowHeightPositions != null )
            targetNode.SetAttributeValue ( "t1", ( object ) this.rowHeightPositions.ToString ( ';' ) );
          foreach ( List<byte[]> rowContent in this.content )
          {
            YElement rowElement = new YElement ( "e0" );
            foreach ( byte[] cellContent in rowContent )
              rowElement.Add ( ( object ) new YElement ( "e1", ( object ) System.Convert.ToBase64String ( cellContent ?? new byte[0] ) ) );
            targetNode.Add ( ( object ) rowElement );
          }
          if ( targetNode.HasAttributes || targetNode.HasElements )
            targetNode.SetAttributeValue ( "v", ( object ) version );
          break;
        default:
          throw new VersionNotFoundException ( this.GetType ( ).FullName + ": " + (object) version );
      }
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
          for ( System.Xml.Linq.XmlKind ki = node.AttribIteratorXmlKindFirst ( ); ki != System.Xml.Linq.XmlKind.None; ki = node.AttribIteratorXmlKindNext ( ) )
          {
            switch ( ki )
            {
              case System.Xml.Linq.XmlKind.v:
                continue;
              case System.Xml.Linq.XmlKind.t0:
                // If the attribute cannot be read or parsed, InvalidValue is reported and the loop
                // moves to the next attribute.
                if ( !node.AttribIteratorValue ( out string columnText ) || !ArrayExtension.TryParse<double> ( columnText, ';', out this.columnWidthPositions ) )
                {
                  FileReportWriter.AddError ( node.Name.LocalName, ( System.Enum ) ki, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                continue;
              case System.Xml.Linq.XmlKind.t1:
                if ( !node.AttribIteratorValue ( out string rowText ) || !ArrayExtension.TryParse<double> ( rowText, ';', out this.rowHeightPositions ) )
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
                // Each e0 becomes one row, appended after any rows already in content, with its
                // cells taken from the e1 children in order.
                List<byte[]> rowContent = new List<byte[]> ( );
                foreach ( YElement cellElement in element.Elements ( "e1" ) )
                {
                  string cellText = cellElement.Value;
                  // Convert.FromBase64String throws FormatException on malformed text; nothing
                  // here catches it, so the exception leaves Load.
                  rowContent.Add ( System.Convert.FromBase64String ( cellText ) );
                }
                this.content.Add ( rowContent );
                continue;
              case System.Xml.Linq.XmlKind.b:
                // If the base data fails to load, the method returns false at once.
                if ( !base.Load ( element ) )
                  return false;
                continue;
              default:
                FileReportWriter.AddWarning ( node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored );
                continue;
            }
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
