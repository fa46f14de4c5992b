/*
 * Extends the shared configuration model with the comments toggle and its per-store override flag,
 * bound by the controller's Configure actions.
 */
using obrovex.Nop.Plugin.Core;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Models
{
    public class ConfigurationModel : BaseConfigurationModel
    {
        [NopResourceDisplayName(Constants.PREPARE_COMMENTS)]
        public bool PrepareComments { get; set; }
        public bool PrepareComments_OverrideForStore { get; set; }
    }
}
