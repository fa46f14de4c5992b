/*
 * Entity Framework mapping for NewsStatisticsRecord: it is stored in the plugin's statistics
 * table, with Id as the primary key.
 */
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Domain;
using Nop.Data.Mapping;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Data
{
    public class NewsStatisticsRecordMap : NopEntityTypeConfiguration<NewsStatisticsRecord>
    {
        public NewsStatisticsRecordMap()
        {
            this.ToTable(Constants.PLUGIN_TABLE_NAME);
            this.HasKey(n => n.Id);
        }
    }
}
