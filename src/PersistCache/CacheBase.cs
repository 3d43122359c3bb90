using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources.PersistCache
{
    //
    // Summary:
    //     What InvRibbonPersistMgr read from a ribbon customization for one ribbon (RibbonId).
    //     The Cache methods only keep that data and touch no WPF type; ApplyChanges puts it
    //     on FlowRibbonControl.GetRibbonById(RibbonId). A ribbon, tab, panel or item that is
    //     not there is skipped.
    public abstract class CacheBase
    {
        protected CacheBase(string ribbonId)
        {
            RibbonId = ribbonId;
        }

        public string RibbonId { get; }

        public abstract void ApplyChanges();

        // The flow panel source of the panel panelId on the tab tabId of this cache's ribbon, null when one of them is not there.
        protected FlowRibbonPanelSource FindPanelSource(string tabId, string panelId)
        {
            var ribbon = FlowRibbonControl.GetRibbonById(RibbonId) as InvFlowRibbonControl;
            RibbonPanel panel = ribbon == null ? null : ribbon.GetRibbonPanelById(tabId, panelId);
            return panel == null ? null : panel.Source as FlowRibbonPanelSource;
        }
    }
}
