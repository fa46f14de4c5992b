/*
 * Contract for supplying widget zone names as a sequence of plain strings.
 */
using System.Collections.Generic;

namespace obrovex.Nop.Plugin.Core
{
    public interface IWidgetZonesService
    {
        IEnumerable<string> GetWidgetZoneList();
    }
}
