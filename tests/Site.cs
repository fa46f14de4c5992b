/*
 * Test support for two widget plugins, news and blog posts, that count views of host pages and
 * keep the totals in PostgreSQL. xUnit builds one Site for the "site" collection; its constructor
 * loads the plugins from the stub site's plugin folder, drops both statistics tables and starts
 * the engine. PluginCase holds what differs between the two plugins, so a theory fed by Both runs
 * once for each. Each helper that touches services opens a new lifetime scope first, and view
 * totals are read back with plain SQL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;
using Nop.Services.Common;
using Nop.Web.Controllers;
using Npgsql;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Controllers;
using obrovex.Nop.Plugin.Widgets.MostViewedNews;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Controllers;
using Xunit;

namespace obrovex.Plugins.Tests
{
    /// <summary>
    /// One plugin as the tests drive it: the same test runs for news and for blog posts
    /// </summary>
    public class PluginCase
    {
        /// <summary>
        /// Table and IdColumn locate a plugin's counts; HostController, HostAction and RouteKey
        /// describe the page whose visits are counted.
        /// </summary>
        public string SystemName, Table, IdColumn, HostAction, RouteKey, DefaultZone, Heading;
        public Type ControllerType, HostControllerType, SettingsType, ModelType;

        /// <summary>
        /// The keys "news" and "blog" are the strings that theories receive and use to look up
        /// their case here.
        /// </summary>
        public static readonly Dictionary<string, PluginCase> All = new Dictionary<string, PluginCase>
        {
            ["news"] = new PluginCase
            {
                SystemName = "obrovex.Widgets.MostViewedNews", Table = "NewsStatistics", IdColumn = "NewsId",
                HostAction = "NewsItem", RouteKey = "newsItemId", DefaultZone = "right_side_column_after", Heading = "Most Viewed News",
                ControllerType = typeof(MostViewedNewsController), HostControllerType = typeof(NewsController),
                SettingsType = typeof(MostViewedNewsSettings), ModelType = typeof(Nop.Plugin.Widgets.MostViewedNews.Models.ConfigurationModel)
            },
            ["blog"] = new PluginCase
            {
                SystemName = "obrovex.Widgets.MostViewedBlogPosts", Table = "BlogPostStatistics", IdColumn = "BlogPostId",
                HostAction = "BlogPost", RouteKey = "blogPostId", DefaultZone = "home_page_bottom", Heading = "Most Viewed Blog Posts",
                ControllerType = typeof(MostViewedBlogPostsController), HostControllerType = typeof(BlogController),
                SettingsType = typeof(MostViewedBlogPostsSettings), ModelType = typeof(Nop.Plugin.Widgets.MostViewedBlogPosts.Models.ConfigurationModel)
            }
        };

        /// <summary>
        /// One single-element array per key, the row shape MemberData expects, e.g. { "news" } and
        /// { "blog" }.
        /// </summary>
        public static IEnumerable<object[]> Both => All.Keys.Select(k => new object[] { k });

        /// <summary>
        /// Looked up again on every access, so Installed reflects the most recent Install or
        /// Uninstall.
        /// </summary>
        public PluginDescriptor Descriptor => PluginManager.GetPluginDescriptorBySystemName(SystemName);
    }

    /// <summary>
    /// Starts the stand-in host once as its Global.asax does: the plugins from the folder they build
    /// into, then the engine against the test database, whose plugin tables are dropped first
    /// </summary>
    public class Site
    {
        /// <summary>
        /// The environment variable, when set, replaces the local default connection.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("NOP_CONNECTION_STRING")
            ?? "Host=127.0.0.1;Port=5432;Database=nop_test;Username=nop;Password=nop";

        public Site()
        {
            // the tests reference the plugins, so their assemblies are loaded before the folder is read
            var pluginTypes = new[] { typeof(MostViewedNewsPlugin), typeof(MostViewedBlogPostsPlugin) };
            // The path is two levels above the test output folder; the plugin assemblies are
            // already loaded by the typeof array above.
            PluginManager.Initialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "stubs", "Nop.Web", "Plugins"));
            // Dropping before the engine starts means every run begins without either plugin's
            // table, whatever an earlier run left.
            Sql("DROP TABLE IF EXISTS \"NewsStatistics\", \"BlogPostStatistics\"");
            EngineContext.Initialize(ConnectionString);
        }

        /// <summary>
        /// A fresh connection per call; ExecuteScalar gives the first column of the first row, or
        /// null when there are no rows.
        /// </summary>
        public static object Sql(string sql)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public static bool TableExists(string table)
        {
            // count(*) is bigint in PostgreSQL, hence the cast to long.
            return (long)Sql("SELECT count(*) FROM information_schema.tables WHERE table_name = '" + table + "'") == 1;
        }

        public static int? Views(PluginCase plugin, int id)
        {
            // Quoted identifiers keep their mixed case, which PostgreSQL would otherwise fold to
            // lower case; a null result means no row exists for that id.
            return (int?)Sql($"SELECT \"TotalViews\" FROM \"{plugin.Table}\" WHERE \"{plugin.IdColumn}\" = {id}");
        }

        /// <summary>
        /// A new request with its own lifetime scope
        /// </summary>
        public static HttpContextBase NewRequest()
        {
            // The scope begins before the context is built, so services resolved afterwards belong
            // to this new request.
            EngineContext.Current.BeginScope();
            return new HttpContextWrapper(new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null)));
        }

        public static void Reinstall(PluginCase plugin)
        {
            // Uninstall runs only when the plugin is installed, and in its own request, so Install
            // always starts from an uninstalled plugin.
            if (plugin.Descriptor.Installed)
            {
                NewRequest();
                plugin.Descriptor.Instance<IPlugin>().Uninstall();
            }
            NewRequest();
            plugin.Descriptor.Instance<IPlugin>().Install();
        }

        public static T Resolve<T>()
        {
            return EngineContext.Current.Resolve<T>();
        }

        /// <summary>
        /// The plugin's controller as MVC gets it from the container, in a new request
        /// </summary>
        public static dynamic Controller(PluginCase plugin)
        {
            var http = NewRequest();
            // Resolved through MVC's DependencyResolver, so constructor dependencies come from the
            // container as they would on the site.
            var controller = (Controller)DependencyResolver.Current.GetService(plugin.ControllerType);
            controller.ControllerContext = new ControllerContext(http, new RouteData(), controller);
            return controller;
        }

        /// <summary>
        /// Requests a host page: the action filters that MVC's filter providers give for it run
        /// as MVC runs them before the action
        /// </summary>
        public static IList<Filter> Visit(Type hostController, string action, string routeKey, int id)
        {
            var http = NewRequest();
            var routeData = new RouteData();
            // Route values arrive as strings from a URL, while the action parameters below carry
            // the id as an int.
            routeData.Values[routeKey] = id.ToString();
            var controller = (Controller)DependencyResolver.Current.GetService(hostController);
            var context = new ControllerContext(http, routeData, controller);
            var descriptor = new ReflectedControllerDescriptor(hostController).FindAction(context, action);
            var filters = FilterProviders.Providers.GetFilters(context, descriptor).ToList();
            // A Controller is itself an IActionFilter, so it is excluded; only provider filters
            // run, and the action itself never executes.
            foreach (var filter in filters.Select(f => f.Instance).OfType<IActionFilter>().Where(f => f != controller))
                filter.OnActionExecuting(new ActionExecutingContext(context, descriptor, new Dictionary<string, object> { { routeKey, id } }));
            return filters;
        }

        public static void Visit(PluginCase plugin, int id, int times = 1)
        {
            // Each visit is a separate request with its own scope; for example, times = 3 should
            // add three views.
            for (var i = 0; i < times; i++)
                Visit(plugin.HostControllerType, plugin.HostAction, plugin.RouteKey, id);
        }

        public static void SetStoreScope(int storeId)
        {
            // Saves the store id on the current customer under the admin store-scope attribute,
            // which sets the store whose settings configuration reads and writes.
            Resolve<IGenericAttributeService>().SaveAttribute(Resolve<IWorkContext>().CurrentCustomer,
                SystemCustomerAttributeNames.AdminAreaStoreScopeConfiguration, storeId);
        }
    }

    /// <summary>
    /// Test classes marked [Collection("site")] share the single Site instance.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
