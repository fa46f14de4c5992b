// Stand-in for nopCommerce 3.x (the host program): the services the plugins call, with only
// the members they (and this stand-in) use. Written from the plugins' calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Routing;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Data;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Localization;

namespace Nop.Services.Configuration
{
    /// <summary>
    /// Services for settings, locale text, stores, customer attributes, pictures, dates and the
    /// work context, over in-memory repositories or dictionaries. SettingService maps each writable
    /// property of a settings class to a lowercase type.property key, reading the store's value
    /// first and store 0's second, converting text through type converters both ways. WorkContext
    /// reports the first administrator in the repository and the lowest-Id language and store, so
    /// store-scoped settings follow that store.
    /// </summary>
    public interface ISettingService
    {
        T LoadSetting<T>(int storeId = 0) where T : ISettings, new();
        ISettings LoadSetting(Type type, int storeId = 0);
        void SaveSetting<T>(T settings, int storeId = 0) where T : ISettings, new();
        void SaveSetting<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new();
        void DeleteSetting<T>() where T : ISettings, new();
        void DeleteSetting<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
        bool SettingExists<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
        void ClearCache();
    }

    /// <summary>
    /// Settings by key ("typename.propertyname") and store; a store without its own value falls back to store 0
    /// </summary>
    public class SettingService : ISettingService
    {
        private readonly MemoryRepository<Setting> _settingRepository;

        public SettingService(IRepository<Setting> settingRepository)
        {
            _settingRepository = (MemoryRepository<Setting>)settingRepository;
        }

        public T LoadSetting<T>(int storeId = 0) where T : ISettings, new()
        {
            return (T)LoadSetting(typeof(T), storeId);
        }

        public ISettings LoadSetting(Type type, int storeId = 0)
        {
            var settings = (ISettings)Activator.CreateInstance(type);
            foreach (var prop in type.GetProperties().Where(p => p.CanWrite))
            {
                var setting = GetSetting(Key(type, prop.Name), storeId) ?? GetSetting(Key(type, prop.Name), 0);
                // A stored value its converter cannot read throws here; nopCommerce skips such a
                // property and keeps its default.
                if (setting != null)
                    prop.SetValue(settings, TypeDescriptor.GetConverter(prop.PropertyType).ConvertFromInvariantString(setting.Value));
            }
            return settings;
        }

        public void SaveSetting<T>(T settings, int storeId = 0) where T : ISettings, new()
        {
            foreach (var prop in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite))
                SetSetting(Key(typeof(T), prop.Name), prop.GetValue(settings), storeId);
        }

        public void SaveSetting<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new()
        {
            SetSetting(Key(typeof(T), PropertyName(keySelector)), keySelector.Compile()(settings), storeId);
        }

        public void DeleteSetting<T>() where T : ISettings, new()
        {
            var prefix = typeof(T).Name.ToLowerInvariant() + ".";
            foreach (var setting in _settingRepository.Table.Where(s => s.Name.StartsWith(prefix)))
                _settingRepository.Delete(setting);
        }

        public void DeleteSetting<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new()
        {
            var setting = GetSetting(Key(typeof(T), PropertyName(keySelector)), storeId);
            if (setting != null)
                _settingRepository.Delete(setting);
        }

        public bool SettingExists<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new()
        {
            return GetSetting(Key(typeof(T), PropertyName(keySelector)), storeId) != null;
        }

        public void ClearCache()
        {
            // settings are read from the repository each time: no cache to clear
        }

        private static string Key(Type type, string propertyName)
        {
            return (type.Name + "." + propertyName).ToLowerInvariant();
        }

        private static string PropertyName<T, TPropType>(Expression<Func<T, TPropType>> keySelector)
        {
            return ((MemberExpression)keySelector.Body).Member.Name;
        }

        private Setting GetSetting(string key, int storeId)
        {
            return _settingRepository.Table.FirstOrDefault(s => s.Name == key && s.StoreId == storeId);
        }

