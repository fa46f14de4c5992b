/*
 * Plugin entry point that wires the widget into the platform. Its routes send configuration to the
 * controller's Configure action and widget display to PublicInfo, passing along the zone being
 * rendered. It reports the single widget zone taken from the current store's settings. Install
 * resets the settings to their defaults, creates the statistics table through the plugin object
 * context, and adds locale resources. Uninstall deletes the settings, drops the table and removes
 * the same resources.
 */
using System.Collections.Generic;
using obrovex.Nop.Plugin.Core;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Data;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Domain;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Stores;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews
{
    public class MostViewedNewsPlugin : ExtendedBasePlugin, IWidgetPlugin
    {
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly ISettingService _settingService;
        private readonly IStoreService _storeService;
        private readonly NewsStatisticsObjectContext _objectContext;
        public MostViewedNewsPlugin(ISettingService settingService,
            IStoreService storeService, NewsStatisticsObjectContext objectContext)
        {
            _storeContext = EngineContext.Current.Resolve<IStoreContext>();
            _workContext = EngineContext.Current.Resolve<IWorkContext>();
            _settingService = settingService;
            _storeService = storeService;
            _objectContext = objectContext;
        }

        /// <summary>
        /// The Namespaces value restricts controller lookup to this plugin's controllers namespace,
        /// and the null area keeps routing outside any MVC area.
        /// </summary>
        public void GetConfigurationRoute(out string actionName, out string controllerName,
            out System.Web.Routing.RouteValueDictionary routeValues)
        {
            actionName = "Configure";
            controllerName = "MostViewedNews";
            routeValues = new System.Web.Routing.RouteValueDictionary
            {
                {"Namespaces", "obrovex.Nop.Plugin.Widgets.MostViewedNews.Controllers"},
                {"area", null}
            };
        }
        
        /// <summary>
        /// widgetZone is forwarded as a route value, so it reaches PublicInfo's widgetZone
        /// parameter.
        /// </summary>
        public void GetDisplayWidgetRoute(string widgetZone, out string actionName, out string controllerName,
            out System.Web.Routing.RouteValueDictionary routeValues)
        {
            actionName = "PublicInfo";
            controllerName = "MostViewedNews";
            routeValues = new System.Web.Routing.RouteValueDictionary
            {
                {"Namespaces", "obrovex.Nop.Plugin.Widgets.MostViewedNews.Controllers"},
                {"area", null},
                {"widgetZone", widgetZone}
            };
        }

        /// <summary>
        /// The widget appears in exactly one zone: the one configured for the current store, or the
        /// default zone when no settings object is returned.
        /// </summary>
        public IList<string> GetWidgetZones()
        {
            var settings = _settingService.LoadSetting<MostViewedNewsSettings>(_storeContext.CurrentStore.Id);

            var widgetZone = Constants.DEFAULT_WIDGET_ZONE;
            if (settings != null)
                widgetZone = settings.WidgetZone;

            return new List<string> { widgetZone };
        }


        /// <summary>
        /// Settings are deleted before they are created, so a reinstall always starts from the
        /// default values below. The table is created before locale resources are added, and
        /// base.Install runs last.
        /// </summary>
        public override void Install()
        {
            DeleteSettings();
            CreateSettings();
            _objectContext.Install();

            AddOrUpdatePluginCommonLocaleResources();
            AddOrUpdatePluginLocaleResources();
            base.Install();
        }

        /// <summary>
        /// Removes settings, the statistics table (including all recorded view counts) and the
        /// plugin's own locale resources.
        /// </summary>
        public override void Uninstall()
        {
            DeleteSettings();
            _objectContext.Uninstall();
            DeletePluginLocaleResources();
            base.Uninstall();
        }

        /// <summary>
        /// Removes the same three keys that AddOrUpdatePluginLocaleResources adds.
        /// </summary>
        protected override void DeletePluginLocaleResources()
        {
            this.DeletePluginLocaleResource(Constants.WIDGET_HEADING_RESOURCE_NAME);
            this.DeletePluginLocaleResource(Constants.PREPARE_COMMENTS);
            this.DeletePluginLocaleResource(Constants.PREPARE_COMMENTS_HINT);
        }

        private void DeleteSettings()
        {
            _settingService.DeleteSetting<MostViewedNewsSettings>();
        }

        private void CreateSettings()
        {
            // Defaults: the default zone, three items, comments not prepared and an empty custom
            // view.
            var settings = new MostViewedNewsSettings
            {
                WidgetZone = Constants.DEFAULT_WIDGET_ZONE,
                CustomPublicView = "",
                TotalItems = 3,
                PrepareComments = false

            };
            
            _settingService.SaveSetting(settings);
        }

        /// <summary>
        /// Adds English text for the widget heading and for the PrepareComments label and hint used
        /// on the configuration form.
        /// </summary>
        private void AddOrUpdatePluginLocaleResources()
        {
            this.AddOrUpdatePluginLocaleResource(Constants.WIDGET_HEADING_RESOURCE_NAME, "Most Viewed News");
            this.AddOrUpdatePluginLocaleResource(Constants.PREPARE_COMMENTS, "Prepare Comments");
            this.AddOrUpdatePluginLocaleResource(Constants.PREPARE_COMMENTS_HINT, "Prepare customer's comments");
        }
    }
}
