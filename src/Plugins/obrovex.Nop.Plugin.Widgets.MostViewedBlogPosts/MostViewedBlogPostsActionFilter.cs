/*
 * Counts blog post views. As a filter provider, it attaches itself only to the Blog controller's
 * BlogPost action. Before that action runs, it reads the blogPostId route value and asks the
 * statistics service to record one more view.
 */
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services;
using Nop.Core.Infrastructure;
using Nop.Web.Controllers;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts
{
    public class MostViewedBlogPostsActionFilter : ActionFilterAttribute, IFilterProvider
    {
        public IEnumerable<Filter> GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
        {
            if (controllerContext.Controller is BlogController)
            {
                // The action name is compared case-insensitively; any other controller or action
                // gets an empty filter list.
                if (actionDescriptor.ActionName.Equals(nameof(BlogController.BlogPost), StringComparison.InvariantCultureIgnoreCase))
                {
                    return new List<Filter>
                    {
                        new Filter(this, FilterScope.Action, 0)
                    };
                }
            }
            return new List<Filter>();
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext == null)
                return;
            
            // If the route value does not parse, TryParse leaves 0 and no view is counted.
            var blogPostId = 0;
            int.TryParse(filterContext.RouteData.Values["blogPostId"].ToString(), out blogPostId);

            if (blogPostId > 0)
            {
                // The service is resolved from the engine on each call instead of being held by
                // the filter.
                var blogPostStatisticsService = EngineContext.Current.Resolve<IBlogPostStatisticsService>();
                if (blogPostStatisticsService == null)
                    return;

                blogPostStatisticsService.UpdateBlogPostTotalViews(blogPostId);
            }
        }
    }
}
