// Stand-in for nopCommerce 3.x (the host program): the site's start, its routes and its requests.
using System.Configuration;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;

[assembly: PreApplicationStartMethod(typeof(Nop.Web.MvcApplication), "LoadPlugins")]

namespace Nop.Web
{
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// Loads the plugins from ~/Plugins before the site starts, so that MVC finds their controllers and Razor their models
        /// </summary>
        public static void LoadPlugins()
        {
            foreach (var assembly in PluginManager.Initialize(HostingEnvironment.MapPath("~/Plugins"), HostingEnvironment.MapPath("~/App_Data/InstalledPlugins.txt")))
                BuildManager.AddReferencedAssembly(assembly);
        }

        protected void Application_Start()
        {
            EngineContext.Initialize(ConfigurationManager.ConnectionStrings["Nop"].ConnectionString);

            var routes = RouteTable.Routes;
            routes.MapRoute("HomePage", "", new { controller = "Home", action = "Index" });
            // fastcgi-mono-server asks for "/" as "/index.html"
            routes.MapRoute("HomePageFile", "index.html", new { controller = "Home", action = "Index" });
            routes.Add("NewsItem", new SeNameRoute("news/{SeName}", "News", "NewsItem", "newsItemId"));
            routes.Add("BlogPost", new SeNameRoute("blog/{SeName}", "Blog", "BlogPost", "blogPostId"));
            routes.MapRoute("Plugins", "admin/plugins/{action}", new { controller = "Plugin", action = "List" });
            // child actions (widgets, configuration) are found through it
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { id = UrlParameter.Optional });
        }

        protected void Application_EndRequest()
        {
            EngineContext.Current?.EndRequest();
        }
    }

    /// <summary>
    /// A page by its slug (GetSeName), which in this stand-in is the entity's identifier: the slug is handed
    /// to the action as its identifier parameter
    /// </summary>
    public class SeNameRoute : Route
    {
        private readonly string _idKey;

        public SeNameRoute(string url, string controller, string action, string idKey)
            : base(url, new RouteValueDictionary { { "controller", controller }, { "action", action } }, new MvcRouteHandler())
        {
            _idKey = idKey;
        }

        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            var routeData = base.GetRouteData(httpContext);
            if (routeData != null)
                routeData.Values[_idKey] = routeData.Values["SeName"];
            return routeData;
        }
    }
}
