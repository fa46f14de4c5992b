/*
 * Holds a locale resource key shared by plugins for the admin "plugin saved" message.
 */
namespace obrovex.Nop.Plugin.Core
{
    public class CommonConstants
    {
        public const string ADMIN_PLUGINS_SAVED = "Admin.Plugins.Saved";
    }
}
