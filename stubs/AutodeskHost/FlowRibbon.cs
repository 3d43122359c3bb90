// Host stand-in for Autodesk FlowRibbon (Autodesk.Ribbon.FlowRibbon): the flow ribbon items, their FlowRibbonItem
// companions, flow tabs and panels, and the flow panel source with its customizations (slide-out moves, resized
// buttons, expanded flyouts). Plain C#; only the members the library calls. Nothing here draws.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Autodesk.Windows;

namespace Autodesk.Ribbon.FlowRibbon
{
    public enum RibbonAppearance { Normal, Compact }

    public delegate void delegate_RibbonAppearanceChanged(RibbonAppearanceChangedEventArgs e);

    public class RibbonAppearanceChangedEventArgs : EventArgs
    {
        public RibbonAppearanceChangedEventArgs(RibbonAppearance appearance)
        {
            Appearance = appearance;
        }

        public RibbonAppearance Appearance { get; }
    }

    public class FlowRibbonEvents
    {
        public static FlowRibbonEvents Instance { get; } = new FlowRibbonEvents();

        public event delegate_RibbonAppearanceChanged RibbonAppearanceChanged;

        internal void RaiseRibbonAppearanceChanged(RibbonAppearance appearance)
        {
            RibbonAppearanceChanged?.Invoke(new RibbonAppearanceChangedEventArgs(appearance));
        }
    }

    public interface IFlowRibbonItem
    {
        FlowRibbonItem FlowItem { get; }
    }

    public interface IFlowRibbonExpandedCommandItem
    {
        RibbonItem ExpandedItem { get; }
        bool IsExpandedItem { get; }
        RibbonItem ParentItem { get; }
    }

    // The companion object of a flow ribbon item, made once per item by the creator the host installs.
    public class FlowRibbonItem
    {
        private static Func<RibbonItem, FlowRibbonItem> s_creator;
        private static readonly ConditionalWeakTable<RibbonItem, FlowRibbonItem> s_items = new ConditionalWeakTable<RibbonItem, FlowRibbonItem>();

        protected FlowRibbonItem(RibbonItem item)
        {
            HostedRibbonItem = item;
        }

        public RibbonItem HostedRibbonItem { get; }

        public static void SetFlowRibbonItemCreator(Func<RibbonItem, FlowRibbonItem> creator)
        {
            s_creator = creator;
        }

        internal static FlowRibbonItem Of(RibbonItem item)
        {
            return s_items.GetValue(item, i => s_creator?.Invoke(i) ?? new FlowRibbonItem(i));
        }
    }

