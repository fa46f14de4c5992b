/*
 * Abstract admin configuration model for widget plugins. It holds the widget zone, custom public
 * view and total items values, each paired with an _OverrideForStore flag. It also carries the
 * active store scope and the option lists for the zone and view dropdowns.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace obrovex.Nop.Plugin.Core
{
    public abstract class BaseConfigurationModel : BaseNopModel
    {
        protected BaseConfigurationModel()
        {
            // Both option lists start empty rather than null, so derived models can add items
            // without a null check.
            WidgetZones = new List<SelectListItem>();
            CustomPublicViews = new List<SelectListItem>();
        }

        public int ActiveStoreScopeConfiguration { get; set; }

        [NopResourceDisplayName("obrovex.Plugins.Widgets.WidgetZone")]
        public string WidgetZone { get; set; }
        public bool WidgetZone_OverrideForStore { get; set; }

        [NopResourceDisplayName("obrovex.Plugins.Widgets.CustomPublicView")]
        public string CustomPublicView { get; set; }
        public bool CustomPublicView_OverrideForStore { get; set; }

        [NopResourceDisplayName("obrovex.Plugins.Widgets.TotalItems")]
        public int TotalItems { get; set; }
        public bool TotalItems_OverrideForStore { get; set; }

        public IList<SelectListItem> WidgetZones { get; set; }
        public IList<SelectListItem> CustomPublicViews { get; set; }
    }
}
