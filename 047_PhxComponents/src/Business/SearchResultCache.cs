/*
 * Stores computed search and exchange results and their hit counts for reuse, with null meaning
 * that nothing is stored.
 */
using System.Collections;

#nullable enable

namespace Phx.Components.Business
{
    internal class SearchResultCache
    {
        public BitArray[]? SearchResultNeedleData { get; set; }

        public BitArray[]? SearchResult { get; set; }

        public int? SearchResultCountForNeedleData { get; set; }

        public int? SearchResultCount { get; set; }

        public void ResetSearchCache()
        {
            // Clears all four values together so that none is left over from an earlier result.
            this.SearchResult = null;
            this.SearchResultNeedleData = null;
            this.SearchResultCountForNeedleData = null;
            this.SearchResultCount = null;
        }
    }

    internal class ExchangeResultCache
    {
        public BitArray[]? ExchangeResultNeedleData { get; set; }

        public BitArray[]? ExchangeResult { get; set; }

        public int? ExchangeResultCountForNeedleData { get; set; }

        public int? ExchangeResultCount { get; set; }

        public void ResetExchangeCache()
        {
            // Same reset as the search cache, applied to the exchange results and counts.
            this.ExchangeResult = null;
            this.ExchangeResultNeedleData = null;
            this.ExchangeResultCountForNeedleData = null;
            this.ExchangeResultCount = null;
        }
    }
}
