using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using Nop.Core.Plugins;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Xunit;

namespace obrovex.Plugins.Tests
{
    /// <summary>
    /// One test for each thing a plugin does (install, uninstall, count views, show the widget, configure,
    /// widget zones), run for both plugins through the stand-in host
    /// </summary>
    [Collection("site")]
    public class PluginTests
    {
        /// <summary>
        /// xUnit runs this once for each row of PluginCase.Both, and the row's key picks the
        /// plugin's case from PluginCase.All.
        /// </summary>
        [Theory, MemberData(nameof(PluginCase.Both), MemberType = typeof(PluginCase))]
        public void Install_creates_the_table_default_settings_and_resources(string key)
        {
            var plugin = PluginCase.All[key];
            Site.Reinstall(plugin);

            Assert.True(plugin.Descriptor.Installed);
            Assert.True(Site.TableExists(plugin.Table));
            // Store 0 is the scope shared by all stores; a fresh install is expected to store the
            // plugin's default zone, 3 items and no comments.
            dynamic settings = Site.Resolve<ISettingService>().LoadSetting(plugin.SettingsType, 0);
            Assert.Equal(plugin.DefaultZone, (string)settings.WidgetZone);
            Assert.Equal(3, (int)settings.TotalItems);
            Assert.False((bool)settings.PrepareComments);
            var localization = Site.Resolve<ILocalizationService>();
            // The key uses the third dot-separated part of SystemName, so a name "a.b.C" gives
            // "Plugins.Widgets.C.Heading"; a name with fewer than three parts would throw an index
            // error here.
            Assert.Equal(plugin.Heading, localization.GetResource("Plugins.Widgets." + plugin.SystemName.Split('.')[2] + ".Heading"));
            // This resource has the same key for both plugins, so both expect the same text.
            Assert.Equal("Total Items", localization.GetResource("obrovex.Plugins.Widgets.TotalItems"));
        }

        [Theory, MemberData(nameof(PluginCase.Both), MemberType = typeof(PluginCase))]
        public void Uninstall_drops_the_table_settings_and_resources_and_install_works_again(string key)
        {
            var plugin = PluginCase.All[key];
            var heading = "Plugins.Widgets." + plugin.SystemName.Split('.')[2] + ".Heading";
            Site.Reinstall(plugin);
            // A visit first puts a row in the plugin's table, so the checks after reinstalling
            // show that uninstall dropped it together with its count.
            Site.Visit(plugin, 1);

            Site.NewRequest();
            plugin.Descriptor.Instance<IPlugin>().Uninstall();

            Assert.False(plugin.Descriptor.Installed);
            Assert.False(Site.TableExists(plugin.Table));
            // Once the settings are deleted, loading gives the type's defaults: a null zone and 0
            // items.
            dynamic settings = Site.Resolve<ISettingService>().LoadSetting(plugin.SettingsType, 0);
            Assert.Null((string)settings.WidgetZone);
            Assert.Equal(0, (int)settings.TotalItems);
            // GetResource is expected to give the key itself back once the resource is gone.
            Assert.Equal(heading, Site.Resolve<ILocalizationService>().GetResource(heading));

            Site.Reinstall(plugin);
            Assert.True(Site.TableExists(plugin.Table));
            // The table is new after reinstalling, so item 1's earlier view is not counted: the
            // result is null, not 0.
            Assert.Null(Site.Views(plugin, 1));
        }

        [Theory, MemberData(nameof(PluginCase.Both), MemberType = typeof(PluginCase))]
        public void Each_request_of_the_item_page_counts_one_view(string key)
        {
            var plugin = PluginCase.All[key];
            Site.Reinstall(plugin);

            Site.Visit(plugin, 2);
            Assert.Equal(1, Site.Views(plugin, 2));
            // The third argument is how many visits to make: item 2 had 1 view and gets 2 more,
            // giving 3, while item 3 gets 1.
            Site.Visit(plugin, 2, 2);
            Site.Visit(plugin, 3);
            Assert.Equal(3, Site.Views(plugin, 2));
            Assert.Equal(1, Site.Views(plugin, 3));
            // There is one row per item, not one per view, so items 2 and 3 give 2 rows; count(*)
            // comes back as a long.
            Assert.Equal(2L, Site.Sql($"SELECT count(*) FROM \"{plugin.Table}\""));
        }

