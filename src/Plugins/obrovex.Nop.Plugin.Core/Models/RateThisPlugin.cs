using Nop.Web.Framework.Mvc;

namespace obrovex.Nop.Plugin.Core.Models
{
    /// <summary>
    /// Model holding the link where users can rate the plugin.
    /// </summary>
    public class RateThisPlugin : BaseNopModel
    {
        /// <summary>
        /// Gets or sets the URL to the place where the plugin customer can rate this plugin.
        /// </summary>
        public string RateURL { get; set; }
    }
}
