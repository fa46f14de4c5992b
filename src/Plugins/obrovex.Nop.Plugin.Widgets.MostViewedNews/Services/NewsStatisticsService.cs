using System;
using System.Linq;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Domain;
using Nop.Core;
using Nop.Core.Data;
using Nop.Services.Configuration;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Services
{
    /// <summary>
    /// News statistics service
    /// </summary>
    public class NewsStatisticsService : INewsStatisticsService
    {
        #region Fields

        private readonly ISettingService _settingService;
        private readonly IRepository<NewsStatisticsRecord> _newsStatisticsRepository;

        #endregion

        #region Ctor
        
        public NewsStatisticsService(ISettingService settingService, 
            IRepository<NewsStatisticsRecord> repository)
        {
            this._settingService = settingService;
            this._newsStatisticsRepository = repository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get most viewed news
        /// </summary>
        /// <param name="totalItems">Filter by total items</param>
        /// <returns>Item identificators</returns>
        public virtual int[] GetTopMostViewedRecords(int totalItems)
        {
            // Items with equal TotalViews come in no set order, so which of them falls at the Take
            // cut-off can vary. A totalItems of 0 gives an empty array.
            var query = _newsStatisticsRepository.Table.OrderByDescending(x => x.TotalViews)
                                                       .Select(x => x.NewsId)
                                                       .Take(totalItems);
            return query.ToArray();
        }

        /// <summary>
        /// Get news item definition by identificator
        /// </summary>
        /// <param name="newsId">Entity identifier</param>
        /// <returns>NewsStatistics</returns>
        public virtual NewsStatisticsRecord GetByNewsId(int newsId)
        {
            // Identifier 0 is treated as no item and returns null without a query.
            if (newsId == 0) return null;

            var query = from news in _newsStatisticsRepository.Table
                        where news.NewsId == newsId
                        select news;

            // Only the first matching record is read, and so updated. Nothing here keeps NewsId
            // unique.
            return query.FirstOrDefault();
        }

        /// <summary>
        /// Insert or update news total views
        /// </summary>
        /// <param name="newsId">News ID</param>
        public virtual void UpdateNewsTotalViews(int newsId)
        {
            var newsStatistics = GetByNewsId(newsId);

            if (newsStatistics != null)
            {
                // record exists. we need to increase total views

                // increase total views
                newsStatistics.TotalViews++;

                // update
                UpdateNewsStatisticsRecord(newsStatistics);
            }
            else
            {
                //record doesn't exist. insert one
                var newRecord = new NewsStatisticsRecord
                {
                    NewsId = newsId,
                    TotalViews = 1
                };
                // The first view starts the count at 1, so a record exists only for items viewed
                // at least once.
                InsertNewsStatisticsRecord(newRecord);
            }
        }

        /// <summary>
        /// Insert the news definition record
        /// </summary>
        /// <param name="newNewsStatisticsRecord">Definition</param>
        public virtual void InsertNewsStatisticsRecord(NewsStatisticsRecord newNewsStatisticsRecord)
        {
            // Null is refused before the repository sees it. Update below does the same.
            if (newNewsStatisticsRecord == null)
                throw new ArgumentNullException("newNewsStatisticsRecord");

            _newsStatisticsRepository.Insert(newNewsStatisticsRecord);
        }

        /// <summary>
        /// Update the news definition record
        /// </summary>
        /// <param name="updatedNewsStatisticsRecord">Definition</param>
        public virtual void UpdateNewsStatisticsRecord(NewsStatisticsRecord updatedNewsStatisticsRecord)
        {
            if (updatedNewsStatisticsRecord == null)
                throw new ArgumentNullException("updatedNewsStatisticsRecord");

            _newsStatisticsRepository.Update(updatedNewsStatisticsRecord);
        }

        #endregion
    }
}
