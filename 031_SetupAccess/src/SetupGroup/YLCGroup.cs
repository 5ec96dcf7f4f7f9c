using System.Xml.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    /// <summary>
    /// The yarn measure wheels of one side, named "Wheel" plus the wheel number.
    /// </summary>
    internal class YLCGroup : NamedEntryGroup<YLCElement>
    {
        /// <summary>
        /// Reads a wheel group of the older file layout (_YLCLEFT-DATA_, _YLCRIGHT-DATA_). Its
        /// entries are added to the ones already read, so a file holding both layouts keeps both.
        /// </summary>
        internal void LoadOld(XElement loadData)
        {
            this.Add(loadData);
        }
    }
}
