using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>
    /// The state of one InvFlowRibbonSearcher.Search call: the patterns built from the typed text,
    /// where the searcher currently is, and the results found so far.
    /// </summary>
    internal class InvSearchResultContext
    {
        private readonly ISearchResults m_feedback;
        private readonly string m_searchText;
        private readonly string m_portionMatch;
        private readonly string m_exactlyMatch;
        private readonly List<string> m_keywords;
        private readonly List<InventorSearchResult> m_results;
        private InvSearchLocationRibbonBar m_location;

        public InvSearchResultContext(string searchText, ISearchResults feedback)
        {
            if (feedback == null)
                throw new ArgumentNullException("feedback");

            m_feedback = feedback;

            // each typed word on its own, escaped (the searcher wraps them in \b..\b itself)
            m_keywords = (searchText ?? string.Empty)
                .Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => Regex.Escape(k))
                .ToList();

            // the typed text anywhere, even inside a word (Partly); as whole word(s) (Portion); as the whole
            // text (Exactly). Any run of white space matches any other: button texts break lines with "\r".
            m_searchText = string.Join(@"\s+", m_keywords);
            m_portionMatch = @"(?<!\w)" + m_searchText + @"(?!\w)";
            m_exactlyMatch = @"^\s*" + m_searchText + @"\s*\z";

            m_results = new List<InventorSearchResult>();
            IsRibbonTabVisible = true;
        }

        public string SearchText
        {
            get { return m_searchText; }
        }

        public string SearchTextPortionMatch
        {
            get { return m_portionMatch; }
        }

        public string SearchTextExactlyMatch
        {
            get { return m_exactlyMatch; }
        }

        public List<string> SearchTestSeparateKeywords
        {
            get { return m_keywords; }
        }

        public SearchResultSource Container { get; set; }

        public bool IsRibbonTabVisible { get; set; }

        public bool IsSearchCanceled
        {
            get { return m_feedback.IsCanceled; }
        }

        /// <summary>Where the searcher is on the ribbon; created on first use.</summary>
        public InvSearchLocationRibbonBar LocationRibbonBar
        {
            get
            {
                if (m_location == null)
                    m_location = new InvSearchLocationRibbonBar();
                return m_location;
            }
        }

        public InventorSearchResult.GroupType ResultGroupType { get; set; }

        public InvFlowRibbonSearcher.MatchRate ResultMatchRate { get; set; }

        public List<InventorSearchResult> SearchResults
        {
            get { return m_results; }
        }

        /// <summary>
        /// A copy of the current location for the result just found. An application menu item has no
        /// tab or panel: its copy keeps only the item, so the tab and panel left over from the ribbon
        /// walk are not flashed for it (the location is not valid and Show does nothing).
        /// </summary>
        public InvFlowRibbonSearchLocation CreateCorrectLocation()
        {
            if (Container == SearchResultSource.Menu)
            {
                InvSearchLocationRibbonBar menuLocation = new InvSearchLocationRibbonBar();
                menuLocation.RibItem = LocationRibbonBar.RibItem;
                menuLocation.ItemParent = LocationRibbonBar.ItemParent;
                return menuLocation;
            }
            return new InvSearchLocationRibbonBar(LocationRibbonBar);
        }

        /// <summary>
        /// Hands the results to the host: best matches before related results, then the better match
        /// rate (lower value), then the more used command (higher CIP number; 0 means no data), then
        /// the order they were found in.
        /// </summary>
        public void SortResultsToFeedback()
        {
            IEnumerable<InventorSearchResult> sorted = m_results
                .OrderBy(r => r.ResultGroupType)
                .ThenBy(r => r.ResultMatchRate)
                .ThenByDescending(r => r.CIPNumber);

            foreach (InventorSearchResult result in sorted)
            {
                if (IsSearchCanceled)
                    break;

                m_feedback.Add(result);
            }
        }
    }
}
