/*
 * Flashes a found ribbon item so the user can see where a search result lives. Show ends any
 * running flash, stores the new location, lets the location prepare itself through StartShow, and
 * then starts a 300 ms timer whose ticks switch Highlight on and off. After three flashes the
 * timer stops and EndShow runs. InvSearchLocationRibbonBar describes the location as a tab, panel,
 * optional parent item and item, and it must pass IsValid before anything is shown.
 */
using System;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System.Windows.Threading;
using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources
{
    class InvFlowRibbonSearchIndicator
    {
        #region singleton

        private static InvFlowRibbonSearchIndicator s_Inst;
        /// <summary>
        /// Created on first access; the private constructor keeps this the only instance, so only
        /// one location flashes at a time.
        /// </summary>
        public static InvFlowRibbonSearchIndicator Inst
        {
            get
            {
                if (s_Inst == null)
                    s_Inst = new InvFlowRibbonSearchIndicator();

                return s_Inst;
            }
        }

        #endregion

        public void Show(InvFlowRibbonSearchLocation location)
        {
            try
            {
                // Stopping the old timer and ending the old location first keeps a previous flash
                // from running alongside the new one.
                this.EndAndClearALL();

                m_location = location;
                // An invalid location stays stored, but no timer is started.
                if (!m_location.IsValid())
                {
                    return;
                }

                m_location.StartShow();

                m_flashTimer = new DispatcherTimer();
                m_flashTimer.Tick += new EventHandler(this.FlashTimer_Tick);
                // Arguments are days, hours, minutes, seconds and milliseconds, so each tick comes
                // 300 ms apart.
                m_flashTimer.Interval = new TimeSpan(0, 0, 0, 0, m_iTimerIntervalMiliSec);
                m_flashTimer.Start();
            }
            catch (Exception)
            {
            }
        }

        private InvFlowRibbonSearchIndicator()
        {
        }

        #region Private Fields
        private const int m_iTimerIntervalMiliSec = 300;
        private const int m_iHighlightTotalTimes = 3;
        private const int m_iHighlightDuration = 2;
        private const int m_iUnhighlightDuration = 1;

        /// <summary>
        /// Ticks counted since the current Show started.
        /// </summary>
        private int m_iTimerTickCount;
        /// <summary>
        /// Tick on which the current flash was switched on.
        /// </summary>
        private int m_iLastHighlight;

        DispatcherTimer m_flashTimer = null;
        InvFlowRibbonSearchLocation m_location;
        #endregion Private Fields

        private void ClearCachedValue()
        {
            m_iTimerTickCount = 0;
            m_iLastHighlight = 0;
            m_flashTimer = null; //caller will release the object
            m_location = null;
        }

        private void EndAndClearALL()
        {
            try
            {
                // The timer is stopped before EndShow so no tick can highlight the location after
                // it has ended.
                if (m_flashTimer != null)
                {
                    m_flashTimer.Stop();
                }
                if (m_location != null)
                {
                    m_location.EndShow();
                }
                this.ClearCachedValue();
            }
            catch (Exception)
            { }
        }

        private void FlashTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                ++m_iTimerTickCount;

                int iStep = m_iHighlightTotalTimes; //each flash spans 3 ticks: 2 highlighted and 1 unhighlighted
                // With iStep at 3, this ends on tick 9, and EndShow also clears the highlight of
                // the third flash.
                if (m_iTimerTickCount >= m_iHighlightTotalTimes * iStep)
                {
                    m_flashTimer.Stop();
                    m_location.EndShow();
                    return;
                }

                // Highlight is switched on at ticks 1, 4 and 7, that is, every iStep ticks after
                // the first.
                if ((1 == m_iTimerTickCount) || (m_iLastHighlight + iStep == m_iTimerTickCount))
                {
                    m_iLastHighlight = m_iTimerTickCount;
                    m_location.Highlight(true);
                }

                // Highlight is switched off two ticks after it was switched on, at ticks 3 and 6,
                // so each flash stays lit for 600 ms.
                if (m_iLastHighlight + m_iHighlightDuration == m_iTimerTickCount)
                {
                    m_location.Highlight(false);
                }
            }
            catch (Exception)
            {
                // A failure in any tick stops the timer, ends the show and resets all cached
                // state.
                EndAndClearALL();
            }
        }
    }

    /// <summary>
    /// Base type for any place a result can be flashed. Derived types implement the four abstract
    /// steps, which the indicator calls in the order IsValid, StartShow, Highlight, EndShow.
    /// </summary>
    public abstract class InvFlowRibbonSearchLocation
    {
        private RibbonItem m_ribItem;

        public InvFlowRibbonSearchLocation()
        {
        }

        /// <summary>
        /// Copies only the reference, so both locations point to the same RibbonItem.
        /// </summary>
        public InvFlowRibbonSearchLocation(InvFlowRibbonSearchLocation other)
        {
            this.m_ribItem = other.m_ribItem;
        }

        public abstract void StartShow();

        public abstract void Highlight(bool bHighlight);

        public abstract void EndShow();

        public abstract bool IsValid();

        public RibbonItem RibItem
        {
            get
            {
                return this.m_ribItem;
            }
            set
            {
                this.m_ribItem = value;
            }
        }
    }

    partial class InvSearchLocationRibbonBar : InvFlowRibbonSearchLocation
    {
        private RibbonTab m_tab;
        private RibbonPanel m_panel;
        private RibbonItem m_itemParent;
        private System.Windows.Media.Brush m_oldPanelTitleBarBackground;
        private bool m_OldIsContextualTabThemeIgnored;

        public InvSearchLocationRibbonBar()
        {
            m_tab = null;
            m_panel = null;
            m_itemParent = null;
            m_oldPanelTitleBarBackground = null;
        }

        /// <summary>
        /// Copies the tab, panel, parent and saved background references so the copy points to the
        /// same ribbon objects.
        /// </summary>
        public InvSearchLocationRibbonBar(InvSearchLocationRibbonBar other)
            : base(other)
        {
            this.m_tab = other.m_tab;
            this.m_panel = other.m_panel;
            this.m_itemParent = other.m_itemParent;
            this.m_oldPanelTitleBarBackground = other.m_oldPanelTitleBarBackground;
        }

        #region Public API


        public RibbonTab RibTab
        {
            get { return m_tab; }
            // A new tab clears the panel and parent, so callers must set the tab first, then the
            // panel, then the parent.
            set
            {
                m_tab = value;
                m_panel = null;
                m_itemParent = null;
            }
        }

        public RibbonPanel RibPanel
        {
            get { return m_panel; }
            // A new panel clears the parent item that was chosen inside the previous panel.
            set
            {
                m_panel = value;
                m_itemParent = null;
            }
        }

        public RibbonItem ItemParent
        {
            get { return m_itemParent; }
            set { m_itemParent = value; }
        }
        #endregion


        #region Private Helpers
        /// <summary>
        /// 1.Set IsActive to true if the item is command item
        /// 2.Set IsActive and Current to true if the item is combobox or dropdownbox
        /// </summary>
        private void ActiveRibbonItem()
        {
            RibbonCommandItem comItem = this.RibItem as RibbonCommandItem;
            // Toggle buttons are not made active here, so their state is left as it is.
            if ((comItem != null) && !(comItem is RibbonToggleButton))
            {
                comItem.IsActive = true;
            }


            // Making the item current in its parent list button or combo brings it into view in
            // that control.
            if (m_itemParent != null)
            {
                RibbonListButton listBtn = m_itemParent as RibbonListButton;
                if (listBtn != null)
                {
                    listBtn.IsActive = true;
                    listBtn.Current = this.RibItem;
                }
                else if (m_itemParent is RibbonCombo)
                {
                    (this.m_itemParent as RibbonCombo).Current = this.RibItem;
                }

            }

            //if the item is not in the main panel then pin the panel.
            FlowRibbonPanelSource source = this.m_panel.Source as FlowRibbonPanelSource;
            // An item outside the panel's main area is only visible once the panel is pinned open.
            if ((source != null) && !source.IsItemInMainPanel(this.RibItem))
            {
                this.m_panel.IsPinned = true;
            }
        }

        /// <summary>
        /// Indicate the parent ribbonTab, parent ribbonPanel and relative parent ribbonitem, pin the erelative ribbonPanel (or floatingRibbonPanel),
        /// make the relative ribbonTab get focus
        /// </summary>
        public override void StartShow()
        {
            if (!this.IsValid())
            {
                return;
            }
            
            m_tab.IsActive = true;
            // Sets auto-hide to the enum's default value so the ribbon is shown during the flash.
            m_tab.RibbonControl.AutoHideMode = default(RibbonAutoHideMode);
            m_panel.IsVisible = true; 
            
            // ActiveRibbonItem reads m_panel.Source, so it needs the panel to be set, which
            // IsValid has already checked.
            ActiveRibbonItem();

            PreHighlight();
        }
       
        private void PreHighlight()
        {
            // The panel's title bar background and theme flag are captured here, before the
            // timer's first Highlight call changes them.
            m_oldPanelTitleBarBackground = m_panel.CustomPanelTitleBarBackground;
            m_OldIsContextualTabThemeIgnored = m_panel.IsContextualTabThemeIgnored;
        }
       
        public override void EndShow()
        {
            // The highlight is turned off before the panel is unpinned.
            this.Highlight(false);
            if (m_panel != null)
                this.m_panel.IsPinned = false;
        }

        /// <summary>
        /// StartShow uses the tab, the panel, the item and the tab's RibbonControl, so all four
        /// must be non-null.
        /// </summary>
        public override bool IsValid()
        {
            if (m_tab == null)
            {
                return false;
            }

            if (m_panel == null)
            {
                return false;
            }

            if (this.RibItem == null)
            {
                return false;
            }

            if (m_tab.RibbonControl == null)
            {
                return false;
            }
            return true;
        }

        #endregion

    }
}
