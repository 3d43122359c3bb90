/*
 * Ribbon panel that also owns an InvFlowRibbonItemContainer, created once in the constructor and
 * exposed read-only through InvFlowItemContainer for the panel's whole lifetime.
 */
using System.Windows;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonPanel : FlowRibbonPanel, IInvFlowRibbonItemContainer
    {
        private InvFlowRibbonItemContainer mContainer;

        public InvFlowRibbonPanel()
          : base()
        {
            mContainer = new InvFlowRibbonItemContainer();
        }

        public InvFlowRibbonItemContainer InvFlowItemContainer
        {
            get { return mContainer; }
        }
    }
}
