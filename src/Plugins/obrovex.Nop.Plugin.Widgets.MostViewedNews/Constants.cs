/*
 * Shared string constants: the plugin's view path pattern, its statistics table name, the key of
 * its named data context, the default widget zone, and the locale resource keys that are added at
 * install and removed at uninstall.
 */
namespace obrovex.Nop.Plugin.Widgets.MostViewedNews
{
    class Constants
    {
        /// <summary>
        /// {0} takes a bare view name, so "Configure" becomes the Configure.cshtml file in this
        /// plugin's Views/MostViewedNews folder.
        /// </summary>
        public const string PLUGIN_VIEW_NAME_FORMAT = "~/Plugins/obrovex.Widgets.MostViewedNews/Views/MostViewedNews/{0}.cshtml";
        public const string MOST_VIEWED_NEWS_STATISTICS = "MostViewedNewsStatistics";
        public const string MOST_VIEWED_NEWS_TOTAL_ITEMS = "MostViewedNewsTotalItems";
        public const string PLUGIN_TABLE_NAME = "NewsStatistics";
        public const string NEWS_STATISTICS_NOP_OBJECT_CONTEXT = "nop_object_context_news_statistics";
        public const string DEFAULT_WIDGET_ZONE = "right_side_column_after";
        public const string WIDGET_HEADING_RESOURCE_NAME = "Plugins.Widgets.MostViewedNews.Heading";
        public const string PREPARE_COMMENTS = "obrovex.Plugins.Widgets.MostViewedNews.PrepareComments";
        public const string PREPARE_COMMENTS_HINT = "obrovex.Plugins.Widgets.MostViewedNews.PrepareComments.Hint";
    }

}
