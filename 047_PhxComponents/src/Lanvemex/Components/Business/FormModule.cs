using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using System;
using System.Diagnostics;
using System.Windows;

namespace Phx.Components.Business;
/// <summary>
/// FormModule
/// </summary>
[DebuggerDisplay("FormModule Key={Module?.Key}, Id={Module?.Id}, Type={Module?.ModuleType}")]
internal class FormModule
{
 #region private Fields

 /// <summary>
 /// Guid
 /// </summary>
 private readonly Guid guid;

 /// <summary>
 /// Uniquely identifies a module in a ModuleCollection.
 /// </summary>
 private readonly IModuleRegionHost moduleRegionHost;

 #endregion

 /// <summary>Initializes a new instance of the <see cref="FormModule" /> class.</summary>
 public FormModule()
 {
  // An empty GUID marks the placeholder used for repository items without data; IsValid is always
  // false for it.
  guid = Guid.Empty;
  moduleRegionHost = null;
 }

 /// <summary>
 /// Initializes a new instance of the <see cref="FormModule" /> class.
 /// </summary>
 public FormModule([NotNull] IModuleRegionHost host)
 {
  moduleRegionHost = host;
  guid = host.Module.Id;
 }

 #region public Properties

 /// <summary>
 /// ModuleRegionHost
 /// </summary>
 [CanBeNull]
 public IModuleRegionHost? ModuleRegionHost => moduleRegionHost;

 /// <summary>
 /// Module
 /// </summary>
 [CanBeNull]
 public IModuleData? Module => moduleRegionHost?.Module;

 /// <summary>
 /// Gets a value indicating if the fat element is valid, i.e.<see cref="FormModule"/>is correctly initialized and has an <see cref="Module"/> with <see cref="IModuleMetaData.ValidOfVersion"/> &gt; 0"/>.
 /// </summary>
 /// <value><see langword="true"/> if <see cref="FormModule"/> is valid, i.e.<see cref="FormModule"/>is correctly initialized and has an <see cref="Module"/> with <see cref="IModuleMetaData.ValidOfVersion"/> &gt; 0"/>; otherwise, <see langword="false"/>.</value>
 public bool IsValid
 {
  get
  {
   if (guid != Guid.Empty)
   {
    // Valid only when the module's ValidOfVersion is above zero; a missing Module or MetaData
    // gives false.
    return Module?.MetaData?.ValidOfVersion > 0;
   }
   return false;
  }
 }

 #endregion

 #region public Methods

 /// <summary>
 /// GetRegionizedModuleDataByRule
 /// </summary>
 [CanBeNull]
 public IRegionizedModuleData? GetRegionizedModuleDataByRule(UnionKeKeyOrId uik, bool isShape1x1, bool isMirroring, out ModuleRegionKind usedRegionKind)
 {
  // Easy local access on RegionizedModuleData. The storage structure is quite complex @ModuleRegionHost!
  IRegionizedModuleData? GetRegionizedRegionByType(ModuleRegionKind region)
  {
   // Design and SectionDesign modules keep their regions in separate storage; all other types use
   // the general regionized storage.
   switch (moduleRegionHost.Module.ModuleType)
   {
    case ModuleTypes.Design:
    case ModuleTypes.SectionDesign:
     return moduleRegionHost.GetRegionizedDesignModule(region);

    case ModuleTypes.Rib:
    case ModuleTypes.Links:
    case ModuleTypes.LinksGroups:
    case ModuleTypes.DoubleJersey:
    case ModuleTypes.DoubleRib:
    case ModuleTypes.ReissHalf:
    case ModuleTypes.ReissPerfecta:
     return moduleRegionHost.GetRegionizedModule(region);
    default:
     return moduleRegionHost.GetRegionizedModule(region);
   }
  }

  // Without an override, a 1x1 shape looks for flat regions (One1Half or Three) and any other
  // shape looks for circular regions (Zero or One).
  KnittingTechnology technology = isShape1x1 ? KnittingTechnology.Flat : KnittingTechnology.Circular;
  MirrorKind mirror = isMirroring ? MirrorKind.Mirrored : MirrorKind.Original;

  if (moduleRegionHost == null)
  {
   usedRegionKind = ModuleRegionKind.Zero;
   return null;
  }

  // This section takes a look at which regions are actually there for the search target.

  if (uik.KnittingTechnology.HasValue) // If KnittingTechnology is preset/overwritten
  {
   switch (uik.KnittingTechnology.Value)
   {
    // An explicit technology is not swapped; if neither of its regions exists, null is returned.
    case KnittingTechnology.Circular: // Circular and original not available?
     if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Zero) &&
         !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.One))
     {
      usedRegionKind = ModuleRegionKind.Zero;
      return null; // No possibility, so nothing is available !!!
     }

