/*
 * Counts news item views by hooking the public news controller. As a filter provider, it attaches
 * itself only to NewsController's NewsItem action. Before that action runs, it reads the item id
 * from the route and asks the statistics service to increment the item's total views. Those totals
 * are what the widget later ranks.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Data;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Domain;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Services;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Stores;
using Nop.Web.Controllers;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews
{
    /// <summary>
    /// Counts the views of a news item whenever the news item page is requested
    /// please see DependencyRegistrar.cs where ActionFilter is registered
    /// </summary>
    public class MostViewedNewsActionFilter : ActionFilterAttribute, IFilterProvider
    {
        /// <summary>
        /// Returns this same instance as an action-scope filter for the NewsItem action, with the
        /// action name matched case-insensitively. All other actions get an empty list and are left
        /// untouched.
        /// </summary>
        public IEnumerable<Filter> GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
        {
            if (controllerContext.Controller is NewsController && actionDescriptor.ActionName.Equals("NewsItem", StringComparison.InvariantCultureIgnoreCase))
            {
                return new List<Filter>
                {
                    new Filter(this, FilterScope.Action, 0)
                };
            }
            return new List<Filter>();
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (null == filterContext)
                return;

            int newsItemId = 0;
            // A route value that does not parse as an integer leaves newsItemId at 0, and the view
            // is not counted.
            int.TryParse(filterContext.RouteData.Values["newsItemId"].ToString(), out newsItemId);

            if (newsItemId > 0)
            {
                // The service is resolved when the filter runs rather than being injected, because
                // the filter itself is created through provider registration.
                INewsStatisticsService newsStatisticsService = EngineContext.Current.Resolve<INewsStatisticsService>();
                if(newsStatisticsService == null)
                    return;
                
                newsStatisticsService.UpdateNewsTotalViews(newsItemId);
            }
        }
    }

    
}
