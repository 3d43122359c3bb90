namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// This class represents a ribbon combobox item.
	///
	/// Can be added to any InvFlowRibbonComboBox
	///
	/// <code>
	/// <Grid DataContext="{Binding Path=RibbonTabPanel, ElementName=InvFlowRibbonTab}">
	///   <ItemsControl ItemsSource="{Binding Path=Items}" Focusable="True">
	///     <ItemsControl.ItemTemplate>
	///       <DataTemplate DataType="{x:Type...}">
	///         <InvFlowRibbonComboBox>
	///           <InvFlowRibbonComboBoxItem .../>
	///         <InvFlowRibbonComboBox/>
	///       </DataTemplate>
	///     </ItemsControl.ItemTemplate>
	///   </ItemsControl>
	/// </Grid>
	/// </code>
	/// </summary>
	public class InvFlowRibbonComboBoxItem
		: InvFlowRibbonButton
	{
		#region // InvFlowRibbonComboBoxItem - constructors

		public InvFlowRibbonComboBoxItem() {; }

		#endregion // InvFlowRibbonComboBoxItem - constructors
	}// End InvFlowRibbonComboBoxItem class definition
}
