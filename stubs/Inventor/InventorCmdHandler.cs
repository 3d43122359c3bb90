// Host stand-in for Inventor's command dispatcher: Inventor's side of InvInternalCmdHandler, which the ribbon
// library calls through InvFlowRibbonUtil.MessageDispatcher. It answers plainly: every command is enabled and
// keeps its visibility, no new texts, debug elements hidden; it keeps the contents of the example's combo box
// and records the help and CIP calls it receives.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Autodesk.Inventor.InvAIRLookResources;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvIntegration
{
    public class InventorCmdHandler : InvInternalCmdHandler
    {
        public const string AppearanceComboId = "PartAppearanceComboCmd";

        private readonly List<string> m_appearances = new List<string> { "Default", "Aluminum", "Steel" };
        private int m_appearanceIndex;

        /// <summary>The help and CIP calls received, in order, e.g. "HelpAccess PartExtrudeCmd".</summary>
        public List<string> Calls { get; } = new List<string>();

        public IReadOnlyList<string> Appearances => m_appearances;
        public int AppearanceIndex => m_appearanceIndex;

        public override bool IsDebugTypeEnabled(DebugVisibilityType type) => type == DebugVisibilityType.Normal;
        public override bool IsProduction() => true;
        public override int GetApplicationType() => (int)ApplicationType.eAppTypeInventor;
        public override bool IsAssemblyAvailable() => true;
        public override bool IsDrawingAvailable() => true;
        public override bool GetConstructionEnvironmentEnabledFlag() => false;
        public override bool HavePrimaryAddin() => false;

        public override bool IsCommandEnabled(string commandName, out bool checkBox, out int isVisible, out string newText)
        {
            checkBox = false;
            isVisible = UpdateUIUtil.kNoVisibilityChange;
            newText = string.Empty;
            return true;
        }

        public override bool IsDropDownCommandActive(string commandName) => false;
        public override void GetWrappedCommandName(string commandName, ref string wrappedCommandName) => wrappedCommandName = string.Empty;
        public override void GetShortcut(string commandName, ref string shortcut, bool forToolTip) => shortcut = string.Empty;
        public override bool GetRedoTarget(ref string target) { target = string.Empty; return false; }
        public override bool GetUndoTarget(ref string target) { target = string.Empty; return false; }
        public override void ExecuteIntCommand(int cmdId) { }
        public override bool AllowCommandPropertyDialog() => false;
        public override bool CommandDiagnostics(string itemId) => false;
        public override bool OnProgressiveToolTipOpened(string itemId) => false;
        public override bool UpdateRibbonToolTipForCustomizeItem(RibbonItem item) => false;
        public override bool IsRibbonToolTipForCustomizeItemCached(string itemId) => false;
        public override bool IsCommandBuildIn(string commandName) => true;
        public override bool IsAddInCmdHelpInMain(string commandName) => false;
        public override void ShowHelpByIndex(string index) => Calls.Add("ShowHelpByIndex " + index);
        public override void NotifyAddInHelp(string commandName) => Calls.Add("NotifyAddInHelp " + commandName);
        public override void HelpAccess(string commandName) => Calls.Add("HelpAccess " + commandName);
        public override void RibbonSizeChanged(Size previousSize, Size newSize) { }
        public override void GetMainFrameSize(ref Size size) => size = SystemParameters.WorkArea.Size;
        public override bool AppearanceChanged(int appearance) => true;

        public override bool RecordCIP_RibbonAppearance(int ribbonAppearance)
        {
            Calls.Add("RecordCIP_RibbonAppearance " + ribbonAppearance);
            return true;
        }

        public override void TogglePanelVisibility(string panelName, bool hidePanel) { }
        public override void RibbonListButtonDropDownOpened(RibbonListButton button) { }
        public override void RibbonListButtonDropDownClosed(RibbonListButton button) { }
        public override void OnHighlightNewSelectVersion(string rawVersion) { }
        public override bool RibbonComboNeedsUpdate(string comboId) => comboId == AppearanceComboId;
        public override void InitializeRibbonCombo(InvFlowRibbonComboBox combo) { }
        public override void OnOpenRibbonComboList(InvFlowRibbonComboBox combo) { }
        public override void OnOpenRibbonGallery(InvFlowRibboniFeatureGallery gallery) { }

        public override void UpdateRibbonComboUI(string comboId, out bool bSettings, out int nCount, out string[] comboItems, out IntPtr hBitmap, out int nIndex, out string strToolTip)
        {
            bSettings = comboId == AppearanceComboId;
            comboItems = bSettings ? m_appearances.ToArray() : Array.Empty<string>();
            nCount = comboItems.Length;
            hBitmap = IntPtr.Zero;
            nIndex = bSettings ? m_appearanceIndex : -1;
            strToolTip = string.Empty;
        }

        public override void UpdateRibbonColorComboUI(string comboId, out bool bDoUpdateList, out string[] comboItems, out string[] textures, out int nSelect, out string strTooltip)
        {
            bDoUpdateList = false;
            comboItems = textures = Array.Empty<string>();
            nSelect = -1;
            strTooltip = string.Empty;
        }

        public override void UpdateRibbonLineComboUI(string comboId, out bool bNeedsUpdate, out string[] names, out IntPtr[] bitmaps, ref int nTotalItems, out int nSelectIndex)
        {
            bNeedsUpdate = false;
            names = Array.Empty<string>();
            bitmaps = Array.Empty<IntPtr>();
            nTotalItems = 0;
            nSelectIndex = -1;
        }

        public override void UpdateRibbonLayerComboUI(string comboId, out bool needsUpdate, out int nCount, out bool[] visible, out Color[] color, out string[] names, out bool[] isRealLayer, out int selectedItem)
        {
            needsUpdate = false;
            nCount = 0;
            visible = isRealLayer = Array.Empty<bool>();
            color = Array.Empty<Color>();
            names = Array.Empty<string>();
            selectedItem = -1;
        }

        public override void RibbonComboSelectionChanged(string comboId, string[] comboItems, int count, int nIndex, InvFlowRibbonComboBox combo)
        {
            if (comboId == AppearanceComboId && nIndex >= 0 && nIndex < m_appearances.Count)
                m_appearanceIndex = nIndex;
        }

        public override void OnRibbonComboLostKeyboardFocus(string comboId, string selectedItemText, ref int nItemToSelect)
        {
            int index = comboId == AppearanceComboId ? m_appearances.IndexOf(selectedItemText) : -1;
            if (index >= 0)
                m_appearanceIndex = nItemToSelect = index;
        }

        public override void DoInitializeSketchCombos() { }
        public override void OnCloseLayerComboList() { }
        public override void LayerComboVisiblityChanged(string layerName) { }

        public override void OnOpenRibbonMenuItemCheckList(string checkListId, ref string[] itemNames, ref string[] itemValues, ref int selectedIndex)
        {
            itemNames = itemValues = Array.Empty<string>();
            selectedIndex = -1;
        }

        public override void RibbonMenuItemCheckListSelectionChanged(string parentId, string itemName, string itemId) { }
    }
}
