/*
 * Keeps a ribbon gallery's items, enabled state and selected item in step with the host
 * application's command state. DoUpdate is the refresh entry point: it re-initializes menu buttons
 * when the message dispatcher reports the gallery as changed, refreshes each item's visibility and
 * enabled state through UpdateUIUtil, and then reconciles the current item with the display mode.
 * The same reconciliation runs on every ribbon appearance change, through the handler subscribed
 * in OnInitialized. SetCurSel changes the selection while IsUpdating is raised, so listeners can
 * tell an internal change from a user pick. The feature-gallery subclass also reports each
 * drop-down opening to the dispatcher and selects the first item when nothing is selected.
 */
using Autodesk.Inventor.InvAIRLookResources.Util;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonGallery : FlowRibbonGallery, IInvFlowRibbonUpdateUI
    {
        /// <summary>
        /// Backing field for IsUpdating; SetCurSel raises it around its change of Current and then
        /// restores it.
        /// </summary>
        bool bUpdating = false;

        public InvFlowRibbonGallery()
        {
        }

        /// <summary>
        /// Returns false on every call; maintainHiddenItems decides whether the refresh may change
        /// item visibility.
        /// </summary>
        public bool DoUpdate(bool maintainHiddenItems, bool firstTime)
        {
            // Menu buttons are re-initialized only when the dispatcher reports this gallery's Id
            // as needing it, so ordinary refreshes leave them as they are.
            if (InvFlowRibbonUtil.MessageDispatcher.RibbonComboNeedsUpdate(this.Id) == true)
            {
                foreach (RibbonCommandItem item in this.MenuItems)
                    InvFlowRibbonUtil.InitializeButton(item, false);
            }
            //update items
            UpdateItems(maintainHiddenItems);
            UpdateCurrentItem();

            return false;
        }

        private void UpdateItems(bool maintainHiddenItems)
        {
            bool bEnabled = false;
            foreach (RibbonItem item in this.Items)
            {
                // -1 tells the check below to leave IsVisible alone, while UnSpecified lets
                // UpdateItem write a visibility request back through the ref argument.
                int nVisible = maintainHiddenItems ? -1 : (int)DataUIRequest.UnSpecified;
                bool? updated = UpdateUIUtil.UpdateItem(item, ref nVisible);
                // Any value other than -1 that is left after UpdateItem decides visibility: Show
                // makes the item visible and every other value hides it, which includes an
                // UnSpecified that UpdateItem did not change, unless UnSpecified equals -1.
                if (nVisible != -1)
                    item.IsVisible = (nVisible == (int)DataUIRequest.Show);
                // The gallery counts as enabled if at least one item reports true; null and false
                // add nothing.
                if (updated != null && (bool)updated)
                    bEnabled = true;
            }
            // Menu items feed only the enabled state; their visibility is not applied here.
            foreach (RibbonCommandItem item in this.MenuItems)
            {
                int nVisible = maintainHiddenItems ? -1 : (int)DataUIRequest.UnSpecified;
                bool? updated = UpdateUIUtil.UpdateItem(item, ref nVisible);
                if (updated != null && (bool)updated)
                    bEnabled = true;
            }

            // With no items and no menu items, or with none of them reporting true, the gallery
            // ends up disabled.
            IsEnabled = bEnabled;
            //edge case - the gallery shouldn't be disabled ever
            if (this.Id == "AppInteractiveTutorialsCmd")
            {
                // This overrides what the loops above computed: every item is shown and enabled,
                // and so is the gallery, whatever UpdateItem returned.
                foreach (RibbonItem item in this.Items)
                {
                    item.IsVisible = true;
                    item.IsEnabled = true;
                }
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Base properties are always copied; the gallery-specific ones are copied only when source
        /// is an InvFlowRibbonGallery or a subclass, and otherwise keep their current values.
        /// </summary>
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            // Get the derived class's properties if this item is the same type.
            InvFlowRibbonGallery ribbonGallery = source as InvFlowRibbonGallery;
            if (ribbonGallery == null)
                return;

            IsUpdating = ribbonGallery.IsUpdating;
            ItemUID = ribbonGallery.ItemUID;
            HandleOpenComboList = ribbonGallery.HandleOpenComboList;
            InvControls.SetIsAPICreated((RibbonItem)this, InvControls.GetIsAPICreated(source));
        }

        /// <summary>
        /// Menu buttons get their first initialization here, and the RibbonAppearanceChanged
        /// subscription makes UpdateCurrentItem run on each later appearance change.
        /// </summary>
        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);
            foreach (RibbonCommandItem item in this.MenuItems)
                InvFlowRibbonUtil.InitializeButton(item, false);
            FlowRibbonEvents.Instance.RibbonAppearanceChanged += new delegate_RibbonAppearanceChanged(OnRibbonAppearanceChanged);
        }

        /// <summary>
        /// In Button mode, a Current that is an unchecked InvFlowRibbonCommandItem is cleared, and
        /// a Current of any other type is left alone. In List mode, an empty selection with at
        /// least one item selects index 0. Every other case changes nothing.
        /// </summary>
        private void UpdateCurrentItem()
        {
            if (this.DisplayMode == GalleryDisplayMode.Button && this.Current != null)
            {
                //you can't have a collapsed gallery with an item checked
                InvFlowRibbonCommandItem cmd = Current as InvFlowRibbonCommandItem;
                if (cmd != null && !cmd.IsChecked)
                {
                    Current = null;
                }
            }
            else if (this.DisplayMode == GalleryDisplayMode.List && this.Current == null && this.Items.Count > 0)
            {
                //when the gallery expands, make sure an item is checked
                SetCurSel(0);
            }
        }

        void OnRibbonAppearanceChanged(RibbonAppearanceChangedEventArgs e)
        {
            UpdateCurrentItem();
        }

        #region Additional Properties

        private string m_ItemUID;
        /// <summary>
        /// Raises a change notification only when the value actually changes; CopyFrom copies it,
        /// and the combo subclasses use it as the Id of the items they build.
        /// </summary>
        public string ItemUID
        {
            get { return m_ItemUID; }
            set
            {
                if (m_ItemUID == value)
                    return;

                m_ItemUID = value;
                NotifyPropertyChanged("ItemUID");
            }
        }

        private bool m_HandleOpenComboList;
        /// <summary>
        /// When set, the combo list handles opening and positioning of the dropdown list and is
        /// resposible for calling both OpenComboList and CloseComboList.  
        /// </summary>
        public bool HandleOpenComboList
        {
            get { return m_HandleOpenComboList; }
            set
            {
                if (m_HandleOpenComboList == value)
                    return;

                m_HandleOpenComboList = value;
                NotifyPropertyChanged("HandleOpenComboList");
            }
        }
        #endregion

        #region Update Run Time helper properties

        /// <summary>
        /// Is the internal UI update "holding" the selection "right now".
        /// </summary>
        public bool IsUpdating { get { return bUpdating; } set { bUpdating = value; } }

        /// <summary>
        /// Saves and restores IsUpdating rather than resetting it to false, so a call made inside
        /// an outer update leaves the flag raised. Any index outside 0..Count-1 clears Current;
        /// with 3 items, index 2 selects the last one, while 3 or -1 clears the selection.
        /// </summary>
        public void SetCurSel(int nIndex)
        {
            bool bPrevious = IsUpdating;
            IsUpdating = true;
            if ((nIndex >= 0) && (nIndex < this.Items.Count))
            {
                this.Current = this.Items[nIndex];
            }
            else
            {
                this.Current = null;
            }
            IsUpdating = bPrevious;
        }
        #endregion

    }


    /// <summary>
    /// Notifies the dispatcher and defaults the selection to the first item both at initialization
    /// and on every drop-down opening.
    /// </summary>
    public class InvFlowRibboniFeatureGallery : InvFlowRibbonGallery
    {
        public InvFlowRibboniFeatureGallery()
        {
            DropDownOpened += OnDropDownOpened;
        }

        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);
            InvFlowRibbonUtil.MessageDispatcher.OnOpenRibbonGallery(this);
            // Checked after the dispatcher call, so a selection made there is kept and
            // SetCurSel(0) only fills an empty one.
            if (Items.Count > 0 && Current == null)
                SetCurSel(0);
        }

        private void OnDropDownOpened(object sender, EventArgs e)
        {
            InvFlowRibbonUtil.MessageDispatcher.OnOpenRibbonGallery(this);
            if (Items.Count > 0 && Current == null)
                SetCurSel(0);
        }
    }
}
