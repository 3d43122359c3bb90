using System.Linq;
using Autodesk.Windows;
using Autodesk.Ribbon.FlowRibbon;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public static class UpdateUIUtil
	{
		public const int kNoVisibilityChange = -1;
		public const int kVisible = 1;
		public const int kInitial = 2;

		public static bool DoUpdateUI(this RibbonListButton listButton, bool maintainHiddenItems, bool firstTime)
		{
			bool overallIsEnabled = false;
			bool overallIsVisible = false;
			bool visibilityChanged = false;
			RibbonItem fallBackCurrent = null;

			foreach (object childObject in listButton.Items)
			{
				if (childObject is RibbonItem && !(childObject is RibbonSeparator))
				{
					RibbonItem childItem = (RibbonItem)childObject;
					int isVisible = (maintainHiddenItems ? kNoVisibilityChange : kInitial);
					var itemAvailable = InvControls.GetItemAvailable(childItem);

					bool? isEnabled = UpdateItem(childItem, ref isVisible);

					if (!visibilityChanged && itemAvailable != InvControls.GetItemAvailable(childItem))
					{
						visibilityChanged = true;
					}
					else if (childItem is IFlowRibbonExpandedCommandItem)
					{
						var expandedItem = ((IFlowRibbonExpandedCommandItem)childItem).ExpandedItem;
						if (expandedItem != null)
						{
							if (isEnabled.HasValue && expandedItem.IsEnabled != isEnabled.Value)
							{
								expandedItem.IsEnabled = isEnabled.Value;
							}
							if (childItem is RibbonCommandItem && ((RibbonCommandItem)childItem).IsCheckable && !((((RibbonToggleButton)expandedItem)).IsChecked == ((RibbonCommandItem)childItem).IsChecked))
							{
								((RibbonToggleButton)expandedItem).IsChecked = ((RibbonCommandItem)childItem).IsChecked;
							}
						}
					}

					if (!overallIsEnabled && isEnabled.HasValue)
					{
						overallIsEnabled = isEnabled.Value;
					}

					if (!overallIsVisible)
					{
						overallIsVisible = (isVisible == kVisible || (isVisible == kNoVisibilityChange && childItem.IsVisible));
					}

					if (listButton.IsSynchronizedWithCurrentItem && (childItem.IsEnabled || firstTime))
					{
						if ((childItem is RibbonCommandItem && ((RibbonCommandItem)childItem).IsChecked) ||
							(childItem is RibbonButton && ((RibbonButton)childItem).IsActive))
						{
							listButton.Current = childItem; // make sure the current item is set
						}
						if (fallBackCurrent == null)
						{
							fallBackCurrent = childItem; // if no item is checked or active we use the first enabled one as the fallback
						}
					}
				} // end if child is RibbonItem
			} // end foreach child object

			if (listButton.IsSynchronizedWithCurrentItem)
			{
				if (listButton.Current == null || !listButton.Current.IsEnabled) // no item is current or list item changed is disabled
				{
					if (fallBackCurrent != null) // use the current item if we have one
					{
						listButton.Current = fallBackCurrent;
					}
					else if (listButton.Current == null || !listButton.Current.IsVisible) // if we have a current item we use it to display even if it is disabled
					{
						try
						{
							listButton.Current = listButton.Items.First(x => x.IsVisible); // if no current or fallback items exists we use the first visible item
						}
						catch // if no visible item exists we us the first item in the list but only if we don't have a current item to display
						{
							if (listButton.Current == null && listButton.Items.Count > 0)
							{
								listButton.Current = listButton.Items[0];
							}
						}
					}
				}
			}
			else
			{
				int visibility = (maintainHiddenItems ? kNoVisibilityChange : kInitial);
				UpdateItem(listButton, ref visibility);
			}

			listButton.IsEnabled = overallIsEnabled;
			InvControls.SetItemAvailable(listButton, overallIsVisible);

			return visibilityChanged;
		}

		/// <summary>
		/// Update a specific item
		/// </summary>
		/// <param name="item"></param>
		/// <param name="isVisible"></param>
		/// <returns>null if no update else isEnabled was updated</returns>
		public static bool? UpdateItem(RibbonItem item, ref int isVisible)
		{
			bool isEnabled = true;
			string commandName = GlobalCommandHandler.TranslateCommandId(item.Id);
			if (string.IsNullOrEmpty(commandName))
			{
				return null;
			}
			bool checkBox = false;
			string newText = string.Empty;

			isEnabled = InvFlowRibbonUtil.MessageDispatcher.IsCommandEnabled(commandName, out checkBox, out isVisible, out newText);
			if (newText != string.Empty && newText != item.Text)
			{
				item.Text = newText;
			}

			if (item.IsEnabled != isEnabled)
			{
				item.IsEnabled = isEnabled;
			}
			if (isVisible != kNoVisibilityChange)
			{
				if (item is IFlowRibbonItem)
				{
					InvControls.SetItemAvailable(item, isVisible == kVisible);
				}
				else
				{
					item.IsVisible = (isVisible == kVisible);
				}
			}

			var toggleButton = item as RibbonToggleButton;
			if (toggleButton != null)
			{
				if (((RibbonCommandItem)toggleButton).IsChecked != checkBox)
				{
					((RibbonCommandItem)toggleButton).IsChecked = checkBox;
				}
			}
			else
			{
				var button = item as RibbonButton;
				if (button != null)
				{
					if (isEnabled)
					{
						if (((RibbonCommandItem)button).IsActive != checkBox)
						{
							((RibbonCommandItem)button).IsActive = checkBox;
						}
					}
					else if (((RibbonCommandItem)button).IsActive)
					{
						// Don't let an item be shown as active if it's disabled.  (But allow it to be deactivated.)
						((RibbonCommandItem)button).IsActive = false;
					}

					if (((RibbonCommandItem)button).IsChecked != checkBox)
					{
						((RibbonCommandItem)button).IsChecked = checkBox;
					}
				}
				else
				{
					var cmdItem = item as RibbonCommandItem;
					if (cmdItem != null)
					{
						if (cmdItem.IsChecked != checkBox)
						{
							cmdItem.IsChecked = checkBox;
						}
						if (checkBox)
						{
							checkBox = InvFlowRibbonUtil.MessageDispatcher.IsDropDownCommandActive(commandName);
						}
						if (cmdItem.IsActive != checkBox)
						{
							cmdItem.IsActive = checkBox;
						}

						// To support Aux we need to have the ApplicationMenuButton hide totally when no command is active.
						if (cmdItem is InvApplicationMenuItem && InvControls.GetForcedOff(item))
						{
							item.IsVisible = false;
						}
					}
				}
			}
			return isEnabled;
		}

		/// <summary>
		/// Trim Separators from the given item collection.
		///
		/// Here is how this works.
		/// First we turn on Visibility on all separators @1.
		/// Then we go through all the Items and "COPY" the separators and the IsVisible Items @2
		/// (RibbonItem.IsVisible is the Actual Visibility on the item. It may or may not be the same as the Visibility of the item it its Source list.)
		/// Then we go through all the @2 items.  A separator before the first visible item is turned off,
		/// and of several separators following one another only the first is kept.
		/// If we encounter an item that's not a separator, the separator kept before it stays on.
		/// At the end, if the last thing we found was a separator, we turn it back off because it's at the end of the item list.
		/// For a Panel there can be things wrapped to the next row so that last separator might usually be on, but its turned off just in case.
		/// If its on and there is a wrap, we get started with a separator in the wrapped part, which the Ribbon does not like at all.
		/// </summary>
		/// <param name="items"></param>
		public static void TrimSeparators(RibbonItemCollection items)
		{
			// Copy the separators and the Visible Items to a new collection
			RibbonItemCollection visibleItemsCollection = new RibbonItemCollection();
			foreach (RibbonItem item in items)
			{
				if (item is RibbonSeparator)
				{
					item.IsVisible = true;
					visibleItemsCollection.Add(item);
				}
				else if (item.IsVisible)
				{
					visibleItemsCollection.Add(item);
				}
			}

			bool deleteThisSeparator = true; // always turn off a leading separator
			RibbonItem lastSeparatorSoFar = null; // when we find a separator there's nothing to turn off until the next item in the row
			foreach (RibbonItem item in visibleItemsCollection)
			{
				if (item is RibbonSeparator)
				{
					// If this is the first item, or another separator, turn it off, else keep it.
					if (deleteThisSeparator)
					{
						item.IsVisible = false;
					}
					else if (lastSeparatorSoFar != null)
					{
						// If we are keeping this separator, we need to keep only one
						item.IsVisible = false;
					}
					else // we have to turn it off later, if it's the last item in the real row
					{
						lastSeparatorSoFar = item;
					}
				}
				else
				{
					if (deleteThisSeparator)
					{
						deleteThisSeparator = false; // reset this because we found an visible item in this collection - don't delete a separator that leads off the row
					}
					if (lastSeparatorSoFar != null)
					{
						lastSeparatorSoFar = null; // once we have a visible item since the last separator found, that separator stays visible
					}
				}
			}
			// If the last separator we found was the last item the row, turn it off.
			if (lastSeparatorSoFar != null)
			{
				lastSeparatorSoFar.IsVisible = false;
			}
		}
	}
}
