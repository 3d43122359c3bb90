/*
 * Declares a ribbon toggle button that only forwards construction to its base.
 */
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public class InvFlowRibbonToggleButton : FlowRibbonToggleButton
	{
		public InvFlowRibbonToggleButton()
			: base()
		{
		}
	}
}
