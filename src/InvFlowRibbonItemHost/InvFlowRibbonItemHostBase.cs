using System.Xml;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources.InvFlowRibbonItemHost
{
    //
    // Summary:
    //     Where an item of a customized user panel comes from when it is not on the ribbon
    //     that holds the panel: the host ribbon, and the tab and panel of the item there.
    //     The custom panel copies the item's text, tooltip and images from it (UpdateItems).
    public class InvFlowRibbonItemHostBase
    {
        private const string SourceRibbonIdAttribute = "SourceRibbonID";

        public InvFlowRibbonItemHostBase(string ribbonId, string tabId, string panelId)
        {
            RibbonId = ribbonId;
            TabId = tabId;
            PanelId = panelId;
        }

        public string RibbonId { get; }

        public string TabId { get; }

        public string PanelId { get; }

        //
        // Summary:
        //     Writes the host as attributes of the InvCustomItem element.
        public void SaveToXML(XmlElement element)
        {
            if (element == null || string.IsNullOrEmpty(RibbonId))
                return;

            element.SetAttribute(SourceRibbonIdAttribute, RibbonId);
            if (!string.IsNullOrEmpty(TabId))
                element.SetAttribute(UISettingConsts.SETTING_SOURCETABID, TabId);
            if (!string.IsNullOrEmpty(PanelId))
                element.SetAttribute(UISettingConsts.SETTING_SOURCEPANELID, PanelId);
        }

        //
        // Summary:
        //     Reads the host SaveToXML wrote; null when the element names no host ribbon.
        public static InvFlowRibbonItemHostBase LoadFromXML(XmlElement element)
        {
            if (element == null)
                return null;

            string ribbonId = element.GetAttribute(SourceRibbonIdAttribute);
            if (string.IsNullOrEmpty(ribbonId))
                return null;

            return new InvFlowRibbonItemHostBase(ribbonId,
                element.GetAttribute(UISettingConsts.SETTING_SOURCETABID),
                element.GetAttribute(UISettingConsts.SETTING_SOURCEPANELID));
        }

        //
        // Summary:
        //     The item on the host ribbon, null when that ribbon is not loaded or lacks the item.
        public RibbonItem FindItem(string itemId)
        {
            var ribbon = FlowRibbonControl.GetRibbonById(RibbonId) as InvFlowRibbonControl;
            return FindOnRibbon(ribbon, itemId, TabId, PanelId);
        }

        // Finds itemId in the panel panelId of the tab tabId when both are given and hold it, else in any
        // panel of the ribbon but the customized user panels (they hold copies).
        internal static RibbonItem FindOnRibbon(InvFlowRibbonControl ribbon, string itemId, string tabId, string panelId)
        {
            if (ribbon == null || string.IsNullOrEmpty(itemId))
                return null;

            RibbonPanel panel = string.IsNullOrEmpty(tabId) || string.IsNullOrEmpty(panelId) ? null : ribbon.GetRibbonPanelById(tabId, panelId);
            RibbonItem item = panel == null ? null : ribbon.FindRibbonItemById(itemId, panel);
            if (item != null)
                return item;

            foreach (RibbonTab aTab in ribbon.Tabs)
            {
                foreach (RibbonPanel aPanel in aTab.Panels)
                {
                    if (aPanel is InvFlowRibbonCustomPanel)
                        continue;

                    item = ribbon.FindRibbonItemById(itemId, aPanel);
                    if (item != null)
                        return item;
                }
            }
            return null;
        }
    }
}
