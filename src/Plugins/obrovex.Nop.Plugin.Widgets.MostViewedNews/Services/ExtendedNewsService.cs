/*
 * Fetches specific news items by identifier for display, applying the same visibility rules a
 * storefront would. The query keeps only items in the requested language that are published and
 * inside their start and end dates. Unless store limitations are ignored globally, it also keeps
 * only items that are unrestricted or mapped to the given store. After the database query, the
 * results are put back into the order of the requested identifiers. Identifiers with no visible
 * item are dropped, so the result can be shorter than the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.News;
using Nop.Core.Domain.Stores;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Services
{
    public class ExtendedNewsService : IExtendedNewsService
    {
        private readonly IRepository<NewsItem> _newsItemRepository;
        private readonly IRepository<StoreMapping> _storeMappingRepository;
        private readonly CatalogSettings _catalogSettings;
        public ExtendedNewsService(IRepository<NewsItem> newsItemRepository,
            IRepository<StoreMapping> storeMappingRepository,
            CatalogSettings catalogSettings)
        {
            _newsItemRepository = newsItemRepository;
            _storeMappingRepository = storeMappingRepository;
            _catalogSettings = catalogSettings;
        }

        /// <summary>
        /// Gets news items by identifiers
        /// </summary>
        /// <param name="languageId">Language identifier</param>
        /// <param name="storeId">Store identifier</param>
        /// <param name="newsItemIds">News item identifiers</param>
        /// <returns>The published news items of the language and store, in the order of the identifiers</returns>
        public virtual IList<NewsItem> GetNewsItemsByIds(int languageId, int storeId, int[] newsItemIds)
        {
            var utcNow = DateTime.UtcNow;
            // Missing start or end dates count as open-ended; utcNow is captured once so both
            // bounds use the same instant.
            var query = _newsItemRepository.Table.Where(n => newsItemIds.Contains(n.Id) && n.LanguageId == languageId && n.Published
                && (!n.StartDateUtc.HasValue || n.StartDateUtc <= utcNow)
                && (!n.EndDateUtc.HasValue || n.EndDateUtc >= utcNow));

            // When IgnoreStoreLimitations is false, an item limited to stores must have a
            // StoreMapping row with entity name "NewsItem", its own id and the given storeId.
            if (!_catalogSettings.IgnoreStoreLimitations)
            {
                //Store mapping
                query = query.Where(n => !n.LimitedToStores || _storeMappingRepository.Table
                    .Any(sm => sm.EntityName == "NewsItem" && sm.EntityId == n.Id && sm.StoreId == storeId));
            }

            var newsItems = query.ToList();
            // Restores the caller's order and drops any identifier that found no item. For
            // example, ids [7, 3, 9] where item 9 is unpublished gives [item 7, item 3]. A
            // repeated id would repeat the same item.
            return newsItemIds.Select(id => newsItems.FirstOrDefault(n => n.Id == id)).Where(n => n != null).ToList();
        }
    }//EOC
}//EON
