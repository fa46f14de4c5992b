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
        
      
    }//EOC
}//EON
