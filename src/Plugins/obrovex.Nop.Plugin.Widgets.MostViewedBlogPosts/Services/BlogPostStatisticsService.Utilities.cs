/*
 * Repository helpers for the view counter: one looks up a post's statistics row, the other inserts
 * a new row for a post.
 */
using System.Linq;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Domain;
using Nop.Core.Data;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services
{
    public partial class BlogPostStatisticsService : IBlogPostStatisticsService
    {
        #region Utilities

        /// <summary>
        /// Returns null when the post has no statistics row yet.
        /// </summary>
        public BlogPostStatisticsRecord GetBlogPostStatisticsRecordByBlogPostId(int blogPostId)
        {
            return (from r in _blogPostStatisticsRepository.Table
                    where r.BlogPostId == blogPostId
                    select r).FirstOrDefault();
        }

        public void InsertBlogPostTotalViews(int blogPostId)
        {
            var record = new BlogPostStatisticsRecord();
            record.BlogPostId = blogPostId;
            // A new row starts at one view, not zero.
            record.TotalViews = 1;

            _blogPostStatisticsRepository.Insert(record);
        }

        #endregion
    }
}
