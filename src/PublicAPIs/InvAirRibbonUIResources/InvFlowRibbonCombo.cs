using System;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// R2008 type combo that parallels R2007 behavior.  This combo does not scroll,
	/// and also guarantees the Current item will be visible in the combo even if it means 
	/// the drop-down list needs to scroll.
	/// </summary>
	public class InvFlowRibbonCombo : FlowRibbonCombo
	{
		#region Constructor
		public InvFlowRibbonCombo()
		{
			m_labelItem = new InvFlowRibbonComboBoxLabelItem();
			m_labelItem.Id = "ID_Label_dummy";
		}
		#endregion Constructor
		#region Public Methods
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);
			InvControls.SetIsAPICreated(this, InvControls.GetIsAPICreated(source));
		}
		#endregion Public Methods
		#region Public Properties
		public InvFlowRibbonComboBoxLabelItem LabelItem
		{
			get { return m_labelItem; }
		}
		#endregion Public Properties
		#region Private Methods
		protected override void OnInitialized(object sender, EventArgs e)
		{
			base.OnInitialized(sender, e);
			foreach (RibbonCommandItem item in MenuItems)
			{
				InvFlowRibbonUtil.InitializeButton(item, false);
			}
		}
		#endregion Private Methods
		#region Private Members
		private InvFlowRibbonComboBoxLabelItem m_labelItem;
		#endregion Private Members
		
		
	}
	

}
