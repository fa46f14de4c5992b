using obrovex.Nop.Plugin.Core;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Data;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Domain;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Services;
using Autofac;
using Autofac.Core;
using Nop.Core.Data;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Data;
using Nop.Web.Framework.Mvc;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Infrastructure
{
    /// <summary>
    /// Registers the plugin's services and the view-counting filter. The record repository is bound
    /// to the plugin's named context, not the default nop context.
    /// </summary>
    public class DependencyRegistrar : IDependencyRegistrar
    {
        // note: we are using MVC
        public virtual void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            // MostViewedNewsActionFilter implements IFilterProvider and counts news item views
            builder.RegisterType<MostViewedNewsActionFilter>().As<System.Web.Mvc.IFilterProvider>();
            // Each service is shared within one lifetime scope, typically one HTTP request.
            builder.RegisterType<WidgetZonesService>().As<IWidgetZonesService>().InstancePerLifetimeScope();
            builder.RegisterType<ExtendedNewsService>().As<IExtendedNewsService>().InstancePerLifetimeScope();
            // The action filter resolves this service on every news item request to count the
            // view.
            builder.RegisterType<NewsStatisticsService>().As<INewsStatisticsService>().InstancePerLifetimeScope();

            //we register a plugin data object context as 'per request', named as "nop_object_context_your_plugin_name"
            //so it is initialized once for each scope of processing requests (HTTP requests typically)
            this.RegisterPluginDataContext<NewsStatisticsObjectContext>(builder, Constants.NEWS_STATISTICS_NOP_OBJECT_CONTEXT);



            // register it as IRepository
            builder.RegisterType<EfRepository<NewsStatisticsRecord>>()
          .As<global::Nop.Core.Data.IRepository<NewsStatisticsRecord>>()
          // here we specify its object context that we defined above
          .WithParameter(ResolvedParameter.ForNamed<IDbContext>(Constants.NEWS_STATISTICS_NOP_OBJECT_CONTEXT))
          .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Gets order of this dependency registrar implementation
        /// </summary>
        public int Order
        {
            // Registrars run in ascending Order. Autofac makes the last registration the default,
            // so these override lower-order registrations of the same services.
            get { return 1; }
        }
    }
}
