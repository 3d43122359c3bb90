using System.Collections.Generic;
using System.Windows.Markup;

namespace Autodesk.Inventor.InvRibbonUIResources.ToolTip
{
    /// <summary>
    /// Root of Resources/tooltips.xaml: the tooltips are its direct children.
    /// </summary>
    [ContentProperty("Items")]
    public class InvRibbonToolTipRoot
    {
        private readonly List<InvRibbonToolTip> m_items = new List<InvRibbonToolTip>();

        public List<InvRibbonToolTip> Items
        {
            get { return m_items; }
        }
    }
}
