/*
 * Talks to a shop's REST admin API: it logs in with a password grant to get a bearer token, reads
 * products, property groups, taxes, currencies and media folders, uploads local files as media,
 * and creates or patches products with JSON bodies built by string concatenation. The fields
 * token, taxId, currencyId, mediaFolderId and fileDictionary are shared state. The Get* methods
 * fill them and later calls read them, so GetToken must run before any authorized call and
 * GetMediaFolderId before UploadMedia. UploadMedia records each uploaded file with its new media
 * id in fileDictionary; callers clear it first and read it right after. Every JSON request goes
 * through RunQuery; binary uploads use their own HttpClient.
 */
using Newtonsoft.Json;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Phx.Components.Business
{

    /// <summary>
    /// PatternShop class
    /// </summary>
    internal class PatternShop : IPatternShop
    {
        // The shop's API address: the program's configuration file can name another one
        // (appSettings "PatternShop.BaseUri"), else the shop's own address.
        private readonly string PatternShopBaseUri = ConfigurationManager.AppSettings["PatternShop.BaseUri"] ?? "https://shopware6.patternshop.example/api";

        // Admin
        private readonly string userName = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetUploadToPatternShopUsername();
        /// <summary>
        /// Field initializers run when a PatternShop is constructed, so the credentials are read at
        /// that point. The stored password is Base64 and is decoded with the platform's default
        /// encoding; a value that isn't valid Base64 makes construction throw FormatException.
        /// </summary>
        private readonly string password = Encoding.Default.GetString(Convert.FromBase64String(DependencyInjectionFactory.GetInstance<IInterProcessData>().GetUploadToPatternShopPassword()));

        // Data
        private const string Failed = "failed";
        /// <summary>
        /// Empty until GetToken runs. RunQuery sends "Bearer " plus this value on every request,
        /// even when it is still empty.
        /// </summary>
        private string token = string.Empty;
        /// <summary>
        /// Set by GetTaxId. It keeps its previous value when the tax list is empty, and stays empty
        /// if no lookup ever succeeds.
        /// </summary>
        private string taxId = string.Empty;
        /// <summary>
        /// Set by GetCurrencyId only when an ISO code starting with "EUR" exists. Otherwise
        /// CreateNewEntry sends whatever value is already stored here.
        /// </summary>
        private string currencyId = string.Empty;
        /// <summary>
        /// Set by GetMediaFolderId and read by UploadMedia for every media record it creates.
        /// </summary>
        private string mediaFolderId = string.Empty;
        /// <summary>
        /// Maps each file passed to UploadMedia to the media id generated for it. FileInfo compares
        /// by reference, so two FileInfo objects for one path give two entries, while adding the
        /// same object twice throws.
        /// </summary>
        private Dictionary<FileInfo, string> fileDictionary = new Dictionary<FileInfo, string>();

        /// <summary>
        /// Gets the PatternShop version.
        /// </summary>
        public string GetPatternShopVersion()
        {
            // Refreshes the token before the GET so the request carries a valid bearer header.
            GetToken();
            var result = RunQuery(PatternShopBaseUri + "/_info/version");
            // A body that is not JSON of this shape, such as an error page, makes this throw or
            // leaves versionResponse null.
            var versionResponse = JsonConvert.DeserializeObject<VersionResponse>(result);
            return versionResponse.Version;
        }

        /// <summary>
        /// Uploads the file that contains the product download zip file.
        /// </summary>
        public void UpdateProductDownloadFile(List<FileInfo> files, out string output)
        {
            GetToken();
            // The media folder id must be set before UploadMedia creates media records below.
            GetMediaFolderId();

            output = string.Empty;

            // The product list is read once, and every zip in the loop is matched against this
            // single listing.
            var productRoot = JsonConvert.DeserializeObject<ProductRoot>(RunQuery(PatternShopBaseUri + "/product"));

            // Upload product zip as product downloads
            foreach (var file in files)
            {
                // Extension comparison is case-sensitive, so "x.ZIP" is skipped, as are files that
                // no longer exist.
                if (file.Extension == ".zip" && file.Exists)
                {
                    // Extract zipped product zip
                    var nameWithoutZippedExtension = file.Name.Substring(0, file.Name.Length - 4);
                    // Plain concatenation, so TempDirectory must end with a separator. Example:
                    // "Pattern 0815.zip" extracts to TempDirectory + "Pattern 0815".
                    var extractLocation = ApplicationSettings.Directories.TempDirectory + nameWithoutZippedExtension;

                    // ExtractToDirectory throws if a file it would write already exists, so a
                    // folder left over from an earlier run is removed first.
                    if (Directory.Exists(extractLocation))
                        Directory.Delete(extractLocation, true);

                    ZipFile.ExtractToDirectory(file.FullName, extractLocation);
                    // Only the top level of the extracted folder is searched, and the first file
                    // ending in ".zip" is taken as the inner package.
                    string? file2Upload = Directory.GetFiles(extractLocation).FirstOrDefault(a => a.EndsWith(".zip"));

                    // When no inner zip exists, nothing is uploaded and the extracted folder is
                    // left in place.
                    if (file2Upload != null)
                    {
                        // Upload return of product files file to Download section of product (zip include)
                        fileDictionary.Clear();
                        // Uploads the inner zip as one media record; its id is the only entry in
                        // fileDictionary afterwards.
                        UploadMedia(new List<FileInfo> { new FileInfo(file2Upload) });

                        // Keeps only the digits of the outer file name. For example,
                        // "Pattern_0815_v2" becomes "08152", and that string is then searched for
                        // in product names.
                        var fileNameWithoutChars = Regex.Replace(nameWithoutZippedExtension, "[^0-9]", "");
                        // The first product in the listing whose name contains the digits is used.
                        // If the digits are empty, no product is picked.
                        var productId = fileNameWithoutChars.Length == 0 ? null : productRoot.ProductList.FirstOrDefault(a => a.Attributes.Name.Contains(fileNameWithoutChars));

                        if (productId != null)
                        {
                            var uniqueIdentifier = productId.UniqueIdentifier;

                            // Attaches the media id of the inner zip as the product's download.
                            var data = "{\"downloads\":[{\"mediaId\": \"" + fileDictionary.First().Value + "\"}]}";
                            // The PATCH reply is not checked, so the "updated" line is added even
                            // if the shop rejected the change.
                            RunQuery(PatternShopBaseUri + $"/product/{uniqueIdentifier}", data, "PATCH");

                            // Clearing after every product keeps the next pass of the loop from
                            // finding this media id first in the dictionary. When no product
                            // matches, the clear before the next upload drops the older id.
                            fileDictionary.Clear();

                            // Delete zip folder
                            if (Directory.Exists(extractLocation))
                                Directory.Delete(extractLocation, true);

                            // One line per updated product is accumulated in the out parameter;
                            // zips that matched no product add nothing.
                            output += productId.Attributes.Name + " updated\n";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uploads a label and product description into the given files
        /// </summary>
        public string UpdateProductDownloadFile(FileInfo[] files, string productName, string productDescription, string query)
        {
            StringBuilder outputBuilder = new StringBuilder();
            string output = string.Empty;
            // The product listing comes in as JSON text from the caller instead of being fetched
            // here, and no token is fetched either, so an earlier GetToken call supplies the
            // bearer token.
            var productRoot = JsonConvert.DeserializeObject<ProductRoot>(query);

            // Upload product zip as product downloads
            foreach (var file in files)
            {
                // Files that do not exist are skipped without a message.
                if (file.Exists)
                {
                    var nameWithoutExtension = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
                    // The product is chosen by productName, not by the file name, so every file in
                    // the array targets the same product.
                    var productId = productRoot.ProductList.FirstOrDefault(a => a.Attributes.Name.Contains(productName));

                    // Returns at once with a translated message; no file is uploaded when the
                    // product is missing.
                    if (productId == null)
                    {
                        return string.Format(TranslationManager.Translation["PatternShop_Label_ProductNotExisting"].ToString(), productName);
                    }

                    // Upload return of product files file to Download section of product (zip include)
                    fileDictionary.Clear();
                    // The file is uploaded before the payload is chosen, so it becomes a media
                    // record even when only the description is patched.
                    UploadMedia(new List<FileInfo> { file });

                    var uniqueIdentifier = productId.UniqueIdentifier;

                    var data = string.Empty;
                    // A non-empty description takes priority: the PATCH then sets only the
                    // description and does not link the uploaded file.
                    if (productDescription != string.Empty)
                    {
                        // JsonConvert.ToString quotes and escapes the description, so quotes or
                        // line breaks in it keep the body valid JSON.
                        data += $"{{\"description\":{JsonConvert.ToString(productDescription)}}}";
                    }
                    else if (file.Extension.Contains("jpg") || file.Extension.Contains("jpeg") || file.Extension.Contains("png"))
                    {
                        var mediaId = Guid.NewGuid().ToString("N");
                        // The dictionary is cleared before each upload, so its first entry is the
                        // file uploaded just above.
                        var productMediaId = fileDictionary.First().Value;
                        // Image files are linked as product media at position 1. The extension
                        // check is case-sensitive, so ".PNG" falls through to the download branch.
                        data += $"{{\"media\":[{{\"mediaId\":\"{productMediaId}\",\"productId\":\"{uniqueIdentifier}\",\"position\":1}}]}}";
                    }
                    else
                    {
                        // Any other file type is set as the product's download, referencing the
                        // media id just uploaded.
                        data = "{\"downloads\":[{\"mediaId\": \"" + fileDictionary.First().Value + "\"}]}";
                    }

                    var response = RunQuery(PatternShopBaseUri + $"/product/{uniqueIdentifier}", data, "PATCH");

                    // Any non-empty reply, including Failed from RunQuery, is treated as an error,
                    // and the method returns without processing the remaining files.
                    if (response != string.Empty)
                    {
                        return string.Format(TranslationManager.Translation["PatternShop_Label_UpdatingProductFailed"].ToString(), productId.Attributes.Name);
                    }

                    // Clearing here means the next file's upload is again the only entry read
                    // through First().
                    fileDictionary.Clear();

                    outputBuilder.Append(productId.Attributes.Name);
                    outputBuilder.Append(" updated");
                    outputBuilder.Append(" (File: ");
                    outputBuilder.Append(file.Name);
                    outputBuilder.AppendLine(")");

                    // Overwritten on each file, so only the message for the last updated file is
                    // returned. For example, with a.png and b.zip, the message names b.zip.
                    output = string.Format(TranslationManager.Translation["PatternShop_Label_UpdatingProductSuccessful"].ToString(), productId.Attributes.Name, file.Name);
                }
            }

            // Empty when no file in the array exists.
            return output;
        }

        /// <summary>
        /// Gets the PatternShop product property group criterias.
        /// </summary>
        public List<FilterCriteriaCategory> GetPropertyGroup()
        {
            // A fresh token is fetched because both list requests below need authorization.
            GetToken();

            var propertyGroupRoot = JsonConvert.DeserializeObject<PropertyGroupRoot>(RunQuery(PatternShopBaseUri + "/property-group"));
            var propertyGroupOptionRoot = JsonConvert.DeserializeObject<PropertyGroupOptionRoot>(RunQuery(PatternShopBaseUri + "/property-group-option"));

            var filterCriteriaCategories = new List<FilterCriteriaCategory>();

            // Creates one empty category per property group, in listing order. Groups without
            // options stay in the result with an empty item list.
            foreach (var propertyGroupItem in propertyGroupRoot.PropertyGroupList)
            {
                var categoryObj = new FilterCriteriaCategory
                {
                    Name = propertyGroupItem.Attributes.Name,
                    FilterCriteriaItems = new List<FilterCriteriaItem>()
                };
                filterCriteriaCategories.Add(categoryObj);
            }

            foreach (var propertyGroupOptionItem in propertyGroupOptionRoot.PropertyGroupOptionList)
            {
                foreach (var propertyGroupItem in propertyGroupRoot.PropertyGroupList)
                {
                    // An option belongs to a group when its groupId attribute equals the group's
                    // outer id.
                    if (propertyGroupOptionItem.Attributes.GroupIdentifier == propertyGroupItem.UniqueIdentifier)
                    {
                        // The category is found by name, so if two groups share a name, the
                        // options of both end up in the first of them.
                        var actualCategory = filterCriteriaCategories.FirstOrDefault(a => a.Name == propertyGroupItem.Attributes.Name);
                        if (actualCategory != null)
                        {
                            var filterItem = new FilterCriteriaItem
                            {
                                Name = propertyGroupOptionItem.Attributes.Name,
                                GroupId = propertyGroupOptionItem.Attributes.GroupIdentifier
                            };
                            actualCategory.FilterCriteriaItems.Add(filterItem);
                        }
                    }
                }
            }

            return filterCriteriaCategories;
        }

        /// <summary>
        /// Checks if the given user and password is existing.
        /// </summary>
        public bool CheckUserExists(string username, string password)
        {
            var clientId = "administration";
            var grantType = "password";
            var scopes = "write";

            // Same password-grant body as GetToken, but for the given credentials; the stored
            // token field is not changed.
            var json = $"{{\"client_id\":\"{clientId}\",\"grant_type\":\"{grantType}\",\"scopes\":\"{scopes}\",\"username\":{JsonConvert.ToString(username)},\"password\":{JsonConvert.ToString(password)}}}";

            // RunQuery also sends the current bearer token with this request, since it sends one
            // whenever a body is present.
            var result = RunQuery(PatternShopBaseUri + "/oauth/token", json, "POST");

            // Only a body that carries an access token counts as a valid login.
            return result != Failed && result.Contains("\"access_token\"");
        }

        /// <summary>
        /// Creates a new Entry in PatternShop for the given files.
        /// </summary>
        public bool CreateNewEntry(string productName, string productDescription, double price, List<FileInfo> files, List<FilterCriteriaCategory> filterCriteriaCategories)
        {
            // Invariant culture keeps a dot as the decimal separator. For example, 12.5 becomes
            // "12.50", never "12,50", which would break the JSON number.
            var formattedPrice = price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

            // Cleared first so that only the files of this entry are turned into media and
            // download references below.
            fileDictionary.Clear();
            // No token is fetched here, so the requests rely on an earlier GetToken call.
            GetInfosForNewEntry(files);

            var data = string.Empty;
            // Opens the product object and its price array but leaves both open; currency closes
            // the array, and the object is closed by whichever branch follows. productNumber
            // repeats the name, and stock is fixed at 5000.
            var userToken = $"{{\"name\":{JsonConvert.ToString(productName)},\"productNumber\":{JsonConvert.ToString(productName)},\"description\":{JsonConvert.ToString(productDescription)},\"stock\":5000,\"taxId\":\"{taxId}\",\"price\":[";
            var currency = $"{{\"currencyId\":\"{currencyId}\",\"gross\":{formattedPrice},\"net\":{formattedPrice},\"linked\":false}}]";

            if (fileDictionary.Any())
            {
                // With exactly one file, that file is listed both as product media and as the
                // download, under the same media id.
                if (fileDictionary.Count == 1)
                {
                    var mediaId = Guid.NewGuid().ToString("N");
                    var productMediaId = fileDictionary.First().Value;

                    // mediaId here is a new id for the link between product and media, separate
                    // from the media record's own id.
                    var productImage = $",\"media\":[{{\"mediaId\":\"{productMediaId}\",\"id\":\"{mediaId}\",\"position\":1}}]";
                    var propertyIds = ",\"properties\":[";

                    // Items are joined with commas within each category, and a comma follows every
                    // non-empty category. Example: A=[x,y], B=[], C=[z] gives "x,y,z," and the
                    // trim below leaves "x,y,z".
                    foreach (var filterItem in filterCriteriaCategories)
                    {
                        for (var a = 0; a < filterItem.FilterCriteriaItems.Count; a++)
                        {
                            var groupId = filterItem.FilterCriteriaItems.ElementAt(a).GroupId;
                            var name = filterItem.FilterCriteriaItems.ElementAt(a).Name;
                            propertyIds += $"{{\"groupId\":{JsonConvert.ToString(groupId)},\"name\":{JsonConvert.ToString(name)}}}";

                            if (a + 1 < filterItem.FilterCriteriaItems.Count)
                            {
                                propertyIds += ",";
                            }
                        }

                        // A separator follows every category with items, and the last one is
                        // trimmed after the loop.
                        if (filterItem.FilterCriteriaItems.Count > 0)
                        {
                            propertyIds += ",";
                        }
                    }

                    propertyIds = propertyIds.TrimEnd(',');

                    var zip2Upload = string.Empty;
                    zip2Upload += ",\"downloads\":[";

                    foreach (var file in fileDictionary)
                    {
                        zip2Upload += "{\"mediaId\": \"" + file.Value + "\"}";
                    }

                    zip2Upload += "]}";

                    // The "]" closes the properties array, and zip2Upload ends with "]}", which
                    // closes the downloads array and the product object.
                    data = userToken + currency + productImage + propertyIds + "]" + zip2Upload;
                }
                else
                {
                    var productImage = ",\"media\":[";

                    // Only jpg, jpeg and png files become media. Their position is the file's
                    // index plus one, so with [a.zip, b.png, c.jpg] the positions are 2 and 3.
                    for (var a = 0; a < fileDictionary.Count; a++)
                    {
                        if (!fileDictionary.ElementAt(a).Key.Extension.Contains("jpg") &&
                            !fileDictionary.ElementAt(a).Key.Extension.Contains("jpeg") &&
                            !fileDictionary.ElementAt(a).Key.Extension.Contains("png"))
                            continue;

                        var mediaId = Guid.NewGuid().ToString("N");
                        var productMediaId = fileDictionary.ElementAt(a).Value;

                        productImage += $"{{\"mediaId\":\"{productMediaId}\",\"id\":\"{mediaId}\",\"position\":{a + 1}}}";

                        // A comma is added whenever more entries follow, even when those are
                        // non-images that get skipped; a comma left at the end is removed by the
                        // TrimEnd below.
                        if (a + 1 < fileDictionary.Count)
                        {
                            productImage += ",";
                        }
                    }

                    productImage = productImage.TrimEnd(',');

                    // Starts with "]," to close the media array opened above.
                    var propertyIds = "],\"properties\":[";

                    foreach (var filterItem in filterCriteriaCategories)
                    {
                        for (var a = 0; a < filterItem.FilterCriteriaItems.Count; a++)
                        {
                            var groupId = filterItem.FilterCriteriaItems.ElementAt(a).GroupId;
                            var name = filterItem.FilterCriteriaItems.ElementAt(a).Name;
                            propertyIds += $"{{\"groupId\":{JsonConvert.ToString(groupId)},\"name\":{JsonConvert.ToString(name)}}}";

                            if (a + 1 < filterItem.FilterCriteriaItems.Count)
                            {
                                propertyIds += ",";
                            }
                        }

                        if (filterItem.FilterCriteriaItems.Count > 0)
                        {
                            propertyIds += ",";
                        }
                    }

                    propertyIds = propertyIds.TrimEnd(',');

                    var zip2Upload = string.Empty;
                    zip2Upload += ",\"downloads\":[";

                    foreach (var file in fileDictionary)
                    {
                        // The check here is for "jpg" and "png" only, so a ".jpeg" file is listed
                        // as a download as well as in media.
                        if (!file.Key.Extension.Contains("jpg") &&
                            !file.Key.Extension.Contains("png"))
                        {
                            zip2Upload += "{\"mediaId\": \"" + file.Value + "\"}";

                            // Leaves out the comma only after the last dictionary entry. A comma
                            // left at the end, because only images follow, is removed by the
                            // TrimEnd below.
                            if (file.Key != fileDictionary.Last().Key &&
                                file.Value != fileDictionary.Last().Value)
                            {
                                zip2Upload += ",";
                            }
                        }
                    }

                    zip2Upload = zip2Upload.TrimEnd(',');

                    zip2Upload += "]}";

                    data = userToken + currency + productImage + propertyIds + "]" + zip2Upload;
                }
            }
            else
            {
                // With no files, the product object is closed right after the price array.
                data = userToken + currency + "}";
            }

            var createNewEntryResult = RunQuery(PatternShopBaseUri + "/product", data, "POST");

            // False only when RunQuery caught an exception; a reply carrying an error message
            // still yields true.
            if (createNewEntryResult == Failed)
                return false;

            return true;
        }

        /// <summary>
        /// Gets the tax, media folder, and currency IDs for a new entry.
        /// </summary>
        private void GetInfosForNewEntry(List<FileInfo> files)
        {
            // Order matters only for the media folder id, which must be set before UploadMedia.
            // All three lookups overwrite the shared fields.
            GetTaxId();
            GetCurrencyId();
            GetMediaFolderId();
            UploadMedia(files);
        }

        private void UploadMedia(List<FileInfo> files)
        {
            foreach (var file in files)
            {
                // The id is created on this side as 32 hex digits without hyphens and sent as the
                // new media record's id.
                var mediaId = Guid.NewGuid().ToString("N");
                var productMedia = $"{{\"mediaFolderId\":\"{mediaFolderId}\",\"id\":\"{mediaId}\"}}";

                // The reply is ignored, and the id is recorded whether or not the record was
                // created.
                RunQuery(PatternShopBaseUri + "/media", productMedia, "POST");

                fileDictionary.Add(file, mediaId);
            }

            // Loops over the whole dictionary, so entries left by an earlier call that did not
            // clear it are uploaded again.
            foreach (var file in fileDictionary)
            {
                // A missing file stops the uploads for it and for every later entry, yet their ids
                // stay in the dictionary and are still used in product payloads.
                if (!File.Exists(file.Key.FullName))
                {
                    return;
                }

                // Name and extension are URL-encoded for the query string. Example: "my file.png"
                // gives fileName "my+file" and extension "png".
                var fileName = HttpUtility.UrlEncode(file.Key.Name.Substring(0,
                    file.Key.Name.Length - file.Key.Extension.Length));
                var fileExtension = HttpUtility.UrlEncode(file.Key.Extension.TrimStart('.'));

                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.api+json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    var fileBytes = File.ReadAllBytes(file.Key.FullName);
                    var fileContent = new ByteArrayContent(fileBytes);
                    // The MIME type is looked up from the file name's extension.
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue(MimeMapping.MimeUtility.GetMimeMapping(file.Key.FullName));
                    fileContent.Headers.ContentLength = fileBytes.Length;

                    // Blocks on the upload; the response status is not inspected.
                    var request = client.PostAsync(PatternShopBaseUri + $"/_action/media/{file.Value}/upload?extension={fileExtension}&fileName={fileName}", fileContent).Result;
                }
            }
        }

        /// <summary>
        /// Get the media folder Id
        /// </summary>
        public string GetMediaFolderId()
        {
            // Both branches below store the chosen id in the field as well as returning it.
            var mediaFolder = JsonConvert.DeserializeObject<MediaFolderRoot>(RunQuery(PatternShopBaseUri + "/media-folder"));

            // Search for first folder starting with chosen value or else search for product media folder
            var mediaFolderId = mediaFolder.MediaFolderList.FirstOrDefault(x => x.Attributes.Name.StartsWith("Product Media"));
            if (mediaFolderId != null)
            {
                this.mediaFolderId = mediaFolderId.UniqueIdentifier;
                return this.mediaFolderId;
            }

            // otherwise return first one. 
            var firstMediaFolderId = mediaFolder.MediaFolderList.FirstOrDefault();
            // An empty folder list leaves the field at its previous value, which is then returned.
            if (firstMediaFolderId != null)
            {
                this.mediaFolderId = firstMediaFolderId.UniqueIdentifier;
            }
            return this.mediaFolderId;
        }

        /// <summary>
        /// Get the tax Id
        /// </summary>
        private void GetTaxId()
        {
            var taxIds = JsonConvert.DeserializeObject<TaxRoot>(RunQuery(PatternShopBaseUri + "/tax"));

            // Search for first tax whose name starts with "S"
            var taxId = taxIds.TaxList.FirstOrDefault(x => x.Attributes.Name.StartsWith("S"));
            if (taxId != null)
            {
                this.taxId = taxId.UniqueIdentifier;
                return;
            }

            // otherwise return first one
            var firstTaxId = taxIds.TaxList.FirstOrDefault();
            if (firstTaxId != null)
            {
                this.taxId = firstTaxId.UniqueIdentifier;
            }
        }

        /// <summary>
        /// Get the currency Id
        /// </summary>
        private void GetCurrencyId()
        {
            var currencyIds = JsonConvert.DeserializeObject<CurrencyRoot>(RunQuery(PatternShopBaseUri + "/currency"));

            // Search for the euro currency
            var currencyId = currencyIds.CurrencyList.FirstOrDefault(x => x.Attributes.IsoCode.StartsWith("EUR"));
            if (currencyId != null)
                this.currencyId = currencyId.UniqueIdentifier;
        }

        /// <summary>
        /// Get the token.
        /// </summary>
        public void GetToken()
        {
            var clientId = "administration";
            var grantType = "password";
            var scopes = "write";

            // JsonConvert.ToString quotes and escapes the user name and password, so special
            // characters cannot break the body.
            var json = $"{{\"client_id\":\"{clientId}\",\"grant_type\":\"{grantType}\",\"scopes\":\"{scopes}\",\"username\":{JsonConvert.ToString(userName)},\"password\":{JsonConvert.ToString(password)}}}";

            // Goes through RunQuery, which sends a Bearer header with the old or empty token even
            // on this login request.
            var result = RunQuery(PatternShopBaseUri + "/oauth/token", json, "POST");

            // A failed login reply without "access_token" leaves Token null. A reply that is not
            // JSON, such as Failed, makes this call throw.
            var tokenResponse = JsonConvert.DeserializeObject<TokenResponse>(result);
            token = tokenResponse.Token;
        }

        /// <summary>
        /// Executes a query.
        /// </summary>
        public string RunQuery(string query, string data = null, string method = "GET", string imageType = "")
        {
            // A new HttpClient is created per call. The full URL is used as BaseAddress, and the
            // request has no RequestUri, so it is sent to that address.
            var client = new HttpClient();
            client.BaseAddress = new Uri(query);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.api+json"));

            var request = new HttpRequestMessage();
            // The verb is taken from the string as given, for example "GET", "POST" or "PATCH".
            request.Method = new System.Net.Http.HttpMethod(method);

            if (data != null)
            {
                // A body is always sent as UTF-8 application/json, even though the Accept header
                // asks for JSON:API.
                request.Content = new StringContent(data, Encoding.UTF8, "application/json");
            }

            string responseMessage;
            // With a body, any exception is turned into Failed. Without a body, exceptions
            // propagate to the caller, wrapped by .Result.
            if (data != null)
            {
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                try
                {
                    var response = client.SendAsync(request).Result;

                    if (response == null)
                        return string.Empty;

                    // HTTP error statuses are not checked, so an error reply is returned as
                    // ordinary text.
                    responseMessage = response.Content.ReadAsStringAsync().Result;
                    return responseMessage;
                }
                catch
                {
                    return Failed;
                }
            }

            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            var responseMessage2 = client.SendAsync(request).Result;

            if (responseMessage2 == null)
                return string.Empty;

            responseMessage = responseMessage2.Content.ReadAsStringAsync().Result;
            return responseMessage;
        }
        #region GetInfos from PatternShop

        /// <summary>
        /// Token result
        /// </summary>
        public class TokenResponse
        {
            /// <summary>
            /// Maps the "access_token" field of the login reply, which GetToken stores as the
            /// bearer token.
            /// </summary>
            [JsonProperty("access_token")]
            public string Token { get; set; }
        }

        /// <summary>
        /// Version result
        /// </summary>
        public class VersionResponse
        {
            /// <summary>
            /// Maps the "version" field read by GetPatternShopVersion.
            /// </summary>
            [JsonProperty("version")]
            public string Version { get; set; }
        }

        /// <summary>
        /// Tax response attributes (name and id in a list)
        /// </summary>
        public class TaxResponse
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// Maps an id inside attributes; the lookups in this class use the outer "id" instead.
            /// </summary>
            [JsonProperty("_uniqueIdentifier")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// Tax response (list with attributes)
        /// </summary>
        public class TaxResponseAttributes
        {
            [JsonProperty("attributes")]
            public TaxResponse Attributes { get; set; }

            /// <summary>
            /// The outer record id, stored by GetTaxId as the tax id.
            /// </summary>
            [JsonProperty("id")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// Tax response (json file list)
        /// </summary>
        public class TaxRoot
        {
            /// <summary>
            /// The list responses carry their records under "data", each with "attributes" and
            /// "id".
            /// </summary>
            [JsonProperty("data")]
            public List<TaxResponseAttributes> TaxList { get; set; }
        }

        /// <summary>
        /// Currency response attributes (isoCode and id in a list)
        /// </summary>
        public class CurrencyResponse
        {
            [JsonProperty("isoCode")]
            public string IsoCode { get; set; }

            /// <summary>
            /// Not read by GetCurrencyId, which uses the outer id.
            /// </summary>
            [JsonProperty("_uniqueIdentifier")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// Currency response (list with attributes)
        /// </summary>
        public class CurrencyResponseAttributes
        {
            [JsonProperty("attributes")]
            public CurrencyResponse Attributes { get; set; }

            /// <summary>
            /// The outer record id, stored by GetCurrencyId.
            /// </summary>
            [JsonProperty("id")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// Currency response (json file list)
        /// </summary>
        public class CurrencyRoot
        {
            [JsonProperty("data")]
            public List<CurrencyResponseAttributes> CurrencyList { get; set; }
        }

        /// <summary>
        /// Media folder response attributes (name and id in a list)
        /// </summary>
        public class MediaFolderResponse
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("_uniqueIdentifier")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// Media folder response (list with attributes)
        /// </summary>
        public class MediaFolderResponseAttributes
        {
            [JsonProperty("attributes")]
            public MediaFolderResponse Attributes { get; set; }

            /// <summary>
            /// The outer record id, used as mediaFolderId in every media record created by
            /// UploadMedia.
            /// </summary>
            [JsonProperty("id")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// Media folder response (json file list)
        /// </summary>
        public class MediaFolderRoot
        {
            [JsonProperty("data")]
            public List<MediaFolderResponseAttributes> MediaFolderList { get; set; }
        }

        /// <summary>
        /// Product response attributes (name and id in a list)
        /// </summary>
        public class ProductResponse
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// Not read by the product lookups, which use the outer id in the PATCH URL.
            /// </summary>
            [JsonProperty("_uniqueIdentifier")]
            public string UniqueIdentifier { get; set; }

            [JsonProperty("versionId")]
            public string VersionId { get; set; }

            [JsonProperty("productNumber")]
            public string ProductNumber { get; set; }
        }

        /// <summary>
        /// Product response (list with attributes)
        /// </summary>
        public class ProductResponseAttributes
        {
            [JsonProperty("attributes")]
            public ProductResponse Attributes { get; set; }

            /// <summary>
            /// The outer product id placed in the PATCH URL and in product media links.
            /// </summary>
            [JsonProperty("id")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// Product response (json file list)
        /// </summary>
        public class ProductRoot
        {
            /// <summary>
            /// Both UpdateProductDownloadFile overloads search this list by product name.
            /// </summary>
            [JsonProperty("data")]
            public List<ProductResponseAttributes> ProductList { get; set; }
        }

        /// <summary>
        /// PropertyGroup response attributes (name)
        /// </summary>
        public class PropertyGroupResponse
        {
            [JsonProperty("name")]
            public string Name { get; set; }
        }

        /// <summary>
        /// PropertyGroup response (list with attributes)
        /// </summary>
        public class PropertyGroupAttributes
        {
            [JsonProperty("attributes")]
            public PropertyGroupResponse Attributes { get; set; }

            /// <summary>
            /// Compared with each option's groupId when GetPropertyGroup builds the categories.
            /// </summary>
            [JsonProperty("id")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// PropertyGroup response (json file list)
        /// </summary>
        public class PropertyGroupRoot
        {
            [JsonProperty("data")]
            public List<PropertyGroupAttributes> PropertyGroupList { get; set; }
        }

        /// <summary>
        /// PropertyGroupOption response attributes (name and group id in a list)
        /// </summary>
        public class PropertyGroupOptionResponse
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// Joins an option to its group's outer id; it is copied into
            /// FilterCriteriaItem.GroupId.
            /// </summary>
            [JsonProperty("groupId")]
            public string GroupIdentifier { get; set; }
        }

        /// <summary>
        /// PropertyGroupOption response (list with attributes)
        /// </summary>
        public class PropertyGroupOptionAttributes
        {
            [JsonProperty("attributes")]
            public PropertyGroupOptionResponse Attributes { get; set; }

            [JsonProperty("id")]
            public string UniqueIdentifier { get; set; }
        }

        /// <summary>
        /// PropertyGroupOption response (json file list)
        /// </summary>
        public class PropertyGroupOptionRoot
        {
            /// <summary>
            /// Each record here becomes one FilterCriteriaItem when its group id matches a group.
            /// </summary>
            [JsonProperty("data")]
            public List<PropertyGroupOptionAttributes> PropertyGroupOptionList { get; set; }
        }

        #endregion
    }
}
