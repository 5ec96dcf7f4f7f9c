/*
 * Creates the favorite folder under the repository root and fills it with nine links, each given a
 * fixed sort value. Init returns true only when the folder was missing and the root was found,
 * even if the new folder then cannot be read back. An existing favorite folder or a missing root
 * gives false and changes nothing.
 */
namespace Phx.Components.Data.Items;

public static class PredefinedCustomerItems
{
    public static bool Init(IRepositoryProvider repositoryProvider)
    {
        var customerFolder = repositoryProvider.GetItem(ConstantId.FavoriteFolderId) as RepositoryDirectory;
        if (customerFolder == null)
        {
            var rootFolder = repositoryProvider.GetItem(ConstantId.RootId) as RepositoryDirectory;
            if (rootFolder != null)
            {
                rootFolder.AddDirectory(ConstantId.FavoriteFolderId);

                // The folder is fetched again by id after AddDirectory rather than taken from that
                // call; if this lookup fails, no links are added but true is still returned.
                customerFolder = repositoryProvider.GetItem(ConstantId.FavoriteFolderId) as RepositoryDirectory;
                if (customerFolder != null)
                {
                    // Each tuple holds the id that FindItem looks up right after AddLink, so it
                    // names the new link, then the second id passed with it, then the sort value.
                    var favoriteList = new List<(Guid, Guid, uint)>();
                    favoriteList.Add((Guid.Parse("E2070349-C868-4044-B831-41B39D01E39E"), Guid.Parse("a0a00568-fc57-11d1-9847-0000f83179ce"), 1)); // Eigene Ordner
                    favoriteList.Add((Guid.Parse("FFEA0CCE-79A7-4E46-94AA-D80E4D6BB67E"), Guid.Parse("a0a00567-fc57-11d1-9847-0000f83179ce"), 2)); // Archiv
                    favoriteList.Add((Guid.Parse("D73B72FB-A09D-4549-B98E-4C87C55F86FA"), Guid.Parse("17e99088-01d1-11d4-8010-00a0c9ed0767"), 3)); // papierne Modelle
                    favoriteList.Add((Guid.Parse("0A25B4DD-7246-42DD-923D-AE071088C759"), Guid.Parse("4c9ef83d-ea81-11d3-be3b-00a0c9ecef97"), 4)); // Muster
                    favoriteList.Add((Guid.Parse("BF82525E-02AB-4D62-9F12-E28F86549F94"), Guid.Parse("4c9ef83e-ea81-11d3-be3b-00a0c9ecef97"), 5)); // Patten
                    favoriteList.Add((Guid.Parse("3B28C436-2A8C-4DAC-963F-08E048236C24"), Guid.Parse("68427e62-06f8-11d4-be46-00a0c9ecef97"), 6)); // Anlegeplan
                    favoriteList.Add((Guid.Parse("65CA39F1-9604-4C2A-B283-6DD362DE9364"), Guid.Parse("9ed0b168-2ae5-4e0a-92b4-4d14d3405baa"), 7)); // Schnitte
                    favoriteList.Add((Guid.Parse("8027C340-A1D9-430B-AFD5-2E38B8232571"), Guid.Parse("a372a917-50dd-11d4-be63-00a0c9ecef97"), 8)); // Verbindungsstücke
                    favoriteList.Add((Guid.Parse("DB443001-67F4-4E26-ABD6-C4078B8B700A"), Guid.Parse("a372a918-50dd-11d4-be63-00a0c9ecef97"), 9)); // Verbindungsstücke-Gruppen

                    foreach (var favorite in favoriteList)
                    {
                        customerFolder.AddLink(favorite.Item1, favorite.Item2, isFolderLink: true); // named autoCopyDirectory in the call: each target is a folder
                        // Must follow AddLink, which creates the item FindItem looks for. Values 1
                        // to 9 fit in the low 16 bits that SortDescriptionExtension.SortIndex
                        // reads, leaving the property and direction bytes zero.
                        customerFolder.FindItem(favorite.Item1).SetSortDescription(favorite.Item3);
                    }
                }

                return true;
            }
        }

        return false;
    }

}
