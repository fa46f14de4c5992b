/*
 * Contract for loading the blog posts of a given language and store from an array of post ids.
 */
namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services
{
    using System.Collections.Generic;
    using global::Nop.Core.Domain.Blogs;

    public interface IExtendedBlogService
    {
        IList<BlogPost> GetBlogPostsByIds(int languageId, int storeId, int[] blogPostIds);
    }
}
