/*
 * Panel source that, right before each reflow, matches a flow item's visibility to its
 * availability, marking items it hides with a forced-off flag so it can show them again later.
 */
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonPanelSource : FlowRibbonPanelSource
    {
        protected override void RightBeforeReflow(RibbonItem item)
        {
            SetVisibility(item);
        }

        private static void SetVisibility(RibbonItem item)
        {
            if (item is IFlowRibbonItem)
            {
                if (InvControls.GetItemAvailable(item))
                {
                    // An available but hidden item is shown again only if its forced-off flag is
                    // set; an item hidden without that flag stays hidden.
                    if (!item.IsVisible && InvControls.GetForcedOff(item))
                    {
                        InvControls.SetForcedOff(item, false);
                        item.IsVisible = true;
                    }
                }
                else
                {
                    if (item.IsVisible)
                    {
                        InvControls.SetForcedOff(item, true);
                        item.IsVisible = false;
                    }
                }
            }
        }
    }
}
