using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Inventor.InvRibbonUIResources;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonSearcher : ISearchable
    {
        #region public types

        public enum MatchRate : int
        {
            ExactlyMatch = 1,
            PortionMatchAtBeginning = 2,
            PortionMatchAtMidOrEnd = 3,
            PartlyMatchAtBeginning = 4,
            PartlyMatchAtMidOrEnd = 5,
            SeparatePortionMatch = 6,
            SeparatePartlyMatch = 7,
            TagPortionMatch = 18,
            CmdParamPortionMatch = 18, 
            TooltipPortionMatch = 19,
            NotMatch = 255
        }

        #endregion

        #region methods

        public void Search(String searchText, ISearchResults feedback)
        {
            try
            {
                if (searchText == null || feedback == null)
                    return;

                searchText = searchText.Trim();
                if (searchText.Length == 0)
                    return;

                InvSearchResultContext ctx = new InvSearchResultContext(searchText, feedback);
                this.SearchInRibbon(ctx);
                this.SearchInAppMenu(ctx);
                ctx.SortResultsToFeedback();
            }
            catch (Exception)
            {
#if DEBUG
                throw;
#endif
            }
        }

        #endregion

        #region fields

        private static InvFlowRibbonSearcher s_Inst;
        private RibbonTabCollection mTabs;
        private MenuContent mMenuContent;
        private InvFlowRibbonSearchCIPData mCIPData;
        private String mActiveRibbonId;

        private string m_groupBestMatches = ResourceModules.StringResources["SearchResult_BestMatches"] as string;
        private string m_groupRelatedResults = ResourceModules.StringResources["SearchResult_RelatedResults"] as string; 
        private string m_itemPathAppMenu = ResourceModules.StringResources["SearchResult_ApplicationMenu"] as string;

        #endregion

        #region protected methods

        private InvFlowRibbonSearcher()
        {
            this.mTabs = null;
            this.mMenuContent = null;
            this.mCIPData = new InvFlowRibbonSearchCIPData();
            this.mActiveRibbonId = "";
            m_CachedTooltip = new Dictionary<string, string>();
            m_CachedTooltipTitle = new Dictionary<string, string>();
        }

        #endregion

        #region internal methods

        internal void SetCurrentTabs(RibbonTabCollection tabs)
        {
            this.mTabs = tabs;
        }

        #endregion

        #region private methods

        private void SearchInRibbon(InvSearchResultContext ctx)
        {
            if (this.mTabs == null)
                return;

            ctx.Container = SearchResultSource.Ribbon;

            FlowRibbonControl currentRibbon = FlowRibbonControl.CurrentRibbon();
            if (currentRibbon != null)
                this.mActiveRibbonId = currentRibbon.Id;
            else
                this.mActiveRibbonId = "";

            foreach (RibbonTab tab in this.mTabs)
            {
                if (ctx.IsSearchCanceled)
                    break;

                this.SearchInRibbonTab(tab, ctx);
            }
        }

        private void SearchInRibbonTab(RibbonTab tab, InvSearchResultContext ctx)
        {
            FlowRibbonTab flowTab = tab as FlowRibbonTab;
            if (flowTab == null || flowTab.HasAvailablePanels == false)
            {
                return;
            }
            ctx.IsRibbonTabVisible = tab.IsVisible;
            ctx.LocationRibbonBar.RibTab = tab;

            foreach (RibbonPanel panel in tab.Panels)
            {
                if (ctx.IsSearchCanceled)
                    break;

                this.SearchInRibbonPanel(panel, ctx, tab.Title);
            }
        }

        private void SearchInRibbonPanel(RibbonPanel panel, InvSearchResultContext ctx, string itemPath)
        {
            if (panel == null || panel.Source == null)
                return;

            ctx.LocationRibbonBar.RibPanel = panel;
            RibbonPanelSource panelSource = panel.Source;

            //format the search result path string
            string panelPath = FormatSearchResultPath(itemPath, panelSource.Title);

            foreach (RibbonItem item in panelSource.GetItemEnumerator())
            {
                if (ctx.IsSearchCanceled)
                    break;

                this.SearchInRibbonItem(item, ctx, panelPath);
            }
        }

        private void SearchInRibbonItem(RibbonItem item, InvSearchResultContext ctx, string itemPath)
        {
            try
            {
                if (item is RibbonSeparator || item is RibbonRowBreak || item is RibbonPanelBreak)
                    return;

                InventorSearchResult searchRet = null;

                //check if item satisfy the search conditions
                if (this.CanExecuteItem(item) && this.SearchItem(item, ctx))
                {
                    ctx.LocationRibbonBar.RibItem = item;

                    string selText = !string.IsNullOrEmpty(item.Name) ? item.Name : item.Text;
                    itemPath = FormatSearchResultPath(itemPath, selText);

                    //Create the search result object base on the item
                    searchRet = this.CreateSearchResult(ctx, item, itemPath);
                }

                //process item's subItems
                if (item is RibbonMenuItem)
                {
                    RibbonMenuItem menuItem = item as RibbonMenuItem;

                    //format the search result path string
                    string selText = !string.IsNullOrEmpty(menuItem.Name) ? menuItem.Name : menuItem.Text;
                    string subPath = FormatSearchResultPath(itemPath, selText);

                    foreach (RibbonItem subItem in menuItem.Items)
                    {
                        if (ctx.IsSearchCanceled)
                            return;

                        ctx.LocationRibbonBar.ItemParent = menuItem;
                        this.SearchInRibbonItem(subItem, ctx, subPath);
                    }
                    ctx.LocationRibbonBar.ItemParent = null;
                }

                if (item is RibbonListButton)
                {
                    if (searchRet != null) //split button
                    {
                        InvFlowRibbonSplitButton sb = item as InvFlowRibbonSplitButton;
                        if (sb != null && sb.IsSplit)
                        {
                            //because it is the split button
                            //when user click the search result we highlight the host split button
                            searchRet.HostSplitButton = sb;
                        }
                    }

                    RibbonListButton listBtn = item as RibbonListButton;

                    //format the search result path string
                    string selText = !string.IsNullOrEmpty(listBtn.Name) ? listBtn.Name : listBtn.Text;
                    string subPath = FormatSearchResultPath(itemPath, selText);

                    foreach (RibbonItem subItem in listBtn.Items)
                    {
                        if (ctx.IsSearchCanceled)
                            return;

                        ctx.LocationRibbonBar.ItemParent = listBtn;
                        this.SearchInRibbonItem(subItem, ctx, subPath);
                    }
                    ctx.LocationRibbonBar.ItemParent = null;
                }

                if (item is RibbonCombo)
                {
                    RibbonCombo combo = item as RibbonCombo;

                    //format the search result path string
                    string selText = !string.IsNullOrEmpty(combo.Name) ? combo.Name : combo.Text;
                    string subPath = FormatSearchResultPath(itemPath, selText);

                    foreach (RibbonItem subItem in combo.MenuItems)
                    {
                        if (ctx.IsSearchCanceled)
                            return;

                        ctx.LocationRibbonBar.ItemParent = combo;
                        this.SearchInRibbonItem(subItem, ctx, subPath);
                    }

                    foreach (RibbonItem subItem in combo.Items)
                    {
                        if (ctx.IsSearchCanceled)
                            return;

                        ctx.LocationRibbonBar.ItemParent = combo;
                        this.SearchInRibbonItem(subItem, ctx, subPath);
                    }
                    ctx.LocationRibbonBar.ItemParent = null;
                }
            }
            catch (Exception)
            { }
        }

        ///<Summary>Determine if the item satisfy the search conditions
        ///If satisfied, determin its search result group type
        ///</Summary>
        private bool SearchItem(RibbonItem item, InvSearchResultContext ctx)
        {
            if (this.CheckBestMatch(item, ctx))
            {
                ctx.ResultGroupType = InventorSearchResult.GroupType.BestMatch;
                return true;
            }

            if (this.CheckRelatedResult(item, ctx))
            {
                ctx.ResultGroupType = InventorSearchResult.GroupType.RelatedResult;
                return true;
            }

            return false;
        }

        //check "BestMatch" properties of the item, such as its name and its text
        private bool CheckBestMatch(RibbonItem item, InvSearchResultContext ctx)
        {
            MatchRate matchRate1 = MatchRate.NotMatch;
            MatchRate matchRate2 = MatchRate.NotMatch;
            MatchRate matchRate3 = MatchRate.NotMatch;
            MatchRate finalMatchRate = MatchRate.NotMatch;

            //first, check the item name, if item name is not null, search for it
            //otherwise, search its text
            if (!string.IsNullOrEmpty(item.Name))
            {               
                matchRate2 = this.SearchTextExists(item.Name, ctx);
                matchRate1 = this.SearchTextExists(item.Text, ctx);

                //make sure the matchRate1 could not conside higer than matchRate2
                if (matchRate1 != MatchRate.NotMatch)       
                {
                    matchRate1 = matchRate1 + 2;
                }

                finalMatchRate = matchRate1 < matchRate2 ? matchRate1 : matchRate2;
            }
            else
            {
                finalMatchRate = this.SearchTextExists(item.Text, ctx);
            }

            string firstLevelTooltip = "";
            string toolTipTitle = "";      
            if (GetCachedTooltip(item, out firstLevelTooltip, out toolTipTitle) && !string.IsNullOrEmpty(toolTipTitle))
            {
                matchRate3 = this.SearchTextExists(toolTipTitle, ctx);
                if (matchRate3 != MatchRate.NotMatch)//make sure the matchRate3 could not conside higer than finalMatchRate
                {
                    matchRate3 = matchRate3 + 2; 
                }
                if (matchRate3 < finalMatchRate)
                {
                    finalMatchRate = matchRate3;
                }
            }

            if (finalMatchRate != MatchRate.NotMatch)
            {
                ctx.ResultMatchRate = finalMatchRate;
                return true;
            }
            return false;
        }
        
        //check the other "RelatedResult" properties of the item, such as tooltip
        private bool CheckRelatedResult(RibbonItem item, InvSearchResultContext ctx)
        {
            MatchRate matchRate;
            if ((matchRate = this.SearchTextExists(item.Description, ctx)) != MatchRate.NotMatch)
            {
                ctx.ResultMatchRate = matchRate;
                return true;
            }
            if (item.Tag != null && !string.IsNullOrEmpty(item.Tag as string) && Regex.IsMatch((string)item.Tag, ctx.SearchTextPortionMatch, RegexOptions.IgnoreCase))
            {
                ctx.ResultMatchRate = MatchRate.TagPortionMatch;
                return true;
            }

            RibbonCommandItem item2 = item as RibbonCommandItem;
            if (item2 != null)
            {
                if ((item2.CommandParameter != null) && !string.IsNullOrEmpty(item2.CommandParameter as String) &&
                    Regex.IsMatch((string)item2.CommandParameter, ctx.SearchTextPortionMatch, RegexOptions.IgnoreCase))
                {
                    ctx.ResultMatchRate = MatchRate.TagPortionMatch;
                    return true;
                }
            }

            string firstLevelTooltip = "";
            string toolTipTitle = "";

            if (GetCachedTooltip(item, out firstLevelTooltip, out toolTipTitle) && !string.IsNullOrEmpty(firstLevelTooltip) &&
                Regex.IsMatch(firstLevelTooltip, ctx.SearchTextPortionMatch, RegexOptions.IgnoreCase))            
            {
                ctx.ResultMatchRate = MatchRate.TooltipPortionMatch;
                return true;
            }

            return false;
        }

        private Dictionary<string, string> m_CachedTooltip;
        private Dictionary<string, string> m_CachedTooltipTitle;
        private bool GetCachedTooltip(RibbonItem item, out string strFirstLevelTooltip, out string strTooltipTitle)
        {
            strTooltipTitle = "";
            strFirstLevelTooltip = "";

            if (string.IsNullOrEmpty(item.Id))
            {
                return false;
            }

            bool bCachedTooltip = m_CachedTooltip.TryGetValue(item.Id, out strFirstLevelTooltip);
            bool bCachedTooltipTitle = m_CachedTooltipTitle.TryGetValue(item.Id, out strTooltipTitle);
            if (bCachedTooltip && bCachedTooltipTitle)
            {
                return true;
            }
            else if (!bCachedTooltip && !bCachedTooltipTitle && ToolTipHelpHandler.GetTooltipByRibbonItem(item, out strFirstLevelTooltip, out strTooltipTitle))
            {
                m_CachedTooltip.Add(item.Id, strFirstLevelTooltip);
                m_CachedTooltipTitle.Add(item.Id, strTooltipTitle);

                return true;
            }
            return false;
        }

        private bool CanExecuteItem(RibbonItem item)
        {
            ApplicationMenuItem menuItem = item as ApplicationMenuItem;
            if (menuItem != null && menuItem.HasItems && !menuItem.IsSplit)
            {
                return false;
            }
            RibbonMenuItem other = item as RibbonMenuItem;
            if (other != null && other.HasItems)
            {
                return false;
            }
            if (item is RibbonListButton)
            {
                return false;
            }
            if (item is RibbonCombo)
            {
                return false;
            }

            try
            {
                if (!item.IsVisible)
                    return false;
            }
            catch (Exception)             
            { }

            return true;
        }

        //determine how well a text match the search text
        private MatchRate SearchTextExists(string text, InvSearchResultContext ctx)
        {
            if (string.IsNullOrEmpty(text))
                return MatchRate.NotMatch;

            MatchRate matchRate = MatchRate.NotMatch;
            Match match;
            match = Regex.Match(text, ctx.SearchText, RegexOptions.IgnoreCase);

            //check the full search text
            if (match != null && match.Success)
            {
                if (match.Index == 0)
                {
                    matchRate = MatchRate.PartlyMatchAtBeginning;
                }
                else
                {
                    matchRate = MatchRate.PartlyMatchAtMidOrEnd;
                }

                //then check for the extracted search text
                match = Regex.Match(text, ctx.SearchTextPortionMatch, RegexOptions.IgnoreCase);
                if (match != null && match.Success)
                {
                    if (match.Index == 0)
                    {
                        matchRate = MatchRate.PortionMatchAtBeginning;
                    }
                    else
                    {
                        matchRate = MatchRate.PortionMatchAtMidOrEnd;
                    }
                    //then check for the exact search text
                    match = Regex.Match(text, ctx.SearchTextExactlyMatch, RegexOptions.IgnoreCase);
                    if (match != null && match.Success)
                    {
                        matchRate = MatchRate.ExactlyMatch;
                    }
                }
            }
            else if (ctx.SearchTestSeparateKeywords.Count > 1)
            {
                int iMatched = 0;
                bool bExactMatch = true;
                foreach (string keyword in ctx.SearchTestSeparateKeywords)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(text, "\\b" + keyword + "\\b", RegexOptions.IgnoreCase))
                    {
                        iMatched++;
                        continue;
                    }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(text, keyword, RegexOptions.IgnoreCase))
                    {
                        iMatched++;
                        bExactMatch = false;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                if (iMatched == ctx.SearchTestSeparateKeywords.Count)
                {
                    if (bExactMatch)
                    {
                        matchRate = MatchRate.SeparatePortionMatch;
                    }
                    else
                    {
                        matchRate = MatchRate.SeparatePartlyMatch;
                    }
                }
            }
            return matchRate;
        }

        private string FormatSearchResultPath(string basePath, string text)
        {
            string text2 = !string.IsNullOrEmpty(text) ? text : "";

            if (string.IsNullOrEmpty(basePath))
            {
                return text2;
            }
            return basePath + " > " + text2;
        }
        #endregion

        private void SearchInAppMenu(InvSearchResultContext ctx)
        {
            if (this.mMenuContent == null)
                return;

            ctx.Container = SearchResultSource.Menu;
            ctx.IsRibbonTabVisible = true;

            this.mActiveRibbonId = "";
            foreach (RibbonItem item in this.mMenuContent.Items)
            {
                if (ctx.IsSearchCanceled)
                    break;

                this.SearchInRibbonItem(item, ctx, m_itemPathAppMenu); 
            }
        }

        public MenuContent AppMenuContent
        {
            get
            {
                return this.mMenuContent;
            }
            set
            {
                this.mMenuContent = value;
            }
        }

        public static InvFlowRibbonSearcher Inst
        {
            get
            {
                if (s_Inst == null)
                    s_Inst = new InvFlowRibbonSearcher();

                return s_Inst;
            }
        }

        private InventorSearchResult CreateSearchResult(InvSearchResultContext ctx, RibbonItem item, string itemPath)
        {
            InventorSearchResult searchResult = new InventorSearchResult();
            searchResult.CopyFrom(item);
            if(item is RibbonCombo)
                searchResult.IsEnabled = false;
            if (!ctx.IsRibbonTabVisible)
            {
                searchResult.IsEnabled = false;
            }
            
            if (ctx.ResultGroupType == InventorSearchResult.GroupType.BestMatch)
            {
                searchResult.GroupName = m_groupBestMatches;
            }
            else
            {
                searchResult.GroupName = m_groupRelatedResults;
            }

            searchResult.Path = itemPath;
            searchResult.SearchResultSource = ctx.Container;
            searchResult.ResultGroupType = ctx.ResultGroupType;
            searchResult.ResultMatchRate = ctx.ResultMatchRate;
            searchResult.Location = ctx.CreateCorrectLocation();
            searchResult.CIPNumber = this.mCIPData.GetCIPNumber(item.Id, this.mActiveRibbonId);

            //show path and name of a search result on a single line in the search menu
            searchResult.Path = searchResult.Path.Replace("\r", " ");
            if (searchResult.Name != null)
            {
                searchResult.Name = searchResult.Name.Replace("\r", " ");
            }
            if (searchResult.Text != null)
            {
                searchResult.Text = searchResult.Text.Replace("\r", " ");
            }
            
            ctx.SearchResults.Add(searchResult);
            return searchResult;
        }
    }

    public class InvFlowRibbonSearchCIPData
    {
        private Dictionary<string, Dictionary<string, int>> mCIPDictionary;
        private Boolean mIsInitialized;

        public InvFlowRibbonSearchCIPData()
        {
            mCIPDictionary = null;
            mIsInitialized = false;
        }

        public int GetCIPNumber(String strCommandId, String strRibbonId)
        {
            if (!mIsInitialized)
            {
                InitCIPData();
            }

            int iCIP = 0;

            if (mCIPDictionary != null && !string.IsNullOrEmpty(strCommandId) && !string.IsNullOrEmpty(strRibbonId))
            {
                if (mCIPDictionary.ContainsKey(strRibbonId))
                {
                    Dictionary<string, int> commandIdCIPs = mCIPDictionary[strRibbonId];
                    if (commandIdCIPs.ContainsKey(strCommandId))
                    {
                        iCIP = commandIdCIPs[strCommandId];
                    }
                }
            }
            return iCIP;
        }

        private void InitCIPData()
        {
            if (mIsInitialized)
            {
                return;
            }

            mIsInitialized = true;
            try
            {
                String strCipData = Properties.Resources.FindCommandCIPData;
                if (String.IsNullOrEmpty(strCipData))
                {
                    return;
                }
                System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
                xd.LoadXml(strCipData);
                String selectItemsExp = "CommandCIP/Item";
                System.Xml.XmlNodeList items = xd.SelectNodes(selectItemsExp);
                this.mCIPDictionary = new Dictionary<string, Dictionary<string, int>>();
                foreach (System.Xml.XmlNode itemNode in items)
                {
                    if (itemNode.Attributes.Count == 0)
                    {
                        continue;
                    }
                    String strCommandId = "";
                    String strRibbonId = "";
                    int iCIPNumber = 0;
                    
                    //value pair node
                    foreach (System.Xml.XmlNode valuePairNode in itemNode.Attributes)
                    {
                        if (valuePairNode.Name == "CommandId")
                        {
                            strCommandId = valuePairNode.Value;
                        }
                        if (valuePairNode.Name == "RibbonId")
                        {
                            strRibbonId = valuePairNode.Value;
                        }
                        if (valuePairNode.Name == "CIPNumber")
                        {
                            if (!Int32.TryParse(valuePairNode.Value, out iCIPNumber))
                            {
                                break;
                            }
                        }
                        
                    }

                    if (!string.IsNullOrEmpty(strCommandId) && !string.IsNullOrEmpty(strRibbonId) && (iCIPNumber != 0))
                    {
                        if (!mCIPDictionary.ContainsKey(strRibbonId))
                        {
                            mCIPDictionary.Add(strRibbonId, new Dictionary<string, int>());
                        }
                        if (!mCIPDictionary[strRibbonId].ContainsKey(strCommandId))
                        {
                            mCIPDictionary[strRibbonId].Add(strCommandId, iCIPNumber);
                        }
                    }
                }
            }
            catch (Exception)
            {            
            }
        }
    }
}
