/*
 * Declares a ribbon menu button that only forwards construction to its base.
 */
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public class InvFlowRibbonMenuButton : FlowRibbonMenuButton
	{
		public InvFlowRibbonMenuButton()
			: base()
		{
		}
	}
}
