/*
 * Base for the group objects Setup stores: subclasses fill the items list in Load, and Setup reads
 * the list through Items.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal abstract class SetupGroupBase
    {
        internal List<SetupElementBase> items = new();

        internal IEnumerable<SetupElementBase> Items
        {
            get { return this.items; }
        }

        internal abstract void Load(XElement loadData);
    }
}
