/*
 * Adds to the combo box an optional tooltip that follows the selected item's name. The tooltip
 * present at initialization is kept as the default; when UpdateTooltipFromCurrentName is on, each
 * selection change shows the new item's name, or restores the default when the item has no name or
 * is not an InvFlowRibbonComboBoxItem.
 */
using System;
using System.Windows;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using Media = System.Windows.Media;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonImageCombo : InvFlowRibbonComboBox
    {
        object m_DefaultTooltip;
        private bool m_bUpdateTooltipFromCurrentName;

        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);
            // Captured after base initialization, so the default is whatever tooltip the item
            // holds at that point.
            m_DefaultTooltip = ToolTip;
        }

        protected override void OnCurrentChanged(RibbonPropertyChangedEventArgs args)
        {
            base.OnCurrentChanged(args);
            // With the flag off, selection changes leave the tooltip untouched.
            if (UpdateTooltipFromCurrentName == true)
            {
                InvFlowRibbonComboBoxItem cbItem = Current as InvFlowRibbonComboBoxItem;
                if (cbItem != null && !string.IsNullOrEmpty(cbItem.Name))
                {
                    ToolTip = cbItem.Name;
                }
                else if (object.Equals(ToolTip, m_DefaultTooltip) == false)
                {
                    ToolTip = m_DefaultTooltip;
                }
            }
        }

        public bool UpdateTooltipFromCurrentName
        {
            get { return m_bUpdateTooltipFromCurrentName; }
            set { m_bUpdateTooltipFromCurrentName = value; }
        }
    }

    public class InvFlowRibbonImageComboItem : InvFlowRibbonComboBoxItem
    {

    }
}
