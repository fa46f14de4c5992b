/*
 * Contract for reading and updating per-post view counts: fetching the most viewed post ids,
 * looking up or writing a post's statistics record, and counting one view.
 */
namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services
{
    using Domain;

    public interface IBlogPostStatisticsService
    {
        int[] GetTopMostViewedRecords(int totalItems);
        BlogPostStatisticsRecord GetByBlogPostId(int blogPostId);
        void UpdateBlogPostTotalViews(int blogPostId);
        void InsertBlogPostStatisticsRecord(BlogPostStatisticsRecord newBlogPostStatisticsRecord);
        void UpdateBlogPostStatisticsRecord(BlogPostStatisticsRecord updatedBlogPostStatisticsRecord);
    }
}
