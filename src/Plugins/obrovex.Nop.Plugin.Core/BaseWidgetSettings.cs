/*
 * Abstract settings base holding a widget plugin's chosen widget zone and custom public view.
 */
namespace obrovex.Nop.Plugin.Core
{
    public abstract class BaseWidgetSettings
    {
        public string WidgetZone { get; set; }
        public string CustomPublicView { get; set; }
    }
}
