namespace Autodesk.Inventor.InvAIRLookResources
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Ribbon.FlowRibbon;
    using Autodesk.Windows;
    using Autodesk.Windows.ToolBars;

    /// <summary>Customization data source for Quickaccess toolbar</summary>
    public class QatPersistentObjectSource : IPersistentObjectSource
    {
        private Dictionary<string, RibbonItemCollection> mItems =
            new Dictionary<string, RibbonItemCollection>();
        private Dictionary<string, RibbonItemCollection> mSeparators =
            new Dictionary<string, RibbonItemCollection>();
        private HashSet<string> mCheckForSeparatorItems = new HashSet<string>();
        private string mRibbonName = string.Empty;

        /// <summary>Current ribbon name</summary>
        /// <remarks>
        ///     Used by GetObjectFromCookie and GetCookieForObject method calls to determine
        ///     the items for the current ribbon.
        /// </remarks>
        public string CurrentRibbon
        {
            get
            {
                return mRibbonName;
            }

            set
            {
                if (mRibbonName == value)
                    return;

                mRibbonName = value;
            }
        }

        /// <summary>Clear the items for all ribbon names</summary>
        public void Clear()
        {
            mItems.Clear();
            mSeparators.Clear();
            mCheckForSeparatorItems.Clear();
        }

        /// <summary>Returns true if this tool bar source should check for separators</summary>
        /// <param name="ribbonName">ribbon name</param>
        /// <returns>true/false</returns>
        public bool MustCheckForSeparators(string ribbonName)
        {
            if (string.IsNullOrEmpty(ribbonName))
                throw new ArgumentNullException("ribbonName");

            return mCheckForSeparatorItems.Contains(ribbonName);
        }

        /// <summary>Register that this tool bar source should check for separators,
        /// optional operation</summary>
        /// <param name="ribbonName">ribbon name</param>
        public void CheckForSeparators(string ribbonName)
        {
            if (string.IsNullOrEmpty(ribbonName))
                throw new ArgumentNullException("ribbonName");

            mCheckForSeparatorItems.Add(ribbonName);
        }

        /// <summary>This toolbar should not check for separators in the toolbar.
        /// After call to this method, all separators for the toolbar will also be removed.</summary>
        /// <param name="ribbonName">ribbon name</param>
        public void RemoveCheckForSeparators(string ribbonName)
        {
            if (string.IsNullOrEmpty(ribbonName))
                throw new ArgumentNullException("ribbonName");

            mCheckForSeparatorItems.Remove(ribbonName);
            mSeparators.Remove(ribbonName);
        }

        /// <summary>Add source's RibbonSeparators to this object.</summary>
        /// <param name="qat">QAT Source</param>
        /// <param name="ribbonName">ribbon name</param>
        public void AddSeparators(QuickAccessToolBarSource qat, string ribbonName)
        {
            if (MustCheckForSeparators(ribbonName))
            {
                RibbonItemCollection separators = GetSeparators(ribbonName);
                foreach (RibbonItem item in qat.Items)
                    if (item is RibbonSeparator && !separators.Contains(item))
                        separators.Add(item);
            }
        }

        /// <summary>Remove item</summary>
        /// <param name="ribbonName">ribbon name associated to item</param>
        /// <param name="item">item to remove</param>
        public void Remove(string ribbonName, RibbonItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (string.IsNullOrEmpty(ribbonName))
                throw new ArgumentNullException("ribbonName");

            if (item is RibbonSeparator)
                GetSeparators(ribbonName).Remove(item);
            else
                GetItems(ribbonName).Remove(item);
        }

        /// <summary>Add item</summary>
        /// <param name="ribbonName">ribbon name associated to item</param>
        /// <param name="item">item to add</param>
        public void Add(string ribbonName, RibbonItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (string.IsNullOrEmpty(ribbonName))
                throw new ArgumentNullException("ribbonName");

            if (item is RibbonSeparator)
                GetSeparators(ribbonName).Add(item);
            else
                GetItems(ribbonName).Add(item);
        }

        /// <summary>Add items to CurrentRibbon</summary>
        /// <param name="item">item to add</param>
        public void Add(RibbonItem item)
        {
            if (string.IsNullOrEmpty(CurrentRibbon))
                throw new InvalidOperationException("CurrentRibbon is null or empty.");

            Add(CurrentRibbon, item);
        }

        /// <summary>Replaces an item for CurrentRibbon's loaded items.</summary>
        /// <param name="ribbonName">ribbon name associated to item</param>
        /// <param name="oldItem">old item to replace</param>
        /// <param name="newItem">replacement item</param>
        /// <remarks>Items do not need to have have the same item Id</remarks>
        public void Replace(string ribbonName, RibbonItem oldItem, RibbonItem newItem)
        {
            if (oldItem == null)
                throw new ArgumentNullException("oldItem");

            if (newItem == null)
                throw new ArgumentNullException("newItem");

            if (string.IsNullOrEmpty(ribbonName))
                throw new ArgumentNullException("ribbonName");

            RibbonItemCollection items = GetItems(ribbonName);
            int index = items.IndexOf(oldItem);
            if (index < 0)
                throw new InvalidOperationException("oldItem not found.");

            items[index] = newItem;
        }

        /// <summary>Get items for ribbon name</summary>
        /// <param name="ribbonName">ribbon name to use</param>
        /// <returns>RibbonItemCollection for ribbon name, or null if input param is null</returns>
        public RibbonItemCollection GetItems(string ribbonName)
        {
            if (string.IsNullOrEmpty(ribbonName))
                return null;

            RibbonItemCollection items = null;
            mItems.TryGetValue(ribbonName, out items);
            if (items == null)
            {
                items = new RibbonItemCollection();
                mItems.Add(ribbonName, items);
            }

            return items;
        }

        /// <summary>Get separators for ribbon name</summary>
        /// <param name="ribbonName">ribbon name to use</param>
        /// <returns>RibbonItemCollection for ribbon name, or null if input param is null</returns>
        public RibbonItemCollection GetSeparators(string ribbonName)
        {
            if (string.IsNullOrEmpty(ribbonName))
                return null;

            RibbonItemCollection separators = null;
            mSeparators.TryGetValue(ribbonName, out separators);
            if (separators == null)
            {
                separators = new RibbonItemCollection();
                mSeparators.Add(ribbonName, separators);
            }

            return separators;
        }

        /// <summary>Get the ribbon item associated with the input cookie string</summary>
        /// <param name="cookie">cookie to use for RibbonItem cookie match</param>
        /// <returns>RibbonItem, or null if no cookie match is found; if a RibbonItem is not found with
        /// a cookie match, it is assumed that the command has been removed from the system and a search
        /// occurs to remove it from the customization and refresh the ribbon</returns>
        public object GetObjectFromCookie(string cookie)
        {
            RibbonItemCollection items = GetItems(CurrentRibbon);
            if (items != null)
                foreach (RibbonItem item in items)
                    if (item.Cookie == cookie)
                        return item;

            // didn't find item; remove it from the UI customization
            string tabId = "";
            string panelId = "";
            string itemId = "";
            InvFlowRibbonControl.ParseQATCookie(cookie, ref tabId, ref panelId, ref itemId);
            if (!string.IsNullOrEmpty(tabId) && !string.IsNullOrEmpty(panelId))
            {
                // remove deleted QAT item from UI Customization - method will be called constantly, upon build of ribbon
                ReflowRibbonPanel(tabId, panelId);
            }

            return null;
        }

        /// <summary>Get cookie for input RibbonItem</summary>
        /// <param name="obj">object instance to find cookie for</param>
        /// <returns>cookie or null if not found</returns>
        public string GetCookieForObject(object obj)
        {
            if (obj is RibbonItem)
            {
                RibbonItemCollection items = GetItems(CurrentRibbon);
                if (items != null)
                    foreach (RibbonItem item in items)
                        if (item == obj)
                            return item.Cookie;
            }

            if (obj is RibbonSeparator && HaveSeparator(obj as RibbonSeparator))
            {
                return "RibbonSeparator";
            }

            return null;
        }

        private bool HaveSeparator(RibbonSeparator separator)
        {
            foreach (RibbonItemCollection items in mSeparators.Values)
            {
                if (items.Contains(separator))
                    return true;
            }
            return false;
        }

        /// <summary>Reflow the input ribbon panel</summary>
        private void ReflowRibbonPanel(string tabId, string panelId)
        {
            foreach (InvFlowRibbonControl ribbon in FlowRibbonControl.Ribbons())
            {
                if (ribbon != null && string.Equals(ribbon.Id, mRibbonName))
                {
                    RibbonTab tab = ribbon.FindRibbonTabById(tabId);
                    if (tab != null)
                    {
                        RibbonPanel panel = tab.FindPanel(panelId);
                        if (panel != null)
                        {
                            ribbon.ReflowPanel(panel, false);
                        }
                    }
                }
            }
        }
    }
}
