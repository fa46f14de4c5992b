/*
 * Registers the most-viewed blog posts widget with the host. It points admin configuration and
 * widget rendering at the controller's Configure and PublicInfo actions, and reports the single
 * zone to render in from the current store's settings. Install resets settings to defaults,
 * creates the statistics table through the plugin's object context, and adds locale strings before
 * the base install. Uninstall removes the settings, drops the table and deletes the plugin's
 * locale strings.
 */
using obrovex.Nop.Plugin.Core;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Data;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Stores;
using System.Collections.Generic;
using System.Web.Routing;
using static obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Constants;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts
{
    /// <summary>
    /// PLugin
    /// </summary>
    public class MostViewedBlogPostsPlugin : ExtendedBasePlugin, IWidgetPlugin
    {
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly ISettingService _settingService;
        private readonly IStoreService _storeService;
        /// <summary>
        /// The plugin's own EF context, used here only to create and drop the statistics table.
        /// </summary>
        private readonly BlogPostStatisticsObjectContext _objectContext;

        #region Ctor

        public MostViewedBlogPostsPlugin(
            ISettingService settingService,
            IStoreService storeService,
            BlogPostStatisticsObjectContext objectContext)
        {
            this._storeContext = EngineContext.Current.Resolve<IStoreContext>();
            this._workContext = EngineContext.Current.Resolve<IWorkContext>();

            this._settingService = settingService;
            this._storeService = storeService;
            this._objectContext = objectContext;
        }

        #endregion

        public void GetConfigurationRoute(out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            actionName = "Configure";
            controllerName = "MostViewedBlogPosts";
            // Namespaces limits route matching to this plugin's controller namespace, and a null
            // area keeps the route outside any MVC area.
            routeValues = new RouteValueDictionary {
                {"Namespaces", "obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Controllers"},
                {"area", null}
            };
        }

        public void GetDisplayWidgetRoute(string widgetZone, out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            actionName = "PublicInfo";
            controllerName = "MostViewedBlogPosts";
            // The zone name is forwarded as a route value and arrives in PublicInfo's widgetZone
            // parameter.
            routeValues = new RouteValueDictionary {
                {"Namespaces", "obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Controllers"},
                {"area", null},
                {"widgetZone", widgetZone}
            };
        }

        /// <summary>
        /// Gets widget zones where this widget should be rendered
        /// </summary>
        /// <returns>Widget zones</returns>
        public IList<string> GetWidgetZones()
        {
            var settings = this._settingService.LoadSetting<MostViewedBlogPostsSettings>(this._storeContext.CurrentStore.Id);
            // Falls back to the default zone when no settings are loaded, so exactly one zone is
            // always returned.
            var widgetZone = DEFAULT_WIDGET_ZONE;

            if (settings != null)
            {
                widgetZone = settings.WidgetZone;
            }

            return new List<string> { widgetZone };
        }


        #region Install / Uninstall

        public override void Install()
        {
            // Deleting first makes a reinstall start from the CreateSettings defaults instead of
            // keeping older values.
            this.DeleteSettings();
            this.CreateSettings();

            //database objects
            this._objectContext.Install();

            //locales
            AddOrUpdatePluginCommonLocaleResources();
            // Plugin-specific strings whose keys must match those removed in
            // DeletePluginLocaleResources.
            this.AddOrUpdatePluginLocaleResources();
            base.Install();
        }

        public override void Uninstall()
        {
            this.DeleteSettings();

            this._objectContext.Uninstall();

            //locales
            this.DeletePluginLocaleResources();
            base.Uninstall();
        }

        protected override void DeletePluginLocaleResources()
        {
            // Removes the same three keys added in AddOrUpdatePluginLocaleResources; a new
            // resource must be added to both lists.
            this.DeletePluginLocaleResource(WIDGET_HEADING_RESOURCE_NAME);

            this.DeletePluginLocaleResource(PREPARE_COMMENTS);
            this.DeletePluginLocaleResource(PREPARE_COMMENTS_HINT);
        }

        #endregion

        #region Utilities

        private void DeleteSettings()
        {
            this._settingService.DeleteSetting<MostViewedBlogPostsSettings>();
        }

        private void CreateSettings()
        {
            // Defaults are the default zone, three posts, comments off and an empty custom view.
            var settings = new MostViewedBlogPostsSettings
            {
                WidgetZone = DEFAULT_WIDGET_ZONE,
                CustomPublicView = "",
                TotalItems = 3,
                PrepareComments = false
            };
            this._settingService.SaveSetting(settings);
        }

        // Add or override string resources <Language, String key, String value>
        private void AddOrUpdatePluginLocaleResources()
        {
            this.AddOrUpdatePluginLocaleResource(WIDGET_HEADING_RESOURCE_NAME, "Most Viewed Blog Posts");

            this.AddOrUpdatePluginLocaleResource(PREPARE_COMMENTS, "Prepare Comments");
            this.AddOrUpdatePluginLocaleResource(PREPARE_COMMENTS_HINT, "Prepare customer's comments");
        }

        #endregion
    }
}
