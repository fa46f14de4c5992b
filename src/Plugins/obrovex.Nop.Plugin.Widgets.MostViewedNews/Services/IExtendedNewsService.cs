using System.Collections.Generic;
using Nop.Core.Domain.News;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Services
{
    /// <summary>
    /// Extended news service interface
    /// </summary>
    public interface IExtendedNewsService
    {
        /// <summary>
        /// Gets news items by identifiers
        /// </summary>
        /// <param name="languageId">Language identifier</param>
        /// <param name="storeId">Store identifier</param>
        /// <param name="newsItemIds">News item identifiers</param>
        /// <returns>News items</returns>
        IList<NewsItem> GetNewsItemsByIds(int languageId, int storeId, int[] newsItemIds);
    }
}