        private void SetSetting(string key, object value, int storeId)
        {
            var text = value == null ? "" : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
            var setting = GetSetting(key, storeId);
            if (setting != null)
                setting.Value = text;
            else
                _settingRepository.Insert(new Setting { Name = key, Value = text, StoreId = storeId });
        }
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        string GetResource(string resourceKey);
        void AddOrUpdateResource(string resourceName, string resourceValue);
        void DeleteResource(string resourceName);
    }

    /// <summary>
    /// Locale resources of the working language, in memory; an unknown key gives the key back
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        /// <summary>
        /// One resource set serves every language, whichever is working; nopCommerce keeps
        /// resources per language.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _resources = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string GetResource(string resourceKey)
        {
            string value;
            return _resources.TryGetValue(resourceKey, out value) ? value : resourceKey;
        }

        public void AddOrUpdateResource(string resourceName, string resourceValue)
        {
            _resources[resourceName] = resourceValue;
        }

        public void DeleteResource(string resourceName)
        {
            string value;
            _resources.TryRemove(resourceName, out value);
        }
    }

    public static class LocalizationExtensions
    {
        public static void AddOrUpdatePluginLocaleResource(this BasePlugin plugin, string resourceName, string resourceValue)
        {
            EngineContext.Current.Resolve<ILocalizationService>().AddOrUpdateResource(resourceName, resourceValue);
        }

        public static void DeletePluginLocaleResource(this BasePlugin plugin, string resourceName)
        {
            EngineContext.Current.Resolve<ILocalizationService>().DeleteResource(resourceName);
        }
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreService
    {
        IList<Store> GetAllStores();
        Store GetStoreById(int storeId);
    }

    public class StoreService : IStoreService
    {
        private readonly IRepository<Store> _storeRepository;

        public StoreService(IRepository<Store> storeRepository)
        {
            _storeRepository = storeRepository;
        }

        public IList<Store> GetAllStores()
        {
            // Ordered by Id here; nopCommerce orders stores by display order.
            return _storeRepository.Table.OrderBy(s => s.Id).ToList();
        }

        public Store GetStoreById(int storeId)
        {
            return _storeRepository.Table.FirstOrDefault(s => s.Id == storeId);
        }
    }
}

namespace Nop.Services.Common
{
    public interface IGenericAttributeService
    {
        string GetAttribute(BaseEntity entity, string key);
        void SaveAttribute<TPropType>(BaseEntity entity, string key, TPropType value);
    }

    /// <summary>
    /// Attributes of entities by entity type, id and key, in memory
    /// </summary>
    public class GenericAttributeService : IGenericAttributeService
    {
        private readonly ConcurrentDictionary<string, string> _attributes = new ConcurrentDictionary<string, string>();

        public string GetAttribute(BaseEntity entity, string key)
        {
            string value;
            return _attributes.TryGetValue(entity.GetType().Name + "/" + entity.Id + "/" + key, out value) ? value : null;
        }

