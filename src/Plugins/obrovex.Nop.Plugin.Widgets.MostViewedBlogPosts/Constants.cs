/*
 * Holds the plugin's shared string keys: the view path format used by GetPluginViewName, the
 * statistics table and named data context keys, the fallback widget zone, and locale resource
 * keys.
 */
namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts
{
    class Constants
    {
        public const string PLUGIN_VIEW_NAME_FORMAT = "~/Plugins/obrovex.Widgets.MostViewedBlogPosts/Views/MostViewedBlogPosts/{0}.cshtml";
        public const string PLUGIN_TABLE_NAME = "BlogPostStatistics";
        public const string BLOGPOST_STATISTICS_NOP_OBJECT_CONTEXT = "nop_object_context_blogpost_statistics";
        public const string DEFAULT_WIDGET_ZONE = "home_page_bottom";
        public const string WIDGET_HEADING_RESOURCE_NAME = "Plugins.Widgets.MostViewedBlogPosts.Heading";
        public const string PREPARE_COMMENTS = "obrovex.Plugins.Widgets.MostViewedBlogPosts.PrepareComments";
        /// <summary>
        /// The hint key is the comments key plus ".Hint", so the two stay paired.
        /// </summary>
        public const string PREPARE_COMMENTS_HINT = PREPARE_COMMENTS + ".Hint";
    }
}
