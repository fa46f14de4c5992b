/*
 * Reads widget zone names from a text file embedded in the plugin assembly, one name per line. It
 * returns an empty sequence when the file has no content.
 */
namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using obrovex.Nop.Plugin.Core;

    public class WidgetZonesService : IWidgetZonesService
    {
        public virtual IEnumerable<string> GetWidgetZoneList()
        {
            string fileContent = this.GetEmbeddedFileContent("WidgetZones.txt");

            if (string.IsNullOrEmpty(fileContent))
            {
                return Enumerable.Empty<string>();
            }

            // Splits on both Unix and Windows line endings and drops empty entries, so
            // "a\r\nb\r\n" yields just a and b.
            return fileContent.Split(new[] {"\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);
        }

        private string GetEmbeddedFileContent(string resourceName)
        {
            // The manifest resource name is the fixed plugin namespace prefix plus the Files
            // folder and the file name.
            string resourcePath = $"obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Files.{resourceName}";
            var assembly = this.GetType().Assembly;

            using (var stream = assembly.GetManifestResourceStream(resourcePath))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