        public void SaveAttribute<TPropType>(BaseEntity entity, string key, TPropType value)
        {
            _attributes[entity.GetType().Name + "/" + entity.Id + "/" + key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class GenericAttributeExtensions
    {
        public static TPropType GetAttribute<TPropType>(this BaseEntity entity, string key)
        {
            var value = EngineContext.Current.Resolve<IGenericAttributeService>().GetAttribute(entity, key);
            return value == null ? default(TPropType) : (TPropType)TypeDescriptor.GetConverter(typeof(TPropType)).ConvertFromInvariantString(value);
        }
    }
}

namespace Nop.Services.Customers
{
    public static class CustomerExtensions
    {
        public static string FormatUserName(this Customer customer)
        {
            if (customer == null)
                return string.Empty;
            if (customer.IsGuest())
                return EngineContext.Current.Resolve<ILocalizationService>().GetResource("Customer.Guest");
            // A non-guest shows as username, or e-mail when the username is null; nopCommerce
            // picks e-mail, username or full name by the customer name format setting.
            return customer.Username ?? customer.Email;
        }
    }
}

namespace Nop.Services.Media
{
    public interface IPictureService
    {
        string GetPictureUrl(int pictureId, int targetSize = 0, bool showDefaultPicture = true, string storeLocation = null, PictureType defaultPictureType = PictureType.Entity);
    }

    public class PictureService : IPictureService
    {
        public string GetPictureUrl(int pictureId, int targetSize = 0, bool showDefaultPicture = true, string storeLocation = null, PictureType defaultPictureType = PictureType.Entity)
        {
            // The URL is built from id and size alone, with no lookup of a stored picture: id 42
            // at size 120 with no store location gives /content/images/thumbs/0000042_120.jpeg;
            // nopCommerce looks the picture up and falls back to the default one when it is
            // missing.
            var location = (storeLocation ?? "/").TrimEnd('/');
            if (pictureId > 0)
                return string.Format("{0}/content/images/thumbs/{1:0000000}_{2}.jpeg", location, pictureId, targetSize);
            if (!showDefaultPicture)
                return string.Empty;
            return string.Format("{0}/content/images/{1}_{2}.gif", location, defaultPictureType == PictureType.Avatar ? "default-avatar" : "default-image", targetSize);
        }
    }
}

namespace Nop.Services.Helpers
{
    public interface IDateTimeHelper
    {
        DateTime ConvertToUserTime(DateTime dt, DateTimeKind sourceDateTimeKind);
    }

    /// <summary>
    /// The user's time zone is the machine's
    /// </summary>
    public class DateTimeHelper : IDateTimeHelper
    {
        public DateTime ConvertToUserTime(DateTime dt, DateTimeKind sourceDateTimeKind)
        {
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dt, sourceDateTimeKind), TimeZoneInfo.Local);
        }
    }
}

namespace Nop.Services.Directory
{
    public interface ICurrencyService { }

    public class CurrencyService : ICurrencyService { }
}

namespace Nop.Services.Seo
{
    public static class SeoExtensions
    {
        /// <summary>
        /// The slug of an entity; in this stand-in it is the entity's identifier
        /// </summary>
        public static string GetSeName<T>(this T entity, int languageId, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where T : BaseEntity
        {
            return entity.Id.ToString();
        }
    }
}

namespace Nop.Services.Blogs
{
    public static class BlogExtensions
    {
        public static string[] ParseTags(this BlogPost blogPost)
        {
            return (blogPost.Tags ?? "").Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();
        }
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin : IPlugin
    {
        IList<string> GetWidgetZones();
        void GetConfigurationRoute(out string actionName, out string controllerName, out RouteValueDictionary routeValues);
        void GetDisplayWidgetRoute(string widgetZone, out string actionName, out string controllerName, out RouteValueDictionary routeValues);
    }
}

namespace Nop.Services
{
    /// <summary>
    /// The working customer is the store's administrator (there is no sign-in); the working
    /// language and the current store are the first ones
    /// </summary>
    public class WorkContext : IWorkContext, IStoreContext
    {
        private readonly IRepository<Customer> _customerRepository;
        private readonly IRepository<Language> _languageRepository;
        private readonly IRepository<Store> _storeRepository;

        public WorkContext(IRepository<Customer> customerRepository, IRepository<Language> languageRepository, IRepository<Store> storeRepository)
        {
            _customerRepository = customerRepository;
            _languageRepository = languageRepository;
            _storeRepository = storeRepository;
        }

        public Customer CurrentCustomer
        {
            // First throws when no customer holds the Administrators role; nopCommerce falls back
            // to a guest customer, creating one if needed.
            get { return _customerRepository.Table.First(c => c.IsAdmin()); }
        }

        public Language WorkingLanguage
        {
            get { return _languageRepository.Table.OrderBy(l => l.Id).First(); }
        }

        public Store CurrentStore
        {
            get { return _storeRepository.Table.OrderBy(s => s.Id).First(); }
        }
    }
}
