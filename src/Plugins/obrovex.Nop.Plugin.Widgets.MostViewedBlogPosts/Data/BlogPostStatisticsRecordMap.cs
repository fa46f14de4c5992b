using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Domain;
using Nop.Data.Mapping;
using static obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Constants;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Data
{
    /// <summary>
    /// Represents a blog post statistics record mapping configuration
    /// </summary>
    public class BlogPostStatisticsRecordMap : NopEntityTypeConfiguration<BlogPostStatisticsRecord>
    {
        /// <summary>
        /// Initializes a new instance of the BlogPostStatisticsRecordMap class
        /// </summary>
        public BlogPostStatisticsRecordMap()
        {
            // Shared with Uninstall through PLUGIN_TABLE_NAME; changing it here alone would leave
            // the old table behind on uninstall.
            ToTable(PLUGIN_TABLE_NAME);
            // Id is inherited from BaseEntity.
            HasKey(x => x.Id);
        }
    }
}
