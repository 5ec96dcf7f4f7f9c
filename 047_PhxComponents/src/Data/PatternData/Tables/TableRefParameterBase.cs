/*
 * Shared base for parameter tables owned by a PatternProjectData. The project given to the
 * constructor is read back through Presenter and drives key allocation, loading and saving. Keys
 * are handed out from 33001 upward unless a subclass overrides GetNextFreeKey. Loading without
 * overwrite marks the project's templates as loaded before the base loader runs. With schema
 * version 1, saving writes one "e" child per selected item and stamps attribute v; a schema value
 * of -1 leaves saving to the base class.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.UsedFlags;

namespace Phx.Components.Data.PatternData.Tables
{
    internal abstract class TableRefParameterBase<T> : TableRefBase<T>,ITableRefParameterBase<T> where T : ITableItemRefBase
    {
        #region Constructors

        protected TableRefParameterBase([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region ITableRefParameterBase

        IPatternProjectData ITableRefParameterBase.PatternProject => (IPatternProjectData)Presenter;

        /// <summary>
        /// Casts Presenter back to the project passed to the constructor; an unrelated presenter
        /// would make the cast throw.
        /// </summary>
        [NotNull]
        internal PatternProjectData PatternProject => (PatternProjectData)Presenter;

        /// <summary>
        /// Scans 33001 through 65534 and returns the first key not in the table. With 33001 and
        /// 33002 used it returns 33003; when every key is taken it throws NotFiniteNumberException.
        /// </summary>
        public virtual Key16 GetNextFreeKey()
        {
            for (ushort index = 33001; index < ushort.MaxValue; index++)
            {
                if (!ContainsKey((Key16)index))
                {
                    return new Key16(index);
                }
            }
            throw new System.NotFiniteNumberException("no more free keys available");
        }

        #endregion

        #region ILoadSave

        /// <summary>
        /// A load without overwrite is treated as a template load, so the project's
        /// AreTemplatesLoaded is set before any item is read.
        /// </summary>
        public override bool Load(YElement node,bool overwriteExisting)
        {
            if (!overwriteExisting)
            {
                PatternProject.AreTemplatesLoaded = true;
            }
            return base.Load(node,overwriteExisting);
        }

        /// <summary>
        /// Returns null and writes nothing when a color arrangement, module arrangement or pattern
        /// element project has IsFirmware set on its first entry. For version 1, an item is written
        /// when the project's used information marks its key as used for this Kind, or when the
        /// item is not overwritable.
        /// </summary>
        public override YElement Save(IStorageSchema schema,YElement targetNode)
        {
            var oftOnly = true;
            var version = schema[StorageDataIdentifier.dataset011];
            if (version != -1)
            {
                switch (PatternProject.ProjectKind)
                {
                    // other version: case PatternProjectKind.ModuleRegionHost: (no such kind here)
                        // if (PatternProject.ModuleCollection.ModuleRegionHosts[0].Module.MetaData.IsFirmware)
                        // {
                            // return null;
                        // }
                        // break;
                    case PatternProjectKind.ColorArrangement:
                        if (PatternProject.ColorArrangementCollection.ColorArrangements[0].MetaData.IsFirmware)
                        {
                            return null;
                        }
                        break;
                    case PatternProjectKind.ModuleArrangement:
                        if (PatternProject.ModuleArrangementCollection.ModuleArrangements[0].MetaData.IsFirmware)
                        {
                            return null;
                        }
                        break;
                    case PatternProjectKind.PatternElement:
                        if (PatternProject.PatternElementCollection.PatternElements[0].MetaData.IsFirmware)
                        {
                            return null;
                        }
                        break;
                    // other version: case PatternProjectKind.Unknown: (no such kind here)
                    // other version: case PatternProjectKind.Project: (no such kind here)
                        // oftOnly = false;
                        // break;
                }
                if (version == 1)
                {
                    var vTable = PatternProject.UsedInformation;
                    lock (items)
                    {
                        foreach (var item in items)
                        {
                            var itemRef = (TableItemRefParameterBase)item.Value;
                            if (!oftOnly || vTable.IsTableKeyUsed(Kind,item.Key) || !itemRef.IsOverwritable)
                            {
                                targetNode.Add(itemRef.Save(schema,new YElement("e")));
                            }
                        }
                    }
                    if (targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v",version);
                    }
                    // A node left without attributes, such as a fresh node for a table where
                    // nothing qualified, yields null instead of an empty element.
                    if (!targetNode.HasAttributes)
                    {
                        return null;
                    }
                    return targetNode;
                }
                // Any version other than -1 and 1 throws VersionNotFoundException naming the
                // concrete type.
                throw new System.Data.VersionNotFoundException($"{GetType().FullName}: {version}");
            }
            return base.Save(schema,targetNode);
        }

        /// <summary>
        /// Writes only the items whose keys appear in itemKeys, using the item Save overload with
        /// false. With version -1 nothing is written, and the node is returned only if it already
        /// carries attributes.
        /// </summary>
        public override YElement SaveOnlyMainLines(IStorageSchema schema,YElement targetNode,Key16[] itemKeys)
        {
            var version = schema[StorageDataIdentifier.dataset011];
            if (version != -1)
            {
                if (version == 1)
                {
                    lock (items)
                    {
                        foreach (var item in items)
                        {
                            if (itemKeys.Contains(item.Key))
                            {
                                var itemRef = (TableItemRefParameterBase)item.Value;
                                targetNode.Add(itemRef.Save(schema,new YElement("e"),false));
                            }
                        }
                    }
                    if (targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v",version);
                    }
                }
                else
                {
                    throw new System.Data.VersionNotFoundException($"{GetType().FullName}: {version}");
                }
            }
            if (!targetNode.HasAttributes)
            {
                return null;
            }
            return targetNode;
        }

        #endregion
    }
}