     break;
    case KnittingTechnology.Flat:
     if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.One1Half) &&
         !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Three))
     {
      usedRegionKind = ModuleRegionKind.One1Half;
      return null; // No possibility, so nothing is available !!!
     }

     break;
   }

   technology = uik.KnittingTechnology.Value;
  }
  else // KnittingTechnology technology jetzt RASTER-Technologie
  {
   switch (technology)
   {
    // Without an override, the method falls back to the other technology when the preferred
    // technology has no region. It does not check that the fallback technology has one.
    case KnittingTechnology.Circular: // Circular and original not available?
     if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Zero) ||
         moduleRegionHost.IsRegionAvailable(ModuleRegionKind.One))
     {
      break;
     }

     usedRegionKind = ModuleRegionKind.One1Half;
     technology = KnittingTechnology.Flat;
     break;
    case KnittingTechnology.Flat:
     if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.One1Half) &&
         !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Three))
     {
      usedRegionKind = ModuleRegionKind.Zero;
      technology = KnittingTechnology.Circular;
     }

     break;
   }
  }

  // Section Spiegeleigenschaft
  if (uik.MirrorKind.HasValue)
  {
   // An explicit MirrorKind replaces the isMirroring argument.
   mirror = uik.MirrorKind.Value;
  }

  // Anhand der bestimmten Technologie und der Mirrorkind in der Rückgabe suchen.
  switch (technology)
  {
   case KnittingTechnology.Circular:
    // Each technology has an original and a mirrored region, and the preferred one is tried first.
    // Example: Circular and Original returns Zero if present, otherwise One, even when One is
    // absent as well.
    if (mirror == MirrorKind.Original)
    {
     if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Zero))
     {
      usedRegionKind = ModuleRegionKind.Zero;
      return GetRegionizedRegionByType(usedRegionKind);
     }

     usedRegionKind = ModuleRegionKind.One;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.One))
    {
     usedRegionKind = ModuleRegionKind.One;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    usedRegionKind = ModuleRegionKind.Zero;
    return GetRegionizedRegionByType(usedRegionKind);
   case KnittingTechnology.Flat:
    if (mirror == MirrorKind.Original)
    {
     if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.One1Half))
     {
      usedRegionKind = ModuleRegionKind.One1Half;
      return GetRegionizedRegionByType(usedRegionKind);
     }

     usedRegionKind = ModuleRegionKind.Three;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Three))
    {
     usedRegionKind = ModuleRegionKind.Three;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    usedRegionKind = ModuleRegionKind.One1Half;
    return GetRegionizedRegionByType(usedRegionKind);
   default:
    usedRegionKind = ModuleRegionKind.Zero;
    return null;
  }
 }

 /// <summary>
 /// GetRegionizedKWModuleDataByRule
 /// </summary>
 /// <param name="rasterFormMode"></param>
 /// <param name="isMirroring"></param>
 /// <param name="usedRegionKind"></param>
 /// <returns></returns>
 [CanBeNull]
 public IRegionizedModuleData? GetRegionizedKwModuleDataByRule(RasterFormMode rasterFormMode, bool isMirroring, out ModuleRegionKind usedRegionKind)
 {
  // Easy access here on RegionizedModuleData. The memory structure is quite complex here @ModuleRegionHost!
  IRegionizedModuleData? GetRegionizedRegionByType(ModuleRegionKind region2)
  {
   switch (moduleRegionHost.Module.ModuleType)
   {
    case ModuleTypes.Design:
    case ModuleTypes.SectionDesign:
     return moduleRegionHost.GetRegionizedDesignModule(region2);

    case ModuleTypes.Rib:
    case ModuleTypes.Links:
    case ModuleTypes.LinksGroups:
    case ModuleTypes.DoubleJersey:
    case ModuleTypes.DoubleRib:
    case ModuleTypes.ReissHalf:
    case ModuleTypes.ReissPerfecta:
     return moduleRegionHost.GetRegionizedModule(region2);
    default:
     return moduleRegionHost.GetRegionizedModule(region2);
   }
  }

  MirrorKind mirror = isMirroring ? MirrorKind.Mirrored : MirrorKind.Original;

  if (moduleRegionHost == null)
  {
   usedRegionKind = ModuleRegionKind.L0RaschelNeSo;
   return null;
  }

  // In raster mode L1 only the L1 regions are used and in L0 only the L0 regions; the other mode's
  // regions are never used as a fallback.
  if (rasterFormMode == RasterFormMode.L1)
  {
   if (mirror == MirrorKind.Original)
   {
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.L1RaschelNeSoRight))
    {
     usedRegionKind = ModuleRegionKind.L1RaschelNeSoRight;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.L1RaschelNeSoRightMirrored))
    {
     usedRegionKind = ModuleRegionKind.L1RaschelNeSoRightMirrored;
     return GetRegionizedRegionByType(usedRegionKind);
    }


    // When neither region exists, null is returned, but usedRegionKind still names the unmirrored
    // region.
    usedRegionKind = ModuleRegionKind.L1RaschelNeSoRight;
    return null;
   }
   if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.L1RaschelNeSoRightMirrored))
   {
    usedRegionKind = ModuleRegionKind.L1RaschelNeSoRightMirrored;
    return GetRegionizedRegionByType(usedRegionKind);
   }
   if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.L1RaschelNeSoRight))
   {
    usedRegionKind = ModuleRegionKind.L1RaschelNeSoRight;
    return GetRegionizedRegionByType(usedRegionKind);
   }
   usedRegionKind = ModuleRegionKind.L1RaschelNeSoRight;
   return null;
  }
   
  if (rasterFormMode == RasterFormMode.L0)
  {
   if (mirror == MirrorKind.Original)
   {
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.L0RaschelNeSo))
    {
     usedRegionKind = ModuleRegionKind.L0RaschelNeSo;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.L0RaschelNeSoMirrored))
    {
     usedRegionKind = ModuleRegionKind.L0RaschelNeSoMirrored;
     return GetRegionizedRegionByType(usedRegionKind);
    }


    usedRegionKind = ModuleRegionKind.L0RaschelNeSo;
    return null;
   }
   if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.L0RaschelNeSoMirrored))
   {
    usedRegionKind = ModuleRegionKind.L0RaschelNeSoMirrored;
    return GetRegionizedRegionByType(usedRegionKind);
   }
   if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.L0RaschelNeSo))
   {
    usedRegionKind = ModuleRegionKind.L0RaschelNeSo;
    return GetRegionizedRegionByType(usedRegionKind);
   }
   usedRegionKind = ModuleRegionKind.L0RaschelNeSo;
   return null;
  }
   
  // Any raster mode other than L0 or L1 always returns null.
  usedRegionKind = ModuleRegionKind.L0RaschelNeSo;
  return null;
 }

 #endregion
}
