/*
 * Records how custom ribbon tabs, panels and command buttons were created, and later uses that
 * record to put a ribbon's added tabs back in their default place and state. Each args object
 * joins a static list shared by every instance once Save tags it as a tab, panel or button
 * creation. GetNonBuiltinTabs picks the ribbon's current tabs whose ids were recorded as tab
 * creations. RestoreNonBuiltInTabsWithDefaultSetting inserts each such tab next to its recorded
 * neighbour and reorders its panels the same way. It then resets panel floating and visibility and
 * each recorded button's text, icon size and slide-out state, so creations must be saved before a
 * restore can see them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public sealed class RibbonCommandButtonCreationArgs
    {
        public enum Op
        {
            TabCreation,
            PanelCreation,
            ButtonCreation
        }

        /// <summary>
        /// Makes Save idempotent per object: a second call, even with a different op, is ignored
        /// and the first Operation is kept.
        /// </summary>
        private bool mWasAdded;
        /// <summary>
        /// Holds records for every ribbon, in the order they were saved; readers filter by
        /// RibbonId, and nothing here ever removes entries.
        /// </summary>
        private static readonly List<RibbonCommandButtonCreationArgs> mEvents
            = new List<RibbonCommandButtonCreationArgs>();

        public RibbonCommandButtonCreationArgs(
            string ribbonId,
            string tabId,
            string panelId,
            string internalCmdName,
            string itemIdAfter,
            bool insertAfter,
            bool showText,
            bool useLargeIcon,
            bool isSlideOut)
        {
            RibbonId = ribbonId;
            TabId = tabId;
            PanelId = panelId;
            ItemIdAfter = itemIdAfter;
            InsertAfter = insertAfter;
            InternalCmdName = internalCmdName;
            ShowText = showText;
            UseLargeIcon = useLargeIcon;
            IsSlideOut = isSlideOut;
        }

        /// <summary>
        /// Not set by the constructor, so it reads TabCreation, the enum's default value, until
        /// Save assigns it.
        /// </summary>
        public Op Operation { get; private set; }
        public string RibbonId { get; private set; }
        public string TabId { get; private set; }
        public string PanelId { get; private set; }
        public string ItemIdAfter { get; private set; }
        public bool InsertAfter { get; private set; }
        public string InternalCmdName { get; private set; }
        public bool ShowText { get; private set; }
        public bool UseLargeIcon { get; private set; }
        public bool IsSlideOut { get; private set; }

        public void Save(Op op)
        {
            if (mWasAdded)
            {
                return;
            }
            Operation = op;
            mEvents.Add(this);
            mWasAdded = true;
        }

        /// <summary>
        /// The result follows the ribbon's own tab order, not recording order; the debug assert
        /// fires if a recorded tab id has no live tab or was recorded twice.
        /// </summary>
        public static List<RibbonTab> GetNonBuiltinTabs(FlowRibbonControl ribbon)
        {
            var nonBuiltInTabIds = mEvents.Where(x => x.Operation == Op.TabCreation &&
                                                               x.RibbonId == ribbon.Id)
                                          .Select(x => x.TabId)
                                          .ToList();

            var nonBuiltInTabs = ribbon.Tabs.Where(x => nonBuiltInTabIds.Contains(x.Id)).ToList();
            System.Diagnostics.Debug.Assert(nonBuiltInTabIds.Count == nonBuiltInTabs.Count, "Tab count mismatch");
            return nonBuiltInTabs;
        }

        public static void RestoreNonBuiltInTabsWithDefaultSetting(FlowRibbonControl ribbon,
                                                                   IReadOnlyCollection<RibbonTab> nonBuiltInTabs)
        {
            // If the same tab id was recorded more than once, the later record overwrites the
            // earlier one here.
            var tabCreationsById = new Dictionary<string, RibbonCommandButtonCreationArgs>();
            foreach (var arg in mEvents.Where(x => x.Operation == Op.TabCreation && x.RibbonId == ribbon.Id))
            {
                tabCreationsById[arg.TabId] = arg;
            }

            foreach (var tab in nonBuiltInTabs)
            {
                RestoreTabIntoDefaultRibbonPosition(ribbon, tab, tabCreationsById);

                // move panels where they belong
                var panelsToMove = tab.Panels.ToList();
                // Panels are taken out and re-added one by one in recorded creation order; any
                // panel with no matching record is appended afterwards, keeping its previous
                // relative order.
                tab.Panels.Clear();
                var tabId = tab.Id;
                foreach (var panel in mEvents.Where(x => x.Operation == Op.PanelCreation &&
                                                         x.RibbonId == ribbon.Id &&
                                                         x.TabId == tabId))
                {
                    RestorePanelIntoDefaultTabPosition(tab, panelsToMove, panel);
                }
                foreach (var panel in panelsToMove)
                {
                    tab.Panels.Add(panel);
                }

                // restore large icon and text visibility 
                foreach (var panel in tab.Panels)
                {
                    RestoreDefaultsForPanelAndButtons(ribbon, panel, tabId);
                }
            }
        }

        /// <summary>
        /// Example: if the recorded neighbour tab sits at index 3, InsertAfter true inserts at 4
        /// and false at 3. With no record, no neighbour id or no such tab, the tab goes to the end
        /// and a debug build asserts.
        /// </summary>
        private static void RestoreTabIntoDefaultRibbonPosition(FlowRibbonControl ribbon,
            RibbonTab tab, IReadOnlyDictionary<string, RibbonCommandButtonCreationArgs> tabCreationsById)
        {
            if (tabCreationsById.ContainsKey(tab.Id))
            {
                var creationEvent = tabCreationsById[tab.Id];
                if (!string.IsNullOrWhiteSpace(creationEvent.ItemIdAfter))
                {
                    var existingTab = ribbon.FindTab(creationEvent.ItemIdAfter);
                    if (existingTab != null)
                    {
                        int index = ribbon.Tabs.IndexOf(existingTab);
                        ribbon.Tabs.Insert(creationEvent.InsertAfter ? index + 1 : index, tab);
                        return;
                    }
                }
            }
            ribbon.Tabs.Add(tab);
            System.Diagnostics.Debug.Assert(false, "Should not be possible");
        }

        private static void RestorePanelIntoDefaultTabPosition(RibbonTab tab, List<RibbonPanel> panels,
            RibbonCommandButtonCreationArgs args)
        {
            // Panels are matched on their Source id; removing the match from the caller's list
            // leaves only unmatched panels for the final append.
            RibbonPanel myPanel = panels.FirstOrDefault(x => x.Source.Id == args.PanelId);
            if (myPanel == null)
            {
                return; // no visible commands in panel
            }
            panels.Remove(myPanel);

            if (!string.IsNullOrWhiteSpace(args.ItemIdAfter))
            {
                // Only panels already re-added to the tab can be found here, so a neighbour
                // recorded after this panel is missed and this panel is appended at the end.
                RibbonPanel existingPanel = tab.FindPanel(args.ItemIdAfter);
                if (existingPanel != null)
                {
                    int index = tab.Panels.IndexOf(existingPanel);
                    tab.Panels.Insert(args.InsertAfter ? index + 1 : index, myPanel);
                    return;
                }
            }
            tab.Panels.Add(myPanel);
            System.Diagnostics.Debug.Assert(false, "Should not be possible");
        }

        private static void RestoreDefaultsForPanelAndButtons(FlowRibbonControl ribbon, RibbonPanel panel, string tabId)
        {
            // reset panel visibility
            panel.IsFloating = false;
            panel.IsVisible = true;

            // reset button size
            var panelSource = panel.Source as FlowRibbonPanelSource;
            // Buttons are matched by ribbon, tab and panel id together, so a button recorded for a
            // different tab with the same panel id is not touched.
            var panelId = panel.Source.Id;
            foreach (var arg in mEvents.Where(x => x.Operation == Op.ButtonCreation &&
                                                   x.RibbonId == ribbon.Id &&
                                                   x.TabId == tabId &&
                                                   x.PanelId == panelId))
            {
                RestoreButtonDefaults(panel, arg, panelSource);
            }
        }

        private static void RestoreButtonDefaults(RibbonPanel panel, RibbonCommandButtonCreationArgs arg,
            FlowRibbonPanelSource panelSource)
        {
            // A recorded command that is not present in the panel is skipped.
            RibbonItem item = panel.FindItem(arg.InternalCmdName);
            if (item == null)
            {
                return;
            }

            // check text visibility
            if (item.ShowText != arg.ShowText)
            {
                item.ShowText = arg.ShowText;
            }

            if (panelSource != null)
            {
                // check icon size
                if ((item.Size == RibbonItemSize.Large) != arg.UseLargeIcon)
                {
                    var size = arg.UseLargeIcon ? "Large" : "Standard";
                    panelSource.Resize(item, size);
                    panelSource.CacheResizedButton(item);
                }

                // check slideout
                if (panelSource.IsItemMoved(item.Id) != arg.IsSlideOut)
                {
                    if (arg.IsSlideOut)
                    {
                        panelSource.MoveToSlideout(item);
                    }
                    else
                    {
                        panelSource.MoveFromSlidout(item);
                    }
                }
            }
        }
    }
}
