/*
 * Expands a bare view name into the plugin's full view path; for example, "Configure" becomes
 * ".../Views/MostViewedBlogPosts/Configure.cshtml".
 */
namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Extensions
{
    public static class ViewExtensions
    {
        public static string GetPluginViewName(this string viewName)
        {
            return string.Format(Constants.PLUGIN_VIEW_NAME_FORMAT, viewName);
        }
    }
}
