/*
 * Keeps an ordered list of resized buttons, keyed by tab, panel and command. On ApplyChanges each
 * entry is looked up on its panel, resized, and then handed to the panel source's
 * CacheResizedButton.
 */
using System.Collections.Generic;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources.PersistCache
{
    //
    // Summary:
    //     The buttons the user resized, with their new size ("Large" or "Standard").
    public class ResizeButtonCache : CacheBase
    {
        private readonly List<(string TabId, string PanelId, string CmdId, string NewSize)> m_items = new List<(string TabId, string PanelId, string CmdId, string NewSize)>();

        public ResizeButtonCache(string ribbonId)
            : base(ribbonId)
        {
        }

        /// <summary>
        /// A read-only view of the live list, in the order in which entries were first cached.
        /// </summary>
        internal IReadOnlyList<(string TabId, string PanelId, string CmdId, string NewSize)> Items
        {
            get { return m_items; }
        }

        // A button cached again keeps its place and takes the new size.
        public void Cache(string tabId, string panelId, string cmdId, string newSize)
        {
            // A match needs all three ids, so the same command cached for another panel or tab
            // stays a separate entry.
            var index = m_items.FindIndex(x => x.TabId == tabId && x.PanelId == panelId && x.CmdId == cmdId);
            if (index < 0)
                m_items.Add((tabId, panelId, cmdId, newSize));
            else
                m_items[index] = (tabId, panelId, cmdId, newSize);
        }

        public override void ApplyChanges()
        {
            foreach (var entry in m_items)
            {
                // Each entry looks up its panel again and the list is never cleared, so an entry
                // whose panel is not loaded yet can take effect on a later ApplyChanges.
                FlowRibbonPanelSource source = FindPanelSource(entry.TabId, entry.PanelId);
                RibbonItem item = source == null ? null : source.FindItem(entry.CmdId);
                if (item == null)
                    continue;

                source.Resize(item, entry.NewSize);
                source.CacheResizedButton(item);
            }
        }
    }
}
