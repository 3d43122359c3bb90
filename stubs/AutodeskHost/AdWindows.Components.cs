// Host stand-in for Autodesk AdWindows (Autodesk.Windows): ComponentManager and its settings, the application
// menu, the host-side interfaces, and RibbonControl (the only WPF element of the model). Only the members the
// library calls; nothing here draws.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Windows
{
    public enum QuickAccessToolBarLocation { OutsideRibbon, BelowRibbon }
    public enum RibbonAutoHideMode { None, AutoHide }
    public enum RibbonContextMenuTarget { RibbonItem, RibbonPanel, RibbonTab }

    public interface ICookieGenerator
    {
        string GenerateCookie(object obj);
    }

    public interface IComponentHostService
    {
        void InvokeHelp(object sender);
    }

    public interface IContextMenuHandler
    {
        void RibbonControl_ContextMenuOpened(object sender, RibbonContextMenuEventArgs e);
        void RibbonControl_ContextMenuClosed(object sender, RibbonContextMenuEventArgs e);
    }

    public interface IPersistentObjectSource
    {
        object GetObjectFromCookie(string cookie);
        string GetCookieForObject(object obj);
    }

    // Implemented by the host's search box: it receives the results of an ISearchable.
    public interface ISearchResults
    {
        bool IsCanceled { get; }
        void Add(RibbonItem result);
    }

    public interface ISearchable
    {
        void Search(string searchText, ISearchResults feedback);
    }

    public class RibbonContextMenuEventArgs : EventArgs
    {
        public RibbonContextMenuEventArgs(RibbonItem item, ContextMenu contextMenu, RibbonContextMenuTarget target)
        {
            Item = item;
            ContextMenu = contextMenu;
            Target = target;
        }

        public RibbonItem Item { get; }
        public ContextMenu ContextMenu { get; }
        public RibbonContextMenuTarget Target { get; }
    }

    public class ComponentFontSettings
    {
        public FontFamily ComponentFontFamily { get; set; }
        public double ComponentFontSize { get; set; }
    }

    public class ComponentSettings
    {
        public QuickAccessToolBarLocation QuickAccessToolBarLocation { get; set; }
    }

    public class MenuContent
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class ApplicationMenu
    {
        public MenuContent MenuContent { get; } = new MenuContent();
        public ICommand CommandHandler { get; set; }
        public bool IsOpen { get; set; }
    }

    public static class GlobalCommandHandler
    {
        // No translation table is registered in this stand-in: a ribbon item id is its own command name.
        public static string TranslateCommandId(string id) => id;
    }

    // The framework's global services: the host sets the generator, the services and the command handler.
    public static class ComponentManager
    {
#pragma warning disable CS0067 // raised by the host's tooltip renderer, which this stand-in does not have
        public static event EventHandler ToolTipOpened;
        public static event EventHandler ToolTipClosed;
#pragma warning restore CS0067

        public static RibbonControl Ribbon { get; internal set; }
        public static QuickAccessToolBarSource QuickAccessToolBar { get; } = new QuickAccessToolBarSource();
        public static ApplicationMenu ApplicationMenu { get; } = new ApplicationMenu();
        public static ICookieGenerator CookieGenerator { get; set; }
        public static IComponentHostService HostService { get; set; }
        public static ICommand CommandHandler { get; set; }
        public static ComponentFontSettings FontSettings { get; } = new ComponentFontSettings();
        public static ComponentSettings Settings { get; } = new ComponentSettings();

        public static QuickAccessToolBarLocation QuickAccessToolBarLocation
        {
            get => Settings.QuickAccessToolBarLocation;
            set => Settings.QuickAccessToolBarLocation = value;
        }
    }

    // The ribbon element. Its tabs know it once added to Tabs; the first ribbon made is ComponentManager.Ribbon
    // until the host makes another one current (FlowRibbonControl.SetCurrentRibbon).
    public class RibbonControl : Control
    {
        public RibbonControl()
        {
            Tabs = new RibbonTabCollection(this);
            if (ComponentManager.Ribbon == null)
                ComponentManager.Ribbon = this;
        }

        public string Id { get; set; }
        public RibbonTabCollection Tabs { get; }
        public RibbonAutoHideMode AutoHideMode { get; set; }
    }
}
