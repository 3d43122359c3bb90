using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// This class provides the InvFlowRibbonSeparator class which represents a simple separator/spacer between groups of items.
	///
	/// The command is expected to exist in a Ribbon.FlowRibbon.FlowRibbonTabPanel or an Autodesk.Windows.RibbonCommandItem collection
	///
	/// <code>
	/// <Grid DataContext="{Binding Path=RibbonTabPanel, ElementName=AirLookFlowRibbonTab}">
	/// 		<ItemsControl ItemsSource="{Binding Path=Items}">
	/// 			<ItemsControl.ItemTemplate>
	/// 				<DataTemplate DataType="{x:Type ...}">
	/// 					<InvFlowRibbon:InvFlowRibbonSeparator />
	/// 				</DataTemplate>
	/// 			</ItemsControl.ItemTemplate>
	/// 		</ItemsControl>
	/// </Grid>
	/// </code>
	/// </summary>
	public class InvFlowRibbonSeparator
		: FlowRibbonSeparator
	{
		#region // Constructors

		public InvFlowRibbonSeparator() {; }

		#endregion

	}// End InvFlowRibbonSeparator class definition
}
