/*
 * Declares, as abstract members only, the calls the ribbon code makes into the host: queries for
 * application and command state, lookups of names, shortcuts and undo or redo targets, help
 * requests, and notifications about ribbon size, appearance, panels, combos, galleries and menu
 * check lists. Answers come back as return values or through out and ref parameters, so the
 * subclass that is handed in supplies all of them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Autodesk.Inventor.InvAIRLookResources;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvIntegration
{
    /// <summary>
    /// The command dispatcher through which the ribbon library calls into Inventor.
    /// Inventor implements it and hands an instance to InvFlowRibbonUtil.MessageDispatcher.
    /// </summary>
    public abstract class InvInternalCmdHandler
    {
        public abstract bool IsDebugTypeEnabled(DebugVisibilityType type);
        public abstract bool IsProduction();
        public abstract int GetApplicationType();
        public abstract bool IsAssemblyAvailable();
        public abstract bool IsDrawingAvailable();
        public abstract bool GetConstructionEnvironmentEnabledFlag();
        public abstract bool HavePrimaryAddin();
        /// <summary>
        /// Besides the bool result, every override must assign checkBox, isVisible and newText
        /// before it returns, because they are out parameters.
        /// </summary>
        public abstract bool IsCommandEnabled(string commandName, out bool checkBox, out int isVisible, out string newText);
        public abstract bool IsDropDownCommandActive(string commandName);
        /// <summary>
        /// wrappedCommandName is ref, so the caller's value goes in and stays as it is unless the
        /// override replaces it; the same holds for shortcut in GetShortcut.
        /// </summary>
        public abstract void GetWrappedCommandName(string commandName, ref string wrappedCommandName);
        public abstract void GetShortcut(string commandName, ref string shortcut, bool forToolTip);
        /// <summary>
        /// The bool result comes alongside target, which is ref and so keeps the caller's value
        /// when the override does not set it.
        /// </summary>
        public abstract bool GetRedoTarget(ref string target);
        public abstract bool GetUndoTarget(ref string target);
        public abstract void ExecuteIntCommand(int cmdId);
        public abstract bool AllowCommandPropertyDialog();
        public abstract bool CommandDiagnostics(string itemId);
        public abstract bool OnProgressiveToolTipOpened(string itemId);
        public abstract bool UpdateRibbonToolTipForCustomizeItem(RibbonItem item);
        public abstract bool IsRibbonToolTipForCustomizeItemCached(string itemId);
        public abstract bool IsCommandBuildIn(string commandName);
        public abstract bool IsAddInCmdHelpInMain(string commandName);
        public abstract void ShowHelpByIndex(string index);
        public abstract void NotifyAddInHelp(string commandName);
        public abstract void HelpAccess(string commandName);
        public abstract void RibbonSizeChanged(Size previousSize, Size newSize);
        /// <summary>
        /// Size is a struct, so ref is the way the override writes the frame size into the caller's
        /// own variable.
        /// </summary>
        public abstract void GetMainFrameSize(ref Size size);
        public abstract bool AppearanceChanged(int appearance);
        public abstract bool RecordCIP_RibbonAppearance(int ribbonAppearance);
        public abstract void TogglePanelVisibility(string panelName, bool hidePanel);
        public abstract void RibbonListButtonDropDownOpened(RibbonListButton button);
        public abstract void RibbonListButtonDropDownClosed(RibbonListButton button);
        public abstract void OnHighlightNewSelectVersion(string rawVersion);
        public abstract bool RibbonComboNeedsUpdate(string comboId);
        public abstract void InitializeRibbonCombo(InvFlowRibbonComboBox combo);
        public abstract void OnOpenRibbonComboList(InvFlowRibbonComboBox combo);
        public abstract void OnOpenRibbonGallery(InvFlowRibboniFeatureGallery gallery);
        /// <summary>
        /// Every out value here, including the IntPtr hBitmap and the comboItems array, must be
        /// assigned by any override before it returns.
        /// </summary>
        public abstract void UpdateRibbonComboUI(string comboId, out bool bSettings, out int nCount, out string[] comboItems, out IntPtr hBitmap, out int nIndex, out string strToolTip);
        public abstract void UpdateRibbonColorComboUI(string comboId, out bool bDoUpdateList, out string[] comboItems, out string[] textures, out int nSelect, out string strTooltip);
        /// <summary>
        /// Unlike the other outputs, nTotalItems is ref, so the caller supplies a starting value
        /// that the override may change.
        /// </summary>
        public abstract void UpdateRibbonLineComboUI(string comboId, out bool bNeedsUpdate, out string[] names, out IntPtr[] bitmaps, ref int nTotalItems, out int nSelectIndex);
        public abstract void UpdateRibbonLayerComboUI(string comboId, out bool needsUpdate, out int nCount, out bool[] visible, out Color[] color, out string[] names, out bool[] isRealLayer, out int selectedItem);
        public abstract void RibbonComboSelectionChanged(string comboId, string[] comboItems, int count, int nIndex, InvFlowRibbonComboBox combo);
        /// <summary>
        /// nItemToSelect is ref, so the caller passes an index in and reads back whatever the
        /// override leaves there.
        /// </summary>
        public abstract void OnRibbonComboLostKeyboardFocus(string comboId, string selectedItemText, ref int nItemToSelect);
        public abstract void DoInitializeSketchCombos();
        public abstract void OnCloseLayerComboList();
        public abstract void LayerComboVisiblityChanged(string layerName);
        /// <summary>
        /// All three outputs are ref, so the caller must set itemNames, itemValues and
        /// selectedIndex before the call and reads back what the override leaves in them.
        /// </summary>
        public abstract void OnOpenRibbonMenuItemCheckList(string checkListId, ref string[] itemNames, ref string[] itemValues, ref int selectedIndex);
        public abstract void RibbonMenuItemCheckListSelectionChanged(string parentId, string itemName, string itemId);
    }
}
