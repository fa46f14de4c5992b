// Stand-in for nopCommerce 3.x (the host program): the web framework the plugins build on and
// the host's own registrations. Written from the plugins' calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;
using Autofac;
using Autofac.Builder;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Data;
using Nop.Core.Domain.Customers;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Core.Plugins;
using Nop.Data;
using Nop.Services;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Stores;

namespace Nop.Web.Framework
{
    /// <summary>
    /// A display name read from the locale resources
    /// </summary>
    public class NopResourceDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Wires the host into the plugins: resource display names and view text come from the
        /// engine's localization service, and the registrar registers in-memory repositories and
        /// services, builds each settings class per scope by loading it for the current store, and
        /// registers every controller and plugin class found. The plugin data-context helper
        /// registers a context both as itself and, named, as IDbContext, each built from the host
        /// connection string.
        /// </summary>
        public NopResourceDisplayNameAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; set; }

        public override string DisplayName
        {
            get { return EngineContext.Current.Resolve<ILocalizationService>().GetResource(ResourceKey); }
        }
    }

    /// <summary>
    /// The host's registrations; the plugins' registrars come after it and override it
    /// </summary>
    public class DependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            builder.RegisterGeneric(typeof(MemoryRepository<>)).As(typeof(IRepository<>)).SingleInstance();
            builder.RegisterType<LocalizationService>().As<ILocalizationService>().SingleInstance();
            builder.RegisterType<GenericAttributeService>().As<IGenericAttributeService>().SingleInstance();
            builder.RegisterType<SettingService>().As<ISettingService>().InstancePerLifetimeScope();
            builder.RegisterType<StoreService>().As<IStoreService>().InstancePerLifetimeScope();
            builder.RegisterType<WorkContext>().As<IWorkContext>().As<IStoreContext>().InstancePerLifetimeScope();
            builder.RegisterType<PictureService>().As<IPictureService>().InstancePerLifetimeScope();
            builder.RegisterType<DateTimeHelper>().As<IDateTimeHelper>().InstancePerLifetimeScope();
            builder.RegisterType<CurrencyService>().As<ICurrencyService>().InstancePerLifetimeScope();

            foreach (var settingsType in typeFinder.FindClassesOfType<ISettings>())
                builder.RegisterComponent(RegistrationBuilder.ForDelegate(settingsType,
                        (c, p) => c.Resolve<ISettingService>().LoadSetting(settingsType, c.Resolve<IStoreContext>().CurrentStore.Id))
                    .InstancePerLifetimeScope().CreateRegistration());

            builder.RegisterTypes(typeFinder.FindClassesOfType<IController>().ToArray());
            builder.RegisterTypes(typeFinder.FindClassesOfType<IPlugin>().ToArray());
        }

        public int Order
        {
            get { return 0; }
        }
    }
}

namespace Nop.Web.Framework.Mvc
{
    public class BaseNopModel
    {
    }

    public class BaseNopEntityModel : BaseNopModel
    {
        public int Id { get; set; }
    }

    public static class DependencyRegistrarExtensions
    {
        /// <summary>
        /// Registers a plugin's object context as itself and, named, as IDbContext, both per request
        /// and built with the host's connection string
        /// </summary>
        public static void RegisterPluginDataContext<T>(this IDependencyRegistrar registrar, ContainerBuilder builder, string contextName) where T : IDbContext
        {
            builder.Register(c => (IDbContext)Activator.CreateInstance(typeof(T), c.Resolve<DataSettings>().DataConnectionString))
                .Named<IDbContext>(contextName).InstancePerLifetimeScope();
            builder.Register(c => (T)Activator.CreateInstance(typeof(T), c.Resolve<DataSettings>().DataConnectionString))
                .InstancePerLifetimeScope();
        }
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BasePluginController : Controller
    {
        public const string SuccessNotificationsKey = "nop.notifications.success";

        /// <summary>
        /// The store chosen in the admin area, or 0 (all stores) while there is only one store
        /// </summary>
        public virtual int GetActiveStoreScopeConfiguration(IStoreService storeService, IWorkContext workContext)
        {
            if (storeService.GetAllStores().Count < 2)
                return 0;
            var store = storeService.GetStoreById(workContext.CurrentCustomer.GetAttribute<int>(SystemCustomerAttributeNames.AdminAreaStoreScopeConfiguration));
            return store != null ? store.Id : 0;
        }

        protected virtual void SuccessNotification(string message)
        {
            var messages = TempData[SuccessNotificationsKey] as List<string> ?? new List<string>();
            messages.Add(message);
            TempData[SuccessNotificationsKey] = messages;
        }
    }

    /// <summary>
    /// Lets only administrators in
    /// </summary>
    public class AdminAuthorizeAttribute : FilterAttribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationContext filterContext)
        {
            // Admission here rests on the Administrators role alone; nopCommerce's filter asks its
            // permission service for the admin-panel permission instead.
            if (!EngineContext.Current.Resolve<IWorkContext>().CurrentCustomer.IsAdmin())
                filterContext.Result = new HttpUnauthorizedResult();
        }
    }
}

namespace Nop.Web.Framework.UI.Captcha
{
    public class CaptchaSettings : ISettings
    {
        public bool Enabled { get; set; }
        public bool ShowOnNewsCommentPage { get; set; }
        public bool ShowOnBlogCommentPage { get; set; }
    }
}

namespace Nop.Web.Framework.ViewEngines.Razor
{
    /// <summary>
    /// The base of the site's views: T() gives a locale resource
    /// </summary>
    public abstract class WebViewPage<TModel> : System.Web.Mvc.WebViewPage<TModel>
    {
        public string T(string resourceKey)
        {
            return EngineContext.Current.Resolve<ILocalizationService>().GetResource(resourceKey);
        }
    }

    public abstract class WebViewPage : WebViewPage<dynamic>
    {
    }
}
