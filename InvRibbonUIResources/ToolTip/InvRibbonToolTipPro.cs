using System.Windows.Documents;

namespace Autodesk.Inventor.InvRibbonUIResources.ToolTip
{
    /// <summary>
    /// The text of a rich tooltip. The content and the expanded content are either
    /// plain text or a formatted FlowDocument; the formatted one wins when both are set.
    /// </summary>
    public class InvRibbonToolTipPro
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public FlowDocument FormattedDescription { get; set; }

        public string ExpandedContent { get; set; }

        public FlowDocument FormattedExpandedContent { get; set; }
    }
}
