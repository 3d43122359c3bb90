// Host stand-in for Inventor's command dispatcher: Inventor's side of InvInternalCmdHandler, which the ribbon
// library calls through InvFlowRibbonUtil.MessageDispatcher. It answers plainly: every command is enabled and
// keeps its visibility, no new texts, debug elements hidden; it keeps the contents of the example's combo boxes
// and the user's picks, a few shortcuts, shows and hides panels, and writes help, CIP and command calls to the trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Autodesk.Inventor.InvAIRLookResources;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvIntegration
{
    /// <summary>
    /// Keeps one selection index per combo id, each starting at 0. RibbonComboSelectionChanged
    /// stores an index only when it falls inside that combo's list, and a lost keyboard focus
    /// stores the typed text's position when the text matches an entry exactly, so later update
    /// calls return that pick. The color, line and layer update calls answer just their own id and
    /// otherwise give empty arrays and -1. The layer call hands out the handler's own visibility
    /// array, so toggling a layer by name also changes arrays already returned. The material check
    /// list looks its library up by id and keeps the last one that matched.
    /// </summary>
    public class InventorCmdHandler : InvInternalCmdHandler
    {
        public const string AppearanceComboId = "PartAppearanceComboCmd";
        public const string MaterialComboId = "PartMaterialComboCmd";
        public const string LightingStyleComboId = "AppLightingStyleComboCmd";
        public const string ColorComboId = "SketchColorComboCmd";
        public const string LayerComboId = "SketchLayerComboCmd";
        public const string LineComboId = "SketchLineTypeComboCmd";

        private static readonly Dictionary<string, string> s_shortcuts = new Dictionary<string, string>
        {
            ["PartExtrudeCmd"] = "E",
            ["PartRevolveCmd"] = "R",
            ["PartFilletCmd"] = "F",
        };

        // The entries of each combo (lighting styles written "Name%GUI name") and the entry picked in it.
        private readonly Dictionary<string, string[]> m_comboItems = new Dictionary<string, string[]>
        {
            [AppearanceComboId] = new[] { "Default", "Aluminum", "Steel" },
            [MaterialComboId] = new[] { "Generic", "Steel", "Aluminum 6061" },
            [LightingStyleComboId] = new[] { "TwoLights%Two Lights", "GridLight%Grid Light" },
            [ColorComboId] = new[] { "By Layer", "Red", "Blue" },
            [LayerComboId] = new[] { "By Standard", "Visible", "Hidden" },
            [LineComboId] = new[] { "Continuous", "Dashed", "Dash Dotted" },
        };
        private readonly Dictionary<string, int> m_selected;

        private readonly string[] m_colorTextures = { "", "Red.png", "Blue.png" };
        private readonly bool[] m_layerVisible = { true, true, false };
        private readonly Color[] m_layerColors = { Colors.Black, Colors.Black, Colors.Blue };
        private readonly bool[] m_isRealLayer = { false, true, true };

        // The material combo's check list: which library its materials come from.
        private readonly string[] m_libraryNames = { "Autodesk Material Library", "Inventor Material Library" };
        private readonly string[] m_libraryIds = { "AdskMaterialLibrary", "InvMaterialLibrary" };
        private int m_library;

        public InventorCmdHandler()
        {
            m_selected = m_comboItems.Keys.ToDictionary(id => id, id => 0);
        }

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
        public override void GetShortcut(string commandName, ref string shortcut, bool forToolTip) =>
            shortcut = s_shortcuts.TryGetValue(commandName, out string key) ? key : string.Empty;
        public override bool GetRedoTarget(ref string target) { target = string.Empty; return false; }
        public override bool GetUndoTarget(ref string target) { target = string.Empty; return false; }
        public override void ExecuteIntCommand(int cmdId) => Trace.WriteLine("ExecuteIntCommand " + cmdId);
        public override bool AllowCommandPropertyDialog() => false;
        public override bool CommandDiagnostics(string itemId) => false;
        public override bool OnProgressiveToolTipOpened(string itemId) => false;
        public override bool UpdateRibbonToolTipForCustomizeItem(RibbonItem item) => false;
        public override bool IsRibbonToolTipForCustomizeItemCached(string itemId) => false;
        public override bool IsCommandBuildIn(string commandName) => true;
        public override bool IsAddInCmdHelpInMain(string commandName) => false;
        public override void ShowHelpByIndex(string index) => Trace.WriteLine("ShowHelpByIndex " + index);
        public override void NotifyAddInHelp(string commandName) => Trace.WriteLine("NotifyAddInHelp " + commandName);
        public override void HelpAccess(string commandName) => Trace.WriteLine("HelpAccess " + commandName);
        public override void RibbonSizeChanged(Size previousSize, Size newSize) { }
        public override void GetMainFrameSize(ref Size size) => size = SystemParameters.WorkArea.Size;
        public override bool AppearanceChanged(int appearance) => true;

        public override bool RecordCIP_RibbonAppearance(int ribbonAppearance)
        {
            Trace.WriteLine("RecordCIP_RibbonAppearance " + ribbonAppearance);
            return true;
        }

        public override void TogglePanelVisibility(string panelName, bool hidePanel)
        {
            FlowRibbonControl ribbon = FlowRibbonControl.CurrentRibbon();
            if (ribbon == null)
                return;
            foreach (RibbonPanel panel in ribbon.Tabs.SelectMany(t => t.Panels).Where(p => p.Source?.Id == panelName))
                panel.IsVisible = !hidePanel;
        }

        public override void RibbonListButtonDropDownOpened(RibbonListButton button) { }
        public override void RibbonListButtonDropDownClosed(RibbonListButton button) { }
        public override void OnHighlightNewSelectVersion(string rawVersion) { }
        public override bool RibbonComboNeedsUpdate(string comboId) => m_comboItems.ContainsKey(comboId);
        public override void InitializeRibbonCombo(InvFlowRibbonComboBox combo) { }
        public override void OnOpenRibbonComboList(InvFlowRibbonComboBox combo) { }
        public override void OnOpenRibbonGallery(InvFlowRibboniFeatureGallery gallery) { }

        public override void UpdateRibbonComboUI(string comboId, out bool bSettings, out int nCount, out string[] comboItems, out IntPtr hBitmap, out int nIndex, out string strToolTip)
        {
            bSettings = m_comboItems.TryGetValue(comboId, out comboItems);
            comboItems = comboItems ?? Array.Empty<string>();
            nCount = comboItems.Length;
            hBitmap = IntPtr.Zero;
            nIndex = bSettings ? m_selected[comboId] : -1;
            strToolTip = string.Empty;
        }

        public override void UpdateRibbonColorComboUI(string comboId, out bool bDoUpdateList, out string[] comboItems, out string[] textures, out int nSelect, out string strTooltip)
        {
            bDoUpdateList = comboId == ColorComboId;
            comboItems = bDoUpdateList ? m_comboItems[ColorComboId] : Array.Empty<string>();
            textures = bDoUpdateList ? m_colorTextures : Array.Empty<string>();
            nSelect = bDoUpdateList ? m_selected[ColorComboId] : -1;
            strTooltip = bDoUpdateList ? "Color: " + comboItems[nSelect] : string.Empty;
        }

        public override void UpdateRibbonLineComboUI(string comboId, out bool bNeedsUpdate, out string[] names, out IntPtr[] bitmaps, ref int nTotalItems, out int nSelectIndex)
        {
            // All names at once, without bitmaps: nTotalItems 0 says none are left.
            bNeedsUpdate = comboId == LineComboId;
            names = bNeedsUpdate ? m_comboItems[LineComboId] : Array.Empty<string>();
            bitmaps = null;
            nTotalItems = 0;
            nSelectIndex = bNeedsUpdate ? m_selected[LineComboId] : -1;
        }

        public override void UpdateRibbonLayerComboUI(string comboId, out bool needsUpdate, out int nCount, out bool[] visible, out Color[] color, out string[] names, out bool[] isRealLayer, out int selectedItem)
        {
            needsUpdate = comboId == LayerComboId;
            names = needsUpdate ? m_comboItems[LayerComboId] : Array.Empty<string>();
            nCount = names.Length;
            visible = needsUpdate ? m_layerVisible : Array.Empty<bool>();
            color = needsUpdate ? m_layerColors : Array.Empty<Color>();
            isRealLayer = needsUpdate ? m_isRealLayer : Array.Empty<bool>();
            selectedItem = needsUpdate ? m_selected[LayerComboId] : -1;
        }

        public override void RibbonComboSelectionChanged(string comboId, string[] comboItems, int count, int nIndex, InvFlowRibbonComboBox combo)
        {
            if (m_comboItems.TryGetValue(comboId, out string[] items) && nIndex >= 0 && nIndex < items.Length)
                m_selected[comboId] = nIndex;
        }

        public override void OnRibbonComboLostKeyboardFocus(string comboId, string selectedItemText, ref int nItemToSelect)
        {
            int index = m_comboItems.TryGetValue(comboId, out string[] items) ? Array.IndexOf(items, selectedItemText) : -1;
            if (index >= 0)
                m_selected[comboId] = nItemToSelect = index;
        }

        public override void DoInitializeSketchCombos() { }
        public override void OnCloseLayerComboList() { }

        public override void LayerComboVisiblityChanged(string layerName)
        {
            int index = Array.IndexOf(m_comboItems[LayerComboId], layerName);
            if (index >= 0)
                m_layerVisible[index] = !m_layerVisible[index];
        }

        public override void OnOpenRibbonMenuItemCheckList(string checkListId, ref string[] itemNames, ref string[] itemValues, ref int selectedIndex)
        {
            bool material = checkListId == MaterialComboId;
            itemNames = material ? m_libraryNames : Array.Empty<string>();
            itemValues = material ? m_libraryIds : Array.Empty<string>();
            selectedIndex = material ? m_library : -1;
        }

        public override void RibbonMenuItemCheckListSelectionChanged(string parentId, string itemName, string itemId)
        {
            int index = Array.IndexOf(m_libraryIds, itemId);
            if (parentId == MaterialComboId && index >= 0)
                m_library = index;
        }
    }
}
