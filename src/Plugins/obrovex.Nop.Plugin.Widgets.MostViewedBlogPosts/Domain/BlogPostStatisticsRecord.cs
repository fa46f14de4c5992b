using Nop.Core;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Domain
{
    /// <summary>
    /// Represents blog post statistics
    /// </summary>
    public class BlogPostStatisticsRecord : BaseEntity
    {
        /// <summary>
        /// Refers to a blog post by id only; there is no navigation property.
        /// </summary>
        public int BlogPostId { get; set; }
        public int TotalViews { get; set; }
    }
}
