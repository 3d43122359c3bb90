/*
 * Builds and maintains ribbon tooltips and dispatches help for ribbon commands. The constructor
 * hooks the ribbon's tooltip-opened and tooltip-closed events. On open, UpdateBuiltInTooltip picks
 * a tooltip for the item: plain text, a rich RibbonToolTip from the content provider, or text with
 * a shortcut appended. For combos it may also append the current selection. The instance fields
 * hold one combo's pre-change tooltip so that the close handler can restore it. The static
 * progressive flag is set on open and cleared on close. GetTooltipByRibbonItem lets other threads
 * read tooltip text by marshalling the read onto the ribbon's dispatcher.
 */
using System;
using Autodesk.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public class ToolTipHelpHandler
	{
		public ToolTipHelpHandler()
		{
			// The static ComponentManager events keep a reference to this instance for as long as
			// the handlers stay subscribed.
			ComponentManager.ToolTipOpened += ComponentManager_ToolTipOpened;
			ComponentManager.ToolTipClosed += ComponentManager_ToolTipClosed;
		}

		public void ComponentManager_ToolTipOpened(object sender, EventArgs e)
		{
			RibbonItemToolTipEventArgs e2 = e as RibbonItemToolTipEventArgs;
			if (e2 != null && e2.Item != null)
			{
				RibbonItem item = e2.Item;
				if (item.Id != null)
				{
					// This runs on every open, not just the first, so per-open details such as the
					// undo/redo target and the shortcut are refreshed each time.
					UpdateBuiltInTooltip(item, e2.IsFirstTime);

					// Add debug info to the tooltip.
					if (InvFlowRibbonControl.DebugToolTips && e2.IsFirstTime)
					{
						InvFlowRibbonDebugToolTip.AddDebugToolTipContent(item);
					}
				}
				if (item.ToolTip is RibbonToolTip)
				{
					// Only items whose tooltip ended up as a RibbonToolTip set the shared flag;
					// CleanupToolTip clears it on close.
					s_IsProgressiveToolTipOpened = true;
				}
			}
		}

		//同步调用 可能会导致进程所在线程死锁
		public static bool GetTooltipByRibbonItem(RibbonItem item, out string firstLevelTooltip, out string tooltipTitle)
		{
			firstLevelTooltip = "";
			tooltipTitle = "";
            try
            {
                delegateGetTooltipContent realcmd = new delegateGetTooltipContent(GetTooltipContent);
                object[] param = new object[] { item, firstLevelTooltip, tooltipTitle};
                // Dispatcher.Invoke runs GetTooltipContent synchronously on the ribbon thread and
                // blocks this caller until it finishes.
                ComponentManager.Ribbon.Dispatcher.Invoke(realcmd, param);
				firstLevelTooltip = param[1] as string;
				tooltipTitle = param[2] as string;
            }
            catch (Exception ex)
            {
                // Returns false only when the marshalled call throws; the bool result of
                // GetTooltipContent is not consulted.
                return false;
            }
            return true;
        }

		//此函数必须在IMainwindows Ui线程调用
		private static bool GetTooltipContent(RibbonItem item, out string firstLevelTooltip, out string tooltipTitle)
        {
			firstLevelTooltip = "";
			tooltipTitle = "";
            try
            {
                if (item == null)
                {
                    return false;
                }
                string key = GetToolTipKey(item);
                if ((string.IsNullOrEmpty(key)))
                {
                    return false;
                }
                RibbonToolTip tip = InvToolTipContentProvider.Provider.GetToolTip(key);
                if (tip != null)
                {
					tooltipTitle = tip.Title;
                    TextBlock textBlock = tip.Content as TextBlock;
                    if (textBlock != null)
                    {
                        firstLevelTooltip = textBlock.Text;
                    }
                    else
                    {
                        FlowDocumentScrollViewer docViewer = tip.Content as FlowDocumentScrollViewer;
                        if (docViewer != null)
                        {
                            FlowDocument doc = docViewer.Document;
                            if (doc != null)
                            {
                                TextRange textRange = new TextRange(doc.ContentStart, doc.ContentEnd);
                                // TextRange ends with a paragraph break, so trailing CR and LF
                                // characters are trimmed off the extracted text.
                                firstLevelTooltip = textRange.Text.TrimEnd(Environment.NewLine.ToCharArray());
                            }
                        }
                    }
                    // A rich tooltip that yields no text counts as a failure, even though the
                    // title may have been set.
                    if (string.IsNullOrEmpty(firstLevelTooltip)) return false;
                }
                else if (item.ToolTip != null)
                {
                    // If no provider entry exists, the item's own tooltip is used only when it is
                    // a string; otherwise the result stays null.
                    firstLevelTooltip = item.ToolTip as string;
                }
            }
            catch (Exception ex)
            {
            }
            // Exceptions above are swallowed, and the method still reports success with whatever
            // outputs were set before the throw.
            return true;
        }

        public void UpdateBuiltInTooltip(RibbonItem item, bool bFirstTime)
		{
			// We don't want any tooltips for this.  We're just using
			// it as a place holder.
			if(item.Id == "ID_PositionQATCommand")
			{
				item.ToolTip = item.Text;
				return;
			}

			// The same for the Redo/Undo commands: republish them so that the current command is
			// added to the tooltip.
			bool isStandard = false;
			// The item counts as standard when its id matches a QAT standard command's id, either
			// raw or translated. Such items get their own text as tooltip, with undo/redo getting
			// their pending target appended.
			foreach(RibbonItem standardItem in ComponentManager.QuickAccessToolBar.StandardCommands)
			{
				string standardCommandName = GlobalCommandHandler.TranslateCommandId(standardItem.Id);
				if(item.Id == standardCommandName || item.Id == standardItem.Id)
				{
					if(item.Id != "AppRenderStyleComboCmd" && item.Id != "AppMaterialStyleComboCmd")
					{
						item.ToolTip = item.Text;
					}
					if(item.Id == "ID_Redo")
					{
						string target = string.Empty;
						if(InvFlowRibbonUtil.MessageDispatcher.GetRedoTarget(ref target))
						{
							item.ToolTip = item.ToolTip + " " + target;
						}
					}
					if(item.Id == "ID_Undo")
					{
						string target = string.Empty;
						if(InvFlowRibbonUtil.MessageDispatcher.GetUndoTarget(ref target))
						{
							item.ToolTip = item.ToolTip + " " + target;
						}
					}
					isStandard = true;
					break;
				}
			}

			// These ids stay eligible for provider tooltips even if they appear among the standard
			// commands.
			isStandard = isStandard && (item.Id != "AppParametersCmd" &&
				item.Id != "AppMeasureDistanceCmd" &&
				item.Id != "AppearanceCmd" &&
				item.Id != "MaterialCmd" &&
				item.Id != "AdjustAppearanceCmd" &&
				item.Id != "ClearOverridesCmd" &&
				item.Id != "AppProjectsCmd" &&
				item.Id != "AppRefineAppearanceCmd");

			string itemId = GetToolTipKey(item);
			string shortcutKey = string.Empty;
			string commandName = GlobalCommandHandler.TranslateCommandId(item.Id);
			InvFlowRibbonUtil.MessageDispatcher.GetShortcut(commandName, ref shortcutKey, true);
			// Rich provider tooltips win unless the item is standard; otherwise a plain string
			// tooltip gets the shortcut appended.
			if (InvToolTipContentProvider.Provider.HasToolTip(itemId) && !isStandard)
			{
				RibbonToolTip tip = InvToolTipContentProvider.Provider.GetToolTip(itemId);
				if (tip != null)
				{
					item.ToolTip = tip;
					tip.Shortcut = shortcutKey;
					if (string.IsNullOrEmpty(item.HelpTopic))
					{
						// An empty help topic falls back to the tooltip key, which ShowHelp-style
						// lookups can then resolve.
						item.HelpTopic = itemId;
					}
					// set the image from the compound file on the tool tip.
					SetupToolTipFromCompoundFile(itemId, tip);

					UpdateToolTipTitle(item, tip);
				}
			}
			else if(!string.IsNullOrEmpty(shortcutKey))
			{
				string toolTipText = item.ToolTip as string;
				if (toolTipText != null)
				{
					// On reopen, the previous " (shortcut)" suffix is stripped before a new one is
					// added. For example, "Line (L)" becomes "Line" and then "Line (L)" again,
					// instead of "Line (L) (L)". On first open nothing is stripped.
					if (!bFirstTime)
					{
						int parenIndex = toolTipText.LastIndexOf(" (");
						if (parenIndex != -1)
						{
							toolTipText = toolTipText.Substring(0, parenIndex);
						}
					}
					item.ToolTip = toolTipText + " (" + shortcutKey + ")";
				}
			}

			if (InvControls.GetIsAPICreated(item) && string.IsNullOrEmpty(item.HelpTopic))
			{
				item.HelpTopic = itemId;
			}

			// The customize hook may replace the tooltip, so the shortcut is reapplied to whatever
			// RibbonToolTip is present afterwards.
			if (InvFlowRibbonUtil.MessageDispatcher.UpdateRibbonToolTipForCustomizeItem(item) == true)
			{
				RibbonToolTip toolTip = item.ToolTip as RibbonToolTip;
				if (toolTip != null)
				{
					toolTip.Shortcut = shortcutKey;
				}
			}

			if (item is InvFlowRibbonCombo)
			{
				RibbonItem currentItem = (item as InvFlowRibbonCombo).Current as RibbonItem;
				// A combo without a rich tooltip and with an empty text tooltip borrows the
				// current entry's name.
				if (!(item.ToolTip is RibbonToolTip) && currentItem != null && !string.IsNullOrEmpty(currentItem.Name) && string.IsNullOrEmpty(item.ToolTip as string))
				{
					item.ToolTip = currentItem.Name;
				}

				AdjustComboTooltip(item as InvFlowRibbonCombo);
			}
		}

		private void UpdateToolTipTitle(RibbonItem item, RibbonToolTip tooltip)
		{
			InvFlowRibbonImageCombo imgcombo = item as InvFlowRibbonImageCombo;
			if (imgcombo != null && tooltip != null)
			{
				if (imgcombo.UpdateTooltipFromCurrentName)
				{
					InvFlowRibbonComboBoxItem currentCombo = (imgcombo as RibbonList).Current as InvFlowRibbonComboBoxItem;
					if (currentCombo != null && !string.IsNullOrEmpty(currentCombo.Name) && !string.IsNullOrEmpty(tooltip.Title))
					{
						// The title is edited in place on the provider's tooltip object, so each
						// open appends ": name" to whatever title the provider returns.
						tooltip.Title = tooltip.Title + ": " + currentCombo.Name;
					}
				}
			}
		}

		private bool SetupToolTipFromCompoundFile(string itemId, RibbonToolTip tooltip)
        {
			return InvToolTipContentProvider.Provider.SetupImage(itemId, tooltip);
        }

		private void CleanupToolTip(RibbonToolTip tooltip)
        {
			// The expanded image is dropped and the provider is told to clean up, so rich tooltip
			// resources do not outlive the popup.
			s_IsProgressiveToolTipOpened = false;
			tooltip.ExpandedImage = null;
			InvToolTipContentProvider.Provider.Cleanup();
        }

		private void ComponentManager_ToolTipClosed(object sender, EventArgs e)
		{
			RibbonItemToolTipEventArgs e2 = e as RibbonItemToolTipEventArgs;
			if (e2 != null && e2.Item != null)
			{
				RibbonItem item = e2.Item;
				if (item.ToolTip is RibbonToolTip)
				{
                    CleanupToolTip(item.ToolTip as RibbonToolTip);
                }

				if(InvFlowRibbonUtil.MessageDispatcher.IsRibbonToolTipForCustomizeItemCached(item.Id) == true)
				{
					// Cached customize tooltips are cleared on close so that the next open
					// rebuilds them.
					item.ToolTip = null;
				}
                if (mbTooltipChanged)
				{
					// This undoes the combo suffix added by AdjustComboTooltip during this open.
					RestoreItemTooltip(e2.Item);
				}
			}
		}

		private void AdjustComboTooltip(InvFlowRibbonCombo combo)
		{
			InvFlowRibbonImageCombo imgCombo = combo as InvFlowRibbonImageCombo;
			// Image combos that already put the current name into the title are skipped, so the
			// name is not appended twice.
			if (imgCombo != null && imgCombo.UpdateTooltipFromCurrentName)
			{
				return;
			}

			if (combo == null || combo.Current is InvFlowRibbonComboBoxLabelItem)
			{
				return;
			}

			FlowRibbonControl ribbon = FlowRibbonControl.CurrentRibbon();
			// The width check applies only to a horizontal ribbon with an active tab.
			if (ribbon == null || ribbon.ActiveTab == null || ribbon.RibbonOrientation != System.Windows.Controls.Orientation.Horizontal)
			{
				return;
			}

			RibbonPanel panel;
			RibbonItem item = ribbon.ActiveTab.FindItem(combo.Id, out panel);
			// The found item must be this exact combo instance in a docked panel.
			if(item == null || item != combo || panel == null || panel.IsFloating)
			{
				return;
			}

			FlowRibbonPanelSource panelSource = panel.Source as FlowRibbonPanelSource;
			if(panelSource != null)
			{
				if(!panelSource.IsItemInMainPanel(combo))
				{
					return;
				}

				RibbonItem currentItem = combo.Current as RibbonItem;
				if (currentItem == null || string.IsNullOrEmpty(currentItem.Name))
				{
					return;
				}

				// This is the estimated width needed to show the current entry: text width plus
				// 26, plus 22 with an image. For example, text of width 80 with an image needs
				// 128.
				double currentItemWidth = ribbon.MeasureTextWidth(currentItem.Name) + 26 + (currentItem.ShowImage ? 22 : 0);
				double maxWidth = ribbon.CalculateMaxAvailableWidthForPanel(ribbon.ActualWidth, panelSource);
				// The name is appended when the panel cannot fit the combo or its entry, or when
				// the entry is wider than both MinWidth and Width. In those cases the selection is
				// probably truncated on screen.
				if (maxWidth < combo.MinWidth || maxWidth < currentItemWidth
					|| (currentItemWidth > combo.MinWidth && currentItemWidth > combo.Width))
				{
					mbTooltipChanged = true;
					// For a RibbonToolTip this saves the same object that is about to be edited,
					// which is why its original title is also saved separately.
					mOldTooltip = combo.ToolTip;

					string appendedText = ": " + currentItem.Name;
					string toolTipText = combo.ToolTip as string;
					if (!string.IsNullOrEmpty(toolTipText))
					{
						combo.ToolTip = toolTipText + appendedText;
					}
					else if (combo.ToolTip is RibbonToolTip)
					{
						RibbonToolTip tip = combo.ToolTip as RibbonToolTip;
						if (tip != null && tip.Title != null)
						{
							mOldTooltipTitle = tip.Title;
							tip.Title += appendedText;
						}
					}
				}
			}
		}

		private void RestoreItemTooltip(RibbonItem item)
		{
			if (item != null)
			{
				// This puts back the saved tooltip and, for a rich tooltip, its original title,
				// then resets all three saved fields for the next open.
				item.ToolTip = mOldTooltip;
				if (mOldTooltip is RibbonToolTip tip && mOldTooltipTitle != null)
					tip.Title = mOldTooltipTitle;
			}
			mbTooltipChanged = false;
			mOldTooltip = null;
			mOldTooltipTitle = null;
		}

		public static bool IsProgressiveToolTipOpened
		{
			get
			{
				return s_IsProgressiveToolTipOpened;
			}
		}

		public static void ShowHelp(string commandName)
		{
			// Built-in commands, and add-in commands whose help lives in the main help, open a
			// generated page; other commands are handed to the add-in. Help access is recorded in
			// every case.
			if (InvFlowRibbonUtil.MessageDispatcher.IsCommandBuildIn(commandName) || InvFlowRibbonUtil.MessageDispatcher.IsAddInCmdHelpInMain(commandName))
			{
				//Work for built-in
				string index = BuildHelpIndex(commandName);
				InvFlowRibbonUtil.MessageDispatcher.ShowHelpByIndex(index);
			}
			else
			{
				InvFlowRibbonUtil.MessageDispatcher.NotifyAddInHelp(commandName);
			}
			InvFlowRibbonUtil.MessageDispatcher.HelpAccess(commandName);
		}

		static bool s_IsProgressiveToolTipOpened = false;
		private bool mbTooltipChanged = false;
		private object mOldTooltip;
		private string mOldTooltipTitle;

		//生成帮助文档名称
		private static string BuildHelpIndex(string commandName)
		{
			// The pattern matches any single ASCII letter, digit or underscore.
			System.Text.RegularExpressions.Regex To_a_to_z_0_to_9_ = new System.Text.RegularExpressions.Regex("[A-Za-z0-9_]");

			string ret = string.Empty;
			// Every other character, including non-ASCII letters, becomes an underscore. For
			// example, "App.Cmd-1" yields "tooltip_App_Cmd_1.htm".
			for (int i = 0; i < commandName.Length; i++)
			{
				string m_char = string.Empty;
				m_char += commandName[i].ToString();
				if (To_a_to_z_0_to_9_.IsMatch(m_char))
				{ ret += m_char; }
				else
				{ ret += '_'; }
			}

			return "tooltip_" + ret + ".htm";
		}

		private static string GetToolTipKey(RibbonItem item)
		{
			string itemId = item.Id;
			// if an AddIn created item ends with WrapperCmd it must be a Shared Item wrapper.
			// Such items are stored by their original id so we need to figure that out here.
			if (!string.IsNullOrEmpty(itemId) && itemId.EndsWith("WrapperCmd"))
			{
				string realCommand = "";
				// The wrapped command's name is used only when the provider has a tooltip under
				// it; otherwise the wrapper id itself stays the key.
				InvFlowRibbonUtil.MessageDispatcher.GetWrappedCommandName(itemId, ref realCommand);
				if (!string.IsNullOrEmpty(realCommand) && InvToolTipContentProvider.Provider.HasToolTip(realCommand))
				{
					itemId = realCommand;
				}
			}
			return itemId;
		}

        /// <summary>
        /// The out parameters match GetTooltipContent, so it can be passed to Dispatcher.Invoke
        /// with an argument array.
        /// </summary>
        private delegate bool delegateGetTooltipContent(RibbonItem item, out string firstLevelTooltip, out string tooltipTitle);

    }
}
