namespace Autodesk.Inventor.InvRibbonUIResources.ToolTip
{
    /// <summary>
    /// The rich tooltip of one command, as written in Resources/tooltips.xaml.
    /// </summary>
    public class InvRibbonToolTip
    {
        public InvRibbonToolTip()
        {
            Pro = new InvRibbonToolTipPro();
        }

        /// <summary>The command (ribbon item id) the tooltip belongs to.</summary>
        public string CommandId { get; set; }

        /// <summary>The tooltip's text: title, content and expanded content.</summary>
        public InvRibbonToolTipPro Pro { get; set; }

        /// <summary>File name of the expanded image (read by the dynamic tooltip loader).</summary>
        public string ExpandedImage { get; set; }
    }
}
