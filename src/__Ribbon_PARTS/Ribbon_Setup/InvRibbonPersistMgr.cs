/*
 * Reads and writes a ribbon customization XML document whose root is InvRibbonUICustomization. The
 * root holds one section per kind of data: ribbon state, custom panels, slideouts, resized
 * buttons, expanded flyouts and the quick access toolbar (QAT). Each section holds one child per
 * ribbon, keyed by RibbonID or QatID. Every reader and writer works on the shared field mXmlDoc. A
 * save therefore runs CreateXmlDocument, then SaveRibbonCustomization for each ribbon, then
 * SaveXMLDocumentToXmlString, with no load in between, because the load and cache entry points
 * replace or null that field. Loading either applies each section at once or returns cache objects
 * whose ApplyChanges does the work later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Inventor.InvAIRLookResources.PersistCache;
using Autodesk.Inventor.InvAIRLookResources.InvFlowRibbonItemHost;
using Autodesk.Inventor.InvRibbonUIResources;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Inventor.InvAIRLookResources
{
    //
    // Summary:
    //     Persistence manager of ribbon customization.
    public class InvRibbonPersistMgr
    {
        #region Data
        //
        // Summary:
        //     XmlDocument which InvRibbonPersistMgr is using.
        private XmlDocument mXmlDoc = null;
        /// <summary>
        /// Cached QAT location and XML per ribbon id. UpdateQATState or SaveQATState creates it
        /// lazily, and ClearQATStates empties it but keeps the instance. SaveQAT writes the entries
        /// from here, and LoadQAT tries them before reading the document.
        /// </summary>
        private Dictionary<string, QATStateInfo> mQATStates = null;

        // We have to keep original customization XML Document, because some times current ribbon does not have a tab which
        // original customization has. So, in such case, we cannot retrieve the tab object things. What we can do is just
        // find a previous/next tab id in original customization XML document then load the tab Id we want. But that search
        // code should not damage current customization XML document. When search operation is done, reset the customization
        // document with this member variable.
        private XmlDocument mOriginalCustomizationXmlDocument = null;
        /// <summary>
        /// Last text given to the OriginalCustomizationXmlString setter. The setter compares
        /// against it, so setting the same text again does not parse it again.
        /// </summary>
        private string mOriginalCustomizationXmlString = string.Empty;
        /// <summary>
        /// Per-ribbon text snapshots taken by InitializeRibbonCustomization. Each save method uses
        /// a ribbon's entry instead of its live control when the control is NeverVisible and the
        /// stored text is not blank. So the customization of a ribbon never shown is written back
        /// as it was read.
        /// </summary>
        private readonly Dictionary<string, RibbonCustomization> mUnusedRibbonCustomization = new Dictionary<string, RibbonCustomization>();

        /// <summary>
        /// Keeps only the InnerXml of each per-ribbon node, that is, its children. The save methods
        /// rebuild the node itself with its RibbonID attribute and then put this text inside it.
        /// </summary>
        private class RibbonCustomization
        {
            public RibbonCustomization(XmlNode ribbonState, XmlNode customPanel, XmlNode slideout, XmlNode buttonResize, XmlNode expandedFlyout)
            {
                // A missing node becomes an empty string. The save methods treat that as having no
                // snapshot and read the live control instead.
                RibbonState = ribbonState == null ? string.Empty : ribbonState.InnerXml;
                CustomPanel = customPanel == null ? string.Empty : customPanel.InnerXml;
                Slideout = slideout == null ? string.Empty : slideout.InnerXml;
                ButtonResize = buttonResize == null ? string.Empty : buttonResize.InnerXml;
                ExpandedFlyout = expandedFlyout == null ? string.Empty : expandedFlyout.InnerXml;
            }


            public string RibbonState { get; private set; }
            public string CustomPanel { get; private set; }
            public string Slideout { get; private set; }
            public string ButtonResize { get; private set; }
            public string ExpandedFlyout { get; private set; }
        }
        #endregion


        #region Constructor/Destructor
        //
        // Summary:
        //     Default constructor
        private InvRibbonPersistMgr()
        {
        }
        #endregion


        #region Public Methods
        //
        // Summary:
        //     Get singletone instance of this class
        //
        // Returns:
        //     Singletone instance of this class
        public static InvRibbonPersistMgr x { get { return _x; } }

        //
        // Summary:
        //     Append the customization nodes of InvFlowRibbonControl to the current XmlDocument.
        //
        // Parameters:
        //   ribbonControl:
        //     Instance to be saved the customized environment.
        //
        // Returns:
        //     True when the customization is appended, false when no XmlDocument is created.
        public bool SaveRibbonCustomization(InvFlowRibbonControl ribbonControl,
            QuickAccessToolBarSource qat)
        {
            // Needs CreateXmlDocument first; without a root element nothing is appended and false
            // is returned. Each Save helper returns its whole section node, existing or newly
            // made. Appending a node that is already in the document moves it to the end rather
            // than copying it.
            if (mXmlDoc == null || mXmlDoc.DocumentElement == null)
                return false;

            // Sections are appended in this order. Readers find a section by its element name, so
            // the order does not affect loading.
            var ribbonStateNode = SaveRibbonState(ribbonControl);
            if (ribbonStateNode != null)
                mXmlDoc.DocumentElement.AppendChild(ribbonStateNode);

            var customPanelNode = SaveCustomPanel(ribbonControl);
            if (customPanelNode != null)
                mXmlDoc.DocumentElement.AppendChild(customPanelNode);

            var slideoutNode = SaveSlideoutCustom(ribbonControl);
            if (slideoutNode != null)
                mXmlDoc.DocumentElement.AppendChild(slideoutNode);

            var resizedButtonsNode = SaveResizedButtons(ribbonControl);
            if (resizedButtonsNode != null)
                mXmlDoc.DocumentElement.AppendChild(resizedButtonsNode);

            var expandedFlyoutsNode = SaveExpandedFlyouts(ribbonControl);
            if (expandedFlyoutsNode != null)
                mXmlDoc.DocumentElement.AppendChild(expandedFlyoutsNode);

            // QAT data comes from mQATStates, filled earlier by SaveQATState or UpdateQATState,
            // not from the toolbar passed in. With no entry for this ribbon id, no QAT section is
            // added.
            var qatNode = SaveQAT(ribbonControl.Id);
            if (qatNode != null)
                mXmlDoc.DocumentElement.AppendChild(qatNode);

            return true;
        }

        //
        // Summary:
        //     Append the customization nodes of InvFlowRibbonControl to the current XmlDocument.
        //     Custom panels are taken from the given caches when available.
        //
        // Parameters:
        //   ribbonControl:
        //     Instance to be saved the customized environment.
        //
        // Returns:
        //     True when the customization is appended, false when no XmlDocument is created.
        public bool SaveRibbonCustomization(InvFlowRibbonControl ribbonControl,
            QuickAccessToolBarSource qat,
            List<CacheBase> panels)
        {
            if (mXmlDoc == null || mXmlDoc.DocumentElement == null)
                return false;

            var ribbonStateNode = SaveRibbonState(ribbonControl);
            if (ribbonStateNode != null)
                mXmlDoc.DocumentElement.AppendChild(ribbonStateNode);

            // Custom panels come from the caches when the list has any. The other sections are
            // written exactly as in the two-argument overload.
            var customPanelNode = SaveCustomPanel(ribbonControl, panels);
            if (customPanelNode != null)
                mXmlDoc.DocumentElement.AppendChild(customPanelNode);

            var slideoutNode = SaveSlideoutCustom(ribbonControl);
            if (slideoutNode != null)
                mXmlDoc.DocumentElement.AppendChild(slideoutNode);

            var resizedButtonsNode = SaveResizedButtons(ribbonControl);
            if (resizedButtonsNode != null)
                mXmlDoc.DocumentElement.AppendChild(resizedButtonsNode);

            var expandedFlyoutsNode = SaveExpandedFlyouts(ribbonControl);
            if (expandedFlyoutsNode != null)
                mXmlDoc.DocumentElement.AppendChild(expandedFlyoutsNode);

            var qatNode = SaveQAT(ribbonControl.Id);
            if (qatNode != null)
                mXmlDoc.DocumentElement.AppendChild(qatNode);

            return true;
        }

        //
        // Summary:
        //     Clear all unused ribbon customization
        public void ClearRibbonCustomization()
        {
            mUnusedRibbonCustomization.Clear();
            // Once the property holds the empty string, the parsed original document is null. The
            // find methods then return their defaults, and the restore methods do nothing.
            OriginalCustomizationXmlString = string.Empty;
        }

        //
        // Summary:
        //     Initialize ribbon customization data
        public void InitializeRibbonCustomization(XmlDocument customizeXml, IReadOnlyCollection<InvFlowRibbonControl> ribbonControls)
        {
            // Clearing first means that a null argument, a document with another root or an
            // exception all leave no snapshots and no original document.
            ClearRibbonCustomization();
            if (customizeXml == null)
                return;
            if (ribbonControls == null)
                return;

            // mXmlDoc is borrowed so that the Get*Node helpers read customizeXml. The finally
            // block puts back whatever document was there before, so a save in progress is kept.
            var temporaryXmlDoc = mXmlDoc;
            try
            {
                mXmlDoc = customizeXml;
                if (!IsRibbonCustomizationXML(mXmlDoc))
                    return;

                // Only ribbons passed in get a snapshot. An empty or all-null collection also
                // leaves the original document cleared, because the property is only set inside
                // this loop.
                foreach (var ribbon in ribbonControls.Where(x => x != null))
                {
                    // The same text is set on every pass, so after the first pass the setter sees
                    // an equal string and returns. The setter parses a separate XmlDocument, so
                    // later swaps never modify customizeXml.
                    OriginalCustomizationXmlString = customizeXml.InnerXml;

                    var ribbonId = ribbon.Id;
                    // With create set to false, each lookup returns null for a ribbon that has no
                    // entry in that section, and RibbonCustomization stores that as empty text.
                    mUnusedRibbonCustomization[ribbonId] = new RibbonCustomization(
                        GetRibbonStateNode(ribbonId),
                        GetCustomPanelNode(ribbonId, false),
                        GetSlideoutNode(ribbonId, false),
                        GetResizedButtonNode(ribbonId, false),
                        GetExpandedFlyoutsNode(ribbonId, false));
                }
            }
            catch (Exception ex)
            {
                ClearRibbonCustomization();
            }
            finally
            {
                DestroyXmlDocument();
                mXmlDoc = temporaryXmlDoc;
            }
        }

        //
        // Summary:
        //     Load customization information to the ribbon according to specified XmlDocument.
        //
        // Parameters:
        //   customizeXml:
        //     The customization information.
        //
        //   ribbonControl:
        //     Load destination ribbon control.
        //
        // Returns:
        //     Returns true if customizeXml is loaded successfully, otherwise false is returned
        //     with debug string.
        public bool LoadRibbonCustomizationFromXmlString(
            XmlDocument customizeXml,
            InvFlowRibbonControl ribbonControl)
        {
            if (customizeXml == null || ribbonControl == null)
                return false;

            // Replaces mXmlDoc outright and nulls it at the end. Calling this between
            // CreateXmlDocument and SaveXMLDocumentToXmlString therefore discards the document
            // being built.
            mXmlDoc = customizeXml;
            if (!IsRibbonCustomizationXML(mXmlDoc))
            {
                DestroyXmlDocument();
                return false;
            }

            // RevID picks which sections are read. A missing or non-numeric RevID gives -1, which
            // like any other unknown revision loads nothing, yet the method still returns true.
            switch (GetRevisionID(mXmlDoc))
            {
                case 1: // Rev.1 does not have ribbon status node
                    // Revision 1 reads neither ribbon state nor resized buttons.
                    LoadCustomPanel(ribbonControl);
                    LoadslideoutCustom(ribbonControl);
                    LoadExpandedFlyouts(ribbonControl);
                    break;
                case 2: // Rev.2 has ribbon status node
                    // Ribbon state is read before the other sections, so their changes are applied
                    // after it.
                    LoadRibbonState(ribbonControl);
                    LoadCustomPanel(ribbonControl);
                    LoadslideoutCustom(ribbonControl);
                    LoadExpandedFlyouts(ribbonControl);
                    LoadResizeButtonCustom(ribbonControl);
                    break;

                default:
                    break;
            }

            DestroyXmlDocument();
            return true;
        }

        //
        // Function: FindRestoredTabIdAfter
        // Find restored tabId after targetTabId in original ribbon customization XML document. Different from other functions,
        // defaultId should not be empty. Because empty Id means restored tab position is last - so this function does not
        // accept empty Id to defaultId. Plus, you know, such list operation is quite slow than current ID retrieving operation,
        // so, you should not call this function during drag/drop operation (or cache the retrieved value while query and then
        // return cached value when executing query again). This function is provided to make the drag/drop position more natural
        // than just dropping at head/last always.
        public string FindRestoredTabIdAfter(string ribbonId, string tabId, string defaultId)
        {
            // An unknown ribbon id gives a null ribbon, for which _FindRestoredTab returns
            // defaultId.
            var ribbon = FlowRibbonControl.GetRibbonById(ribbonId);
            return _FindRestoredTabIdAfter(ribbon, tabId, defaultId);
        }

        private string _FindRestoredTabIdAfter(FlowRibbonControl ribbon, string tabId, string defaultId)
        {
            // Passes _FindIdAfter as the strategy. _FindRestoredTab supplies it with the live tab
            // ids and with the tab ids from the original document.
            return _FindRestoredTab(ribbon, tabId, defaultId, _FindIdAfter);
        }

        //
        // Function: FindRestoredTabIdBefore
        // Find restored tabId before targetTabId in original ribbon customization XML document. Different from other functions,
        // defaultId should not be empty. Because empty Id means restored tab position is first - so this function does not
        // accept empty Id to defaultId. Plus, you know, such list operation is comparatively slow than current ID retrieving
        // operation, so, you should not call this function during drag/drop operation (or cache the retrieved value while query
        // then return cached value when executing query again). This function is provided to make the drag/drop position more
        // natural than just dropping at head/last always.
        public string FindRestoredTabIdBefore(string ribbonId, string tabId, string defaultId)
        {
            var ribbon = FlowRibbonControl.GetRibbonById(ribbonId);
            return _FindRestoredTabIdBefore(ribbon, tabId, defaultId);
        }

        private string _FindRestoredTabIdBefore(FlowRibbonControl ribbon, string tabId, string defaultId)
        {
            // Same as the After variant, but with _FindIdBefore as the strategy.
            return _FindRestoredTab(ribbon, tabId, defaultId, _FindIdBefore);
        }

        //
        // Function: FindRestoredPanelIdAfter
        // Find restored panelId after targetPanelId in original ribbon customization XML document. Different from other functions,
        // defaultId should not be empty. Because empty Id means restored panel position is last - so this function does not
        // accept empty Id to defaultId. Plus, you know, such list operation is quite slow than current ID retrieving operation,
        // so, you should not call this function during drag/drop operation (or cache the retrieved value while query and then
        // return cached value when executing query again). This function is provided to make the drag/drop position more natural
        // than just dropping at head/last always.
        public string FindRestoredPanelIdAfter(string ribbonId, string tabId, string panelId, string defaultId)
        {
            // A tab missing from the live ribbon cannot be searched, so the caller's default is
            // returned.
            var tab = InvFlowRibbonControl.FindRibbonTabById(ribbonId, tabId);
            if (tab == null)
                return defaultId;

            return _FindRestoredPanelIdAfter(tab, panelId, defaultId);
        }

        private string _FindRestoredPanelIdAfter(RibbonTab tab, string panelId, string defaultId)
        {
            return _FindRestoredPanel(tab, panelId, defaultId, _FindIdAfter);
        }

        //
        // Function: FindRestoredPanelIdBefore
        // Find restored panelId before targetPanelId in original ribbon customization XML document. Different from other
        // functions, defaultId should not be empty. Because empty Id means restored panel position is first - so this function
        // does not accept empty Id to defaultId. Plus, you know, such list operation is comparatively slow than current ID
        // retrieving operation, so, you should not call this function during drag/drop operation (or cache the retrieved value
        // while query then return cached value when executing query again). This function is provided to make the drag/drop
        // position more natural than just dropping at head/last always.
        public string FindRestoredPanelIdBefore(string ribbonId, string tabId, string panelId, string defaultId)
        {
            // Same guard as FindRestoredPanelIdAfter: a tab that is not live gives defaultId.
            var tab = InvFlowRibbonControl.FindRibbonTabById(ribbonId, tabId);
            if (tab == null)
                return defaultId;

            return _FindRestoredPanelIdBefore(tab, panelId, defaultId);
        }

        private string _FindRestoredPanelIdBefore(RibbonTab tab, string panelId, string defaultId)
        {
            return _FindRestoredPanel(tab, panelId, defaultId, _FindIdBefore);
        }

        /// <summary>
        /// Shared by both tab directions. Returns defaultId when no original document was kept,
        /// when the ribbon is null or when anything throws; otherwise findId decides. mXmlDoc
        /// points at the original document only while the restored ids are read, and finally
        /// restores it.
        /// </summary>
        private string _FindRestoredTab(FlowRibbonControl ribbon, string targetId, string defaultId, Func<string, string, string[], string[], string> findId)
        {
            if (mOriginalCustomizationXmlDocument == null)
                return defaultId;

            if (ribbon == null)
                return defaultId;

            var ribbonId = ribbon.Id;

            var temporaryDocument = mXmlDoc;
            try
            {
                mXmlDoc = mOriginalCustomizationXmlDocument;

                // The live order comes from the control. The restored order comes from the Cookie
                // ids of the Tab nodes in this ribbon's saved state.
                var currentTabIds = ribbon.Tabs.Select(t => t.Id).ToArray();
                var restoredTabIds = GetRibbonTabIds(ribbonId);
                return findId(targetId, defaultId, currentTabIds, restoredTabIds);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                mXmlDoc = temporaryDocument;
            }
            return defaultId;
        }

        /// <summary>
        /// Panel version of _FindRestoredTab. The tab's ribbon must be an InvFlowRibbonControl.
        /// Both id lists are panel source ids: the live ones from tab.Panels, the restored ones
        /// from the Panel nodes under the matching saved tab.
        /// </summary>
        private string _FindRestoredPanel(RibbonTab tab, string targetId, string defaultId, Func<string, string, string[], string[], string> findId)
        {
            if (mOriginalCustomizationXmlDocument == null)
                return defaultId;

            if (tab == null)
                return defaultId;

            var ribbon = tab.RibbonControl as InvFlowRibbonControl;
            if (ribbon == null)
                return defaultId;

            var ribbonId = ribbon.Id;
            var tabId = tab.Id;

            var temporaryDocument = mXmlDoc;
            try
            {
                mXmlDoc = mOriginalCustomizationXmlDocument;

                var currentPanelIds = tab.Panels.Select(t => t.Source.Id).ToArray();
                var restoredPanelIds = GetRibbonTabPanelIds(ribbonId, tabId);
                return findId(targetId, defaultId, currentPanelIds, restoredPanelIds);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                mXmlDoc = temporaryDocument;
            }
            return defaultId;
        }

        /// <summary>
        /// Finds the target in the restored order and returns the nearest following id that is also
        /// live. Example: restored A, T, B, C and live C, A, T with target T. B is not live but C
        /// is, so C is returned. Per the header comments, an empty result means the end.
        /// </summary>
        private static string _FindIdAfter(string targetId, string defaultId, string[] currentIds, string[] restoredIds)
        {
            // An empty live list, or a target absent from the restored order, gives no position,
            // so the caller's default comes back.
            if (currentIds.Length < 1)
                return defaultId;

            var currentIdSet = new HashSet<string>(currentIds);
            var targetIdIndex = Array.IndexOf(restoredIds, targetId);
            if (targetIdIndex < 0)
                return defaultId;

            var afterIds = restoredIds.Skip(targetIdIndex + 1).ToArray();
            // The target was last in the restored order, so an empty string is returned.
            if (afterIds.Length < 1)
                return string.Empty;

            var candidateId = afterIds.FirstOrDefault(t => currentIdSet.Contains(t));
            if (!string.IsNullOrWhiteSpace(candidateId))
                return candidateId;

            // No later neighbour is live. If the target also has no earlier neighbours, the first
            // live id other than the target is returned, or empty when the target is the only live
            // id.
            var beforeIds = restoredIds.Take(targetIdIndex).ToArray();
            if (beforeIds.Length < 1)
                return currentIds.FirstOrDefault(t => t != targetId) ?? string.Empty;

            // Otherwise the nearest live id before the target in the restored order is the anchor,
            // and the result is the live id right after it, skipping the target's own slot.
            // Example: restored P, T, Q and live P, T, R. The anchor P is at index 0, and index 1
            // holds T, so index 2 gives R.
            var previousCandidateId = beforeIds.Reverse().FirstOrDefault(t => currentIdSet.Contains(t));
            if (string.IsNullOrWhiteSpace(previousCandidateId))
                return string.Empty;

            var retIndex = Array.IndexOf(currentIds, previousCandidateId) + 1;
            if (retIndex == Array.IndexOf(currentIds, targetId))
                ++retIndex;

            // An anchor at the end of the live list leaves no following id, so empty is returned.
            if (retIndex >= currentIds.GetLength(0))
                return string.Empty;

            return currentIds[retIndex];
        }

        /// <summary>
        /// Mirror of _FindIdAfter that returns a live id lying before the target's restored
        /// position. Per the header comments, an empty result means the start.
        /// </summary>
        private static string _FindIdBefore(string targetId, string defaultId, string[] currentIds, string[] restoredIds)
        {
            if (currentIds.Length < 1)
                return defaultId;

            var currentIdSet = new HashSet<string>(currentIds);
            var targetIdIndex = Array.IndexOf(restoredIds, targetId);
            if (targetIdIndex < 0)
                return defaultId;

            var afterIds = restoredIds.Skip(targetIdIndex + 1).ToArray();
            // The target was last in the restored order, so the last live id is returned; that can
            // be the target itself.
            if (afterIds.Length < 1)
                return currentIds.LastOrDefault();

            // The nearest later restored id that is live is found in the live list, and the id
            // just before it is returned, skipping the target's own slot. Example: restored and
            // live both A, T, B. B is at 2, index 1 is T, so index 0 gives A. Stepping below 0
            // gives empty.
            var candidateId = afterIds.FirstOrDefault(t => currentIdSet.Contains(t));
            if (!string.IsNullOrWhiteSpace(candidateId))
            {
                int retIndex = Array.IndexOf(currentIds, candidateId) - 1;
                if (retIndex == Array.IndexOf(currentIds, targetId))
                    --retIndex;

                if (retIndex < 0)
                    return string.Empty;

                return currentIds[retIndex];
            }

            // No later neighbour is live. With no earlier restored ids the result is empty.
            // Otherwise the nearest earlier live id is returned, or the last live id when none of
            // them is live.
            var beforeIds = restoredIds.Take(targetIdIndex).ToArray();
            if (beforeIds.Length < 1)
                return string.Empty;

            var previousCandidateId = beforeIds.Reverse().FirstOrDefault(t => currentIdSet.Contains(t));
            if (string.IsNullOrWhiteSpace(previousCandidateId))
                return currentIds.LastOrDefault();

            return previousCandidateId;
        }

        // Function: RestoreTabState
        // Restore the tab status.
        // This function applies arguments to not original XMLDocument but the XMLDocument which is from when the data was saved.
        // For example, even if the ribbon has a command which is added after ribbon customization, the command will be
        // unchanged.
        public void RestoreTabState(string ribbonId, string tabId)
        {
            // An unknown ribbon id gives null, and _RestoreTabState then returns without any
            // effect.
            var ribbon = FlowRibbonControl.GetRibbonById(ribbonId);
            _RestoreTabState(ribbon, tabId);
        }

        /// <summary>
        /// Reapplies the original document's custom panels for one tab. It then restores state and
        /// moved commands only for the panels that this load adds; panels already on the tab are
        /// not changed. Exceptions are swallowed, and mXmlDoc is restored in finally.
        /// </summary>
        private void _RestoreTabState(FlowRibbonControl ribbon, string tabId)
        {
            // NOTE: Don't override. We just apply the tab status.

            if (mOriginalCustomizationXmlDocument == null)
                return;

            if (ribbon == null)
                return;

            var temporaryDocument = mXmlDoc;
            try
            {
                mXmlDoc = mOriginalCustomizationXmlDocument;

                // The tab is looked up on the live ribbon; if it is not there, nothing is
                // restored.
                var restoredTab = ribbon.Tabs.FirstOrDefault(x => (x.Id == tabId));
                if (restoredTab == null)
                    return;

                // Snapshot of the panel source ids before the load, used to tell which panels
                // LoadCustomPanel adds.
                var originalPanelIds = new HashSet<string>();
                foreach (var p in restoredTab.Panels.Select(x => x.Source.Id))
                    originalPanelIds.Add(p);

                LoadCustomPanel(ribbon, tabId);  // It's done if the panel added after ribbon customization.

                // Each newly added panel gets its saved attributes back and, for each of its item
                // ids, any moved-command record from the original document.
                foreach (var panel in restoredTab.Panels.Where(x => !originalPanelIds.Contains(x.Source.Id)))
                {
                    var panelId = panel.Source.Id;
                    _RestorePanelStateWithExistingXmlDocument(ribbon, tabId, panelId);

                    var itemIds = panel.Source.Items.Select(x => x.Id).ToArray();
                    foreach (var cmdId in itemIds)
                        LoadslideoutCustom(ribbon, tabId, panelId, cmdId);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                mXmlDoc = temporaryDocument;
            }
        }

        // Function: RestorePanelState
        // Restore the panel status.
        //
        // tabId: The tab ID which has the panel.
        // panelId: The panel ID which is restored.
        //
        // This function applies arguments to not original XMLDocument but the XMLDocument which is from when the data was saved.
        // For example, even if the ribbon has a command which is added after ribbon customization, the command will be
        // unchanged.
        public void RestorePanelState(string ribbonId, string tabId, string panelId)
        {
            // An unknown ribbon id gives null, and _RestorePanelState then does nothing.
            var ribbon = FlowRibbonControl.GetRibbonById(ribbonId);
            _RestorePanelState(ribbon, tabId, panelId);
        }

        /// <summary>
        /// Wraps _RestorePanelStateWithExistingXmlDocument with the swap to the original document.
        /// Without that document, or with a null ribbon, nothing happens, and exceptions are
        /// swallowed.
        /// </summary>
        private void _RestorePanelState(FlowRibbonControl ribbon, string tabId, string panelId)
        {
            // NOTE: Don't override. We just apply the panel status.

            if (mOriginalCustomizationXmlDocument == null)
                return;

            if (ribbon == null)
                return;

            var temporaryDocument = mXmlDoc;
            try
            {
                mXmlDoc = mOriginalCustomizationXmlDocument;

                _RestorePanelStateWithExistingXmlDocument(ribbon, tabId, panelId);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                mXmlDoc = temporaryDocument;
            }
        }

        /// <summary>
        /// Copies the saved attributes of one panel onto the ribbon's current state and loads that
        /// state back. It reads mXmlDoc, so callers must have swapped in the original document
        /// first. If either the saved or the current state lacks the panel, nothing is loaded.
        /// </summary>
        private void _RestorePanelStateWithExistingXmlDocument(FlowRibbonControl ribbon, string tabId, string panelId)
        {
            // NOTE: Don't override. We just apply the panel status.

            var ribbonStateNode = GetRibbonStateNode(ribbon.Id);
            if (ribbonStateNode == null)
                return;

            var originalPanelNode = GetPanelNode(tabId, panelId, ribbonStateNode);
            if (originalPanelNode == null || originalPanelNode.Attributes == null)
                return;

            // The live state is wrapped in a Ribbon element, the same shape SaveRibbonState
            // stores, so GetPanelNode finds the panel through RibbonControl, Tabs and Cookie ids
            // in both documents.
            var xml = new XmlDocument();
            var xmlRibbon = xml.CreateElement("Ribbon");
            xmlRibbon.InnerXml = ribbon.SaveState();
            var targetPanelNode = GetPanelNode(tabId, panelId, xmlRibbon);
            if (targetPanelNode == null || targetPanelNode.Attributes == null)
                return;

            // SetAttribute replaces a value of the same name or adds a new one. Attributes that
            // only the current state has keep their values.
            foreach (XmlAttribute a in originalPanelNode.Attributes.OfType<XmlAttribute>())
            {
                ((XmlElement)targetPanelNode).SetAttribute(a.Name, a.Value);
            }

            // load state and apply ribbon control layout
            ribbon.LoadState(xmlRibbon.InnerXml);
        }

        // Function: RestoreCommandButtonState
        //
        // Restore the command button state. tabId: The tab id in which the panel which has the button is located. panelId:
        // The panel id in which the button is located. cmdId: The id of the command which is on the button.
        //
        // This function applies arguments to not original XMLDocument but the XMLDocument which is from when the data was saved.
        // For example, even if the ribbon has a command which is added after ribbon customization, the command will be
        // unchanged.
        public void RestoreCommandButtonState(string ribbonId, string tabId, string panelId, string cmdId)
        {
            // An unknown ribbon id gives null, and _RestoreCommandButtonState then does nothing.
            var ribbon = FlowRibbonControl.GetRibbonById(ribbonId);
            _RestoreCommandButtonState(ribbon, tabId, panelId, cmdId);
        }

        /// <summary>
        /// Reapplies only the records for this exact tab, panel and command in the original
        /// document: the resize record first, then the moved-command record. Missing records are
        /// skipped, and exceptions are swallowed.
        /// </summary>
        private void _RestoreCommandButtonState(FlowRibbonControl ribbon, string tabId, string panelId, string cmdId)
        {
            // NOTE: Don't override. We just apply the command button status.

            if (mOriginalCustomizationXmlDocument == null)
                return;

            if (ribbon == null)
                return;

            var temporaryDocument = mXmlDoc;
            try
            {
                mXmlDoc = mOriginalCustomizationXmlDocument;

                LoadResizeButtonCustom(ribbon, tabId, panelId, cmdId);
                LoadslideoutCustom(ribbon, tabId, panelId, cmdId);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                mXmlDoc = temporaryDocument;
            }
        }

        //
        // Summary:
        //     Cache Ribbon customization xml string contents to inner data. This function do some works that LoadRibbonCustomizationFromXmlString
        //     do, but only cache inner data structure. If user wants actually load customization
        //     information, user must call PersistCache.CacheBase.ApplyChanges method of returned
        //     object.
        //
        // Parameters:
        //   strXmlstring:
        //     Ribbon customization xml string contents.
        //
        // Returns:
        //     The list of Cache object. Null will be returned when the function gets failed.
        public List<CacheBase> CacheRibbonCustomizationFromXmlString(string strXmlstring)
        {
            // Parses into mXmlDoc and nulls it afterwards, so, like the load methods, this must
            // not run while a document is being built for saving. Null means empty text, malformed
            // XML or a root other than InvRibbonUICustomization.
            if (string.IsNullOrEmpty(strXmlstring) || !CreateXmlFromXmlString(strXmlstring))
                return null;

            var caches = _CacheRibbonCustomization();
            DestroyXmlDocument();
            return caches;
        }

        /// <summary>
        /// Builds caches for every ribbon that FlowRibbonControl.Ribbons() reports, not only for
        /// ribbons named in the document. Each Cache helper returns null for a missing node, so a
        /// ribbon with no saved data adds nothing.
        /// </summary>
        private List<CacheBase> _CacheRibbonCustomization()
        {
            if (mXmlDoc == null || !IsRibbonCustomizationXML(mXmlDoc))
            {
                mXmlDoc = null;
                return null;
            }
            var caches = new List<CacheBase>();

            foreach (var ribbonControl in FlowRibbonControl.Ribbons())
            {
                var invFlowRibbonControl = ribbonControl as InvFlowRibbonControl;
                // The revision is the same for the whole document. An unknown revision adds
                // nothing, which gives an empty list rather than null.
                switch (GetRevisionID(mXmlDoc))
                {
                    case 1: // Rev.1 does not have ribbon status node
                        {
                            var customPanelCache = CacheCustomPanel(invFlowRibbonControl);
                            if (customPanelCache != null)
                                caches.Add(customPanelCache);

                            var slideoutCache = CacheSlideoutCustom(invFlowRibbonControl);
                            if (slideoutCache != null)
                                caches.Add(slideoutCache);

                            var expandedFlyoutCache = CacheExpandedFlyouts(invFlowRibbonControl);
                            if (expandedFlyoutCache != null)
                                caches.Add(expandedFlyoutCache);
                        }
                        break;
                    // Revision 2 adds ribbon state, resized buttons and QAT caches to the revision
                    // 1 set. The ribbon state cache comes first for each ribbon.
                    case 2: // Rev.2 has ribbon status node
                        {
                            var ribbonStateCache = CacheRibbonState(invFlowRibbonControl);
                            if (ribbonStateCache != null)
                                caches.Add(ribbonStateCache);

                            var customPanelCache = CacheCustomPanel(invFlowRibbonControl);
                            if (customPanelCache != null)
                                caches.Add(customPanelCache);

                            var slideoutCache = CacheSlideoutCustom(invFlowRibbonControl);
                            if (slideoutCache != null)
                                caches.Add(slideoutCache);

                            var expandedFlyoutCache = CacheExpandedFlyouts(invFlowRibbonControl);
                            if (expandedFlyoutCache != null)
                                caches.Add(expandedFlyoutCache);

                            var resizeButtonCache = CacheResizeButtonCustom(invFlowRibbonControl);
                            if (resizeButtonCache != null)
                                caches.Add(resizeButtonCache);


                            var qatCache = CacheQATState(invFlowRibbonControl);
                            if (qatCache != null)
                                caches.Add(qatCache);
                        }
                        break;

                    default:
                        break;
                }

            }
            return caches;
        }

        /// <summary>
        /// A dictionary that was never created stays null; an existing one keeps its instance.
        /// </summary>
        public void ClearQATStates()
        {
            if (mQATStates == null)
                return;

            mQATStates.Clear();
        }

        /// <summary>
        /// Replaces any earlier entry for the ribbon id. SaveQAT later writes these two strings as
        /// the Location attribute and the inner XML of the QuickAccessToolBar node.
        /// </summary>
        public void UpdateQATState(string ribbonId, string qatLoc, string qatXml)
        {
            if (mQATStates == null)
                mQATStates = new Dictionary<string, QATStateInfo>();

            mQATStates[ribbonId] = new QATStateInfo(qatLoc, qatXml);
        }

        /// <summary>
        /// Stores the current global QAT location and the toolbar XML saved through
        /// persistenceOverride under id. If saving throws, the exception is rethrown and any
        /// earlier entry for id is left as it was.
        /// </summary>
        public void SaveQATState(QuickAccessToolBarSource qat, string id, QatPersistentObjectSource persistenceOverride)
        {
            if (mQATStates == null)
                mQATStates = new Dictionary<string, QATStateInfo>();

            var strQatLocation = Autodesk.Windows.ComponentManager.Settings.QuickAccessToolBarLocation.ToString();
            try
            {
                string strQATXml = CustomizedQATSaveState(qat, id, persistenceOverride);
                UpdateQATState(id, strQatLocation, strQATXml);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads only mQATStates. Returns false when there is no entry, the stored XML is empty or
        /// anything throws; exceptions are swallowed. AddSeparators still runs when the stored XML
        /// was empty.
        /// </summary>
        public bool LoadQATFromCachedStates(QuickAccessToolBarSource qat, string id, QatPersistentObjectSource persistenceOverride)
        {
            bool bRetVal = false;
            if (mQATStates != null)
            {
                try
                {
                    QATStateInfo stateInfo;
                    if (mQATStates.TryGetValue(id, out stateInfo))
                    {
                        var qatXml = stateInfo.QATInnerXml;
                        bRetVal = CustomizedQATLoadState(qat, id, persistenceOverride, qatXml);
                        persistenceOverride.AddSeparators(qat, id);
                    }
                }
                catch (Exception e)
                {
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// The cached state is tried first. The document is read only when that gives false, and
        /// that path also replaces and then nulls mXmlDoc.
        /// </summary>
        public bool LoadQAT(XmlDocument customizeXml, QuickAccessToolBarSource qat, string id, QatPersistentObjectSource persistenceOverride)
        {
            bool bRetVal = false;
            if (mQATStates != null)
            {
                try
                {
                    QATStateInfo stateInfo;
                    if (mQATStates.TryGetValue(id, out stateInfo))
                    {
                        var qatXml = stateInfo.QATInnerXml;
                        bRetVal = CustomizedQATLoadState(qat, id, persistenceOverride, qatXml);
                        persistenceOverride.AddSeparators(qat, id);
                    }
                }
                catch (Exception e)
                {
                }
            }
            if (!bRetVal)
            {
                bRetVal = LoadQATFromXmlString(customizeXml, qat, id, persistenceOverride);
            }
            return bRetVal;
        }

        /// <summary>
        /// Applies only the root's RibbonApperance attribute. A missing or unparsable value leaves
        /// the appearance unchanged, and errors are swallowed.
        /// </summary>
        public void LoadRibbonSettings(XmlDocument customizeXml)
        {
            if (customizeXml == null)
                return;
            try
            {
                RibbonAppearance ribbonAppearance;
                if (GetRibbonAppearance(customizeXml, out ribbonAppearance))
                {
                    FlowRibbonControl.SetRibbonAppearance(ribbonAppearance);
                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Returns true even when the revision has no QAT section or the document has no
        /// QuickAccessToolBar entry for the ribbon; it returns false only on an exception. Like the
        /// other load entry points, it replaces and then nulls mXmlDoc.
        /// </summary>
        public bool LoadQATFromXmlString(XmlDocument customizeXml, QuickAccessToolBarSource qat, string ribbonName, QatPersistentObjectSource persistenceOverride)
        {
            if (customizeXml == null)
                return false;

            mXmlDoc = customizeXml;
            try
            {
                switch (GetRevisionID(mXmlDoc))
                {
                    case 1: // Rev.1 does not have QAT node
                        break;
                    case 2: // Rev.2 has QAT node
                        // The toolbar location is applied inside LoadQATFromXML as well.
                        LoadQATFromXML(qat, ribbonName, persistenceOverride);
                        break;

                    default:
                        break;
                }
                DestroyXmlDocument();
                mXmlDoc = null;
            }
            catch (Exception ex)
            {
                DestroyXmlDocument();
                AssertUtil.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        //
        // Summary:
        //     Create XmlDocument, and root element "InvRibbonUICustomization" will be created.
        public void CreateXmlDocument(string strInvVersion)
        {
            // Starts a fresh document for saving and drops any previous mXmlDoc. RibbonApperance
            // is written under the same name that GetRibbonAppearance reads, so the two names must
            // stay identical.
            try
            {
                mXmlDoc = new XmlDocument();
                XmlElement xmlRootNode = XmlCreateElement("InvRibbonUICustomization", null); // this text is immutable. incompatible to read.
                if (!string.IsNullOrEmpty(strInvVersion))
                    XmlAddAttribute(xmlRootNode, "InventorVersion", strInvVersion);
                XmlAddAttribute(xmlRootNode, "OSVersion", Environment.OSVersion.ToString());
                XmlAddAttribute(xmlRootNode, "RevID", $"{mRevId}");
                // LCID of the current thread's culture, written as a decimal number.
                XmlAddAttribute(xmlRootNode, "InventorLangID", System.Threading.Thread.CurrentThread.CurrentCulture.LCID.ToString());
                XmlAddAttribute(xmlRootNode, "RibbonApperance", FlowRibbonControl.GetRibbonAppearance().ToString());
                mXmlDoc.AppendChild(xmlRootNode);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SaveXMLDocumentToXmlString()
        {
            // With no document, the result is an empty string rather than null.
            if (mXmlDoc == null)
                return "";

            try
            {
                return mXmlDoc.InnerXml;
            }
            catch
            {
                return "";
            }

        }


        /// <summary>
        /// Only drops the reference; a document that a caller passed in is not changed.
        /// </summary>
        public void DestroyXmlDocument()
        {
            mXmlDoc = null;
        }

        /// <summary>
        /// Replaces mXmlDoc as a side effect and sets it to null on a parse error. Callers that
        /// must keep the current document save and restore the field around the call, as the
        /// OriginalCustomizationXmlString setter does.
        /// </summary>
        private bool CreateXmlFromXmlString(string strXmlstring)
        {
            if (string.IsNullOrEmpty(strXmlstring))
                return false;

            mXmlDoc = new XmlDocument();
            try
            {
                mXmlDoc.InnerXml = strXmlstring;
            }
            catch (System.Exception ex)
            {
                mXmlDoc = null;
                AssertUtil.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drops empty and whitespace-only lines and joins the rest, each followed by
        /// Environment.NewLine. Example: a line a, an empty line, a line of spaces, then a line b,
        /// become just the lines a and b, each ending in a newline.
        /// </summary>
        private static string RemoveBlankLines(string lines)
        {
            using (var sr = new System.IO.StringReader(lines))
            {
                var sb = new System.Text.StringBuilder();
                for (var line = sr.ReadLine(); line != null; line = sr.ReadLine())
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    sb.AppendLine(line);
                }
                return sb.ToString();
            }
        }
        #endregion


        #region Serialize functions
        /// <summary>
        /// Stores the ribbon's layout string as the inner XML of a Ribbon node keyed by RibbonID
        /// under RibbonStates. An existing node for the id is reused, and its content is replaced.
        /// </summary>
        private XmlNode SaveRibbonState(InvFlowRibbonControl ribbonControl)
        {
            try
            {
                var root = RibbonStatesNode;
                var newNode = GetRibbonStateNode(ribbonControl.Id) ?? CreateRibbonNode(ribbonControl.Id);
                string state = null;

                // A never-shown ribbon reuses its snapshot. A blank snapshot falls through to the
                // live state.
                if (ribbonControl.NeverVisible && mUnusedRibbonCustomization.ContainsKey(ribbonControl.Id))
                    state = mUnusedRibbonCustomization[ribbonControl.Id].RibbonState;
                if (string.IsNullOrWhiteSpace(state))
                {
                    // NonCleanScreenState is used when not null, otherwise SaveState.
                    state = ribbonControl.NonCleanScreenState;
                    if (state == null)
                        state = ribbonControl.SaveState();
                }

                // Assigning InnerXml parses the string, so state text that is not well-formed XML
                // throws here, and the exception reaches the caller.
                newNode.InnerXml = RemoveBlankLines(state);
                // Appending a node that is already attached moves it to the end of RibbonStates
                // instead of duplicating it.
                root.AppendChild(newNode);
                return root;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// For each InvFlowRibbonTab that has a customized user panel, writes a RibbonTab element
        /// with TabID and one InvCustomItem per button or separator, in the panel's OriginalItems
        /// order. Other item kinds are not written.
        /// </summary>
        private XmlNode SaveCustomPanel(InvFlowRibbonControl ribbonControl)
        {
            var customPanelsNode = CustomPanelsNode;

            try
            {
                // Reuses an existing InvCustomPanel for the ribbon id or makes one. New tab
                // elements are appended after whatever it already holds.
                var newNode = GetCustomPanelNode(ribbonControl.Id, true);
                if (ribbonControl.NeverVisible && mUnusedRibbonCustomization.ContainsKey(ribbonControl.Id))
                {
                    var nodeText = mUnusedRibbonCustomization[ribbonControl.Id].CustomPanel;
                    if (!string.IsNullOrWhiteSpace(nodeText))
                    {
                        newNode.InnerXml = nodeText;
                        customPanelsNode.AppendChild(newNode);
                        return customPanelsNode;
                    }
                }
                customPanelsNode.AppendChild(newNode);

                var invflowTabs = ribbonControl.Tabs.OfType<InvFlowRibbonTab>();
                foreach (var invFlowRibbonTab in invflowTabs)
                {
                    var userPanel = invFlowRibbonTab.GetCustomizedUserPanel();
                    if (userPanel is null)
                        continue;

                    var xmlTabElement = XmlCreateElement("RibbonTab", "TabID", invFlowRibbonTab.Id);
                    newNode.AppendChild(xmlTabElement);

                    var addedItems = new List<RibbonItem>();
                    // A placeholder stands for a hosted item. Its size comes from the placeholder,
                    // and the hosted item is remembered, so a later direct occurrence of the same
                    // item is skipped rather than written twice.
                    foreach (RibbonItem rbItem in ((FlowRibbonPanelSource)userPanel.Source).OriginalItems)
                    {
                        var tempItem = rbItem;
                        RibbonItemSize itemSize;
                        var flowRbItem = rbItem as FlowRibbonPlaceHolder;
                        if (flowRbItem != null)
                        {
                            itemSize = flowRbItem.ActualRibbonItemSize;
                            tempItem = flowRbItem.ActualFlowItem.HostedRibbonItem;
                            addedItems.Add(tempItem);
                        }
                        else
                        {
                            if (addedItems.Contains(tempItem))
                                continue;
                            itemSize = tempItem.Size;
                        }

                        if (tempItem is RibbonButton)
                        {
                            // The button id becomes the element text. Large and Text hold True or
                            // False from bool.ToString, which CacheCustomPanel reads back with
                            // bool.Parse.
                            var xmlItemElement = XmlCreateElement("InvCustomItem", tempItem.Id);
                            string troolStrVal = (itemSize == RibbonItemSize.Large).ToString();
                            XmlAddAttribute(xmlItemElement, "Large", troolStrVal);
                            XmlAddAttribute(xmlItemElement, "Text", tempItem.ShowText.ToString());

                            // Extra per-button data is written by the item host registered under
                            // the button id, if there is one.
                            if (userPanel.ItemHostCollection.ContainsKey(tempItem.Id))
                            {
                                InvFlowRibbonItemHostBase ribbonItemHost = userPanel.ItemHostCollection[tempItem.Id];
                                if (ribbonItemHost != null)
                                    ribbonItemHost.SaveToXML(xmlItemElement);
                            }

                            xmlTabElement.AppendChild(xmlItemElement);
                        }
                        else if (tempItem is RibbonSeparator)
                        {
                            // A separator is stored as this marker text in place of an id.
                            var xmlItemElement = XmlCreateElement("InvCustomItem", "=separator=");
                            xmlTabElement.AppendChild(xmlItemElement);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return customPanelsNode;
        }

        private XmlNode SaveCustomPanel(InvFlowRibbonControl ribbonControl, IReadOnlyCollection<CacheBase> customPanels)
        {
            // With no caches, the overload that reads only live controls is used.
            if (customPanels == null || customPanels.Count == 0)
                return SaveCustomPanel(ribbonControl);

            var customPanelsNode = CustomPanelsNode;

            try
            {
                var newNode = GetCustomPanelNode(ribbonControl.Id, true);
                if (ribbonControl.NeverVisible && mUnusedRibbonCustomization.ContainsKey(ribbonControl.Id))
                {
                    var nodeText = mUnusedRibbonCustomization[ribbonControl.Id].CustomPanel;
                    if (!string.IsNullOrWhiteSpace(nodeText))
                    {
                        newNode.InnerXml = nodeText;
                        customPanelsNode.AppendChild(newNode);
                        return customPanelsNode;
                    }
                }
                customPanelsNode.AppendChild(newNode);

                // For each tab, the first CustomPanelCache whose RibbonId matches supplies the
                // items. If that cache returns null, the live user panel is used, and other caches
                // are not tried.
                foreach (var tab in ribbonControl.Tabs)
                {
                    var items = default(List<CustomPanelItem>);
                    foreach (var cache in customPanels.OfType<CustomPanelCache>())
                    {
                        // string.Equals compares ordinally, so the ribbon ids must match exactly,
                        // including case.
                        if (string.Equals(ribbonControl.Id, cache.RibbonId))
                        {
                            items = cache.GetCustomPanelItems(tab.Id);
                            break;
                        }
                    }

                    if (items != null)
                    {
                        // A non-null empty list writes no RibbonTab element for the tab, and the
                        // live panel is not read.
                        if (items.Count == 0)
                            continue;

                        var xmlTabElement = XmlCreateElement("RibbonTab", "TabID", tab.Id);
                        newNode.AppendChild(xmlTabElement);

                        foreach (var item in items)
                        {
                            if (item.IsSeparator)
                            {
                                var separatorElement = XmlCreateElement("InvCustomItem", "=separator=");
                                xmlTabElement.AppendChild(separatorElement);
                                continue;
                            }

                            var xmlItemElement = XmlCreateElement("InvCustomItem", item.Id);

                            // The size and text flags come from the cache item rather than from
                            // live controls, in the same True/False form as the live path.
                            var isLargeStr = item.ShowLargeButton.ToString();
                            XmlAddAttribute(xmlItemElement, "Large", isLargeStr);
                            XmlAddAttribute(xmlItemElement, "Text", item.ShowText.ToString());

                            var host = item.Host;
                            if (host != null)
                                host.SaveToXML(xmlItemElement);

                            xmlTabElement.AppendChild(xmlItemElement);
                        }
                    }
                    else
                    {
                        // No cache data for this tab, so the same live path as the single-argument
                        // overload is used.
                        var invFlowRibbonTab = tab as InvFlowRibbonTab;
                        if (invFlowRibbonTab == null)
                            continue;

                        var userPanel = invFlowRibbonTab.GetCustomizedUserPanel();
                        if (userPanel is null)
                            continue;

                        var xmlTabElement = XmlCreateElement("RibbonTab", "TabID", invFlowRibbonTab.Id);
                        newNode.AppendChild(xmlTabElement);

                        var addedItems = new List<RibbonItem>();
                        foreach (RibbonItem rbItem in ((FlowRibbonPanelSource)userPanel.Source).OriginalItems)
                        {
                            var tempItem = rbItem;
                            RibbonItemSize itemSize;
                            var flowRbItem = rbItem as FlowRibbonPlaceHolder;
                            if (flowRbItem != null)
                            {
                                itemSize = flowRbItem.ActualRibbonItemSize;
                                tempItem = flowRbItem.ActualFlowItem.HostedRibbonItem;
                                addedItems.Add(tempItem);
                            }
                            else
                            {
                                if (addedItems.Contains(tempItem))
                                    continue;
                                itemSize = tempItem.Size;
                            }

                            if (tempItem is RibbonButton)
                            {
                                var xmlItemElement = XmlCreateElement("InvCustomItem", tempItem.Id);
                                string troolStrVal = (itemSize == RibbonItemSize.Large).ToString();
                                XmlAddAttribute(xmlItemElement, "Large", troolStrVal);
                                XmlAddAttribute(xmlItemElement, "Text", tempItem.ShowText.ToString());

                                if (userPanel.ItemHostCollection.ContainsKey(tempItem.Id))
                                {
                                    InvFlowRibbonItemHostBase ribbonItemHost = userPanel.ItemHostCollection[tempItem.Id];
                                    if (ribbonItemHost != null)
                                        ribbonItemHost.SaveToXML(xmlItemElement);
                                }

                                xmlTabElement.AppendChild(xmlItemElement);
                            }
                            else if (tempItem is RibbonSeparator)
                            {
                                var xmlItemElement = XmlCreateElement("InvCustomItem", "=separator=");
                                xmlTabElement.AppendChild(xmlItemElement);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return customPanelsNode;
        }

        /// <summary>
        /// Returns null unless mQATStates has an entry for id. The InvQATCustomization section and
        /// the QuickAccessToolBar node with this QatID are reused or made; a new node already
        /// carries the current global location.
        /// </summary>
        private XmlNode SaveQAT(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            if (mQATStates == null)
                return null;

            if (!mQATStates.ContainsKey(id))
                return null;

            XmlNode customRoot;
            try
            {
                QATStateInfo qatStateInfo;
                mQATStates.TryGetValue(id, out qatStateInfo);
                customRoot = GetNode("InvQATCustomization", true);
                XmlNode node = GetQatNode(id, true);
                // An existing Location attribute is overwritten with the cached location, and the
                // node's content is replaced by the cached XML.
                XmlAttribute attr = node.Attributes["Location"] ?? mXmlDoc.CreateAttribute("Location");
                if (qatStateInfo != null)
                {
                    attr.Value = qatStateInfo.QATLocation;
                    node.InnerXml = qatStateInfo.QATInnerXml;
                }
                customRoot.AppendChild(node);

            }
            catch (Exception)
            {
                throw;
            }
            return customRoot;
        }

        /// <summary>
        /// Under InvExpandedFlyouts, writes one entry per run of expanded items, grouped by tab. It
        /// walks the buttons in each panel's source items and one level into row panels. Every
        /// panel is cast to FlowRibbonPanel, so any other panel type throws.
        /// </summary>
        private XmlNode SaveExpandedFlyouts(InvFlowRibbonControl ribbonControl)
        {
            XmlNode root = GetNode("InvExpandedFlyouts", true);

            try
            {
                var newNode = GetExpandedFlyoutsNode(ribbonControl.Id, true);
                if (ribbonControl.NeverVisible && mUnusedRibbonCustomization.ContainsKey(ribbonControl.Id))
                {
                    var nodeText = mUnusedRibbonCustomization[ribbonControl.Id].ExpandedFlyout;
                    if (!string.IsNullOrWhiteSpace(nodeText))
                    {
                        newNode.InnerXml = nodeText;
                        root.AppendChild(newNode);
                        return root;
                    }
                }
                root.AppendChild(newNode);

                foreach (RibbonTab rbTab in ribbonControl.Tabs)
                {
                    foreach (RibbonPanel rbPanel in rbTab.Panels)
                    {
                        var customPanel = (FlowRibbonPanel)rbPanel;
                        // The tab element and the last parent cookie are reset for each panel. A
                        // tab with expanded items in two panels therefore gets two RibbonTab
                        // elements, and runs never span panels.
                        XmlElement xmlTabElement = null;
                        string strCurrentParentCookie = "";

                        foreach (RibbonItem rbItem in customPanel.Source.Items)
                        {
                            var rbRowPanel = rbItem as RibbonRowPanel;
                            if (rbRowPanel != null)
                            {
                                var rbRowPanelItems = rbRowPanel.Items;
                                foreach (var item in rbRowPanelItems)
                                {
                                    if (item is RibbonButton)
                                    {
                                        WriteExpandedFlyoutItem(rbPanel, rbTab, item, newNode as XmlElement, ref strCurrentParentCookie, ref xmlTabElement);
                                    }
                                }
                                continue;
                            }

                            if (rbItem is RibbonButton)
                            {
                                WriteExpandedFlyoutItem(rbPanel, rbTab, rbItem, newNode as XmlElement, ref strCurrentParentCookie, ref xmlTabElement);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return root;
        }

        /// <summary>
        /// Writes an InvExpandedFlyout whose text is the parent item's cookie when the button is an
        /// expanded item whose parent differs from the last one written. Only consecutive repeats
        /// are merged: parents A, A, B, A give entries A, B, A. The tab element is made on first
        /// use and passed back through the ref parameter.
        /// </summary>
        private void WriteExpandedFlyoutItem(RibbonPanel panel, RibbonTab tab, RibbonItem rbItem, XmlNode ExpandedFlyoutsElem, ref string strCurrentParentCookie, ref XmlElement tabElem)
        {
            if (rbItem is IFlowRibbonExpandedCommandItem)
            {
                var ribbonItem = (IFlowRibbonExpandedCommandItem)rbItem;
                if (ribbonItem.IsExpandedItem && ribbonItem.ParentItem != null && ribbonItem.ParentItem.Cookie != strCurrentParentCookie)
                {
                    strCurrentParentCookie = ribbonItem.ParentItem.Cookie;

                    if (tabElem == null)
                    {
                        tabElem = XmlCreateElement("RibbonTab", "TabID", tab.Id);
                        ExpandedFlyoutsElem.AppendChild(tabElem);
                    }

                    var itemElem = XmlCreateElement("InvExpandedFlyout", strCurrentParentCookie);
                    XmlAddAttribute(itemElem, "SourcePanelID", GetPanelId(panel)); // Panel.Source.Id
                    tabElem.AppendChild(itemElem);
                }
            }
        }

        //
        // Function: SaveSlideoutCustom
        // Save customization contents from given ribbonControl to XmlNode object.
        //
        // Parameters:
        //   ribbonControl - The target ribbon control that to be customized.
        //
        // Returns:
        //   Returns the XmlNode object which contains the slideout information.
        public XmlNode SaveSlideoutCustom(InvFlowRibbonControl ribbonControl)
        {
            // sourceIds makes each panel source be written once, under the first tab and panel
            // where it is met, even when several panels share it.
            var sourceIds = new HashSet<string>();
            var slideoutsNode = SlideoutsNode;

            try
            {
                var newNode = (XmlElement)GetSlideoutNode(ribbonControl.Id, true);
                if (ribbonControl.NeverVisible && mUnusedRibbonCustomization.ContainsKey(ribbonControl.Id))
                {
                    var nodeText = mUnusedRibbonCustomization[ribbonControl.Id].Slideout;
                    if (!string.IsNullOrWhiteSpace(nodeText))
                    {
                        newNode.InnerXml = nodeText;
                        slideoutsNode.AppendChild(newNode);
                        return slideoutsNode;
                    }
                }
                slideoutsNode.AppendChild(newNode);

                foreach (RibbonTab rbTab in ribbonControl.Tabs)
                {
                    foreach (RibbonPanel rbPanel in rbTab.Panels)
                    {
                        var flowPanel = rbPanel.Source as FlowRibbonPanelSource;

                        // Check if this is a custom panel source and if it has moved buttons.
                        if (flowPanel != null && !sourceIds.Contains(flowPanel.Id))
                        {
                            foreach (FlowRibbonPlaceHolder movedCommand in flowPanel.MovedCommands)
                            {
                                if (movedCommand == null || movedCommand.ActualFlowItem == null || movedCommand.ActualFlowItem.HostedRibbonItem == null)
                                    continue;

                                // Uses the hosted item's Id, or its UID when the Id is empty;
                                // commands with neither are skipped.
                                string cmdId = movedCommand.ActualFlowItem.HostedRibbonItem.Id;
                                if (string.IsNullOrEmpty(cmdId))
                                    cmdId = movedCommand.ActualFlowItem.HostedRibbonItem.UID;
                                if (string.IsNullOrEmpty(cmdId))
                                    continue;

                                // The InvMovedItem text is the command id, with the tab id and the
                                // panel source id as attributes. CacheSlideoutCustom reads the
                                // same three values back.
                                var itemElement = XmlCreateElement("InvMovedItem", cmdId);
                                XmlAddAttribute(itemElement, "SourceTabID", rbTab.Id);
                                XmlAddAttribute(itemElement, "SourcePanelID", GetPanelId(rbPanel));
                                newNode.AppendChild(itemElement);
                            }

                            sourceIds.Add(flowPanel.Id);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return slideoutsNode;
        }

        /// <summary>
        /// Turns each child of the ribbon's InvSlideout node into a tab, panel and command entry,
        /// and returns null when the ribbon has no such node. A child without SourceTabID or
        /// SourcePanelID throws, and the exception reaches the caller.
        /// </summary>
        private SlideoutCache CacheSlideoutCustom(InvFlowRibbonControl ribbonControl)
        {
            var currentNode = GetSlideoutNode(ribbonControl.Id, false) as XmlElement;
            if (currentNode == null)
                return null;

            try
            {
                var cache = new SlideoutCache(ribbonControl.Id);
                foreach (XmlNode node in currentNode.ChildNodes)
                {
                    string cmdId = node.InnerXml;
                    string tabId = node.Attributes["SourceTabID"].Value;
                    string panelId = node.Attributes["SourcePanelID"].Value;
                    if (cmdId != null && tabId != null && panelId != null)
                        cache.Cache(tabId, panelId, cmdId);
                }
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cache for a single moved command. It is built only when the document has an exact match
        /// on tab, panel and command id; otherwise null is returned and nothing is applied.
        /// </summary>
        private SlideoutCache CreateSlideoutCache(FlowRibbonControl ribbonControl, string tabId, string panelId, string cmdId)
        {
            if (tabId == null)
                return null;

            try
            {
                var currentNode = GetSlideoutNode(ribbonControl.Id, false) as XmlElement;
                if (currentNode == null)
                    return null;

                if (currentNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(x => x.Attributes["SourcePanelID"].Value == panelId && x.Attributes["SourceTabID"].Value == tabId && x.InnerXml == cmdId) == null)
                    return null;

                var cache = new SlideoutCache(ribbonControl.Id);
                cache.Cache(tabId, panelId, cmdId);
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies at once every moved command recorded for the ribbon in mXmlDoc.
        /// </summary>
        public void LoadslideoutCustom(InvFlowRibbonControl ribbonControl)
        {
            var cache = CacheSlideoutCustom(ribbonControl);
            if (cache == null)
                return;

            cache.ApplyChanges();
        }

        private void LoadslideoutCustom(FlowRibbonControl ribbonControl, string tabId, string panelId, string cmdId)
        {
            var cache = CreateSlideoutCache(ribbonControl, tabId, panelId, cmdId);
            if (cache == null)
                return;

            cache.ApplyChanges();
        }

        /// <summary>
        /// Panels are identified by their source id throughout the saved data.
        /// </summary>
        private static string GetPanelId(RibbonPanel panel)
        {
            return panel.Source.Id;
        }

        /// <summary>
        /// Same walk as SaveSlideoutCustom, but over each panel source's ResizedButtons, adding
        /// NewSize from ResizedSize. Every entry is cast to FlowRibbonResizePlaceHolder.
        /// </summary>
        public XmlNode SaveResizedButtons(InvFlowRibbonControl ribbonControl)
        {
            var sourceIds = new HashSet<string>();
            var resizedButtonsNode = ResizedButtonsNode;

            try
            {
                var newNode = (XmlElement)GetResizedButtonNode(ribbonControl.Id, true);
                if (ribbonControl.NeverVisible && mUnusedRibbonCustomization.ContainsKey(ribbonControl.Id))
                {
                    var nodeText = mUnusedRibbonCustomization[ribbonControl.Id].ButtonResize;
                    if (!string.IsNullOrWhiteSpace(nodeText))
                    {
                        newNode.InnerXml = nodeText;
                        resizedButtonsNode.AppendChild(newNode);
                        return resizedButtonsNode;
                    }
                }
                resizedButtonsNode.AppendChild(newNode);

                foreach (RibbonTab rbTab in ribbonControl.Tabs)
                {
                    foreach (RibbonPanel rbPanel in rbTab.Panels)
                    {
                        var flowPanel = rbPanel.Source as FlowRibbonPanelSource;

                        // Check if this is a custom panel source and if it has resized buttons.
                        if (flowPanel != null && !sourceIds.Contains(flowPanel.Id))
                        {
                            foreach (FlowRibbonPlaceHolder resizedButton in flowPanel.ResizedButtons)
                            {
                                if (resizedButton == null || resizedButton.ActualFlowItem == null || resizedButton.ActualFlowItem.HostedRibbonItem == null)
                                    continue;

                                string cmdId = resizedButton.ActualFlowItem.HostedRibbonItem.Id;
                                if (string.IsNullOrEmpty(cmdId))
                                    cmdId = resizedButton.ActualFlowItem.HostedRibbonItem.UID;
                                if (string.IsNullOrEmpty(cmdId))
                                    continue;

                                var itemElement = XmlCreateElement("InvResizedItem", cmdId);
                                XmlAddAttribute(itemElement, "SourceTabID", rbTab.Id);
                                XmlAddAttribute(itemElement, "SourcePanelID", GetPanelId(rbPanel));

                                var resizedButtonBase = (FlowRibbonResizePlaceHolder)resizedButton;
                                XmlAddAttribute(itemElement, "NewSize", resizedButtonBase.ResizedSize);
                                newNode.AppendChild(itemElement);
                            }

                            sourceIds.Add(flowPanel.Id);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return resizedButtonsNode;
        }

        /// <summary>
        /// Reads each child of the ribbon's InvButtonResize node into the cache. A child missing
        /// SourceTabID, SourcePanelID or NewSize throws.
        /// </summary>
        private ResizeButtonCache CacheResizeButtonCustom(FlowRibbonControl ribbonControl)
        {
            var currentNode = GetResizedButtonNode(ribbonControl.Id, false) as XmlElement;
            if (currentNode == null)
                return null;

            try
            {
                var cache = new ResizeButtonCache(ribbonControl.Id);
                foreach (XmlNode node in currentNode.ChildNodes)
                {
                    string cmdId = node.InnerXml;
                    string tabId = node.Attributes["SourceTabID"].Value;
                    string panelId = node.Attributes["SourcePanelID"].Value;
                    string newSize = node.Attributes["NewSize"].Value;
                    if (cmdId != null && tabId != null && panelId != null && newSize != null)
                        cache.Cache(tabId, panelId, cmdId, newSize);
                }
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Exact-match lookup like CreateSlideoutCache, also carrying over the stored NewSize, but
        /// without the up-front null check on tabId.
        /// </summary>
        private ResizeButtonCache CreateResizeButtonCache(FlowRibbonControl ribbonControl, string tabId, string panelId, string cmdId)
        {
            try
            {
                var currentNode = GetResizedButtonNode(ribbonControl.Id, false) as XmlElement;
                if (currentNode == null)
                    return null;

                var node = currentNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(x => x.Attributes["SourcePanelID"].Value == panelId && x.Attributes["SourceTabID"].Value == tabId && x.InnerXml == cmdId);
                if (node == null)
                    return null;

                var newSize = node.Attributes["NewSize"].Value;
                var cache = new ResizeButtonCache(ribbonControl.Id);
                cache.Cache(tabId, panelId, cmdId, newSize);
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies at once every resize recorded for the ribbon; used only for revision 2
        /// documents.
        /// </summary>
        private void LoadResizeButtonCustom(FlowRibbonControl ribbonControl)
        {
            var cache = CacheResizeButtonCustom(ribbonControl);
            if (cache == null)
                return;

            cache.ApplyChanges();
        }

        private void LoadResizeButtonCustom(FlowRibbonControl ribbonControl, string tabId, string panelId, string cmdId)
        {
            var cache = CreateResizeButtonCache(ribbonControl, tabId, panelId, cmdId);
            if (cache == null)
                return;

            cache.ApplyChanges();
        }

        #region Load operations

        /// <summary>
        /// Caches the whole inner XML of the ribbon's state node, and returns null when the node is
        /// missing.
        /// </summary>
        private RibbonStateCache CacheRibbonState(FlowRibbonControl ribbonControl)
        {
            try
            {
                var state = GetRibbonStateNode(ribbonControl.Id);
                if (state == null)
                    return null;

                if (state.InnerXml == null)
                    return null;

                var cache = new RibbonStateCache(ribbonControl.Id);
                cache.Cache(state.InnerXml);
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void LoadRibbonState(FlowRibbonControl ribbonControl)
        {
            var cache = CacheRibbonState(ribbonControl);
            if (cache == null)
                return;

            cache.ApplyChanges();
        }

        /// <summary>
        /// GetElementsByTagName searches all descendants, so RibbonTab and InvCustomItem elements
        /// are found at any depth. Each item's text, separator marker included, is cached as the
        /// command id along with its tab.
        /// </summary>
        private CustomPanelCache CacheCustomPanel(FlowRibbonControl ribbonControl)
        {
            var customPanels = GetCustomPanelNode(ribbonControl.Id, false) as XmlElement;
            if (customPanels == null)
                return null;

            var enumerable = customPanels.GetElementsByTagName("RibbonTab").GetEnumerator();
            if (enumerable == null)
                return null;

            try
            {
                var cache = new CustomPanelCache(ribbonControl.Id);
                while (enumerable.MoveNext())
                {
                    var rbtnode = (XmlElement)enumerable.Current;
                    if (rbtnode != null)
                    {
                        var tabId = rbtnode.GetAttribute("TabID");
                        var enumerable2 = rbtnode.GetElementsByTagName("InvCustomItem").GetEnumerator();
                        if (enumerable2 == null)
                            continue;

                        while (enumerable2.MoveNext())
                        {
                            var ieNode = (XmlElement)enumerable2.Current;
                            if (ieNode != null)
                            {
                                var cmdId = ieNode.InnerText;
                                var isLargeVal = false;
                                // A missing or non-boolean Large or Text attribute leaves the flag
                                // false instead of failing the load.
                                try
                                {
                                    isLargeVal = bool.Parse(ieNode.Attributes["Large"].Value);
                                }
                                catch
                                { }

                                bool isTextVal = false;
                                try
                                {
                                    isTextVal = bool.Parse(ieNode.Attributes["Text"].Value);
                                }
                                catch
                                { }

                                // Any extra data that SaveToXML wrote is read back from the same
                                // element.
                                InvFlowRibbonItemHostBase itemHost = InvFlowRibbonItemHostBase.LoadFromXML(ieNode);
                                cache.Cache(tabId, cmdId, isLargeVal, isTextVal, itemHost);
                            }
                        }
                    }
                }
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cache for one tab only. It matches direct RibbonTab children by TabID and takes every
        /// element child as an item; null when the ribbon or the tab has no entry.
        /// </summary>
        private CustomPanelCache CreateCustomPanelCache(FlowRibbonControl ribbonControl, string tabId)
        {
            try
            {
                var customPanels = GetCustomPanelNode(ribbonControl.Id, false) as XmlElement;
                if (customPanels == null)
                    return null;

                var tabNode = customPanels.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.Attributes["TabID"].Value == tabId);
                if (tabNode == null)
                    return null;

                var cache = new CustomPanelCache(ribbonControl.Id);
                foreach (XmlElement ieNode in tabNode.ChildNodes.OfType<XmlElement>())
                {
                    var cmdId = ieNode.InnerText;
                    var isLargeVal = false;
                    try
                    {
                        isLargeVal = bool.Parse(ieNode.Attributes["Large"].Value);
                    }
                    catch
                    { }

                    bool isTextVal = false;
                    try
                    {
                        isTextVal = bool.Parse(ieNode.Attributes["Text"].Value);
                    }
                    catch
                    { }

                    InvFlowRibbonItemHostBase itemHost = InvFlowRibbonItemHostBase.LoadFromXML(ieNode);
                    cache.Cache(tabId, cmdId, isLargeVal, isTextVal, itemHost);
                }
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Used by _RestoreTabState to add back one tab's saved custom panel.
        /// </summary>
        private void LoadCustomPanel(FlowRibbonControl ribbonControl, string tabId)
        {
            var cache = CreateCustomPanelCache(ribbonControl, tabId);
            if (cache == null)
                return;

            cache.ApplyChanges();
        }

        private void LoadCustomPanel(InvFlowRibbonControl ribbonControl)
        {
            var cache = CacheCustomPanel(ribbonControl);
            if (cache == null)
                return;

            cache.ApplyChanges();
        }

        /// <summary>
        /// Each direct child is read as a RibbonTab with TabID, and each of its children as a
        /// flyout whose text is the parent cookie and whose SourcePanelID is the panel source id.
        /// </summary>
        private ExpandedFlyoutsCache CacheExpandedFlyouts(InvFlowRibbonControl ribbonControl)
        {
            var expandedFlyouts = GetExpandedFlyoutsNode(ribbonControl.Id, false) as XmlElement;
            if (expandedFlyouts == null)
                return null;

            try
            {
                var cache = new ExpandedFlyoutsCache(ribbonControl.Id);
                foreach (XmlNode rbtNode in expandedFlyouts.ChildNodes)
                {
                    var tabId = rbtNode.Attributes["TabID"].Value;
                    foreach (XmlNode ieNode in rbtNode.ChildNodes)
                    {
                        var cmdId = ieNode.InnerXml;
                        var panelId = ieNode.Attributes["SourcePanelID"].Value;
                        if (cmdId != null && tabId != null && panelId != null)
                            cache.Cache(ribbonControl.Id, tabId, cmdId, panelId);
                    }
                }
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void LoadExpandedFlyouts(InvFlowRibbonControl ribbonControl)
        {
            var cache = CacheExpandedFlyouts(ribbonControl);
            if (cache == null)
                return;

            cache.ApplyChanges();
        }

        #endregion Load operations

        /// <summary>
        /// Returns null when the ribbon has no QuickAccessToolBar node or its content is empty. A
        /// missing Location becomes an empty string.
        /// </summary>
        private QATStateCache CacheQATState(InvFlowRibbonControl ribbonControl)
        {
            try
            {
                var node = GetQatNode(ribbonControl.Id, false);
                if (node == null)
                    return null;

                string qatXml = node.InnerXml;
                if (string.IsNullOrEmpty(qatXml))
                    return null;

                var locationAttr = node.Attributes["Location"];
                string qatLoc = locationAttr == null ? string.Empty : locationAttr.Value;

                var cache = new QATStateCache(ribbonControl.Id);
                cache.Cache(qatXml, qatLoc);
                return cache;
            }
            catch (Exception)
            {
                throw;
            }
        }

        //
        // Function: LoadQATFromXML
        // This function load xmlstring to given ribbon control. QuickAccessToolBar does not have the concept of ribbon Id,
        // I add this parameter only for the consistency..
        private void LoadQATFromXML(QuickAccessToolBarSource qat, string ribbonName, QatPersistentObjectSource persistenceOverride)
        {
            // Nothing is loaded or moved when the ribbon has no QuickAccessToolBar node.
            var qatNode = GetQatNode(ribbonName, false);
            if (qatNode != null)
            {
                CustomizedQATLoadState(qat, ribbonName, persistenceOverride, qatNode.InnerXml);
                persistenceOverride.AddSeparators(qat, ribbonName);
                var locationAttr = qatNode.Attributes["Location"];
                if (locationAttr != null)
                {
                    // Each branch first assigns the other location, so the final assignment always
                    // changes the value, even when it already matched. A Location value matching
                    // neither name changes nothing, and a missing attribute ends at OutsideRibbon.
                    if (locationAttr.Value.Equals(QuickAccessToolBarLocation.OutsideRibbon.ToString()))
                    {
                        ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.BelowRibbon;
                        ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.OutsideRibbon;
                    }
                    else if (locationAttr.Value.Equals(QuickAccessToolBarLocation.BelowRibbon.ToString()))
                    {
                        ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.OutsideRibbon;
                        ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.BelowRibbon;
                    }
                }
                else
                {
                    ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.BelowRibbon;
                    ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.OutsideRibbon;
                }
            }
        }
        #endregion Serialize functions


        #region Event
        /// <summary>
        /// Static, so handlers subscribe on the class rather than on the singleton.
        /// </summary>
        public static event RibbonPersistEventHandler CustomPanelLoaded;
        /// <summary>
        /// Does nothing when no handler is subscribed; otherwise passes the control, tab and panel
        /// in a RibbonPersistEventArgs.
        /// </summary>
        public static void Fire_CustomPanelLoaded(object sender, RibbonControl ctrl, RibbonTab tab, RibbonPanel panel)
        {
            if (CustomPanelLoaded != null)
            {
                CustomPanelLoaded(sender, new RibbonPersistEventArgs(ctrl, tab, panel));
            }
        }
        #endregion


        #region Child element functions
        /// <summary>
        /// When a section is missing, these accessors make an empty element that is not attached.
        /// Lookups through them then find no children, and the save methods get a node to append.
        /// </summary>
        private XmlNode RibbonStatesNode { get { return GetNode("RibbonStates", true); } }
        private XmlNode CustomPanelsNode { get { return GetNode("InvCustomPanels", true); } }
        private XmlNode SlideoutsNode { get { return GetNode("InvSlideout", true); } }
        private XmlNode ResizedButtonsNode { get { return GetNode("InvButtonResize", true); } }

        /// <summary>
        /// Returns the id part of a Cookie attribute. The value is split on = with empty parts
        /// dropped, and exactly two parts must remain. Example: X=Y gives Y, while Y alone or X=Y=Z
        /// gives an empty string.
        /// </summary>
        private static string GetCookieId(XmlNode node)
        {
            if (node == null)
                return string.Empty;

            var attr = node.Attributes["Cookie"];
            if (attr == null)
                return string.Empty;

            var val = attr.Value;
            if (val == null)
                return string.Empty;

            var splitVal = val.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (splitVal.Length == 2)
                return splitVal[1].Trim();

            return string.Empty;
        }

        /// <summary>
        /// Tab ids in the order the saved ribbon state lists them; _FindRestoredTab uses this as
        /// the restored order.
        /// </summary>
        private string[] GetRibbonTabIds(string ribbonId)
        {
            var tabs = GetRibbonTabs(ribbonId);
            var ids = tabs.Select(GetCookieId);
            return ids.ToArray();
        }

        private string[] GetRibbonTabPanelIds(string ribbonId, string tabId)
        {
            var panels = GetRibbonTabPanels(ribbonId, tabId);
            var ids = panels.Select(GetCookieId);
            return ids.ToArray();
        }

        /// <summary>
        /// Follows Ribbon, RibbonControl, Tabs and Tab in the saved ribbon state of mXmlDoc. Any
        /// missing level gives an empty sequence.
        /// </summary>
        private IEnumerable<XmlNode> GetRibbonTabs(string ribbonId)
        {
            var ribbonStateNode = GetRibbonStateNode(ribbonId);
            if (ribbonStateNode == null)
                return new XmlNode[0];

            var ribbonControlNode = ribbonStateNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(n => n.Name == "RibbonControl");
            if (ribbonControlNode == null)
                return new XmlNode[0];

            var tabsNode = ribbonControlNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(n => n.Name == "Tabs");
            if (tabsNode == null)
                return new XmlNode[0];

            return tabsNode.ChildNodes.OfType<XmlNode>().Where(n => n.Name == "Tab").ToArray();
        }

        /// <summary>
        /// Panel nodes under the first saved tab whose cookie id equals tabId.
        /// </summary>
        private IEnumerable<XmlNode> GetRibbonTabPanels(string ribbonId, string tabId)
        {
            var tabNode = GetRibbonTabs(ribbonId).FirstOrDefault(n => GetCookieId(n) == tabId);
            if (tabNode == null)
                return new XmlNode[0];

            return tabNode.ChildNodes.OfType<XmlNode>().Where(n => n.Name == "Panel").ToArray();
        }

        private XmlNode CreateRibbonNode(string ribbonId)
        {
            try
            {
                return XmlCreateElement("Ribbon", "RibbonID", ribbonId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike GetRibbonTabPanels, this accepts any child of the tab node and matches it by
        /// cookie id.
        /// </summary>
        private static XmlNode GetPanelNode(string tabId, string panelId, XmlNode ribbonStateNode)
        {
            try
            {
                var tabNode = GetTabNode(tabId, ribbonStateNode);
                if (tabNode == null)
                    return null;

                var panelNodes = tabNode.ChildNodes.OfType<XmlNode>();
                return panelNodes.FirstOrDefault(x => GetCookieId(x) == panelId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same path as GetRibbonTabs but starting from a given node, so it also works on the
        /// temporary document built from live state.
        /// </summary>
        private static XmlNode GetTabNode(string tabId, XmlNode ribbonStateNode)
        {
            if (ribbonStateNode == null)
                return null;

            try
            {
                var ribbonControlNode = ribbonStateNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(x => x.Name == "RibbonControl");
                if (ribbonControlNode == null)
                    return null;

                var tabsNode = ribbonControlNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(x => x.Name == "Tabs");
                if (tabsNode == null)
                    return null;

                var tabNodes = tabsNode.ChildNodes.OfType<XmlNode>();
                return tabNodes.FirstOrDefault(x => GetCookieId(x) == tabId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// First child of RibbonStates whose RibbonID equals the ribbon id, or null when there is
        /// none.
        /// </summary>
        private XmlNode GetRibbonStateNode(string ribbonId)
        {
            try
            {
                var root = RibbonStatesNode;
                if (root == null)
                    return null;

                foreach (XmlNode item in root.ChildNodes)
                {
                    XmlAttribute attr = item.Attributes["RibbonID"];
                    if (attr != null && attr.Value == ribbonId)
                        return item;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Finds the QuickAccessToolBar child with the given QatID. With create set, a missing one
        /// is made with QatID and the current global location, but it is not attached; the caller
        /// appends it.
        /// </summary>
        private XmlNode GetQatNode(string ribbonId, bool create)
        {
            XmlNode newNode = null;
            var root = GetNode("InvQATCustomization", false);
            try
            {
                if (root != null)
                    foreach (XmlNode item in root.ChildNodes)
                    {
                        XmlAttribute attr = item.Attributes["QatID"];
                        if (attr != null && attr.Value == ribbonId)
                        {
                            newNode = item;
                            break;
                        }
                    }

                if (newNode == null && create)
                {
                    newNode = mXmlDoc.CreateElement("QuickAccessToolBar");
                    XmlAddAttribute(newNode, "QatID", ribbonId);
                    XmlAddAttribute(newNode, "Location",
                            ComponentManager.Settings.QuickAccessToolBarLocation.ToString());
                }
            }
            catch (Exception)
            {
                throw;
            }


            return newNode;
        }

        /// <summary>
        /// Same lookup for InvCustomPanel children keyed by RibbonID; a newly made node is not
        /// attached.
        /// </summary>
        private XmlNode GetCustomPanelNode(string ribbonId, bool create)
        {
            XmlNode newNode = null;
            var customPanelsNode = CustomPanelsNode;

            try
            {
                if (customPanelsNode != null)
                    foreach (XmlNode item in customPanelsNode.ChildNodes)
                    {
                        XmlAttribute attr = item.Attributes["RibbonID"];
                        if (attr != null && attr.Value == ribbonId)
                        {
                            newNode = item;
                            break;
                        }
                    }

                if (newNode == null && create)
                {
                    newNode = XmlCreateElement("InvCustomPanel", "RibbonID", ribbonId);
                }
            }
            catch (Exception)
            {
                throw;
            }


            return newNode;
        }

        /// <summary>
        /// Same lookup for InvSlideout children keyed by RibbonID; the child elements share the
        /// section's element name.
        /// </summary>
        private XmlNode GetSlideoutNode(string ribbonId, bool create)
        {
            XmlNode newNode = null;
            var slideoutsNode = SlideoutsNode;

            try
            {
                if (slideoutsNode != null)
                    foreach (XmlNode item in slideoutsNode.ChildNodes)
                    {
                        XmlAttribute attr = item.Attributes["RibbonID"];
                        if (attr != null && attr.Value == ribbonId)
                        {
                            newNode = item;
                            break;
                        }
                    }

                if (newNode == null && create)
                {
                    newNode = XmlCreateElement("InvSlideout", "RibbonID", ribbonId);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return newNode;
        }

        /// <summary>
        /// Same lookup for InvButtonResize children keyed by RibbonID.
        /// </summary>
        private XmlNode GetResizedButtonNode(string ribbonId, bool create)
        {
            XmlNode newNode = null;
            var resizedButtonsNode = ResizedButtonsNode;

            try
            {
                if (resizedButtonsNode != null)
                    foreach (XmlNode item in resizedButtonsNode.ChildNodes)
                    {
                        XmlAttribute attr = item.Attributes["RibbonID"];
                        if (attr != null && attr.Value == ribbonId)
                        {
                            newNode = item;
                            break;
                        }
                    }

                if (newNode == null && create)
                {
                    newNode = XmlCreateElement("InvButtonResize", "RibbonID", ribbonId);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return newNode;
        }

        /// <summary>
        /// The section is looked up without creating it. A Ribbon child keyed by RibbonID is then
        /// found or, with create, made unattached.
        /// </summary>
        private XmlNode GetExpandedFlyoutsNode(string ribbonId, bool create)
        {
            XmlNode newNode = null;
            var root = GetNode("InvExpandedFlyouts", false);

            try
            {
                if (root != null)
                    foreach (XmlNode childItem in root.ChildNodes)
                    {
                        XmlAttribute attr = childItem.Attributes["RibbonID"];
                        if (attr != null && attr.Value == ribbonId)
                        {
                            newNode = childItem;
                            break;
                        }
                    }

                if (newNode == null && create)
                {
                    newNode = XmlCreateElement("Ribbon", "RibbonID", ribbonId);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return newNode;
        }
        #endregion


        #region XmlDocument helper
        /// <summary>
        /// Finds a direct child of the root element by name, or null when there is no document.
        /// With bCreate, a missing section is made by mXmlDoc but not inserted; the save methods
        /// append it.
        /// </summary>
        private XmlNode GetNode(string strLabel, bool bCreate)
        {
            if (mXmlDoc == null) return null;

            try
            {
                XmlNode node = GetNode(strLabel, mXmlDoc);
                if (node == null && bCreate)
                    return mXmlDoc.CreateNode(XmlNodeType.Element, strLabel, null);
                return node;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the root's direct children are searched, and the first one with a matching name
        /// wins.
        /// </summary>
        private static XmlNode GetNode(string strLabel, XmlDocument doc)
        {
            if (doc == null)
                return null;

            XmlElement element = doc.DocumentElement;
            return (element == null) ? null : element.ChildNodes.OfType<XmlNode>().FirstOrDefault(x => x.Name == strLabel);
        }

        /// <summary>
        /// mXmlDoc is the owner document, so a current document is required. A null value leaves
        /// the attribute empty.
        /// </summary>
        private void XmlAddAttribute(XmlNode e, string attr_name, string attr_value)
        {
            if (e == null || e.Attributes == null || attr_name == null) return;

            XmlAttribute attr = mXmlDoc.CreateAttribute(attr_name);
            if (attr_value != null) attr.Value = attr_value;
            e.Attributes.Append(attr);
        }

        /// <summary>
        /// This three-argument form sets one attribute, while the two-argument form below sets
        /// element text. That is why InvCustomItem ids are element text, while TabID and RibbonID
        /// are attributes.
        /// </summary>
        private XmlElement XmlCreateElement(string element_text, string attr_name, string attr_value)
        {
            if (element_text == null) return null;

            XmlElement elem = mXmlDoc.CreateElement(element_text);

            if (attr_name != null)
            {
                XmlAddAttribute(elem, attr_name, attr_value);
            }

            return elem;
        }

        private XmlElement XmlCreateElement(string element_text, string inner_text)
        {
            if (element_text == null) return null;

            XmlElement elem = mXmlDoc.CreateElement(element_text);
            if (inner_text != null) elem.InnerText = inner_text;
            return elem;
        }

        /// <summary>
        /// Only the root element name is checked; GetRevisionID handles RevID separately.
        /// </summary>
        private static bool IsRibbonCustomizationXML(XmlDocument xml)
        {
            return (xml.DocumentElement != null) && (xml.DocumentElement.Name == "InvRibbonUICustomization");
        }

        /// <summary>
        /// Parses RevID as an integer. A missing attribute, a parse failure or no root element all
        /// give -1, which every revision switch treats as unknown.
        /// </summary>
        private static int GetRevisionID(XmlDocument xmlDoc)
        {
            if (xmlDoc == null || xmlDoc.DocumentElement == null)
                return -1;

            try
            {
                var a = xmlDoc.DocumentElement.Attributes["RevID"];
                if (a == null)
                    return -1;

                return int.Parse(a.Value);
            }
            catch (System.Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns false when the attribute is missing or its text is not a name or value of the
        /// enum. The caller applies the appearance only on true.
        /// </summary>
        private static bool GetRibbonAppearance(XmlDocument xmlDoc, out RibbonAppearance appearance)
        {
            appearance = FlowRibbonControl.GetRibbonAppearance();

            if (xmlDoc == null || xmlDoc.DocumentElement == null)
                return false;

            try
            {
                var attr = xmlDoc.DocumentElement.Attributes["RibbonApperance"];
                if (attr == null)
                    return false;

                return Enum.TryParse(attr.Value, out appearance);
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        //
        // Function: CustomizedQATSaveState
        // This function saves the QAT state of given ribbon to xmlstring.
        private static string CustomizedQATSaveState(QuickAccessToolBarSource qat, string ribbonId,
            QatPersistentObjectSource persistenceOverride)
        {
            // Temporarily installs persistenceOverride on the global QAT and points it at ribbonId
            // while the given toolbar saves. Both previous values are then put back.
            var qat2 = ComponentManager.QuickAccessToolBar;
            IPersistentObjectSource oldPO = qat2.PersistenceOverride;
            qat2.PersistenceOverride = persistenceOverride;
            string old = persistenceOverride.CurrentRibbon;
            persistenceOverride.CurrentRibbon = ribbonId;
            string qatXml = qat.SaveState();
            qat2.PersistenceOverride = oldPO;
            persistenceOverride.CurrentRibbon = old;
            return qatXml;
        }

        //
        // Function: CustomizedQATLoadState
        // This function load xmlstring to given ribbon control.
        private static bool CustomizedQATLoadState(QuickAccessToolBarSource qat, string ribbonId,
            QatPersistentObjectSource persistenceOverride, string qatXml)
        {
            // Empty XML returns false without touching the toolbar. The override and the current
            // ribbon are swapped as for saving, and CreateUnloadedCommands runs after they are put
            // back.
            if (string.IsNullOrEmpty(qatXml))
                return false;

            var qat2 = ComponentManager.QuickAccessToolBar;
            var oldPO = qat2.PersistenceOverride;
            qat2.PersistenceOverride = persistenceOverride;
            string old = persistenceOverride.CurrentRibbon;
            persistenceOverride.CurrentRibbon = ribbonId;
            qat.LoadState(qatXml);
            qat2.PersistenceOverride = oldPO;
            persistenceOverride.CurrentRibbon = old;
            QATUtil.CreateUnloadedCommands(qat, qatXml, persistenceOverride, ribbonId);
            return true;
        }

        #endregion XmlDocument helper

        #region PrivateMembers
        /// <summary>
        /// Parses the new text into mOriginalCustomizationXmlDocument, or sets it to null when the
        /// text is empty or malformed. mXmlDoc is borrowed for CreateXmlFromXmlString and restored
        /// in finally. Setting the current value again does nothing.
        /// </summary>
        private string OriginalCustomizationXmlString { set
            {
                if (value == mOriginalCustomizationXmlString)
                    return;

                mOriginalCustomizationXmlString = value;

                var temporaryDocument = mXmlDoc;
                try
                {
                    mOriginalCustomizationXmlDocument = CreateXmlFromXmlString(mOriginalCustomizationXmlString) ? mXmlDoc : null;
                }
                finally
                {
                    mXmlDoc = temporaryDocument;
                }
            }
        }

        /// <summary>
        /// The only instance, reached through x; the constructor is private.
        /// </summary>
        private static InvRibbonPersistMgr _x = new InvRibbonPersistMgr();
        /// <summary>
        /// Revision written into RevID by CreateXmlDocument. The load switches understand revisions
        /// 1 and 2.
        /// </summary>
        private static uint mRevId = 2;

        #endregion
    }
}
