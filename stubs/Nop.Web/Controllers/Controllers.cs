// Stand-in for nopCommerce 3.x (the host program): its public pages (home, news item, blog post),
// the widget zones and the admin plugin list. Written from the plugins' calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core;
using Nop.Core.Data;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.News;
using Nop.Core.Plugins;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Stores;
using Nop.Web.Framework.Controllers;

namespace Nop.Web.Controllers
{
    public class HomeController : Controller
    {
        private readonly IRepository<NewsItem> _newsItemRepository;
        private readonly IRepository<BlogPost> _blogPostRepository;

        public HomeController(IRepository<NewsItem> newsItemRepository, IRepository<BlogPost> blogPostRepository)
        {
            _newsItemRepository = newsItemRepository;
            _blogPostRepository = blogPostRepository;
        }

        public ActionResult Index()
        {
            ViewBag.BlogPosts = _blogPostRepository.Table.ToList();
            return View(_newsItemRepository.Table.ToList());
        }
    }

    public class NewsController : Controller
    {
        private readonly IRepository<NewsItem> _newsItemRepository;

        public NewsController(IRepository<NewsItem> newsItemRepository)
        {
            _newsItemRepository = newsItemRepository;
        }

        public ActionResult NewsItem(int newsItemId)
        {
            var newsItem = _newsItemRepository.Table.FirstOrDefault(n => n.Id == newsItemId);
            // An unknown id gives 404 in this stub, and the entity itself is the model, with no
            // check of publication, dates or store; nopCommerce checks those, builds a
            // NewsItemModel and redirects items it cannot show to the home page.
            if (newsItem == null)
                return HttpNotFound();
            return View(newsItem);
        }
    }

    public class BlogController : Controller
    {
        private readonly IRepository<BlogPost> _blogPostRepository;

        public BlogController(IRepository<BlogPost> blogPostRepository)
        {
            _blogPostRepository = blogPostRepository;
        }

        public ActionResult BlogPost(int blogPostId)
        {
            var blogPost = _blogPostRepository.Table.FirstOrDefault(b => b.Id == blogPostId);
            // The same holds for blog posts: this stub makes no date, language or store checks,
            // unlike nopCommerce.
            if (blogPost == null)
                return HttpNotFound();
            return View(blogPost);
        }
    }

    public class WidgetController : Controller
    {
        // the plugins are loaded before the site starts, so their zones are read once
        private static readonly Lazy<IList<string>> WidgetZones = new Lazy<IList<string>>(() =>
            PluginManager.ReferencedPlugins.Select(p => p.PluginType.Assembly).Distinct()
                .SelectMany(a => a.GetManifestResourceNames().Where(n => n.EndsWith("WidgetZones.txt")).SelectMany(n => ReadLines(a, n)))
                .Select(z => z.Trim()).Where(z => z.Length > 0).Distinct().ToList());

        /// <summary>
        /// The zones listed in the plugins' embedded WidgetZones.txt files
        /// </summary>
        public static IList<string> AllWidgetZones()
        {
            return WidgetZones.Value;
        }

        private static string[] ReadLines(System.Reflection.Assembly assembly, string resourceName)
        {
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
                return reader.ReadToEnd().Split('\n');
        }

        /// <summary>
        /// The display routes of the installed widget plugins that chose this zone
        /// </summary>
        [ChildActionOnly]
        public ActionResult WidgetsByZone(string widgetZone)
        {
            var routes = new List<RouteValueDictionary>();
            // Every installed plugin that names the zone is shown in this stub; nopCommerce shows
            // only widgets that are also activated in its widget settings.
            foreach (var descriptor in PluginManager.ReferencedPlugins.Where(p => p.Installed))
            {
                var plugin = descriptor.Instance<IWidgetPlugin>();
                if (plugin == null || !plugin.GetWidgetZones().Contains(widgetZone))
                    continue;
                string actionName, controllerName;
                RouteValueDictionary routeValues;
                plugin.GetDisplayWidgetRoute(widgetZone, out actionName, out controllerName, out routeValues);
                routeValues["action"] = actionName;
                routeValues["controller"] = controllerName;
                routes.Add(routeValues);
            }
            return PartialView(routes);
        }
    }

    [AdminAuthorize]
    public class PluginController : Controller
    {
        private readonly IWorkContext _workContext;
        private readonly IStoreService _storeService;
        private readonly IGenericAttributeService _genericAttributeService;

        public PluginController(IWorkContext workContext, IStoreService storeService, IGenericAttributeService genericAttributeService)
        {
            _workContext = workContext;
            _storeService = storeService;
            _genericAttributeService = genericAttributeService;
        }

        public ActionResult List()
        {
            return View(PluginManager.ReferencedPlugins);
        }

        [HttpPost]
        public ActionResult Install(string systemName)
        {
            PluginManager.GetPluginDescriptorBySystemName(systemName).Instance<IPlugin>().Install();
            return RedirectToAction("List");
        }

        [HttpPost]
        public ActionResult Uninstall(string systemName)
        {
            PluginManager.GetPluginDescriptorBySystemName(systemName).Instance<IPlugin>().Uninstall();
            return RedirectToAction("List");
        }

        /// <summary>
        /// Hosts the plugin's configuration child action; the form inside it posts back here
        /// </summary>
        [ValidateInput(false)]
        public ActionResult Configure(string systemName, int? storeScope)
        {
            if (storeScope.HasValue)
                _genericAttributeService.SaveAttribute(_workContext.CurrentCustomer, SystemCustomerAttributeNames.AdminAreaStoreScopeConfiguration, storeScope.Value);
            string actionName, controllerName;
            RouteValueDictionary routeValues;
            PluginManager.GetPluginDescriptorBySystemName(systemName).Instance<IWidgetPlugin>()
                .GetConfigurationRoute(out actionName, out controllerName, out routeValues);
            routeValues["action"] = actionName;
            routeValues["controller"] = controllerName;
            ViewBag.Stores = _storeService.GetAllStores();
            return View(routeValues);
        }
    }
}
