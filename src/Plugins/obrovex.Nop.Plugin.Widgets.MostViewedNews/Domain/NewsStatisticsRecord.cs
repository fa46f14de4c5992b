using Nop.Core;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Domain
{
    /// <summary>
    /// Represents a news statistics record
    /// Corresponds to table named NewsStatistics
    /// </summary>
    public class NewsStatisticsRecord : BaseEntity
    {
        /// <summary>
        /// Id of the counted news item, taken from the newsItemId route value.
        /// </summary>
        public int NewsId { get; set; }
        public int TotalViews { get; set; }
    }
}
