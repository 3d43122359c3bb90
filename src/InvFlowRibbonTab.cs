using System.ComponentModel;
using System.Linq;
using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources
{
    //
    // Summary:
    //     A ribbon tab that can hold a customized user panel (InvFlowRibbonCustomPanel).
    public class InvFlowRibbonTab : FlowRibbonTab
    {
        //
        // Summary:
        //     The tab's customized user panel, null when it has none.
        public InvFlowRibbonCustomPanel GetCustomizedUserPanel()
        {
            return Panels.OfType<InvFlowRibbonCustomPanel>().FirstOrDefault();
        }

        //
        // Summary:
        //     Refreshes the user panel's items whose text was not loaded whenever the tab becomes active.
        //     Calling it again does not subscribe twice.
        public void AddPropertyChangedHandler()
        {
            PropertyChanged -= InvFlowRibbonTab_PropertyChanged;
            PropertyChanged += InvFlowRibbonTab_PropertyChanged;
        }

        private void InvFlowRibbonTab_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IsActive) || !IsActive)
                return;

            InvFlowRibbonCustomPanel userPanel = GetCustomizedUserPanel();
            if (userPanel != null)
                userPanel.UpdateItems(false);
        }
    }
}
