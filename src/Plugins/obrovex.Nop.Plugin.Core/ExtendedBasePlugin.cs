using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Plugins;
using Nop.Services.Common;
using Nop.Services.Localization;
using Nop.Services.Stores;

namespace obrovex.Nop.Plugin.Core
{
    /// <summary>
    /// An extended base plugin provides lightweight core functionality for extending
    /// the original base plugin.
    /// </summary>
    public abstract class ExtendedBasePlugin : BasePlugin
    {
        /// <summary>
        /// Gets the active store scope configuration.
        /// </summary>
        /// <param name="storeService"><see cref="IStoreService"/>.</param>
        /// <param name="workContext"><see cref="IWorkContext"/>.</param>
        /// <returns>The active store scope configuration.</returns>
        protected virtual int GetActiveStoreScopeConfiguration(IStoreService storeService, IWorkContext workContext)
        {
            // With only one store there is nothing to scope, so the all-stores value 0 is
            // returned.
            if (storeService.GetAllStores().Count < 2)
            {
                return 0;
            }

            var activeStoreScopeConfiguration = workContext
                .CurrentCustomer
                .GetAttribute<int>(SystemCustomerAttributeNames.AdminAreaStoreScopeConfiguration);
            // The stored attribute may name a store that no longer exists. The lookup then gives
            // null and the scope falls back to 0.
            var store = storeService.GetStoreById(activeStoreScopeConfiguration);

            return store != null ? store.Id : 0;
        }

        /// <summary>
        /// Adds or updates plugin common locale resources.
        /// </summary>
        protected virtual void AddOrUpdatePluginCommonLocaleResources()
        {
            // These keys must match the NopResourceDisplayName attributes on
            // BaseConfigurationModel. Each ".Hint" key holds the help text for its field.
            this.AddOrUpdatePluginLocaleResource("obrovex.Plugins.Widgets.WidgetZone", "Widget Zone");
            this.AddOrUpdatePluginLocaleResource("obrovex.Plugins.Widgets.WidgetZone.Hint", "Select a widget zone that you want to display");

            this.AddOrUpdatePluginLocaleResource("obrovex.Plugins.Widgets.CustomPublicView", "Custom Public View");
            this.AddOrUpdatePluginLocaleResource("obrovex.Plugins.Widgets.CustomPublicView.Hint", "Enter a relative path to your custom public view");

            this.AddOrUpdatePluginLocaleResource("obrovex.Plugins.Widgets.TotalItems", "Total Items");
            this.AddOrUpdatePluginLocaleResource("obrovex.Plugins.Widgets.TotalItems.Hint", "Enter a number of total items that you want to display");
        }

        /// <summary>
        /// Deletes plugin locale resources.
        /// </summary>
        protected virtual void DeletePluginLocaleResources()
        {
        }
    }
}
