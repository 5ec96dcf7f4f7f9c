/*
 * Copies yarn types, textures, carriers and platings from one yarn element collection into
 * another. Both interface methods lead to LocalizeStandAloneYarnElement. When adding, it first
 * reuses a target element of the same kind and Id. Otherwise it has the target create an element
 * of the matching kind, copies the source into it and adds it. These helpers are static, so they
 * never read or fill the localizer's key maps and match elements by Id alone.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;

namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        #region Yarn elements

        /// <summary>
        /// Every element goes through with addToCollection true, so a second run over the same
        /// source adds nothing, because each element is then found by Id. Null results are ignored.
        /// Each loop walks a ToList snapshot, so additions to the target cannot disturb the loop
        /// even when source and target are one collection.
        /// </summary>
        void ILocalizer.LocalizeYarnElements(IYarnElementCollection sourceCollection, IYarnElementCollection targetCollection)
        {
            // Types and textures first: carriers name their yarns and platings their carriers by
            // Id, and the Ids are kept by the copy.
            foreach (var yarnType in sourceCollection.YarnTypes.ToList())
            {
                LocalizeStandAloneYarnElement(yarnType, targetCollection, true);
            }

            foreach (var yarnTexture in sourceCollection.YarnTextures.ToList())
            {
                LocalizeStandAloneYarnElement(yarnTexture, targetCollection, true);
            }

            foreach (var yarnCarrier in sourceCollection.YarnCarriers.ToList())
            {
                LocalizeStandAloneYarnElement(yarnCarrier, targetCollection, true);
            }

            foreach (var yarnPlating in sourceCollection.YarnPlatings.ToList())
            {
                LocalizeStandAloneYarnElement(yarnPlating, targetCollection, true);
            }
        }

        /// <summary>
        /// With addToCollection false there is no Id lookup, so every call yields a new unattached
        /// copy. The out value may be null.
        /// </summary>
        void ILocalizer.LocalizeYarnElement(IYarnBaseElementData yarnElementToLocalize, IYarnElementCollection targetCollection, out IYarnBaseElementData localizedYarnElement, bool addToCollection)
        {
            localizedYarnElement = LocalizeStandAloneYarnElement(yarnElementToLocalize, targetCollection, addToCollection);
        }

        /// <summary>
        /// With addToCollection, an element of the same kind and Id already in the target is reused;
        /// otherwise a copy is made and added, the collection giving it its key. Without
        /// addToCollection the copy is returned unattached. Null if the kind is no yarn element or
        /// the target refuses the copy.
        /// </summary>
        private static IYarnBaseElementData LocalizeStandAloneYarnElement([NotNull] IYarnBaseElementData yarnElementToLocalize, [NotNull] IYarnElementCollection targetCollection, bool addToCollection)
        {
            if (addToCollection)
            {
                var existing = FindYarnElementById(targetCollection, yarnElementToLocalize);
                if (existing != null)
                {
                    return existing;
                }
            }

            IYarnBaseElementData localized;
            // A kind outside these four returns null before anything is created in the target.
            switch (yarnElementToLocalize.ElementKind)
            {
                case YarnElementKind.YarnType:
                    localized = targetCollection.CreateNewYarnType();
                    break;
                case YarnElementKind.YarnTexture:
                    localized = targetCollection.CreateNewYarnTexture();
                    break;
                case YarnElementKind.YarnCarrier:
                    localized = targetCollection.CreateNewYarnCarrier();
                    break;
                case YarnElementKind.Plating:
                    localized = targetCollection.CreateNewYarnPlating();
                    break;
                default:
                    return null;
            }

            yarnElementToLocalize.CopyTo(localized);
            if (!addToCollection)
            {
                return localized;
            }

            bool added;
            // The switch is on the created object's type, not on ElementKind. Anything that is not
            // a type, texture or carrier is cast to IYarnPlatingData, and that cast throws
            // InvalidCastException if it fails.
            switch (localized)
            {
                case IYarnTypeData yarnType:
                    added = targetCollection.AddYarnType(yarnType);
                    break;
                case IYarnTextureData yarnTexture:
                    added = targetCollection.AddYarnTexture(yarnTexture);
                    break;
                case IYarnCarrierData yarnCarrier:
                    added = targetCollection.AddYarnCarrier(yarnCarrier);
                    break;
                default:
                    added = targetCollection.AddYarnPlating((IYarnPlatingData)localized);
                    break;
            }

            // A refused add returns null and drops the copy, so the caller cannot tell a refusal
            // from an unknown kind.
            return added ? localized : null;
        }

        /// <summary>
        /// This is a linear search within the element's kind that returns the first item whose Id
        /// equals the element's. If two carriers share Id 3, the one listed first is returned.
        /// </summary>
        private static IYarnBaseElementData FindYarnElementById(IYarnElementCollection collection, IYarnBaseElementData element)
        {
            switch (element.ElementKind)
            {
                case YarnElementKind.YarnType:
                    return collection.YarnTypes.FirstOrDefault(item => item.Id == element.Id);
                case YarnElementKind.YarnTexture:
                    return collection.YarnTextures.FirstOrDefault(item => item.Id == element.Id);
                case YarnElementKind.YarnCarrier:
                    return collection.YarnCarriers.FirstOrDefault(item => item.Id == element.Id);
                case YarnElementKind.Plating:
                    return collection.YarnPlatings.FirstOrDefault(item => item.Id == element.Id);
                default:
                    return null;
            }
        }

        #endregion
    }
}
