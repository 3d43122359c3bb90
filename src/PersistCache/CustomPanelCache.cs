using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Inventor.InvAIRLookResources.InvFlowRibbonItemHost;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources.PersistCache
{
    //
    // Summary:
    //     The items of the customized user panel of each tab, in their order.
    public class CustomPanelCache : CacheBase
    {
        internal const string UserPanelIdSuffix = "_CustomPanel";

        private readonly Dictionary<string, List<CustomPanelItem>> m_items = new Dictionary<string, List<CustomPanelItem>>();

        public CustomPanelCache(string ribbonId)
            : base(ribbonId)
        {
        }

        // A command already cached for the tab is not added twice; separators are.
        public void Cache(string tabId, string cmdId, bool isLarge, bool isText, InvFlowRibbonItemHostBase itemHost)
        {
            if (tabId == null || string.IsNullOrEmpty(cmdId))
                return;

            List<CustomPanelItem> items;
            if (!m_items.TryGetValue(tabId, out items))
            {
                items = new List<CustomPanelItem>();
                m_items.Add(tabId, items);
            }

            var item = new CustomPanelItem(cmdId, isLarge, isText, itemHost);
            if (item.IsSeparator || !items.Exists(x => x.Id == cmdId))
                items.Add(item);
        }

        // Returns a copy of the items cached for the tab, or null when nothing is cached for it.
        public List<CustomPanelItem> GetCustomPanelItems(string tabId)
        {
            List<CustomPanelItem> items;
            if (tabId == null || !m_items.TryGetValue(tabId, out items))
                return null;

            return new List<CustomPanelItem>(items);
        }

        public override void ApplyChanges()
        {
            var ribbon = FlowRibbonControl.GetRibbonById(RibbonId) as InvFlowRibbonControl;
            if (ribbon == null)
                return;

            foreach (var tabItems in m_items)
            {
                var tab = ribbon.FindRibbonTabById(tabItems.Key) as InvFlowRibbonTab;
                if (tab == null)
                    continue;

                InvFlowRibbonCustomPanel userPanel = LoadItems(ribbon, tab, tabItems.Value);
                if (userPanel != null)
                    InvRibbonPersistMgr.Fire_CustomPanelLoaded(this, ribbon, tab, userPanel);
            }
        }

        // Adds to the tab's user panel, in their order, the cached items it does not hold yet (so applying twice
        // changes nothing), creating the panel when an item must be added and the tab has none. Each item is
        // copied from its item host or, without one, from the ribbon; the original stays in its panel. An item
        // whose host ribbon is not loaded yet stands as a button with no text until UpdateItems(false) fills it.
        // Returns the user panel, null when the tab has none.
        private static InvFlowRibbonCustomPanel LoadItems(InvFlowRibbonControl ribbon, InvFlowRibbonTab tab, List<CustomPanelItem> items)
        {
            InvFlowRibbonCustomPanel userPanel = tab.GetCustomizedUserPanel();
            bool separatorPending = false;
            foreach (CustomPanelItem cached in items)
            {
                if (cached.IsSeparator)
                {
                    separatorPending = userPanel != null && userPanel.Source.Items.Count > 0;
                    continue;
                }

                if (userPanel != null && Holds(userPanel.Source, cached.Id))
                {
                    separatorPending = false;
                    continue;
                }

                RibbonItem original = cached.Host == null ? null : cached.Host.FindItem(cached.Id);
                if (original == null)
                    original = InvFlowRibbonItemHostBase.FindOnRibbon(ribbon, cached.Id, null, null);
                if (original == null && cached.Host == null)
                    continue;

                if (userPanel == null)
                    userPanel = CreateUserPanel(tab);
                if (separatorPending)
                {
                    AddToMainPanel(userPanel.Source, new InvFlowRibbonSeparator());
                    separatorPending = false;
                }

                RibbonItem copy = original == null ? new InvFlowRibbonButton { Id = cached.Id } : Copy(original);
                copy.Size = cached.ShowLargeButton ? RibbonItemSize.Large : RibbonItemSize.Standard;
                copy.ShowText = cached.ShowText;
                AddToMainPanel(userPanel.Source, copy);
                userPanel.ItemHostCollection[cached.Id] = cached.Host;
            }
            return userPanel;
        }

        // A new item of the same type with the original's properties; a list button (flyout, split button)
        // gets copies of its items and the copy of its current item. An item of a flyout expanded in its
        // panel is copied from the item it stands for.
        private static RibbonItem Copy(RibbonItem original)
        {
            if (original is IFlowRibbonExpandedCommandItem expanded)
                original = expanded.ExpandedItem;
            var copy = (RibbonItem)Activator.CreateInstance(original.GetType());
            copy.CopyFrom(original);

            var list = original as RibbonListButton;
            var listCopy = copy as RibbonListButton;
            if (list != null && listCopy != null && listCopy.Items.Count == 0)
            {
                foreach (RibbonItem child in list.Items)
                    listCopy.Items.Add(Copy(child));

                int current = list.Items.IndexOf(list.Current);
                if (current >= 0)
                    listCopy.Current = listCopy.Items[current];
            }
            return copy;
        }

        // True when the panel holds the item, or the items of the flyout it is once expanded.
        private static bool Holds(RibbonPanelSource source, string itemId)
        {
            return source.GetItemEnumerator().Any(x => x.Id == itemId
                || (x is IFlowRibbonExpandedCommandItem expanded && expanded.ParentItem != null && expanded.ParentItem.Id == itemId));
        }

        // Before the slide-out of the panel when it has one, else at its end.
        private static void AddToMainPanel(RibbonPanelSource source, RibbonItem item)
        {
            int index = source.Items.IndexOf(source.Items.FirstOrDefault(x => x is RibbonPanelBreak));
            if (index < 0)
                source.Items.Add(item);
            else
                source.Items.Insert(index, item);
        }

        private static InvFlowRibbonCustomPanel CreateUserPanel(InvFlowRibbonTab tab)
        {
            var source = new InvFlowRibbonPanelSource();
            source.Id = tab.Id + UserPanelIdSuffix;
            var userPanel = new InvFlowRibbonCustomPanel();
            userPanel.Source = source;
            tab.Panels.Add(userPanel);
            return userPanel;
        }
    }
}
