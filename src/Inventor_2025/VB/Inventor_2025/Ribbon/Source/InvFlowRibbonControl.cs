/*
 * Extends a flow ribbon control with host-specific behavior for the application's ribbons. A
 * static constructor installs a cookie generator and a component host service into the shared
 * ComponentManager, so quick-access-toolbar cookies and help requests route through the nested
 * classes here. Each instance hooks visibility, load and size events. When a ribbon becomes
 * visible it registers itself as current, hands its tabs to the searcher, resets its height and
 * reflows, and its first visible transition forces a full layout. Static flags are shared by all
 * ribbons, and the lookup methods walk tabs, panels and flow items by id or title, in one ribbon
 * or across all of them.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Internal;
using Autodesk.Internal.Windows;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;
using Autodesk.Inventor.InvAIRLookResources;
using InvRibbonUIResources;
using Autodesk.UiaSupport;
using System.Linq;
using System;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonControl : FlowRibbonControl
    {
        /// <summary>
        /// Backing field for DebugToolTips, shared by every ribbon and only read or written through
        /// that property here.
        /// </summary>
        static private bool bDebugToolTips = false;
        /// <summary>
        /// Process-wide flag that is only changed through SetPopupOpenedFlag; nothing in this class
        /// sets it on its own.
        /// </summary>
        static private bool s_bHasPopupOpened = false;
        /// <summary>
        /// Lets outside code split a cookie without reaching the internal CookieGenerator class;
        /// all three outputs are reset to empty before parsing.
        /// </summary>
        public static void ParseQATCookie(string cookie, ref string tabId, ref string panelId, ref string itemId)
        {
            CookieGenerator.ParseQATCookie(cookie, ref tabId, ref panelId, ref itemId);
        }

        /// <summary>
        /// Runs once, before the type is first used, so the generator and host service are in place
        /// in ComponentManager before any ribbon instance exists; replacing them affects every
        /// ribbon.
        /// </summary>
        static InvFlowRibbonControl()
        {
            // Only the exact value "1" turns the testing options on; an unset variable or any
            // other value leaves them off.
            ShowUITestingOptions = Environment.GetEnvironmentVariable("InventorRibbonUITestingOptions") == "1";
            ComponentManager.CookieGenerator = new CookieGenerator();
            ComponentManager.HostService = new ComponentHostService();
        }

        static public bool DebugToolTips
        {
            get { return bDebugToolTips; }
            set { bDebugToolTips = value; }
        }

        //Says this ribbon was never visible, so that use hit in NeverVisible in OnIsvisibleChanged 
        //to prevent from doing unnecessary reflow.
        private bool m_bFirstTimeFlag = true; 
        /// <summary>
        /// Stays true until the first transition to visible; NeverVisible exposes it, and the
        /// visibility handler clears it after forcing one full UpdateLayout.
        /// </summary>
        private bool m_bFirstVisible = true; 

        /// <summary>
        /// Events are wired at construction so they are in place before the control is loaded or
        /// shown, and the context menu handler is attached to every ribbon.
        /// </summary>
        public InvFlowRibbonControl()
        {
            this.IsVisibleChanged += RibbonControl_IsVisibleChanged;
            
            this.Loaded += RibbonControl_Loaded;

            this.SizeChanged += InvFlowRibbonControl_SizeChanged;

            this.AddContextMenuHandler(new ContextMenuHandler_DisableAddToQAT());

            // These font settings live in the shared ComponentManager, so each newly constructed
            // ribbon overwrites them with its own FontFamily and FontSize.
            ComponentManager.FontSettings.ComponentFontFamily = this.FontFamily;
            ComponentManager.FontSettings.ComponentFontSize = this.FontSize;    
        }

        /// <summary>
        /// This field is public and writable, so setting it directly skips the image reload that
        /// UseColorIcons(bool) performs.
        /// </summary>
        static public bool s_bUseColorIcons = false;
        static private bool s_bShowTabContextMenu = true;

        /// <summary>
        /// Holds the SaveState string taken by EnterCleanScreen until LeaveCleanScreen sets it back
        /// to null.
        /// </summary>
        private string m_nonCleanScreenState; // saved state before entering clean screen

        //we need to expose these functions for old Inventor dynamic code
        static public bool UseColorIcons()
        {
            return s_bUseColorIcons;
        }

        static public bool ShowTabContextMenu()
        {
            return s_bShowTabContextMenu;
        }

        static public void ShowTabContextMenu(bool value)
        {
            s_bShowTabContextMenu = value;
        }
        public static bool ShowUITestingOptions { get; } = false;

        /// <summary>
        /// Returns early when the value is unchanged, so images are never reloaded needlessly.
        /// Otherwise images are reloaded only when a current ribbon exists, because with none there
        /// are no buttons to refresh.
        /// </summary>
        static public void UseColorIcons(bool bUseColorIcons)
        {
            if (bUseColorIcons == s_bUseColorIcons)
                return;
            s_bUseColorIcons = bUseColorIcons;
            //Reload images only if there are ribbons active
            if (FlowRibbonControl.CurrentRibbon() != null)
            {
                InvFlowRibbonUtil.ReLoadButtonImages();
            }
        }

        /// <summary>
        /// The dock position and state are plain static storage shared by all ribbons; the setters
        /// and getters below do nothing else, and until set they hold the enums' default values.
        /// </summary>
        static RibbonDockPosition s_RibbonOrientationPosition;  //Position Top Or Bottom
        static RibbonDockState s_RibbonOrientationDockState;    //Mode Full or Minimized

        /// <summary>
        /// Marks every ribbon for reflow, then reflows this ribbon's tabs and forces an immediate
        /// layout pass so the new orientation shows at once.
        /// </summary>
        public void ResetRibbonOrientation()
        {
            InvFlowRibbonControl.SetNeedToReflowAllRibbons();

            this.ReflowTabs();
            this.UpdateLayout();
        }

        /// <summary>
        /// Read by the visibility and load handlers. While it is true, a visibility change skips
        /// the reflow, and loading attaches property-changed handlers to each InvFlowRibbonTab.
        /// </summary>
        public bool FirstTimeFlag 
        { 
            get { return m_bFirstTimeFlag; }
            set { m_bFirstTimeFlag = value; }
        }

        /// <summary>
        /// Disabling the application window hides the floating panels that are currently visible
        /// and records them; enabling it shows exactly those recorded panels again.
        /// </summary>
        public void OnAppWindowEnable(bool bEnable)
        {
            if (bEnable)
            {
                ReEnableDisabledPanels();
            }
            else
            {
                DisableFloatingPanels();
            }
        }

        /// <summary>
        /// Stays null while nothing is hidden; DisableFloatingPanels creates it on demand and
        /// ReEnableDisabledPanels sets it back to null.
        /// </summary>
        private Collection<RibbonPanel> m_DisabledPanels;
        /// <summary>
        /// Only panels that are visible at the time are hidden and recorded, so a panel that was
        /// already hidden is not shown on re-enable. Example: of three floating panels with one
        /// hidden, two are recorded and hidden.
        /// </summary>
        private void DisableFloatingPanels()
        {
            if (this.FloatingPanels != null && this.FloatingPanels.Count > 0)
            {
                if (m_DisabledPanels == null)
                    m_DisabledPanels = new Collection<RibbonPanel>();

                foreach (RibbonPanel panel in this.FloatingPanels)
                {
                    if (panel.IsVisible)
                    {
                        panel.IsVisible = false;
                        m_DisabledPanels.Add(panel);
                    }
                }
            }
        }

        /// <summary>
        /// Shows each recorded panel again, then drops the list so that a later disable starts
        /// fresh.
        /// </summary>
        private void ReEnableDisabledPanels()
        {
            if (m_DisabledPanels != null)
            {
                foreach (RibbonPanel panel in m_DisabledPanels)
                {
                    panel.IsVisible = true;
                }
                m_DisabledPanels.Clear();
                m_DisabledPanels = null;
            }
        }

        /// <summary>
        /// Becoming invisible does nothing. When the ribbon becomes visible the order matters: it
        /// becomes the current ribbon first, the searcher receives its tabs, and its height is
        /// reset before any reflow.
        /// </summary>
        private void RibbonControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(e.OldValue == e.NewValue)
            {
                return;
            }

            //Tell Base Class that this Ribbon is visible
            //This will force panels Containing Flow items re-calculate
            if (IsVisible)
            {   
                //SV: We must set up the current ribbon first
                FlowRibbonControl.SetCurrentRibbon(this);

                //need to set tabs even if FirstTimeFlag is false, because some tabs may be invisible on the ribbon
                //and when move to the ribbon, the tabs need to be marked visible. Seems a better way to set this at
                //the time this event is fired.
                InvFlowRibbonSearcher.Inst.SetCurrentTabs(this.Tabs);

                // Workaround: Updating the height: Note that this call must be before ReflowTabs is called
                this.ResetHeight();

                // If we never visible, we won't need this call.
                // In the future, the flow layout will happen lazily, that is, the flow layout
                // will be called when necessary.
                //For our case, it gets into a mess - size of tab relies on its parents' size, which is set in this funcion call
                //and the children seems to be the parents of the parent and calles before.
                //Update this ribbon if it has changed
                if (!FirstTimeFlag)
                    this.ReflowTabs(false, false);

                // Only the first visible transition reaches this block; clearing the flag here
                // makes NeverVisible return false from then on.
                if (m_bFirstVisible)
                {
                    m_bFirstVisible = false;
                    //This will force all tabs and groups to redo measure
                    this.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// On load, each minimize-button entry that is not a separator gets a tooltip equal to its
        /// text. On a first-time load, each InvFlowRibbonTab gets its property-changed handler, and
        /// other tab types are skipped.
        /// </summary>
        private void RibbonControl_Loaded(object sender, RoutedEventArgs e)
        {
            //create tool tips for the minimize button items
            if (this.MinimizeButtonSource != null)
            {
                // The cast requires MinimizeButtonSource to be a RibbonListButton; any other type
                // throws InvalidCastException.
                foreach (RibbonItem item in ((RibbonListButton)this.MinimizeButtonSource).Items)
                {
                    if (item != null && !(item is RibbonSeparator))
                    {
                        item.ToolTip = item.Text;
                    }
                }
            }

            // FirstTimeFlag starts as true, so handlers are attached unless a caller clears the
            // flag before the control loads.
            if (FirstTimeFlag)
            {
                foreach(RibbonTab aTab in this.Tabs)
                {
                    if (aTab is InvFlowRibbonTab)
                        ((InvFlowRibbonTab)aTab).AddPropertyChangedHandler();
                }
            }

        }

        /// <summary>
        /// Hides the contextual tabs first, then lets InvControls remove the items whose debug
        /// visibility does not match.
        /// </summary>
        public void InitLoadedRibbon()
        {
            InitLoadedRibbon_HideContextualTab();
            InvControls.RemoveInconsistentDebugVisibilityItems(this);
        }

        private void InitLoadedRibbon_HideContextualTab()
        {
            // All is used here only to visit every tab. The lambda always returns true, so the
            // walk never stops early, and its result is discarded.
            _ = this.Tabs.All(x =>
            {
                if (x.IsContextualTab)
                    x.IsVisible = false;
                return true;
            });
        }

        /// <summary>
        /// If an item was right-clicked and the dispatcher allows the command property dialog, the
        /// normal menu is closed and diagnostics run for that item's id, and their result is
        /// returned. Otherwise the base handling applies.
        /// </summary>
        protected override bool HostContextMenu(RibbonContextMenuEventArgs e)
        {
            //On debug mode we are replacing a context menu for Ribbon buttons
            //with "Parameter Dialog" menu item
            if (e.Item != null && InvFlowRibbonUtil.MessageDispatcher.AllowCommandPropertyDialog())
            {
                if (e.ContextMenu != null)
                    e.ContextMenu.IsOpen = false;   //do not show context menu

                return InvFlowRibbonUtil.MessageDispatcher.CommandDiagnostics(e.Item.Id);
            }
            return base.HostContextMenu(e);
        }

        /// <summary>
        /// Attached to every ribbon by its constructor. Each time a context menu opens it may raise
        /// a UIA value-change event that describes a right click, then disables the add-to-QAT
        /// entry for items already on the quick access toolbar.
        /// </summary>
        internal class ContextMenuHandler_DisableAddToQAT : IContextMenuHandler
        {
            public void RibbonControl_ContextMenuOpened(object sender, RibbonContextMenuEventArgs e)
            {
                if (UIASupport.IsUIARecordingEnabled)
                {
                    if (sender is InvFlowRibbonControl control)
                    {
                        var itemId = string.Empty;
                        if (e.Item is not null)
                        {
                            itemId = e.Item.Id;
                        }

                        // Creating simulated mouse event
                        var v = $"MouseClick:{System.Windows.Input.MouseButton.Right}:{ModifierKeys.None}:{itemId}";
                        // The value has the form "MouseClick:Right:None:<id>"; the id part is
                        // empty when no item was right-clicked.
                        UIASupport.RaiseValueChangeEvent(control, "", v);
                    }
                }

                // Only menus for ribbon items are scanned, and the entry is matched by its
                // CommandParameter, not by its header text.
                if (e.Target == RibbonContextMenuTarget.RibbonItem)
                {
                    foreach (var item in e.ContextMenu.Items)
                    {
                        MenuItem menu = item as MenuItem;
                        if (menu != null && Object.Equals(menu.CommandParameter, "ID_AddToQAT"))
                        {
                            RibbonItem ribbonItem = e.Item;
                            if (ribbonItem != null && QATContains(ribbonItem.Id))
                            {
                                menu.IsEnabled = false;
                            }
                        }
                    }
                }
            }

            public void RibbonControl_ContextMenuClosed(object sender, RibbonContextMenuEventArgs e)
            {
                //NOOP
            }

            /// <summary>
            /// A linear scan that compares commandId with each toolbar item's id after it passes
            /// through GlobalCommandHandler.TranslateCommandId; an empty toolbar gives false.
            /// </summary>
            private bool QATContains(string commandId)
            {
                // The cast requires QuickAccessToolBar to be a ToolBarSource.
                foreach (var item in ((ToolBarSource)ComponentManager.QuickAccessToolBar).Items)
                {
                    String id = GlobalCommandHandler.TranslateCommandId(item.Id);
                    if (String.Equals(commandId, id))
                        return true;
                }
                return false;
            }

        }

        /// <summary>
        /// Cookies are a prefix followed by an id; the parser below reads several such parts joined
        /// by '/'.
        /// </summary>
        internal class CookieGenerator : ICookieGenerator
        {
            const string PREFIX_TAB = "Tab=";
            const string PREFIX_PANEL = "Panel=";
            const string PREFIX_ITEM = "Item=";

            /// <summary>
            /// Types are checked in order. An unloaded command returns its stored cookie as it is;
            /// a tab gives "Tab=" plus its id, a panel gives "Panel=" plus its Source id, and a
            /// ribbon item gives "Item=" plus its id. Any other object gives null.
            /// </summary>
            public string GenerateCookie(object obj)
            {
                QAT_UnloadedCommand unloadedCmd = obj as QAT_UnloadedCommand;
                if (unloadedCmd != null)
                    return unloadedCmd.UnloadedCookie;

                if (obj is RibbonTab)
                {
                    RibbonTab tab = obj as RibbonTab;
                    return PREFIX_TAB + tab.Id;
                }

                if (obj is RibbonPanel)
                {
                    RibbonPanel panel = obj as RibbonPanel;
                    return PREFIX_PANEL + panel.Source.Id;
                }

                if (obj is RibbonItem)
                {
                    RibbonItem item = obj as RibbonItem;
                    return PREFIX_ITEM + item.Id;
                }

                return null;
            }

            /// <summary>
            /// Splits on '/' and gives each segment to the first prefix it starts with; segments
            /// that match no prefix are ignored. Example: "Tab=T1/Panel=P1/Item=I1" yields T1, P1
            /// and I1, while "Item=A/Item=B" leaves itemId as "B" because later segments overwrite
            /// earlier ones.
            /// </summary>
            public static void ParseQATCookie(string cookie, ref string tabId, ref string panelId, ref string itemId)
            {
                tabId = "";
                panelId = "";
                itemId = "";

                foreach (string assignment in cookie.Split('/'))
                {
                    if (!ExtractSuffix(assignment, PREFIX_TAB, ref tabId)
                        && !ExtractSuffix(assignment, PREFIX_PANEL, ref panelId)
                        && !ExtractSuffix(assignment, PREFIX_ITEM, ref itemId))
                    {
                        continue;
                    }
                }
            }

            /// <summary>
            /// Uses the culture-sensitive, case-sensitive StartsWith overload, so a segment such as
            /// "tab=X" matches no prefix.
            /// </summary>
            static bool ExtractSuffix(string assignment, string prefix, ref string value)
            {
                if (assignment.StartsWith(prefix))
                {
                    value = assignment.Substring(prefix.Length);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Every resize passes both the old and the new size to the dispatcher.
        /// </summary>
        private void InvFlowRibbonControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
			InvFlowRibbonUtil.MessageDispatcher.RibbonSizeChanged(e.PreviousSize, e.NewSize);
        }

        /// <summary>
        /// Installed as the global host service. When help comes from a tooltip, the item is taken
        /// from the tooltip's DataContext and its help topic is shown. When help comes from the
        /// item itself, the item is executed through the command handler, if one exists.
        /// </summary>
        internal class ComponentHostService : IComponentHostService
        {
            public void InvokeHelp(object sender)
            {
                Autodesk.Internal.Windows.ToolTip ribbonToolTip = sender as Autodesk.Internal.Windows.ToolTip;

                RibbonItem item = null;
                if (ribbonToolTip != null) // Help is requested from the RibbonToolTip
                    item = ribbonToolTip.DataContext as RibbonItem;
                else // Help is requested via the ExecuteHelpCommand on Ribbon Item
                    item = sender as RibbonItem;

                if (item != null)
                {
                    if (sender is Autodesk.Internal.Windows.ToolTip)
                    {
                        // The help id can come from a split button's current item or a sub-item;
                        // when it is empty, no help is shown.
                        string helpId = GetHelpId(item);
                        if(!string.IsNullOrEmpty(helpId))
                            ToolTipHelpHandler.ShowHelp(helpId);    
                    }
                    else if (ComponentManager.CommandHandler != null)
                    {
                        ComponentManager.CommandHandler.Execute(item);
                    }
                }
            }
        }
        /// <summary>
        /// Passes the menu's checked state on, so images are reloaded only when that state actually
        /// changes.
        /// </summary>
        private void RibbonMenu_UseColorIcons_Click(object sender, RoutedEventArgs e)
        {
            InvFlowRibbonControl.UseColorIcons(((MenuItem)sender).IsChecked);
        }

        //Even before going to MessageDispatcher to call into C++, this func can decide not to call
        //into C++, but return whether it should call into C++ here. This can improve performance.
        public override bool AppearanceChanged(int appearance)
        {
            return InvFlowRibbonUtil.MessageDispatcher.AppearanceChanged(appearance);
        }

        /// <summary>
        /// Like AppearanceChanged, this override and the next one pass their arguments unchanged to
        /// the message dispatcher.
        /// </summary>
        public override bool RecordCIP_RibbonAppearance(int ribbonAppearance)
        {
            return InvFlowRibbonUtil.MessageDispatcher.RecordCIP_RibbonAppearance(ribbonAppearance);
        }

        public override void TogglePanelVisibility(string panelName, bool hidePanel)
        {
            InvFlowRibbonUtil.MessageDispatcher.TogglePanelVisibility(panelName, hidePanel);
        }

        /// <summary>
        /// Walks every panel of every tab and refreshes only InvFlowRibbonCustomPanel instances.
        /// UpdateItems runs with enforced set to true, so the text and images of every hosted item
        /// are overwritten.
        /// </summary>
        public void UpdateItemsInCustomizedPanel()
        {
            foreach(RibbonTab tab in this.Tabs)
            {
                foreach(RibbonPanel panel in tab.Panels)
                {
                    InvFlowRibbonCustomPanel customPanel = panel as InvFlowRibbonCustomPanel;
                    if(customPanel != null)
                    {
                        customPanel.UpdateItems();
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the item's own help topic. For a split button, the current item's topic
        /// replaces it even when that topic is empty. With no current item, the first sub-item with
        /// a non-empty topic is used. Example: sub-item topics "", "H2" and "H3" give "H2"; if
        /// every topic is empty, the button's own topic stays.
        /// </summary>
        private static string GetHelpId(RibbonItem item)
        {
            string helpId = item.HelpTopic;
            if (item is RibbonSplitButton)
            {
                RibbonSplitButton splitButton = item as RibbonSplitButton;
                RibbonItem current = splitButton.Current;
                if (current != null)
                {
                    helpId = current.HelpTopic;
                }
                else //use the first item that has hit path  
                {
                    foreach (RibbonItem sub_item in ((Autodesk.Windows.RibbonListButton)splitButton).Items)
                    {
                        if (!string.IsNullOrEmpty(sub_item.HelpTopic))
                        {
                            helpId = sub_item.HelpTopic;
                            break;
                        }
                    }
                }
            }

            return helpId;
        }

        /// <summary>
        /// Finds the ribbon with FlowRibbonControl.GetRibbonById. Returns null when no ribbon has
        /// that id or the ribbon is not an InvFlowRibbonControl.
        /// </summary>
        public static RibbonTab FindRibbonTabById(string strRibbonId, string strTabId)
        {
            InvFlowRibbonControl invFlowRibbonControl = FlowRibbonControl.GetRibbonById(strRibbonId) as InvFlowRibbonControl; 
            if (invFlowRibbonControl != null)
                return invFlowRibbonControl.FindRibbonTabById(strTabId);

            return null;
        }

        /// <summary>
        /// Returns the first tab whose id is exactly equal, or null.
        /// </summary>
        public RibbonTab FindRibbonTabById(string strId)
        {
            foreach (RibbonTab aTab in this.Tabs)
            {
                if (aTab.Id == strId)
                    return aTab;
            }

            return null;
        }

        /// <summary>
        /// Matches on the panel's Source id. On a match the owning tab's id is written to strTabId;
        /// when nothing matches, strTabId is left unchanged.
        /// </summary>
        public RibbonPanel FindRibbonPanelById(string strId, ref string strTabId)
        {
            foreach (RibbonTab aTab in this.Tabs)
            {
                foreach (RibbonPanel aPanel in aTab.Panels)
                {
                    if (aPanel.Source.Id == strId)
                    {
                        strTabId = aTab.Id;
                        return aPanel;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searches only the customized user panel of each InvFlowRibbonTab in every ribbon, adding
        /// at most one item per panel. The result is never null; it is empty when nothing matches.
        /// </summary>
        public static Collection<RibbonItem> FindAllCustomRibbonItemsByID(string strInternalName)
        {
            Collection<RibbonItem> foundItems = new Collection<RibbonItem>();
            RibbonItem aFoundRibbonItem = null;
    
            foreach(FlowRibbonControl aControl in FlowRibbonControl.Ribbons())
            {
                if (aControl != null && aControl is InvFlowRibbonControl)
                {
                    InvFlowRibbonControl aInvFlowRibbonControl = (InvFlowRibbonControl)aControl;
                    foreach (RibbonTab aTab in aInvFlowRibbonControl.Tabs)
                    {
                        InvFlowRibbonTab invTab = aTab as InvFlowRibbonTab;
                        if (invTab != null)
                        {
                            InvFlowRibbonCustomPanel userPanel = invTab.GetCustomizedUserPanel();
                            if (userPanel != null)
                            {
                                aFoundRibbonItem = aInvFlowRibbonControl.FindRibbonItemById(strInternalName, userPanel);
                                if (aFoundRibbonItem != null)
                                {
                                    foundItems.Add(aFoundRibbonItem);
                                }
                            }
                        }
                    }
                }
            }

            return foundItems;
        }



        /// <summary>
        /// Searches every panel of every ribbon and can return one match per panel, so the same id
        /// found on several panels yields several entries. When isVisible is true, ribbons whose
        /// Visibility is Hidden or Collapsed are skipped.
        /// </summary>
        public static Collection<RibbonItem> FindAllRibbonItemsByID(string strInternalName, bool isVisible = false)
        {
           
            Collection<RibbonItem> foundItems = new Collection<RibbonItem>();
            RibbonItem aFoundRibbonItem = null;

            foreach (FlowRibbonControl aControl in FlowRibbonControl.Ribbons())
            {
                if (aControl != null && aControl is InvFlowRibbonControl)
                {
                    if (isVisible && aControl.Visibility != Visibility.Visible)
                    {
                        continue;
                    }

                    InvFlowRibbonControl aInvFlowRibbonControl = (InvFlowRibbonControl)aControl;
                    foreach (RibbonTab aTab in aInvFlowRibbonControl.Tabs)
                    {
                        foreach (RibbonPanel aPanel in aTab.Panels)
                        {
                            if ((aFoundRibbonItem = aInvFlowRibbonControl.FindRibbonItemById(strInternalName, aPanel)) != null)
                            {
                                foundItems.Add(aFoundRibbonItem);
                            }
                        }
                    }
                }
            }

            return foundItems;
        }


        /// <summary>
        /// When a panel id is given, each tab is searched only in the panel FindPanel returns for
        /// that id; otherwise every panel is searched in order. The first match wins, and on a
        /// match both ids are written back; when nothing is found, the ref arguments keep their
        /// values.
        /// </summary>
        public RibbonItem FindRibbonItemById(string strId, ref string strTabId, ref string strPanelId)
        {
            RibbonItem foundItem = null;
            RibbonTab aFoundTab = null;
            RibbonPanel aFoundRibbonPanel = null; 

            foreach (RibbonTab aTab in this.Tabs)
            {
                aFoundTab = aTab;

                if (strPanelId != null && strPanelId.Length > 0)
                {
                    aFoundRibbonPanel = aTab.FindPanel(strPanelId);
                    if (aFoundRibbonPanel != null)
                    {
                        foundItem = FindRibbonItemById(strId, aFoundRibbonPanel);
                        if (foundItem != null)
                            break;
                    }

                    if (foundItem != null)
                        break;

                    continue;
                }

                foreach (RibbonPanel aPanel in aTab.Panels)
                {
                    aFoundRibbonPanel = aPanel;

                    if ((foundItem = FindRibbonItemById(strId, aPanel)) != null)
                        break;
                }

                if (foundItem != null)
                    break;
            }

            // The tab and panel variables hold the last ones visited, which are the matching ones
            // because every loop breaks as soon as an item is found.
            if(foundItem != null)
            {
                strTabId = aFoundTab.Id;
                strPanelId = aFoundRibbonPanel.Source.Id;
            }

            return foundItem;
        }

        /// <summary>
        /// A linear scan of the panel's flow items that returns the first item whose id is equal,
        /// or null.
        /// </summary>
        public RibbonItem FindRibbonItemById(string strId, RibbonPanel panel)
        {
            foreach(RibbonItem item in FlowRibbonPanel.GetFlowItemEnumerator(panel))
            {
                if (item.Id == strId)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Recurses into the Items of a row panel; a row panel is never matched by its own id, only
        /// its children are.
        /// </summary>
        private RibbonItem FindRibbonItemById(string strId, RibbonItemCollection items)
        {
            foreach (RibbonItem aItem in items)
            {
                if (aItem is RibbonRowPanel)
                { 
                    RibbonRowPanel rbRowPanel = (RibbonRowPanel)aItem;
                    RibbonItemCollection subItems = rbRowPanel.Items;
                    RibbonItem subItem = FindRibbonItemById(strId, subItems);
                    if (subItem != null)
                        return subItem;
                }
                else
                {
                    if (strId == aItem.Id)
                        return aItem;
                }
            }
            return null;
        }
        static public void SetPopupOpenedFlag(bool bHasPopupOpened) 
        {
            s_bHasPopupOpened = bHasPopupOpened;
        }

        static public bool GetPopupOpenedFlag()
        {
            return s_bHasPopupOpened;
        }

        /// <summary>
        /// Compares titles exactly and returns the first tab that matches, or null.
        /// </summary>
        public RibbonTab GetRibbonTabByTitle(string tabTitle)
        {
            foreach (RibbonTab aTab in this.Tabs)
            {
                if (aTab.Title == tabTitle)
                    return aTab;
            }

            return null;
        }

        /// <summary>
        /// Returns null when FindTab finds no tab; otherwise compares each panel's Source title and
        /// returns the first match.
        /// </summary>
        public RibbonPanel GetRibbonPanelByTitle(string tabId, string panelTitle)
        {
            RibbonTab aTab = this.FindTab(tabId);
            if (aTab != null)
            {
                foreach (RibbonPanel aPanel in aTab.Panels)
                {
                    if (aPanel.Source.Title == panelTitle)
                        return aPanel;
                }
            }
            return null;
        }

        public RibbonPanel GetRibbonPanelById(string tabId, string panelId)
        {
            RibbonTab aTab = this.FindTab(tabId);
            if (aTab != null)
            {
                foreach (RibbonPanel aPanel in aTab.Panels)
                {
                    if (aPanel.Source.Id == panelId)
                        return aPanel;
                }
            }
            return null;
        }
        /// <summary>
        /// Keeps a SaveState snapshot for later reading through NonCleanScreenState; calling this
        /// again overwrites the earlier snapshot.
        /// </summary>
        public void EnterCleanScreen()
        {
            m_nonCleanScreenState = this.SaveState();
        }

        public void LeaveCleanScreen()
        {
            m_nonCleanScreenState = null;
        }
        public string NonCleanScreenState
        {
            get { return m_nonCleanScreenState; }
        }
        /// <summary>
        /// Returns true until the ribbon has been visible once.
        /// </summary>
        public bool NeverVisible
        {
            get { return m_bFirstVisible; }
        }

        public static void SetRibbonDockPosition(RibbonDockPosition value)
        {
            s_RibbonOrientationPosition = value;
        }

        public static void SetRibbonDockState(RibbonDockState value)
        {
            s_RibbonOrientationDockState = value;
        }

        public static RibbonDockPosition GetRibbonDockPosition()
        {
            return s_RibbonOrientationPosition;
        }

        public static RibbonDockState GetRibbonDockState()
        {
            return s_RibbonOrientationDockState;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // This method is called by the UIA WCF to retrive the parent element so the UIA automation object can be created only for the parent element
            return new InvFlowRibbonControlPeer(this);
        }

        /// <summary>
        /// Reports the class name "InvFlowRibbonControl" and the Custom control type, and gives the
        /// owner's Id as both AutomationId and Name. If the owner is not an InvFlowRibbonControl,
        /// the base values are used.
        /// </summary>
        public class InvFlowRibbonControlPeer : FrameworkElementAutomationPeer
        {
            public InvFlowRibbonControlPeer(InvFlowRibbonControl control)
                        : base(control)
            { }

            protected override string GetClassNameCore()
            {
                //Return class name here specific for UIA propeties in the VB Application to create automation objects.
                return "InvFlowRibbonControl";
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                // Need to change the type for exisitng Object which is being used in AIR Application.
                return AutomationControlType.Custom;
            }

            protected override string GetAutomationIdCore()
            {
                // Need to provide the Ribbon user-designated identifier which helps uniquely identify an active object(UI element)
                InvFlowRibbonControl theOwner = Owner as InvFlowRibbonControl;
                if (theOwner != null)
                    return theOwner.Id;
                else
                    return base.GetAutomationIdCore();
            }

            protected override string GetNameCore()
            {
                // Need to return the name of the Ribbon control which will be used by UIA to identify the name of the active object(UI element) through UIAutomation Query called from VB4Air
                InvFlowRibbonControl theOwner = Owner as InvFlowRibbonControl;
                if (theOwner != null)
                    return theOwner.Id;
                else
                    return base.GetNameCore();
            }
        }
    }

    //This class extends InvFlowRibbonPanel by the ability of updating its items from the registered item hosts.
    //Consumer calls UpdateItems to invoke updating.
    public class InvFlowRibbonCustomPanel : InvFlowRibbonPanel
    {
        //This method updates elements in the base collection
        public void UpdateItems(bool enforced = true)
        {
            //No base collection? Nothing to do
            if (mItemHostCollection == null)
                return;

            //Walk through all item hosts
            foreach (var collectionEntry in mItemHostCollection)
            {
                // Each dictionary key is an item id, and the same key is used to look up the item
                // in both this panel's Source and the item host.
                InvFlowRibbonItemHost.InvFlowRibbonItemHostBase itemHost = collectionEntry.Value;

                //null item host means that host is not in the dynamically loaded ribbon therefore no update needed
                if (itemHost == null)
                    continue;

                // Items missing from this panel are skipped. With enforced set to false, an item
                // whose text is "Copy" is left alone, while one with empty text is refreshed.
                RibbonItem item = base.Source.FindItem(collectionEntry.Key);
                if (item != null)
                {
                    //Update if either forced or current item's text is empty and need to load a new property
                    if(enforced || string.IsNullOrEmpty(item.Text))
                    {
                        //find a corresponding item in item host and copy its properties in the corresponding ribbon item
                        RibbonItem itemHostItem = itemHost.FindItem(collectionEntry.Key);
                        // Only text, tooltip, image and large image are copied; nothing is done if
                        // the host has no item with that id.
                        if (itemHostItem != null)
                        {
                            item.Text = itemHostItem.Text;
                            item.ToolTip = itemHostItem.ToolTip;
                            item.Image = itemHostItem.Image;
                            item.LargeImage = itemHostItem.LargeImage;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the dictionary on first access, so this property never returns null. UpdateItems
        /// returns early when the dictionary has never been created.
        /// </summary>
        public Dictionary<string, InvFlowRibbonItemHost.InvFlowRibbonItemHostBase> ItemHostCollection
        {
            get
            {
                if (mItemHostCollection == null)
                    mItemHostCollection = new Dictionary<string, InvFlowRibbonItemHost.InvFlowRibbonItemHostBase>();

                return mItemHostCollection;
            }
        }

        private Dictionary<string, InvFlowRibbonItemHost.InvFlowRibbonItemHostBase> mItemHostCollection = null;

    }
}
