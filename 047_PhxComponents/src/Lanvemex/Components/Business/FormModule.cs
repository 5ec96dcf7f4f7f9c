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
    case ModuleTypes.DesignTechnicModule:
    // other version: case ModuleTypes.SectionDesign:
     return moduleRegionHost.GetRegionizedDesignModule(region);

    // other version: case ModuleTypes.Rib:
    // other version: case ModuleTypes.Links:
    // other version: case ModuleTypes.LinksGroups:
    // other version: case ModuleTypes.DoubleJersey:
    // other version: case ModuleTypes.DoubleRib:
    // other version: case ModuleTypes.ReissHalf:
    // other version: case ModuleTypes.ReissPerfecta:
     return moduleRegionHost.GetRegionizedModule(region);
    default:
     return moduleRegionHost.GetRegionizedModule(region);
   }
  }

  // Without an override, a 1x1 shape looks for flat regions (One1Half or Three) and any other
  // shape looks for circular regions (Zero or One).
  KnittingTechnology technology = isShape1x1 ? KnittingTechnology.OneXOne : KnittingTechnology.AllNeedles;
  MirrorKind mirror = isMirroring ? MirrorKind.Mirrored : MirrorKind.Original;

  if (moduleRegionHost == null)
  {
   usedRegionKind = ModuleRegionKind.RegionStandardLeft;
   return null;
  }

  // This section takes a look at which regions are actually there for the search target.

  if (uik.KnittingTechnology.HasValue) // If KnittingTechnology is preset/overwritten
  {
   switch (uik.KnittingTechnology.Value)
   {
    // An explicit technology is not swapped; if neither of its regions exists, null is returned.
    case KnittingTechnology.AllNeedles: // Circular and original not available?
     if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionStandardLeft) &&
         !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionStandardRight))
     {
      usedRegionKind = ModuleRegionKind.RegionStandardLeft;
      return null; // No possibility, so nothing is available !!!
     }

     break;
    case KnittingTechnology.OneXOne:
     if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Left) &&
         !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Right))
     {
      usedRegionKind = ModuleRegionKind.Region1x1L1Left;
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
    case KnittingTechnology.AllNeedles: // Circular and original not available?
     if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionStandardLeft) ||
         moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionStandardRight))
     {
      break;
     }

     usedRegionKind = ModuleRegionKind.Region1x1L1Left;
     technology = KnittingTechnology.OneXOne;
     break;
    case KnittingTechnology.OneXOne:
     if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Left) &&
         !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Right))
     {
      usedRegionKind = ModuleRegionKind.RegionStandardLeft;
      technology = KnittingTechnology.AllNeedles;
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
   case KnittingTechnology.AllNeedles:
    // Each technology has an original and a mirrored region, and the preferred one is tried first.
    // Example: Circular and Original returns Zero if present, otherwise One, even when One is
    // absent as well.
    if (mirror == MirrorKind.Original)
    {
     if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionStandardLeft))
     {
      usedRegionKind = ModuleRegionKind.RegionStandardLeft;
      return GetRegionizedRegionByType(usedRegionKind);
     }

     usedRegionKind = ModuleRegionKind.RegionStandardRight;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionStandardRight))
    {
     usedRegionKind = ModuleRegionKind.RegionStandardRight;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    usedRegionKind = ModuleRegionKind.RegionStandardLeft;
    return GetRegionizedRegionByType(usedRegionKind);
   case KnittingTechnology.OneXOne:
    if (mirror == MirrorKind.Original)
    {
     if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Left))
     {
      usedRegionKind = ModuleRegionKind.Region1x1L1Left;
      return GetRegionizedRegionByType(usedRegionKind);
     }

     usedRegionKind = ModuleRegionKind.Region1x1L1Right;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Right))
    {
     usedRegionKind = ModuleRegionKind.Region1x1L1Right;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    usedRegionKind = ModuleRegionKind.Region1x1L1Left;
    return GetRegionizedRegionByType(usedRegionKind);
   default:
    usedRegionKind = ModuleRegionKind.RegionStandardLeft;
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
    case ModuleTypes.DesignTechnicModule:
    // other version: case ModuleTypes.SectionDesign:
     return moduleRegionHost.GetRegionizedDesignModule(region2);

    // other version: case ModuleTypes.Rib:
    // other version: case ModuleTypes.Links:
    // other version: case ModuleTypes.LinksGroups:
    // other version: case ModuleTypes.DoubleJersey:
    // other version: case ModuleTypes.DoubleRib:
    // other version: case ModuleTypes.ReissHalf:
    // other version: case ModuleTypes.ReissPerfecta:
     return moduleRegionHost.GetRegionizedModule(region2);
    default:
     return moduleRegionHost.GetRegionizedModule(region2);
   }
  }

  MirrorKind mirror = isMirroring ? MirrorKind.Mirrored : MirrorKind.Original;

  if (moduleRegionHost == null)
  {
   usedRegionKind = ModuleRegionKind.RegionKwL0Left;
   return null;
  }

  // In raster mode L1 only the L1 regions are used and in L0 only the L0 regions; the other mode's
  // regions are never used as a fallback.
  if (rasterFormMode == RasterFormMode.L1)
  {
   if (mirror == MirrorKind.Original)
   {
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL1Left))
    {
     usedRegionKind = ModuleRegionKind.RegionKwL1Left;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL1Right))
    {
     usedRegionKind = ModuleRegionKind.RegionKwL1Right;
     return GetRegionizedRegionByType(usedRegionKind);
    }


    // When neither region exists, null is returned, but usedRegionKind still names the unmirrored
    // region.
    usedRegionKind = ModuleRegionKind.RegionKwL1Left;
    return null;
   }
   if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL1Right))
   {
    usedRegionKind = ModuleRegionKind.RegionKwL1Right;
    return GetRegionizedRegionByType(usedRegionKind);
   }
   if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL1Left))
   {
    usedRegionKind = ModuleRegionKind.RegionKwL1Left;
    return GetRegionizedRegionByType(usedRegionKind);
   }
   usedRegionKind = ModuleRegionKind.RegionKwL1Left;
   return null;
  }
   
  if (rasterFormMode == RasterFormMode.L0)
  {
   if (mirror == MirrorKind.Original)
   {
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL0Left))
    {
     usedRegionKind = ModuleRegionKind.RegionKwL0Left;
     return GetRegionizedRegionByType(usedRegionKind);
    }
    if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL0Right))
    {
     usedRegionKind = ModuleRegionKind.RegionKwL0Right;
     return GetRegionizedRegionByType(usedRegionKind);
    }


    usedRegionKind = ModuleRegionKind.RegionKwL0Left;
    return null;
   }
   if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL0Right))
   {
    usedRegionKind = ModuleRegionKind.RegionKwL0Right;
    return GetRegionizedRegionByType(usedRegionKind);
   }
   if (moduleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL0Left))
   {
    usedRegionKind = ModuleRegionKind.RegionKwL0Left;
    return GetRegionizedRegionByType(usedRegionKind);
   }
   usedRegionKind = ModuleRegionKind.RegionKwL0Left;
   return null;
  }
   
  // Any raster mode other than L0 or L1 always returns null.
  usedRegionKind = ModuleRegionKind.RegionKwL0Left;
  return null;
 }

 #endregion
}