        [Theory, MemberData(nameof(PluginCase.Both), MemberType = typeof(PluginCase))]
        public void The_widget_shows_the_most_viewed_items_first_with_comments_when_prepared(string key)
        {
            var plugin = PluginCase.All[key];
            Site.Reinstall(plugin);
            // With no views counted, the widget gives an empty ContentResult rather than a view.
            Assert.Equal("", ((ContentResult)Site.Controller(plugin).PublicInfo("zone", null)).Content);

            // Item 2 gets 3 views, item 1 gets 2 and item 3 gets 1, so with the default of 3 items
            // the order is 2, 1, 3.
            Site.Visit(plugin, 2, 3);
            Site.Visit(plugin, 1, 2);
            Site.Visit(plugin, 3);

            var result = (ViewResult)Site.Controller(plugin).PublicInfo("zone", null);
            // The view sits under the plugin's folder, which is named by the full SystemName, in a
            // subfolder named by its third part.
            Assert.Equal($"~/Plugins/{plugin.SystemName}/Views/{plugin.SystemName.Split('.')[2]}/PublicInfo.cshtml", result.ViewName);
            var items = ((IEnumerable)result.Model).Cast<dynamic>().ToList();
            Assert.Equal(new[] { 2, 1, 3 }, items.Select(i => (int)i.Id));
            // Comments are left out while PrepareComments is false, even for item 1, which has
            // comments in the seeded data.
            Assert.Empty(items[1].Comments);

            dynamic model = System.Activator.CreateInstance(plugin.ModelType);
            model.WidgetZone = plugin.DefaultZone;
            model.TotalItems = 2;
            model.PrepareComments = true;
            // Saving 2 items with comments on drops item 3 and fills item 1's comments.
            Site.Controller(plugin).Configure(model);

            items = ((IEnumerable)((ViewResult)Site.Controller(plugin).PublicInfo("zone", null)).Model).Cast<dynamic>().ToList();
            Assert.Equal(new[] { 2, 1 }, items.Select(i => (int)i.Id));
            Assert.NotEmpty(items[1].Comments);
            // The comment count shown has to match the comments actually loaded.
            Assert.Equal((int)items[1].NumberOfComments, (int)items[1].Comments.Count);

            // the current store (the first) overrides TotalItems; the admin's scope is back on all stores
            ConfigureForStore(plugin, 1, m => { m.TotalItems = 1; m.TotalItems_OverrideForStore = true; });
            items = ((IEnumerable)((ViewResult)Site.Controller(plugin).PublicInfo("zone", null)).Model).Cast<dynamic>().ToList();
            Assert.Equal(new[] { 2 }, items.Select(i => (int)i.Id));
        }

        /// <summary>
        /// Saves the configuration in a store's scope, then sets the admin's scope back to all stores
        /// </summary>
        private static void ConfigureForStore(PluginCase plugin, int storeId, System.Action<dynamic> change)
        {
            Site.SetStoreScope(storeId);
            try
            {
                // The GET action gives the model as stored for the current scope, so when it is
                // posted back only what change edits differs.
                dynamic model = Site.Controller(plugin).Configure().Model;
                change(model);
                Site.Controller(plugin).Configure(model);
            }
            finally
            {
                // The scope is reset even when change or Configure throws, so later tests start on
                // all stores.
                Site.SetStoreScope(0);
            }
        }

        [Theory, MemberData(nameof(PluginCase.Both), MemberType = typeof(PluginCase))]
        public void Configure_shows_the_embedded_zone_list_and_the_current_settings(string key)
        {
            var plugin = PluginCase.All[key];
            Site.Reinstall(plugin);

            var result = (ViewResult)Site.Controller(plugin).Configure();

            dynamic model = result.Model;
            var zones = ((IEnumerable<SelectListItem>)model.WidgetZones).ToList();
            // The expected zones are the lines of the plugin project's WidgetZones.txt, found two
            // folders above the test's base directory under src/Plugins and the plugin assembly's
            // name, and the list must match them in order.
            var file = File.ReadAllLines(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "..", "..",
                "src", "Plugins", plugin.ControllerType.Assembly.GetName().Name, "Files", "WidgetZones.txt"));
            Assert.Equal(file, zones.Select(z => z.Value));
            // Exactly one zone is selected, and it is the installed default.
            Assert.Equal(plugin.DefaultZone, zones.Single(z => z.Selected).Value);
            Assert.Equal(plugin.DefaultZone, (string)model.WidgetZone);
            Assert.Equal(3, (int)model.TotalItems);
            // 0 means the admin's scope is all stores, as the finally blocks of the other tests
            // leave it.
            Assert.Equal(0, (int)model.ActiveStoreScopeConfiguration);
        }

