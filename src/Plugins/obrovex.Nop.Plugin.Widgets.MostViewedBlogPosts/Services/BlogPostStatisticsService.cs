/*
 * Tracks how many times each blog post has been viewed, storing one statistics record per post id
 * through a repository. UpdateBlogPostTotalViews looks up a post's record by id. If the record
 * exists, it adds one view and saves it. If not, it inserts a new record starting at one view.
 * GetTopMostViewedRecords reads these counts back to pick the ids of the most viewed posts.
 */
namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services
{
    using System;
    using System.Linq;
    using global::Nop.Core.Data;
    using global::Nop.Services.Configuration;
    using Domain;

    public partial class BlogPostStatisticsService : IBlogPostStatisticsService
    {
        private readonly ISettingService _settingService;
        private readonly IRepository<BlogPostStatisticsRecord> _blogPostStatisticsRepository;

        public BlogPostStatisticsService(
            ISettingService settingService,
            IRepository<BlogPostStatisticsRecord> repository)
        {
            this._settingService = settingService;
            this._blogPostStatisticsRepository = repository;
        }

        /// <summary>
        /// Sorts all records by view count, highest first, and returns only the blog post ids of
        /// the first totalItems. For example, counts 7, 12 and 3 with totalItems 2 give the ids of
        /// the 12 and 7 records. Having fewer records than totalItems yields a shorter array.
        /// </summary>
        public virtual int[] GetTopMostViewedRecords(int totalItems)
        {
            var query = _blogPostStatisticsRepository.Table
                .OrderByDescending(x => x.TotalViews)
                .Select(x => x.BlogPostId)
                .Take(totalItems);

            return query.ToArray();
        }

        public virtual BlogPostStatisticsRecord GetByBlogPostId(int blogPostId)
        {
            // An id of 0 is treated as no post and returns null without querying the repository.
            if (blogPostId == 0)
            {
                return null;
            }

            var query = from bps in _blogPostStatisticsRepository.Table
                where bps.BlogPostId == blogPostId
                select bps;

            // Returns null when no record exists for the id, which is how UpdateBlogPostTotalViews
            // decides to insert rather than update.
            return query.FirstOrDefault();
        }

        public virtual void UpdateBlogPostTotalViews(int blogPostId)
        {
            var blogPostStatisticsRecord = this.GetByBlogPostId(blogPostId);

            if (blogPostStatisticsRecord != null)
            {
                blogPostStatisticsRecord.TotalViews += 1;
                this.UpdateBlogPostStatisticsRecord(blogPostStatisticsRecord);
            }
            else
            {
                this.InsertBlogPostStatisticsRecord(new BlogPostStatisticsRecord
                {
                    BlogPostId = blogPostId,
                    TotalViews = 1
                });
            }
        }

        public virtual void InsertBlogPostStatisticsRecord(BlogPostStatisticsRecord newBlogPostStatisticsRecord)
        {
            if (newBlogPostStatisticsRecord == null)
            {
                throw new ArgumentNullException("newBlogPostStatisticsRecord");
            }

            _blogPostStatisticsRepository.Insert(newBlogPostStatisticsRecord);
        }

        public virtual void UpdateBlogPostStatisticsRecord(BlogPostStatisticsRecord updatedBlogPostStatisticsRecord)
        {
            if (updatedBlogPostStatisticsRecord == null)
            {
                throw new ArgumentNullException("updatedBlogPostStatisticsRecord");
            }

            _blogPostStatisticsRepository.Update(updatedBlogPostStatisticsRecord);
        }
    }
}
