using Nop.Web.Framework.Mvc;

namespace obrovex.Nop.Plugin.Core.Models
{
    /// <summary>
    /// Model holding the support and feedback links a plugin shows to its users.
    /// </summary>
    public class AboutThisPlugin : BaseNopModel
    {

        /// <summary>
        /// Gets or sets the URL to the Plugin's Home Page.
        /// </summary>
        public string HomePageURL { get; set; }

        /// <summary>
        /// Gets or sets the URL chould be where the Plugin Customer an ask questions about future Plugin Feature suggestions.
        /// </summary>
        public string SuggestAFeatureURL { get; set; }

        /// <summary>
        /// Gets or sets the URL of the Plugin's Help and FAQ Page.
        /// </summary>
        public string HelpAndFaqURL { get; set; }

        /// <summary>
        /// Gets or sets the URL the Plugin's Customer can report a bug or problem.
        /// </summary>
        public string ReportABugURL { get; set; }
    }
}
