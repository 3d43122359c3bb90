using System.Collections.Generic;
using System.Linq;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources.PersistCache
{
    //
    // Summary:
    //     The flyouts (list buttons) the user expanded in their panel, known by their cookie.
    public class ExpandedFlyoutsCache : CacheBase
    {
        private readonly List<(string TabId, string PanelId, string Cookie)> m_items = new List<(string TabId, string PanelId, string Cookie)>();

        public ExpandedFlyoutsCache(string ribbonId)
            : base(ribbonId)
        {
        }

        // cmdId is the cookie of the flyout, panelId the Source.Id of its panel (ribbonId is the cache's own).
        public void Cache(string ribbonId, string tabId, string cmdId, string panelId)
        {
            var entry = (tabId, panelId, cmdId);
            if (!m_items.Contains(entry))
                m_items.Add(entry);
        }

        public override void ApplyChanges()
        {
            foreach (var entry in m_items)
            {
                FlowRibbonPanelSource source = FindPanelSource(entry.TabId, entry.PanelId);
                // a flyout already expanded is no longer among the items, so it is not found again
                RibbonItem flyout = source == null ? null
                    : source.GetItemEnumerator().FirstOrDefault(x => x is RibbonListButton && x.Cookie == entry.Cookie);
                if (flyout != null)
                    source.ExpandFlyout(flyout);
            }
        }
    }
}
