/*
 * Fetches blog posts for a set of ids in one query. It keeps only posts in the requested language
 * that are within their optional start and end dates and, unless catalog settings ignore store
 * limits, visible in the given store. Results come back in the caller's id order, so a ranking
 * passed in as ids is preserved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Stores;
using Nop.Services.Blogs;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services
{
    public class ExtendedBlogService : IExtendedBlogService
    {
        #region Fields

        private readonly IRepository<BlogPost> _blogPostRepository;
        private readonly IRepository<StoreMapping> _storeMappingRepository;
        private readonly CatalogSettings _catalogSettings;

        #endregion

        #region Ctor

        public ExtendedBlogService(IRepository<BlogPost> blogPostRepository,
            IRepository<StoreMapping> storeMappingRepository,
            CatalogSettings catalogSettings)
        {
            this._blogPostRepository = blogPostRepository;
            this._storeMappingRepository = storeMappingRepository;
            this._catalogSettings = catalogSettings;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets blog posts by identifiers
        /// </summary>
        /// <param name="languageId">Language identifier</param>
        /// <param name="storeId">Store identifier</param>
        /// <param name="blogPostIds">Blog post identifiers</param>
        /// <returns>The blog posts of the language and store within their dates, in the order of the identifiers</returns>
        public virtual IList<BlogPost> GetBlogPostsByIds(int languageId, int storeId, int[] blogPostIds)
        {
            // One timestamp is taken so both date bounds are checked against the same instant. A
            // missing start or end date leaves that side open.
            var utcNow = DateTime.UtcNow;
            var query = this._blogPostRepository.Table.Where(b => blogPostIds.Contains(b.Id) && b.LanguageId == languageId
                && (!b.StartDateUtc.HasValue || b.StartDateUtc <= utcNow)
                && (!b.EndDateUtc.HasValue || b.EndDateUtc >= utcNow));

            // Posts not limited to stores always pass; limited posts need a "BlogPost" store
            // mapping for storeId.
            if (!this._catalogSettings.IgnoreStoreLimitations)
            {
                //Store mapping
                query = query.Where(b => !b.LimitedToStores || this._storeMappingRepository.Table
                    .Any(sm => sm.EntityName == "BlogPost" && sm.EntityId == b.Id && sm.StoreId == storeId));
            }

            var blogPosts = query.ToList();
            // Reorders the results by the requested ids and drops ids that matched nothing. For
            // example, ids [7, 3, 9] with post 9 filtered out give posts [7, 3]. A repeated id
            // yields the same post twice.
            return blogPostIds.Select(id => blogPosts.FirstOrDefault(b => b.Id == id)).Where(b => b != null).ToList();
        }

        #endregion
    }
}
