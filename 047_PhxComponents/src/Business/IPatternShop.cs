using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Phx.Components.Business
{
	/// <summary>
	/// Used to communicate with the PatternShop
	/// </summary>
	[Guid("095281F7-C51A-4499-A8DB-765CB57692F8")]
	public interface IPatternShop
	{
        /// <summary>
        /// Queries the pattern shop for its version.
        /// </summary>
        string GetPatternShopVersion();


        /// <summary>
        /// Used to upload a new Product to the Shop
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="productDescription"></param>
        /// <param name="price">The Price in EURO e.g. 100.31</param>
        /// <param name="files"></param>
        /// <param name="filterCriteriaCategories"></param>
        /// <returns></returns>
        bool CreateNewEntry(string productName, string productDescription, double price, List<FileInfo> files, List<FilterCriteriaCategory> filterCriteriaCategories);

		/// <summary>
		/// Gets all filterCriteria
		/// </summary>
		/// <returns></returns>
		List<FilterCriteriaCategory> GetPropertyGroup();
        /// <summary>
        /// Returns whether the credentials match an existing shop user.
        /// </summary>
        bool CheckUserExists(string username,string password);
        /// <summary>
        /// Returns the shop response as a string.
        /// </summary>
        string UpdateProductDownloadFile(FileInfo[] files, string productName, string productDescription, string query);
        /// <summary>
        /// Sends a raw request; method defaults to GET and data may be null when there is no body.
        /// </summary>
        string RunQuery(string query, string data = null, string method = "GET", string imageType = "");
        /// <summary>
        /// GetToken and GetMediaFolderId fetch values that later shop requests depend on;
        /// GetMediaFolderId also returns the media folder id it found (empty when there is none).
        /// </summary>
        void GetToken();
        string GetMediaFolderId();
    }
}