    public class FlowRibbonButton : RibbonButton, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonToggleButton : RibbonToggleButton, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonMenuButton : RibbonListButton, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonChecklistButton : RibbonListButton, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonSplitButton : RibbonSplitButton, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonCommandItem : RibbonCommandItem, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonMenuItem : RibbonMenuItem, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonMenuItemCheckList : RibbonMenuItem, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonApplicationMenuItem : ApplicationMenuItem, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonSeparator : RibbonSeparator, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonCombo : RibbonCombo, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);

        // The width the ribbon definition gives the combo; negative when it gives none.
        public double FlowWidth { get; set; } = -1;
    }

    public class FlowRibbonGallery : RibbonGallery, IFlowRibbonItem
    {
        public FlowRibbonItem FlowItem => FlowRibbonItem.Of(this);
    }

    public class FlowRibbonTab : RibbonTab
    {
        public bool HasAvailablePanels => Panels.Any(p => p.IsVisible);
    }

    public class FlowRibbonPanel : RibbonPanel
    {
        // Icon file shown when the panel is collapsed to a button (from the ribbon definition).
        public string CollapseImageFileName { get; set; }
        public ImageSource CollapsedPanelImage { get; set; }

        public static IEnumerable<RibbonItem> GetFlowItemEnumerator(RibbonPanel panel)
        {
            return FlowRibbonPanelSource.GetFlowItemEnumerator(panel?.Source);
        }
    }

    // Stands where a customized item was: the item (through its flow companion) and the size it has.
    public class FlowRibbonPlaceHolder : RibbonItem
    {
        public FlowRibbonPlaceHolder(RibbonItem item)
        {
            ActualFlowItem = FlowRibbonItem.Of(item);
            Id = item.Id;
        }

        public FlowRibbonItem ActualFlowItem { get; }
        public RibbonItemSize ActualRibbonItemSize => ActualFlowItem.HostedRibbonItem.Size;
    }

    public class FlowRibbonResizePlaceHolder : FlowRibbonPlaceHolder
    {
        public FlowRibbonResizePlaceHolder(RibbonItem item, RibbonItemSize originalSize)
            : base(item)
        {
            OriginalSize = originalSize;
        }

        public RibbonItemSize OriginalSize { get; }

        // "Large" or "Standard", as Resize takes it.
        public string ResizedSize { get; internal set; }
    }

    // Put in a panel in place of an expanded flyout, one per child of the flyout.
    public class FlowRibbonExpandedCommandItem : RibbonButton, IFlowRibbonExpandedCommandItem
    {
        public FlowRibbonExpandedCommandItem(RibbonItem expandedItem, RibbonItem parentItem)
        {
            ExpandedItem = expandedItem;
            ParentItem = parentItem;
            Id = expandedItem.Id;
            Text = expandedItem.Text;
            CopyImagesFrom(expandedItem);
        }

        public RibbonItem ExpandedItem { get; }
        public RibbonItem ParentItem { get; }
        public bool IsExpandedItem => true;
    }

    // A panel source with the user's customizations. Items is the panel as shown: the main panel, then a
    // RibbonPanelBreak and the slide-out. OriginalItems keeps the items in the order they were defined:
    // it follows what callers add to or remove from Items, but not the moves the source makes itself.
    public class FlowRibbonPanelSource : RibbonPanelSource
    {
        private readonly List<FlowRibbonPlaceHolder> m_moved = new List<FlowRibbonPlaceHolder>();
        private readonly List<FlowRibbonResizePlaceHolder> m_resized = new List<FlowRibbonResizePlaceHolder>();
        private readonly Dictionary<RibbonItem, RibbonItemSize> m_originalSizes = new Dictionary<RibbonItem, RibbonItemSize>();
        private RibbonPanelBreak m_addedBreak; // the break MoveToSlideout added, taken out again once nothing follows it
        private bool m_customizing;

        public FlowRibbonPanelSource()
        {
            Items.CollectionChanged += Items_CollectionChanged;
        }

        public RibbonItemCollection OriginalItems { get; } = new RibbonItemCollection();
        public IEnumerable<FlowRibbonPlaceHolder> MovedCommands => m_moved;
        public IEnumerable<FlowRibbonPlaceHolder> ResizedButtons => m_resized;

        public static IEnumerable<RibbonItem> GetFlowItemEnumerator(RibbonPanelSource source)
        {
            return source?.GetItemEnumerator() ?? Enumerable.Empty<RibbonItem>();
        }

        // Called on each item when the panel is laid out again (FlowRibbonControl.ReflowTabs/ReflowPanel).
        protected virtual void RightBeforeReflow(RibbonItem item)
        {
        }

        internal void Reflow()
        {
            foreach (var item in GetItemEnumerator().ToList())
                RightBeforeReflow(item);
        }

        public bool IsItemInMainPanel(RibbonItem item)
        {
            int index = IndexOfTopLevel(item);
            int panelBreak = IndexOfPanelBreak();
            return index >= 0 && (panelBreak < 0 || index < panelBreak);
        }

        public bool IsItemMoved(string itemId)
        {
            return m_moved.Any(p => p.ActualFlowItem.HostedRibbonItem.Id == itemId);
        }

        // Moves the item to the end of the slide-out (a panel break is added when the panel has none).
        public void MoveToSlideout(RibbonItem item)
        {
            if (item == null || !IsItemInMainPanel(item))
                return;
            Customize(() =>
            {
                RemoveFromLayout(item);
                if (IndexOfPanelBreak() < 0)
                    Items.Add(m_addedBreak = new RibbonPanelBreak());
                Items.Add(item);
            });
            if (!m_moved.Any(p => p.ActualFlowItem.HostedRibbonItem == item))
                m_moved.Add(new FlowRibbonPlaceHolder(item));
        }

        // Puts a moved item back in the main panel, before the first item that follows it in OriginalItems
        // and is still there, else at the end of the main panel.
        public void MoveFromSlidout(RibbonItem item)
        {
            var holder = m_moved.FirstOrDefault(p => p.ActualFlowItem.HostedRibbonItem == item);
            if (holder == null)
                return;
            m_moved.Remove(holder);
            Customize(() =>
            {
                RemoveFromLayout(item);
                int original = OriginalItems.IndexOf(item);
                var next = original < 0 ? null : OriginalItems.Skip(original + 1).FirstOrDefault(IsItemInMainPanel);
                int at = next != null ? IndexOfTopLevel(next) : IndexOfPanelBreak();
                Items.Insert(at < 0 ? Items.Count : at, item);
                if (m_addedBreak != null && Items.LastOrDefault() == m_addedBreak)
                {
                    Items.Remove(m_addedBreak);
                    m_addedBreak = null;
                }
            });
        }

        // size is "Large" or "Standard"; the size the item had first is kept for CacheResizedButton.
        public void Resize(RibbonItem item, string size)
        {
            if (item == null || !Enum.TryParse(size, out RibbonItemSize newSize))
                return;
            if (!m_originalSizes.ContainsKey(item))
                m_originalSizes[item] = item.Size;
            item.Size = newSize;
        }

        // Records the item's current size as a resize, or forgets the resize once it is back to its first size.
        public void CacheResizedButton(RibbonItem item)
        {
            if (item == null)
                return;
            var holder = m_resized.FirstOrDefault(p => p.ActualFlowItem.HostedRibbonItem == item);
            if (!m_originalSizes.TryGetValue(item, out var originalSize))
                originalSize = holder?.OriginalSize ?? item.Size;
            if (item.Size == originalSize)
            {
                if (holder != null)
                    m_resized.Remove(holder);
                return;
            }
            if (holder == null)
            {
                holder = new FlowRibbonResizePlaceHolder(item, originalSize);
                m_resized.Add(holder);
            }
            holder.ResizedSize = item.Size.ToString();
        }

        // Replaces the flyout (a list button of Items or of a row panel in it), at its place, by one expanded item per child.
        public void ExpandFlyout(RibbonItem flyout)
        {
            if (!(flyout is RibbonListButton listButton))
                return;
            RibbonItemCollection items = Items.Contains(flyout) ? Items
                : Items.OfType<RibbonRowPanel>().Select(r => r.Items).FirstOrDefault(i => i.Contains(flyout));
            int index = items == null ? -1 : items.IndexOf(flyout);
            if (index < 0)
                return;
            Customize(() =>
            {
                items.RemoveAt(index);
                foreach (var child in listButton.Items.Where(c => !(c is RibbonSeparator)).ToList())
                    items.Insert(index++, new FlowRibbonExpandedCommandItem(child, flyout));
            });
        }

        private void Customize(Action change)
        {
            m_customizing = true;
            try
            {
                change();
            }
            finally
            {
                m_customizing = false;
            }
        }

        private int IndexOfPanelBreak()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] is RibbonPanelBreak)
                    return i;
            }
            return -1;
        }

        // Index in Items of the item or of the row panel holding it; -1 when it is not in the panel.
        private int IndexOfTopLevel(RibbonItem item)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == item || (Items[i] is RibbonRowPanel row && row.Items.Contains(item)))
                    return i;
            }
            return -1;
        }

        private void RemoveFromLayout(RibbonItem item)
        {
            if (Items.Remove(item))
                return;
            foreach (var row in Items.OfType<RibbonRowPanel>())
            {
                if (row.Items.Remove(item))
                    return;
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (m_customizing)
                return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // after the item it follows in Items; at the end when that one is not an original item
                    int at = 0;
                    if (e.NewStartingIndex > 0)
                    {
                        int before = OriginalItems.IndexOf(Items[e.NewStartingIndex - 1]);
                        at = before < 0 ? OriginalItems.Count : before + 1;
                    }
                    foreach (RibbonItem item in e.NewItems)
                        OriginalItems.Insert(at++, item);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RibbonItem item in e.OldItems)
                        Forget(item);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    int index = OriginalItems.IndexOf((RibbonItem)e.OldItems[0]);
                    Forget((RibbonItem)e.OldItems[0]);
                    OriginalItems.Insert(index < 0 ? OriginalItems.Count : index, (RibbonItem)e.NewItems[0]);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    OriginalItems.Clear();
                    m_moved.Clear();
                    m_resized.Clear();
                    m_originalSizes.Clear();
                    m_addedBreak = null;
                    break;
            }
        }

        private void Forget(RibbonItem item)
        {
            OriginalItems.Remove(item);
            m_moved.RemoveAll(p => p.ActualFlowItem.HostedRibbonItem == item);
            m_resized.RemoveAll(p => p.ActualFlowItem.HostedRibbonItem == item);
            m_originalSizes.Remove(item);
        }
    }
}
