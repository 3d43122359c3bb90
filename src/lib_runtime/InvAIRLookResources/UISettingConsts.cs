namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>Constant strings for UISettingConsts</summary>
    public sealed class UISettingConsts
    {
        /// <summary>Customization file name</summary>
        public const string CUSTOMIZATIONFILENAME = "RibbonCustomization.xml";

        /// <summary>AIR Specific Node</summary>
        public const string SETTING_RIBBONUI = "InvRibbonUICustomization";

        /// <summary>States of Ribbons</summary>
        public const string SETTING_RIBBONSTATES = "RibbonStates";

        /// <summary>Ribbon collection</summary>
        public const string SETTING_RIBBONNODE = "Ribbon";

        /// <summary>Ribbon ID</summary>
        public const string SETTING_RIBBONID = "RibbonID";

        /// <summary>Source inventor version</summary>
        public const string SETTING_INVVERSION = "InventorVersion";

        /// <summary>Source inventor language ID version</summary>
        public const string SETTING_INVLANGID = "InventorLangID";

        /// <summary>Source operating system version</summary>
        public const string SETTING_OSVERSION = "OSVersion";

        /// <summary>Quick Access Toolbar node</summary>
        public const string SETTING_QATNODE = "QuickAccessToolBar";

        /// <summary>AIR Revision ID</summary>
        public const string SETTING_REVID = "RevID";

        /// <summary>Ribbon control</summary>
        public const string SETTING_RIBBONCONTROL = "RibbonControl";

        /// <summary>Tabs collection</summary>
        public const string SETTING_TABS = "Tabs";

        /// <summary>Tab</summary>
        public const string SETTING_TAB = "Tab";

        /// <summary>Panel</summary>
        public const string SETTING_PANEL = "Panel";

        /// <summary>Cookie string</summary>
        public const string SETTING_COOKIE = "Cookie";

        /// <summary>Ribbon apperance (text visibility and large icons)</summary>
        public const string SETTING_RIBBONAPPERANCE = "RibbonApperance";

        /// <summary>Custom Panels</summary>
        public const string SETTING_CUSTOMPANELS = "InvCustomPanels";

        /// <summary>Custom Panel</summary>
        public const string SETTING_CUSTOMPANEL = "InvCustomPanel";

        /// <summary>Large button</summary>
        public const string SETTING_CUSTOMPANEL_LARGEBUTTON = "Large";

        /// <summary>Shows text</summary>
        public const string SETTING_CUSTOMPANEL_SHOWTEXT = "Text";

        /// <summary>Ribbon Tab</summary>
        public const string SETTING_RIBBONTAB = "RibbonTab";

        /// <summary>Tab ID</summary>
        public const string SETTING_TABID = "TabID";

        /// <summary>The following links copied commands from one panel to another</summary>
        public const string SETTING_CUSTOMITEM = "InvCustomItem";

        /// <summary>This is the source tab/panel where the command has been copied from</summary>
        public const string SETTING_SOURCETABID = "SourceTabID";

        /// <summary>This is the source tab/panel where the command has been copied from</summary>
        public const string SETTING_SOURCEPANELID = "SourcePanelID";

        /// <summary>Quick Access Toolbar item ID</summary>
        public const string SETTING_QATID = "QatID";

        /// <summary>Expanded flyouts</summary>
        public const string SETTING_EXPANDEDFLYOUTS = "InvExpandedFlyouts";

        /// <summary>Expanded flyout</summary>
        public const string SETTING_EXPANDEDFLYOUT = "InvExpandedFlyout";

        /// <summary>QAT customization</summary>
        public const string SETTING_QAT = "InvQATCustomization";

        /// <summary>QAT position</summary>
        public const string SETTING_ABOVERIBBON = "IsAboveRibbon";

        /// <summary>Menubar visibility</summary>
        public const string SETTING_MENUBARVISIBLE = "IsMenuBarVisible";

        /// <summary>QAT location</summary>
        public const string SETTING_QATLOCATION = "Location";

        /// <summary>Slideouts</summary>
        public const string SETTING_SLIDEOUTS = "InvSlideout";

        /// <summary> "Item "</summary>
        public const string SETTING_ENTRY_MOVEDITEM = "InvMovedItem";

        /// <summary> "Size change"</summary>
        public const string SETTING_BUTTON_RESIZE = "InvButtonResize";

        /// <summary> "Resized Item "</summary>
        public const string SETTING_ENTRY_RESIZEDITEM = "InvResizedItem";

        /// <summary> New Size</summary>
        public const string SETTING_ENTRY_SIZE = "NewSize";
    }
}
