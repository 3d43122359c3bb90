// Host stand-in for Autodesk AdWindows (Autodesk.Windows.ToolBars): the tool bar sources and the quick access
// tool bar, whose state is saved and loaded as <Content><Items><Item Cookie="..."/>...</Items></Content>.
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Windows.ToolBars
{
    public class ToolBarSource
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class QuickAccessToolBarSource : ToolBarSource
    {
        // The cookie the tool bar itself gives a separator it holds.
        private const string SeparatorCookie = "RibbonSeparator";

        // The built-in commands (undo, redo...) the host puts on the tool bar.
        public RibbonItemCollection StandardCommands { get; } = new RibbonItemCollection();

        // When set on ComponentManager.QuickAccessToolBar, it turns the items of any tool bar into cookies and back
        // (SaveState, LoadState); else the items' own cookies are used.
        public IPersistentObjectSource PersistenceOverride { get; set; }

        // One <Item Cookie="..."/> per item in order; items the persistence source gives no cookie are left out.
        public string SaveState()
        {
            var items = new XElement("Items");
            IPersistentObjectSource persistenceOverride = ComponentManager.QuickAccessToolBar.PersistenceOverride;
            foreach (var item in Items)
            {
                string cookie = persistenceOverride != null
                    ? persistenceOverride.GetCookieForObject(item)
                    : item is RibbonSeparator ? SeparatorCookie : item.Cookie;
                if (cookie != null)
                    items.Add(new XElement("Item", new XAttribute("Cookie", cookie)));
            }
            return new XElement("Content", items).ToString(SaveOptions.DisableFormatting);
        }

        // Rebuilds Items from the cookies in order; a cookie nothing answers to is skipped.
        public void LoadState(string xml)
        {
            var root = XElement.Parse("<Root>" + xml + "</Root>");
            var cookies = root.Elements("Content").Elements("Items").Elements()
                .Select(e => (string)e.Attribute("Cookie")).Where(c => c != null).ToList();
            var known = Items.Concat(StandardCommands).ToList();
            IPersistentObjectSource persistenceOverride = ComponentManager.QuickAccessToolBar.PersistenceOverride;
            Items.Clear();
            foreach (var cookie in cookies)
            {
                object obj = persistenceOverride != null
                    ? persistenceOverride.GetObjectFromCookie(cookie)
                    : known.FirstOrDefault(i => i.Cookie == cookie);
                if (obj == null && cookie == SeparatorCookie)
                    obj = new RibbonSeparator();
                if (obj is RibbonItem item && !Items.Contains(item))
                    Items.Add(item);
            }
        }
    }
}
