using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// This class provides the InvFlowRibbonMenuItem class which represents a sub menu item.
	///
	/// <code>
	/// <InvFlowRibbonMenuItem DialogLauncherClick="{m:EventBinding InvFlowRibbonTab.FlowRibbonTabPanelDialogLauncherClick}" Id="IH_APPEARANCE_FLYOUT">
	/// 	<InvFlowRibbon:InvFlowRibbonCommandItem />
	/// </InvFlowRibbonMenuItem>
	/// </code>
	/// </summary>
	public class InvFlowRibbonMenuItem
		: FlowRibbonMenuItem
	{
		public bool AllowCustomized
		{
			get;
			set;
		} = true;

		#region // InvFlowRibbonMenuItem - constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public InvFlowRibbonMenuItem() { }

		#endregion
	}
}
