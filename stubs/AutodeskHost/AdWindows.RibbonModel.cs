// Host stand-in for Autodesk AdWindows (Autodesk.Windows): the plain ribbon model (items, tabs, panels,
// panel sources, their collections, event arguments and enums). Plain C# objects, not WPF elements;
// only the members the library calls. Nothing here draws.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard, Large }
    public enum HighlightMode { None, NewCommand, UpdatedCommand }
    public enum GalleryDisplayMode { Button, List }
    public enum SearchResultSource { Ribbon, Menu }

    public class RibbonItem : INotifyPropertyChanged
    {
        private string m_id = "", m_name, m_text, m_keyTip, m_helpTopic, m_description, m_uid;
        private object m_toolTip, m_tag;
        private object m_image, m_largeImage; // ImageSource, kept as object (see CopyImagesFrom)
        private bool m_isVisible = true, m_isEnabled = true, m_showText = true, m_showImage = true, m_isToolTipEnabled = true;
        private RibbonItemSize m_size;
        private HighlightMode m_highlight;
        private bool m_initialized;

        public event PropertyChangedEventHandler PropertyChanged;

        // As the framework answers: an item that was never given an id reads "" (the library keys dictionaries by it).
        public string Id { get => m_id; set => SetField(ref m_id, value); }
        public string Name { get => m_name; set => SetField(ref m_name, value); }
        public string Text { get => m_text; set => SetField(ref m_text, value); }
        public object ToolTip { get => m_toolTip; set => SetField(ref m_toolTip, value); }
        public ImageSource Image { get => (ImageSource)m_image; set => SetField(ref m_image, value); }
        public ImageSource LargeImage { get => (ImageSource)m_largeImage; set => SetField(ref m_largeImage, value); }
        public bool IsVisible { get => m_isVisible; set => SetField(ref m_isVisible, value); }
        public bool IsEnabled { get => m_isEnabled; set => SetField(ref m_isEnabled, value); }
        public string KeyTip { get => m_keyTip; set => SetField(ref m_keyTip, value); }
        public string HelpTopic { get => m_helpTopic; set => SetField(ref m_helpTopic, value); }
        public string Description { get => m_description; set => SetField(ref m_description, value); }
        public object Tag { get => m_tag; set => SetField(ref m_tag, value); }
        public string UID { get => m_uid; set => SetField(ref m_uid, value); }
        public bool ShowText { get => m_showText; set => SetField(ref m_showText, value); }
        public bool ShowImage { get => m_showImage; set => SetField(ref m_showImage, value); }
        public RibbonItemSize Size { get => m_size; set => SetField(ref m_size, value); }
        public HighlightMode Highlight { get => m_highlight; set => SetField(ref m_highlight, value); }
        public bool IsToolTipEnabled { get => m_isToolTipEnabled; set => SetField(ref m_isToolTipEnabled, value); }

        // The persistence key of the item: what the host's cookie generator makes of it, else its id.
        public string Cookie => ComponentManager.CookieGenerator?.GenerateCookie(this) ?? Id;

        public virtual void CopyFrom(RibbonItem source)
        {
            if (source == null)
                return;
            Id = source.Id; Name = source.Name; Text = source.Text; ToolTip = source.ToolTip;
            CopyImagesFrom(source); IsVisible = source.IsVisible;
            IsEnabled = source.IsEnabled; KeyTip = source.KeyTip; HelpTopic = source.HelpTopic;
            Description = source.Description; Tag = source.Tag; UID = source.UID; ShowText = source.ShowText;
            ShowImage = source.ShowImage; Size = source.Size; IsToolTipEnabled = source.IsToolTipEnabled;
        }

        // Copies the image fields themselves: naming ImageSource (accessors, typed fields) makes the runtime load
        // WPF, which copying an item must not need (the plain model also runs where WPF does not).
        internal void CopyImagesFrom(RibbonItem source)
        {
            m_image = source.m_image;
            m_largeImage = source.m_largeImage;
            NotifyPropertyChanged(nameof(Image));
            NotifyPropertyChanged(nameof(LargeImage));
        }

        // Called once, the first time the item is put into a RibbonItemCollection (a panel source, a row
        // panel, a list button, a menu, the QAT): the point where the framework considers it built.
        protected virtual void OnInitialized(object sender, EventArgs e)
        {
        }

        internal void EnsureInitialized()
        {
            if (m_initialized)
                return;
            m_initialized = true;
            OnInitialized(this, EventArgs.Empty);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
        protected override void InsertItem(int index, RibbonItem item)
        {
            base.InsertItem(index, item);
            item?.EnsureInitialized();
        }

        protected override void SetItem(int index, RibbonItem item)
        {
            base.SetItem(index, item);
            item?.EnsureInitialized();
        }
    }

    public class RibbonCommandItemCollection : ObservableCollection<RibbonCommandItem>
    {
    }

    public class RibbonCommandItem : RibbonItem
    {
        private bool m_isActive, m_isChecked, m_isCheckable;
        private object m_commandParameter;
        private ICommand m_commandHandler;

        public bool IsActive { get => m_isActive; set => SetField(ref m_isActive, value); }
        public bool IsChecked { get => m_isChecked; set => SetField(ref m_isChecked, value); }
        public bool IsCheckable { get => m_isCheckable; set => SetField(ref m_isCheckable, value); }
        public object CommandParameter { get => m_commandParameter; set => SetField(ref m_commandParameter, value); }
        public ICommand CommandHandler { get => m_commandHandler; set => SetField(ref m_commandHandler, value); }
    }

    public class RibbonButton : RibbonCommandItem
    {
    }

    public class RibbonToggleButton : RibbonButton
    {
    }

    public class RibbonListButton : RibbonButton
    {
        private RibbonItem m_current;
        private bool m_isSynchronizedWithCurrentItem = true;
        private HighlightMode m_highlightDropDown;

#pragma warning disable CS0067 // raised by the drop-down of the host's renderer, which this stand-in does not have
        public event EventHandler<EventArgs> DropDownOpened;
        public event EventHandler<EventArgs> DropDownClosed;
#pragma warning restore CS0067

        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool IsSynchronizedWithCurrentItem { get => m_isSynchronizedWithCurrentItem; set => SetField(ref m_isSynchronizedWithCurrentItem, value); }
        public HighlightMode HighlightDropDown { get => m_highlightDropDown; set => SetField(ref m_highlightDropDown, value); }

        public RibbonItem Current
        {
            get => m_current;
            set
            {
                if (ReferenceEquals(m_current, value))
                    return;
                var args = new RibbonPropertyChangingEventArgs(m_current, value);
                OnCurrentChanging(args);
                var newValue = args.NewValue as RibbonItem;
                if (ReferenceEquals(m_current, newValue))
                    return;
                m_current = newValue;
                NotifyPropertyChanged(nameof(Current));
            }
        }

        // Derived items may veto or redirect the change by setting args.NewValue.
        protected virtual void OnCurrentChanging(RibbonPropertyChangingEventArgs args)
        {
        }
    }

    public class RibbonSplitButton : RibbonListButton
    {
        private bool m_isSplit = true;
        public bool IsSplit { get => m_isSplit; set => SetField(ref m_isSplit, value); }
    }

    public class RibbonMenuItem : RibbonCommandItem
    {
        private RibbonItem m_parentItem;
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool HasItems => Items.Count > 0;
        public RibbonItem ParentItem { get => m_parentItem; set => SetField(ref m_parentItem, value); }
    }

    public class ApplicationMenuItem : RibbonMenuItem
    {
        private bool m_isSplit;
        public bool IsSplit { get => m_isSplit; set => SetField(ref m_isSplit, value); }
    }

    public class RibbonList : RibbonItem
    {
        private object m_current;

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        public object Current
        {
            get => m_current;
            set
            {
                if (Equals(m_current, value))
                    return;
                var old = m_current;
                m_current = value;
                NotifyPropertyChanged(nameof(Current));
                OnCurrentChanged(new RibbonPropertyChangedEventArgs(old, m_current));
            }
        }

        // Raised by the renderer's drop-down before a user's pick becomes Current (not by code setting Current);
        // derived lists may veto or redirect the pick by setting args.NewValue. This stand-in has no drop-down.
        protected virtual void OnCurrentChanging(RibbonPropertyChangingEventArgs args)
        {
        }

        protected virtual void OnCurrentChanged(RibbonPropertyChangedEventArgs args)
        {
        }
    }

    public class RibbonCombo : RibbonList
    {
        private double m_width = double.NaN, m_minWidth, m_dropDownWidth, m_maxDropDownHeight = double.PositiveInfinity;
        private bool m_showLabel, m_showLabelInList;
        private string m_label, m_textPath;

#pragma warning disable CS0067 // raised by the drop-down of the host's renderer, which this stand-in does not have
        public event EventHandler<EventArgs> DropDownOpened;
        public event EventHandler<EventArgs> DropDownClosed;
#pragma warning restore CS0067

        public RibbonCommandItemCollection MenuItems { get; } = new RibbonCommandItemCollection();
        public double Width { get => m_width; set => SetField(ref m_width, value); }
        public double MinWidth { get => m_minWidth; set => SetField(ref m_minWidth, value); }
        public double DropDownWidth { get => m_dropDownWidth; set => SetField(ref m_dropDownWidth, value); }
        public double MaxDropDownHeight { get => m_maxDropDownHeight; set => SetField(ref m_maxDropDownHeight, value); }
        public bool ShowLabel { get => m_showLabel; set => SetField(ref m_showLabel, value); }
        public bool ShowLabelInList { get => m_showLabelInList; set => SetField(ref m_showLabelInList, value); }
        public string Label { get => m_label; set => SetField(ref m_label, value); }
        public string TextPath { get => m_textPath; set => SetField(ref m_textPath, value); }
    }

    public class RibbonGallery : RibbonCombo
    {
        private GalleryDisplayMode m_displayMode;
        public GalleryDisplayMode DisplayMode { get => m_displayMode; set => SetField(ref m_displayMode, value); }
    }

    public class RibbonSeparator : RibbonItem
    {
    }

    public class RibbonPanelBreak : RibbonItem
    {
    }

    public class RibbonRowBreak : RibbonItem
    {
    }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonPropertyChangingEventArgs : EventArgs
    {
        public RibbonPropertyChangingEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; set; }
    }

    public class RibbonPropertyChangedEventArgs : EventArgs
    {
        public RibbonPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    public class RibbonItemToolTipEventArgs : EventArgs
    {
        public RibbonItemToolTipEventArgs(RibbonItem item, bool isFirstTime)
        {
            Item = item;
            IsFirstTime = isFirstTime;
        }

        public RibbonItem Item { get; }
        public bool IsFirstTime { get; }
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public object ExpandedContent { get; set; }
        public string Shortcut { get; set; }
        public ImageSource ExpandedImage { get; set; }
        public object CustomContent { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        public RibbonItem FindItem(string itemId)
        {
            return GetItemEnumerator().FirstOrDefault(i => i.Id == itemId);
        }

        // The items of the panel in order, the children of row panels in place of the row panels.
        public IEnumerable<RibbonItem> GetItemEnumerator()
        {
            foreach (var item in Items)
            {
                if (item is RibbonRowPanel row)
                {
                    foreach (var child in row.Items)
                        yield return child;
                }
                else
                {
                    yield return item;
                }
            }
        }
    }

    public class RibbonPanel
    {
        private bool m_isVisible = true;

        public event EventHandler IsVisibleChanged;

        public RibbonPanelSource Source { get; set; }
        public bool IsFloating { get; set; }
        public bool IsPinned { get; set; }
        public bool HighlightWhenCollapsed { get; set; }
        public bool HighlightPanelTitleBar { get; set; }
        public Brush CustomPanelTitleBarBackground { get; set; }
        public bool IsContextualTabThemeIgnored { get; set; }

        public bool IsVisible
        {
            get => m_isVisible;
            set
            {
                if (m_isVisible == value)
                    return;
                m_isVisible = value;
                IsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public RibbonItem FindItem(string itemId) => Source?.FindItem(itemId);
    }

    public class RibbonTab : INotifyPropertyChanged
    {
        private string m_id, m_title, m_keyTip;
        private bool m_isVisible = true, m_isActive, m_isContextualTab;
        private HighlightMode m_highlight;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get => m_id; set => SetField(ref m_id, value); }
        public string Title { get => m_title; set => SetField(ref m_title, value); }
        public string KeyTip { get => m_keyTip; set => SetField(ref m_keyTip, value); }
        public bool IsVisible { get => m_isVisible; set => SetField(ref m_isVisible, value); }
        public bool IsContextualTab { get => m_isContextualTab; set => SetField(ref m_isContextualTab, value); }
        public HighlightMode Highlight { get => m_highlight; set => SetField(ref m_highlight, value); }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        // One tab of a ribbon is active: activating this one deactivates the others.
        public bool IsActive
        {
            get => m_isActive;
            set
            {
                if (!SetField(ref m_isActive, value) || !value || Owner == null)
                    return;
                foreach (var tab in Owner)
                {
                    if (tab != this)
                        tab.IsActive = false;
                }
            }
        }

        // The ribbon whose Tabs hold this tab (set by RibbonTabCollection).
        public RibbonControl RibbonControl => Owner?.Control;

        internal RibbonTabCollection Owner { get; set; }

        public RibbonPanel FindPanel(string panelId)
        {
            return Panels.FirstOrDefault(p => p.Source != null && p.Source.Id == panelId);
        }

        public RibbonItem FindItem(string itemId, out RibbonPanel panel)
        {
            foreach (var p in Panels)
            {
                var item = p.FindItem(itemId);
                if (item != null)
                {
                    panel = p;
                    return item;
                }
            }
            panel = null;
            return null;
        }

        private bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    // The tabs of a ribbon: a tab put in knows its ribbon, a tab taken out forgets it.
    public class RibbonTabCollection : ObservableCollection<RibbonTab>
    {
        public RibbonTabCollection()
        {
        }

        internal RibbonTabCollection(RibbonControl control)
        {
            Control = control;
        }

        internal RibbonControl Control { get; }

        protected override void InsertItem(int index, RibbonTab item)
        {
            base.InsertItem(index, item);
            item.Owner = this;
        }

        protected override void SetItem(int index, RibbonTab item)
        {
            this[index].Owner = null;
            base.SetItem(index, item);
            item.Owner = this;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var tab in this)
                tab.Owner = null;
            base.ClearItems();
        }
    }
}
