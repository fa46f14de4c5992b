/*
 * Widget settings loaded per store. TotalItems is the count of top-viewed posts requested,
 * PrepareComments toggles comment mapping, and WidgetZone comes from the base class.
 */
using obrovex.Nop.Plugin.Core;
using Nop.Core.Configuration;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts
{
    /// <summary>
    /// MostViewedBlogPostsSettings
    /// </summary>
    public class MostViewedBlogPostsSettings : BaseWidgetSettings, ISettings
    {
        public int TotalItems { get; set; }
        public bool PrepareComments { get; set; }
    }
}
