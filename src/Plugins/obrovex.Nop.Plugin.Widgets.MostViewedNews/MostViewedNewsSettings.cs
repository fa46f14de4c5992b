/*
 * Plugin settings, stored per store: how many most-viewed items to show and whether to build
 * comment models.
 */
using obrovex.Nop.Plugin.Core;
using Nop.Core.Configuration;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews
{
    public class MostViewedNewsSettings : BaseWidgetSettings, ISettings
    {
        public int TotalItems { get; set; }
        public bool PrepareComments { get; set; }
    }
}
