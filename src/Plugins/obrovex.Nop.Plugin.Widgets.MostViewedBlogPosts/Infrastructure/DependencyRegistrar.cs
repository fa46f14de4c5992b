/*
 * Wires the plugin into Autofac. It registers the view-counting filter as an MVC filter provider,
 * the three services per lifetime scope, and a named plugin data context that the statistics
 * repository is bound to.
 */
using System.Web.Mvc;
using Autofac;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Data;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Domain;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services;
using Nop.Core.Data;
using Nop.Data;
using Nop.Web.Framework.Mvc;
using obrovex.Nop.Plugin.Core;
using Autofac.Core;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Infrastructure
{
    public class DependencyRegistrar : IDependencyRegistrar
    {
        public virtual void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            //filter
            builder.RegisterType<MostViewedBlogPostsActionFilter>().As<IFilterProvider>();

            //services
            builder.RegisterType<WidgetZonesService>().As<IWidgetZonesService>().InstancePerLifetimeScope();
            builder.RegisterType<ExtendedBlogService>().As<IExtendedBlogService>().InstancePerLifetimeScope();
            // The statistics service works through the record repository registered below. That
            // repository resolves its IDbContext by the named context key, so records go through
            // the plugin's context and its table mapping rather than the default one.
            builder.RegisterType<BlogPostStatisticsService>().As<IBlogPostStatisticsService>().InstancePerLifetimeScope();

            //data context
            this.RegisterPluginDataContext<BlogPostStatisticsObjectContext>(builder, Constants.BLOGPOST_STATISTICS_NOP_OBJECT_CONTEXT);

            //override required repository with our custom context
            builder.RegisterType<EfRepository<BlogPostStatisticsRecord>>()
                .As<IRepository<BlogPostStatisticsRecord>>()
                .WithParameter(ResolvedParameter.ForNamed<IDbContext>(Constants.BLOGPOST_STATISTICS_NOP_OBJECT_CONTEXT))
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Order 1 places this registrar after registrars with a lower order.
        /// </summary>
        public int Order => 1;
    }
}
