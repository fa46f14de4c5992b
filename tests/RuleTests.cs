/*
 * Checks the filtering rules of the two plugins' services and which pages their action filters
 * attach to. The first two tests insert items into the host's repository, each differing from a
 * visible item in one way (language, publication, start or end date, store limit). They then ask
 * for the items by id for language 1 in store 1 or 2; the asserts show that the first argument is
 * the language and the second the store. The third test visits the news, blog and home pages and
 * checks which plugin filter each one gets.
 */
using System;
using System.Linq;
using Nop.Core.Data;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.News;
using Nop.Core.Domain.Stores;
using Nop.Services.Configuration;
using Nop.Web.Controllers;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services;
using obrovex.Nop.Plugin.Widgets.MostViewedNews;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Services;
using Xunit;

namespace obrovex.Plugins.Tests
{
    /// <summary>
    /// The rules that installing, counting, showing and configuring rest on
    /// </summary>
    [Collection("site")]
    public class RuleTests
    {
        [Fact]
        public void News_items_by_ids_keep_the_order_of_the_ids_and_only_those_the_language_dates_and_store_let_show()
        {
            var now = DateTime.UtcNow;
            var repository = Site.Resolve<IRepository<NewsItem>>();
            // Each item starts visible (language 1, published) and change adds one deviation; the
            // id is read after Insert, which is expected to fill it.
            Func<Action<NewsItem>, int> insert = change =>
            {
                var item = new NewsItem { LanguageId = 1, Published = true, Title = "rule" };
                change(item);
                repository.Insert(item);
                return item.Id;
            };
            var first = insert(n => { });
            // An end date still ahead keeps the item visible.
            var second = insert(n => n.EndDateUtc = now.AddDays(1));
            var otherLanguage = insert(n => n.LanguageId = 2);
            var unpublished = insert(n => n.Published = false);
            var notStarted = insert(n => n.StartDateUtc = now.AddDays(1));
            var ended = insert(n => n.EndDateUtc = now.AddDays(-1));
            var secondStoreOnly = insert(n => n.LimitedToStores = true);
            // A store-limited item shows only in stores it is mapped to; here that is store 2
            // alone.
            Site.Resolve<IRepository<StoreMapping>>().Insert(new StoreMapping { EntityName = "NewsItem", EntityId = secondStoreOnly, StoreId = 2 });
            // second comes before first here, the reverse of their insertion, so a result of
            // second, first shows that the order of the ids is kept.
            var ids = new[] { second, otherLanguage, unpublished, notStarted, ended, secondStoreOnly, first };

            Site.NewRequest();
            Assert.Equal(new[] { second, first }, Site.Resolve<IExtendedNewsService>().GetNewsItemsByIds(1, 1, ids).Select(n => n.Id));
            // In store 2 the mapped item joins the result, in its place among the ids.
            Assert.Equal(new[] { second, secondStoreOnly, first }, Site.Resolve<IExtendedNewsService>().GetNewsItemsByIds(1, 2, ids).Select(n => n.Id));
            // With IgnoreStoreLimitations on, store 1 also gets the store-limited item.
            WithIgnoreStoreLimitations(() =>
                Assert.Equal(new[] { second, secondStoreOnly, first }, Site.Resolve<IExtendedNewsService>().GetNewsItemsByIds(1, 1, ids).Select(n => n.Id)));
        }

        [Fact]
        public void Blog_posts_by_ids_keep_the_order_of_the_ids_and_only_those_the_language_dates_and_store_let_show()
        {
            var now = DateTime.UtcNow;
            var repository = Site.Resolve<IRepository<BlogPost>>();
            Func<Action<BlogPost>, int> insert = change =>
            {
                var post = new BlogPost { LanguageId = 1, Title = "rule" };
                change(post);
                repository.Insert(post);
                return post.Id;
            };
            // A start date in the past, as for first, still lets a post show, unlike notStarted's
            // date ahead.
            var first = insert(b => b.StartDateUtc = now.AddDays(-1));
            var second = insert(b => { });
            var otherLanguage = insert(b => b.LanguageId = 2);
            var notStarted = insert(b => b.StartDateUtc = now.AddDays(1));
            var ended = insert(b => b.EndDateUtc = now.AddDays(-1));
            var secondStoreOnly = insert(b => b.LimitedToStores = true);
            // a news item's mapping does not map the blog post of the same id
            Site.Resolve<IRepository<StoreMapping>>().Insert(new StoreMapping { EntityName = "NewsItem", EntityId = secondStoreOnly, StoreId = 1 });
            Site.Resolve<IRepository<StoreMapping>>().Insert(new StoreMapping { EntityName = "BlogPost", EntityId = secondStoreOnly, StoreId = 2 });
            var ids = new[] { second, otherLanguage, notStarted, ended, secondStoreOnly, first };

            Site.NewRequest();
            // The news mapping to store 1 does not count for the blog post, so store 1 still
            // leaves secondStoreOnly out.
            Assert.Equal(new[] { second, first }, Site.Resolve<IExtendedBlogService>().GetBlogPostsByIds(1, 1, ids).Select(b => b.Id));
            Assert.Equal(new[] { second, secondStoreOnly, first }, Site.Resolve<IExtendedBlogService>().GetBlogPostsByIds(1, 2, ids).Select(b => b.Id));
            WithIgnoreStoreLimitations(() =>
                Assert.Equal(new[] { second, secondStoreOnly, first }, Site.Resolve<IExtendedBlogService>().GetBlogPostsByIds(1, 1, ids).Select(b => b.Id)));
        }

        [Fact]
        public void The_filters_count_only_their_own_item_page()
        {
            Site.Reinstall(PluginCase.All["news"]);
            Site.Reinstall(PluginCase.All["blog"]);
            // Visit gives the MVC filter entries applied to that controller action for the id;
            // both plugins are installed, so either filter could appear on any page.
            var newsFilters = Site.Visit(typeof(NewsController), "NewsItem", "newsItemId", 1).Select(f => f.Instance).ToList();
            var blogFilters = Site.Visit(typeof(BlogController), "BlogPost", "blogPostId", 1).Select(f => f.Instance).ToList();
            var homeFilters = Site.Visit(typeof(HomeController), "Index", "id", 1).Select(f => f.Instance).ToList();

            // Each item page gets exactly one filter from its own plugin and none from the other,
            // and the home page gets neither.
            Assert.Single(newsFilters.OfType<MostViewedNewsActionFilter>());
            Assert.Empty(newsFilters.OfType<MostViewedBlogPostsActionFilter>());
            Assert.Single(blogFilters.OfType<MostViewedBlogPostsActionFilter>());
            Assert.Empty(blogFilters.OfType<MostViewedNewsActionFilter>());
            Assert.Empty(homeFilters.OfType<MostViewedNewsActionFilter>());
            Assert.Empty(homeFilters.OfType<MostViewedBlogPostsActionFilter>());
        }

        /// <summary>
        /// Turns CatalogSettings.IgnoreStoreLimitations on around assert, starting a new request
        /// first so services resolved inside read it; the finally saves false, not the earlier
        /// value, so later tests see store limits again.
        /// </summary>
        private static void WithIgnoreStoreLimitations(Action assert)
        {
            var settingService = Site.Resolve<ISettingService>();
            settingService.SaveSetting(new CatalogSettings { IgnoreStoreLimitations = true });
            try
            {
                Site.NewRequest();
                assert();
            }
            finally
            {
                settingService.SaveSetting(new CatalogSettings { IgnoreStoreLimitations = false });
            }
        }
    }
}
