/*
 * Describes one incoming or outgoing connection by its column, color, module key, module row and
 * module data.
 */
namespace Phx.Components.Technic
{
   public class ConnectionPoint
   {
      public int colume;
      public ushort color;
      public ushort moduleKey;
      public ushort moduleRow;
      public enum ConnectionType
      {
         incomoing = 0,
         outgoing = 1
      }
      public ConnectionType typ;
      public ConnectionModuleData md;
      public ConnectionPoint(int colume, ushort color, ConnectionType typ, ushort moduleKey, ushort moduleRow, ConnectionModuleData md)
      {
         this.colume = colume;
         this.color = color;
         this.typ = typ;
         this.moduleKey = moduleKey;
         this.moduleRow = moduleRow;
         this.md = md;
      }
      /// <summary>
      /// Copies each field from another point; the copy shares the same module data reference.
      /// </summary>
      public ConnectionPoint(ConnectionPoint other)
      {
         this.colume = other.colume;
         this.color = other.color;
         this.typ = other.typ;
         this.moduleKey = other.moduleKey;
         this.moduleRow = other.moduleRow;
         this.md = other.md;
      }
   }
}
