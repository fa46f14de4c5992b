using obrovex.Nop.Plugin.Widgets.MostViewedNews.Domain;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Services
{
    /// <summary>
    /// News statistics service interface
    /// </summary>
    public interface INewsStatisticsService
    {
        #region Methods

        /// <summary>
        /// Get most viewed news
        /// </summary>
        /// <param name="totalItems">Filter by total items</param>
        /// <returns>Item identificators</returns>
        int[] GetTopMostViewedRecords(int totalItems);

        /// <summary>
        /// Get news item definition by identificator
        /// </summary>
        /// <param name="newsId">News item identifier</param>
        /// <returns>NewsStatistics</returns>
        NewsStatisticsRecord GetByNewsId(int newsId);

        /// <summary>
        /// Update news total views
        /// </summary>
        /// <param name="newsId">News item identifier</param>
        void UpdateNewsTotalViews(int newsId);

        /// <summary>
        /// Insert the news definition record
        /// </summary>
        /// <param name="newNewsStatisticsRecord">Definition</param>
        void InsertNewsStatisticsRecord(NewsStatisticsRecord newNewsStatisticsRecord);

        /// <summary>
        /// Update the news definition record
        /// </summary>
        /// <param name="updatedNewsStatisticsRecord">Definition</param>
        void UpdateNewsStatisticsRecord(NewsStatisticsRecord updatedNewsStatisticsRecord);

        #endregion
    }
}
