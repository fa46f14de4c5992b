using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using obrovex.Nop.Plugin.Core;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Services
{
    /// <summary>
    /// Represents service extensions.
    /// This service describes supported Widget Zones.
    /// </summary>
    public class WidgetZonesService : IWidgetZonesService
    {
        #region Methods

        /// <summary>
        /// Gets list of widget zones provided by the plugin
        /// </summary>
        /// <returns>
        /// <para>IEnumerable T where T is string :
        /// ['PageIdentificator/widget_zone.cshtml'].</para>
        /// </returns>
        public virtual IEnumerable<string> GetWidgetZoneList()
        {
            // The file is read from the assembly's embedded resources, not from disk, so its build
            // action must embed it.
            var resourceName = @"WidgetZones.txt";

            string resourceValue = GetEmbeddedFileContent(resourceName);

            // An empty file gives no zones rather than one empty zone.
            if (string.IsNullOrEmpty(resourceValue))
            {
                return Enumerable.Empty<string>();
            }

            // Both LF and CRLF endings are split, so no zone keeps a trailing carriage return.
            // Blank lines are dropped, but spaces around a zone are kept.
            return resourceValue.Split(new[] {"\n", "\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
        }

        #endregion

        #region Utitlities

        private string GetEmbeddedFileContent(string resourceName)
        {
            // The name is the assembly's namespace, the Files folder and the file name. If it
            // doesn't match, the stream is null and the StreamReader constructor throws
            // ArgumentNullException.
            string packageResourceName = string.Format("obrovex.Nop.Plugin.Widgets.MostViewedNews.Files.{0}", resourceName);
            var assembly = GetType().Assembly;
            using (Stream newStream = assembly.GetManifestResourceStream(packageResourceName))
            using (var newReader = new StreamReader(newStream))
            {
                return newReader.ReadToEnd();
            }
        }

        #endregion
    }
}
