using System.Linq;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Domain;
using Nop.Core.Data;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services
{
    public class BlogPostStatisticsService : IBlogPostStatisticsService
    {
        #region Fields

        private readonly IRepository<BlogPostStatisticsRecord> _blogPostStatisticsRecordRepository;

        #endregion

        #region Ctor

        public BlogPostStatisticsService(IRepository<BlogPostStatisticsRecord> searchStatisticsRecordRepository)
        {
            this._blogPostStatisticsRecordRepository = searchStatisticsRecordRepository;
        }

        #endregion

        #region Utilities

        public BlogPostStatisticsRecord GetBlogPostStatisticsRecordByProductId(int blogPostId)
        {
            var record = (from r in _blogPostStatisticsRecordRepository.Table
                          where r.BlogPostId == blogPostId
                          select r).FirstOrDefault();

            return record;
        }

        public void InsertBlogPostTotalViews(int blogPostId)
        {
            var record = new BlogPostStatisticsRecord();
            record.BlogPostId = blogPostId;
            record.TotalViews = 1;

            _blogPostStatisticsRecordRepository.Insert(record);
        }

        #endregion

        #region Methods

        public void UpdateBlogPostTotalViews(int blogPostId)
        {
            var record = GetBlogPostStatisticsRecordByProductId(blogPostId);

            if (record == null)
            {
                InsertBlogPostTotalViews(blogPostId);
            }
            else
            {
                record.TotalViews += 1;
                _blogPostStatisticsRecordRepository.Update(record);
            }
        }

        public int[] GetTopMostViewedRecords(int count)
        {
            var blogPostIds = (from r in _blogPostStatisticsRecordRepository.Table
                               select r).OrderByDescending(r => r.TotalViews).Take(count).Select(r => r.BlogPostId).ToArray();

            return blogPostIds;
        }

        #endregion
    }
}
