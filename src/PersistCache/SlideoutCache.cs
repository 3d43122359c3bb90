/*
 * Records which commands were moved to the slide-out of which panel. On ApplyChanges, each command
 * that is found and not yet moved is moved, so applying twice moves nothing a second time.
 */
using System.Collections.Generic;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources.PersistCache
{
    //
    // Summary:
    //     The commands moved to the slide-out of their panel.
    public class SlideoutCache : CacheBase
    {
        private readonly List<(string TabId, string PanelId, string CmdId)> m_items = new List<(string TabId, string PanelId, string CmdId)>();

        public SlideoutCache(string ribbonId)
            : base(ribbonId)
        {
        }

        internal IReadOnlyList<(string TabId, string PanelId, string CmdId)> Items
        {
            get { return m_items; }
        }

        public void Cache(string tabId, string panelId, string cmdId)
        {
            var entry = (tabId, panelId, cmdId);
            // The tuple compares all three ids by value, so caching the same command twice leaves
            // one entry.
            if (!m_items.Contains(entry))
                m_items.Add(entry);
        }

        public override void ApplyChanges()
        {
            foreach (var entry in m_items)
            {
                FlowRibbonPanelSource source = FindPanelSource(entry.TabId, entry.PanelId);
                RibbonItem item = source == null ? null : source.FindItem(entry.CmdId);
                // The IsItemMoved check keeps an item already in the slide-out from being moved
                // again.
                if (item != null && !source.IsItemMoved(item.Id))
                    source.MoveToSlideout(item);
            }
        }
    }
}
