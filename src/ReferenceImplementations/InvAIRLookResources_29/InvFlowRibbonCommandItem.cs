using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// This class provides the InvFlowRibbonCommandItem class which represents a command.
	///
	/// The command is expected to exist in a Ribbon.FlowRibbon.FlowRibbonTabPanel.
	///
	/// <code>
	/// <Grid DataContext="{Binding Path=RibbonTabPanel, ElementName=AirLookFlowRibbonTab}">
	/// 		<ItemsControl ItemsSource="{Binding Path=Items}" Focusable="True">
	/// 			<ItemsControl.ItemTemplate>
	/// 				<DataTemplate DataType="{x:Type ...}">
	/// 					<InvFlowRibbon:InvFlowRibbonCommandItem />
	/// 				</DataTemplate>
	/// 			</ItemsControl.ItemTemplate>
	/// 		</ItemsControl>
	/// </Grid>
	/// </code>
	/// </summary>
	public class InvFlowRibbonCommandItem
		: FlowRibbonCommandItem
	{
		#region // Data members

		private bool m_bSelectable = true;

		#endregion

		#region // InvFlowRibbonCommandItem - constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public InvFlowRibbonCommandItem() { }

		#endregion // InvFlowRibbonCommandItem - constructors

		#region // Public properties

		public bool IsSelectable
		{
			set
			{
				if (m_bSelectable == value)
					return;

				m_bSelectable = value;
				NotifyPropertyChanged("IsSelectable");
			}
			get
			{
				return m_bSelectable;
			}
		}

		#endregion

	}// End InvFlowRibbonCommandItem class definition
}