        [Theory, MemberData(nameof(PluginCase.Both), MemberType = typeof(PluginCase))]
        public void Configure_post_saves_per_store_and_a_cleared_override_box_deletes_the_store_setting(string key)
        {
            var plugin = PluginCase.All[key];
            Site.Reinstall(plugin);
            var settingService = Site.Resolve<ISettingService>();
            dynamic model = System.Activator.CreateInstance(plugin.ModelType);
            model.WidgetZone = "home_page_top";
            model.TotalItems = 5;
            model.PrepareComments = true;

            dynamic controller = Site.Controller(plugin);
            controller.Configure(model);
            // Success is reported in TempData under "nop.notifications.success", with the text of
            // the Admin.Plugins.Saved resource seeded by the sample data.
            Assert.Equal(new[] { "The plugin has been saved successfully." }, (List<string>)controller.TempData["nop.notifications.success"]);
            dynamic saved = settingService.LoadSetting(plugin.SettingsType, 0);
            Assert.Equal("home_page_top", (string)saved.WidgetZone);
            Assert.Equal(5, (int)saved.TotalItems);
            Assert.True((bool)saved.PrepareComments);

            // From here the admin edits store 2; TotalItems and PrepareComments carry override
            // flags, and WidgetZone does not.
            Site.SetStoreScope(2);
            try
            {
                model.TotalItems = 7;
                model.TotalItems_OverrideForStore = true;
                model.PrepareComments_OverrideForStore = true;
                Site.Controller(plugin).Configure(model);
                // The store-2 value 7 is saved beside the shared 5 and does not replace it.
                Assert.Equal(7, (int)((dynamic)settingService.LoadSetting(plugin.SettingsType, 2)).TotalItems);
                Assert.Equal(5, (int)((dynamic)settingService.LoadSetting(plugin.SettingsType, 0)).TotalItems);
                dynamic shown = Site.Controller(plugin).Configure().Model;
                Assert.True((bool)shown.TotalItems_OverrideForStore);
                Assert.True((bool)shown.PrepareComments_OverrideForStore);
                // WidgetZone was posted without its override flag, so it shows no store value.
                Assert.False((bool)shown.WidgetZone_OverrideForStore);

                // Clearing the flag deletes store 2's value, so loading for store 2 falls back to
                // the shared 5.
                model.TotalItems_OverrideForStore = false;
                Site.Controller(plugin).Configure(model);
                Assert.Equal(5, (int)((dynamic)settingService.LoadSetting(plugin.SettingsType, 2)).TotalItems);
            }
            finally
            {
                Site.SetStoreScope(0);
            }
        }

        [Theory, MemberData(nameof(PluginCase.Both), MemberType = typeof(PluginCase))]
        public void The_widget_zone_is_the_configured_one(string key)
        {
            var plugin = PluginCase.All[key];
            Site.Reinstall(plugin);
            Site.NewRequest();
            // Right after install, the widget's only zone is the default one.
            Assert.Equal(new[] { plugin.DefaultZone }, plugin.Descriptor.Instance<IWidgetPlugin>().GetWidgetZones());

            dynamic model = System.Activator.CreateInstance(plugin.ModelType);
            model.WidgetZone = "footer";
            model.TotalItems = 3;
            // TotalItems is set as well, since a fresh model would otherwise post 0.
            Site.Controller(plugin).Configure(model);

            // A new request is started before asking again, so the widget reads the zone just
            // saved.
            Site.NewRequest();
            var widget = plugin.Descriptor.Instance<IWidgetPlugin>();
            Assert.Equal(new[] { "footer" }, widget.GetWidgetZones());

            ConfigureForStore(plugin, 1, m => { m.WidgetZone = "home_page_top"; m.WidgetZone_OverrideForStore = true; });
            Site.NewRequest();
            // Store 1 is the current store, so its override wins over the shared "footer".
            Assert.Equal(new[] { "home_page_top" }, plugin.Descriptor.Instance<IWidgetPlugin>().GetWidgetZones());
            string action, controller;
            System.Web.Routing.RouteValueDictionary values;
            // widget was taken before the store override; its display route leads to the
            // PublicInfo action of the plugin's controller, whose name is given without the
            // Controller suffix.
            widget.GetDisplayWidgetRoute("footer", out action, out controller, out values);
            Assert.Equal(plugin.ControllerType.Name, controller + "Controller");
            Assert.Equal("PublicInfo", action);
        }
    }
}
