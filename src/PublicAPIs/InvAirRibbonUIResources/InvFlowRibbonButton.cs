/*
 * Declares a ribbon button that only forwards construction to its base.
 */
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public class InvFlowRibbonButton : FlowRibbonButton
	{
		public InvFlowRibbonButton()
			: base()
		{
		}
	}
}
