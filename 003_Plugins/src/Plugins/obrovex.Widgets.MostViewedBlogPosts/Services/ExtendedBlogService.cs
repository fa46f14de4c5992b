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
    }
}
