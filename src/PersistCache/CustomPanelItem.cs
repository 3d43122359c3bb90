using Autodesk.Inventor.InvAIRLookResources.InvFlowRibbonItemHost;

namespace Autodesk.Inventor.InvAIRLookResources.PersistCache
{
    //
    // Summary:
    //     One entry of a tab's customized user panel: a command (with its size, its text
    //     visibility and, when it comes from another ribbon, its item host) or a separator.
    public class CustomPanelItem
    {
        internal const string SeparatorId = "=separator=";

        internal CustomPanelItem(string id, bool showLargeButton, bool showText, InvFlowRibbonItemHostBase host)
        {
            Id = id;
            ShowLargeButton = showLargeButton;
            ShowText = showText;
            Host = host;
        }

        public string Id { get; }

        public bool ShowLargeButton { get; }

        public bool ShowText { get; }

        public InvFlowRibbonItemHostBase Host { get; }

        public bool IsSeparator
        {
            get { return Id == SeparatorId; }
        }
    }
}
