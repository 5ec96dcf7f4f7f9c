using SetupAccess.SetupData;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SetupAccess.SetupGroup
{
    /// <summary>
    /// セットアップグループのベースクラス。
    /// </summary>
    internal abstract class SetupGroupBase
    {
        /// <summary>
        /// ノード情報格納リスト
        /// </summary>
        internal List<SetupElementBase> items = new List<SetupElementBase>();

        /// <summary>
        /// ノード情報格納リストを取得する。
        /// </summary>
        internal IEnumerable<SetupElementBase> Items { get { return items; } }

        /// <summary>
        /// ロードする。継承先で本メソッドを実装すること。
        /// </summary>
        /// <param name="loadData">ロードするデータ</param>
        internal abstract void Load(XElement loadData);
    }
}
