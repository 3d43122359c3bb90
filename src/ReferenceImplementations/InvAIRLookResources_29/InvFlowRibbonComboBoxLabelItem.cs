namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// This class represents a label item inside a combobox.
	///
	/// Must be added to any InvFlowRibbonComboBox
	///
	/// <code>
	/// <Grid DataContext="{Binding Path=RibbonTabPanel, ElementName=InvFlowRibbonTab}">
	///   <ItemsControl ItemsSource="{Binding Path=Items}" Focusable="True">
	///     <ItemsControl.ItemTemplate>
	///       <DataTemplate DataType="{x:Type...}">
	///         <InvFlowRibbonComboBox>
	///           <InvFlowRibbonComboBoxLabelItem .../>
	///         <InvFlowRibbonComboBox/>
	///       </DataTemplate>
	///     </ItemsControl.ItemTemplate>
	///   </ItemsControl>
	/// </Grid>
	/// </code>
	/// </summary>
	public class InvFlowRibbonComboBoxLabelItem
		: InvFlowRibbonButton
	{
		#region // InvFlowRibbonComboBoxLabelItem - constructors

		public InvFlowRibbonComboBoxLabelItem() {; }

		#endregion // InvFlowRibbonComboBoxLabelItem - constructors
	}// End InvFlowRibbonComboBoxLabelItem class definition
}
