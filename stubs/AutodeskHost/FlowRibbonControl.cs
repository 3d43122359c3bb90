// Host stand-in for Autodesk FlowRibbon (Autodesk.Ribbon.FlowRibbon): FlowRibbonControl, the ribbon element with
// its static registry, tab lookup and layout state (SaveState/LoadState). Only the members the library calls.
// It has no renderer: layout-only calls do no drawing work, as their comments say.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Autodesk.Windows;

namespace Autodesk.Ribbon.FlowRibbon
{
    public class FlowRibbonControl : RibbonControl
    {
        private static readonly List<FlowRibbonControl> s_ribbons = new List<FlowRibbonControl>();
        private static FlowRibbonControl s_current;
        private static RibbonAppearance s_appearance;
        private readonly List<IContextMenuHandler> m_contextMenuHandlers = new List<IContextMenuHandler>();
        private bool m_needsReflow = true;

        public FlowRibbonControl()
        {
            s_ribbons.Add(this);
        }

        public static IEnumerable<FlowRibbonControl> Ribbons() => s_ribbons.ToList();

        public static FlowRibbonControl CurrentRibbon() => s_current;

        public static void SetCurrentRibbon(FlowRibbonControl ribbon)
        {
            s_current = ribbon;
            if (ribbon != null)
                ComponentManager.Ribbon = ribbon;
        }

        public static FlowRibbonControl GetRibbonById(string id) => s_ribbons.FirstOrDefault(r => r.Id == id);

        public static RibbonAppearance GetRibbonAppearance() => s_appearance;

        public static void SetRibbonAppearance(RibbonAppearance appearance)
        {
            if (s_appearance == appearance)
                return;
            s_appearance = appearance;
            FlowRibbonEvents.Instance.RaiseRibbonAppearanceChanged(appearance);
        }

        public static void SetNeedToReflowAllRibbons()
        {
            foreach (var ribbon in s_ribbons)
                ribbon.m_needsReflow = true;
        }

        public RibbonTab ActiveTab => Tabs.FirstOrDefault(t => t.IsActive);
        public Orientation RibbonOrientation { get; set; } = Orientation.Horizontal;

        // The list button of the ribbon's minimize modes, when the host gives one.
        public RibbonItem MinimizeButtonSource { get; set; }

        public ObservableCollection<RibbonPanel> FloatingPanels =>
            new ObservableCollection<RibbonPanel>(Tabs.SelectMany(t => t.Panels).Where(p => p.IsFloating));

        public RibbonTab FindTab(string tabId) => Tabs.FirstOrDefault(t => t.Id == tabId);

        public double MeasureTextWidth(string text)
        {
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                typeface, FontSize, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            return formatted.WidthIncludingTrailingWhitespace;
        }

        // No other panel is measured here (nothing is laid out), so a panel may take the whole width.
        public double CalculateMaxAvailableWidthForPanel(double width, FlowRibbonPanelSource panelSource) => width;

        // Reflowing runs the panel sources' RightBeforeReflow hooks; the sizing itself is renderer work.
        public void ReflowPanel(RibbonPanel panel, bool resize)
        {
            (panel?.Source as FlowRibbonPanelSource)?.Reflow();
        }

        public void ReflowTabs() => ReflowTabs(true, true);

        // force: even when nothing asked for a reflow; hiddenTabs: the tabs not shown too.
        public void ReflowTabs(bool force, bool hiddenTabs)
        {
            if (!force && !m_needsReflow)
                return;
            m_needsReflow = false;
            foreach (var tab in Tabs.Where(t => hiddenTabs || t.IsVisible).ToList())
            {
                foreach (var panel in tab.Panels.ToList())
                    ReflowPanel(panel, false);
            }
        }

        // Pure layout work of the renderer: nothing to do without one.
        public void ResetHeight()
        {
        }

        public void AddContextMenuHandler(IContextMenuHandler handler)
        {
            if (handler != null)
                m_contextMenuHandlers.Add(handler);
        }

        // Shows the ribbon's context menu: the registered handlers adjust it; true when the host handled it instead.
        protected virtual bool HostContextMenu(RibbonContextMenuEventArgs e)
        {
            foreach (var handler in m_contextMenuHandlers)
                handler.RibbonControl_ContextMenuOpened(this, e);
            return false;
        }

        // Hooks for the host: the framework handles and records nothing itself.
        public virtual bool AppearanceChanged(int appearance) => false;

        public virtual bool RecordCIP_RibbonAppearance(int ribbonAppearance) => false;

        public virtual void TogglePanelVisibility(string panelName, bool hidePanel)
        {
        }

        // <RibbonControl><Tabs><Tab Cookie="Tab=ID" IsVisible IsActive><Panel Cookie="Panel=ID" IsVisible IsFloating/>
        // ...</Tab></Tabs></RibbonControl>; every tab and panel carries the same attributes.
        public string SaveState()
        {
            var tabs = new XElement("Tabs");
            foreach (var tab in Tabs)
            {
                var tabElement = new XElement("Tab",
                    new XAttribute("Cookie", TabCookie(tab)),
                    new XAttribute("IsVisible", tab.IsVisible),
                    new XAttribute("IsActive", tab.IsActive));
                foreach (var panel in tab.Panels)
                {
                    tabElement.Add(new XElement("Panel",
                        new XAttribute("Cookie", PanelCookie(panel)),
                        new XAttribute("IsVisible", panel.IsVisible),
                        new XAttribute("IsFloating", panel.IsFloating)));
                }
                tabs.Add(tabElement);
            }
            return new XElement("RibbonControl", tabs).ToString(SaveOptions.DisableFormatting);
        }

        // Puts the listed tabs, and the listed panels in each, first and in the listed order, applies their
        // flags, skips the cookies of tabs and panels the ribbon does not have, then reflows.
        public void LoadState(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return;
            var root = XElement.Parse(xml.Trim());
            int tabIndex = 0;
            foreach (var tabElement in root.Elements("Tabs").Elements("Tab"))
            {
                var tab = Tabs.FirstOrDefault(t => TabCookie(t) == (string)tabElement.Attribute("Cookie"));
                if (tab == null)
                    continue;
                Tabs.Move(Tabs.IndexOf(tab), tabIndex++);
                tab.IsVisible = Flag(tabElement, "IsVisible", tab.IsVisible);
                tab.IsActive = Flag(tabElement, "IsActive", tab.IsActive);
                int panelIndex = 0;
                foreach (var panelElement in tabElement.Elements("Panel"))
                {
                    var panel = tab.Panels.FirstOrDefault(p => PanelCookie(p) == (string)panelElement.Attribute("Cookie"));
                    if (panel == null)
                        continue;
                    tab.Panels.Move(tab.Panels.IndexOf(panel), panelIndex++);
                    panel.IsVisible = Flag(panelElement, "IsVisible", panel.IsVisible);
                    panel.IsFloating = Flag(panelElement, "IsFloating", panel.IsFloating);
                }
            }
            ReflowTabs();
        }

        private static string TabCookie(RibbonTab tab) => ComponentManager.CookieGenerator?.GenerateCookie(tab) ?? "Tab=" + tab.Id;

        private static string PanelCookie(RibbonPanel panel) => ComponentManager.CookieGenerator?.GenerateCookie(panel) ?? "Panel=" + panel.Source?.Id;

        private static bool Flag(XElement element, string name, bool current)
        {
            return bool.TryParse((string)element.Attribute(name), out bool value) ? value : current;
        }
    }
}
