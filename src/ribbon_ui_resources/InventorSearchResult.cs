using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>
    /// One hit of InvFlowRibbonSearcher: a copy of the found ribbon item plus where it is and how well it matched.
    /// </summary>
    public class InventorSearchResult : RibbonItem
    {
        public enum GroupType
        {
            BestMatch,
            RelatedResult
        }

        public string GroupName { get; set; }

        /// <summary>"tab > panel > item" (or "Application Menu > ..." for menu items).</summary>
        public string Path { get; set; }

        public SearchResultSource SearchResultSource { get; set; }

        public GroupType ResultGroupType { get; set; }

        public InvFlowRibbonSearcher.MatchRate ResultMatchRate { get; set; }

        public InvFlowRibbonSearchLocation Location { get; set; }

        /// <summary>How often the command is used (Properties.Resources.FindCommandCIPData); 0 = no data.</summary>
        public int CIPNumber { get; set; }

        public InvFlowRibbonSplitButton HostSplitButton { get; set; }

        /// <summary>Called by the host's search box when the user picks this result: flashes its panel.</summary>
        public void ShowLocation()
        {
            if (Location != null)
                InvFlowRibbonSearchIndicator.Inst.Show(Location);
        }
    }
}
