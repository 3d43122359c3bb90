using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Autodesk.Windows;

using Autodesk.Ribbon.FlowRibbon;

using Autodesk.Inventor.InvAIRLookResources.Util;


namespace Autodesk.Inventor.InvAIRLookResources
{
	/// <summary>
	/// This class represents a ribbon combobox item.
	///
	/// Can be added to any InvFlowRibbonPanel
	/// and any object that supports the "Items" tag.
	///
	/// <code>
	/// <Grid DataContext="{Binding Path=RibbonTabPanel, ElementName=InvFlowRibbonTab}">
	///   <ItemsControl ItemsSource="{Binding Path=Items}" Focusable="True">
	///     <ItemsControl.ItemTemplate>
	///       <DataTemplate DataType="{x:Type...}">
	///         <InvFlowRibbonComboBox .../>
	///       </DataTemplate>
	///     </ItemsControl.ItemTemplate>
	///   </ItemsControl>
	/// </Grid>
	/// </code>
	/// </summary>
	public class InvFlowRibbonComboBox
		: InvFlowRibbonCombo
	{
		#region // Data Members

		private bool bUpdating = false;
		private bool bSettingCurSel = false;

		private bool m_HandleOpenComboList = false;
		private bool m_HandleOpenComboListForEmptyOnly = true;

		private string m_ItemUID;

		private double m_maxDropDownHeightPercentage = 100.0d;

		private string m_strPreviousSelectedItemText;

		private const double _MaxDropDownWidth = 500.0d;
		private const double _CHECK_BOX_WIDTH = 16.0d;

		private bool m_hasCheckList = false;
		private string m_checkImage;
		private InvFlowRibbonMenuItemCheckList m_checkList = null;
		private RibbonCommandItemCollection m_checkListItems = null;

		#endregion

		#region // Attributes

		public double DesignedDropDownWidth
		{
			get;
			private set;
		} = Double.NaN;

		#endregion


		#region // InvFlowRibbonComboBox - constructors

		public InvFlowRibbonComboBox()
		{
			this.DropDownOpened += OnDropDownOpened;
			this.DropDownClosed += OnDropDownClosed;
		}

		#endregion // InvFlowRibbonComboBox - constructors

		#region // Public methods

		public void UpdateDropDownWidth(IEnumerable<object> itemsBasedOn, double widthBasedOn)
		{
			FlowRibbonControl flowRibbonControl = FlowRibbonControl.CurrentRibbon();
			if (flowRibbonControl == null)
				return;

			#region // Meassure maximal horizontal size of list items
			double maxTextWidth = 0.0d;
			foreach (RibbonItem item in itemsBasedOn)
			{
				double curTextWidth = flowRibbonControl.MeasureTextWidth(item.Name);
				maxTextWidth = maxTextWidth > curTextWidth ? maxTextWidth : curTextWidth;
			}

			double maxDropDownWidth = _CHECK_BOX_WIDTH + maxTextWidth + _CHECK_BOX_WIDTH;
			if (maxDropDownWidth > _MaxDropDownWidth)
				maxDropDownWidth = _MaxDropDownWidth;
			#endregion

			DropDownWidth = maxDropDownWidth > widthBasedOn ? maxDropDownWidth : widthBasedOn;
		}

		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			if (!(source is InvFlowRibbonComboBox from))
				return;

			ItemUID = from.ItemUID;
			HandleOpenComboList = from.HandleOpenComboList;
			HandleOpenComboListForEmptyOnly = from.HandleOpenComboListForEmptyOnly;
			IsUpdating = from.IsUpdating;
		}

		public void DoIdleUpdateContent()
		{
			if (!NeedsUpdate())
				return;

			IsUpdating = true;

			// Remove the label from the collection of items so that we can calculate the current item state.
			Items.Remove(LabelItem);

			_DoIdleUpdateContent();

			// If no item was selected, i.e. if none of the items of the combobox is checked, show the label in the button if label visible in list is set to true.
			if (Current == null)
			{
				// Ensure Combobox picks the right label for the button.
				if (ShowLabel)
					ShowLabelItem();

			}

			UpdateDropDownWidth(Items, DesignedDropDownWidth);

			IsUpdating = false;
		}

		protected virtual void _DoIdleUpdateContent()
		{
			bool bSettings = true;
			int nCount = Items.Count;
			int nIndex = Items.IndexOf(Current);
			string strToolTip = "";


			// Get the icon for each "item" for the combobox.
			IntPtr hBitmap = IntPtr.Zero;

			#region // Build list with item names 
			string[] comboItems = new string[Items.Count];

			int counter = 0;
			foreach (RibbonItem item in Items)
			{
				// RibbonSeparators are passed on as "---".
				if (item is RibbonSeparator)
					comboItems[counter++] = "---";
				else
					comboItems[counter++] = item.Name;
			}
			#endregion

			// Call the Inventor provider to get the new items and image for this combo.
			// Note: If the new number of items does not match the old number of items, we get all new item objects...
			//
			InvFlowRibbonUtil.MessageDispatcher.UpdateRibbonComboUI(Id, out bSettings, out nCount, out comboItems, out hBitmap, out nIndex, out strToolTip);

			if (bSettings)
			{
				// Perform any pre-update content changes
				_PreUpdate();

				// Convert the bitmap into a bitmap source
				BitmapSource comboBitmapSource = InvUtil.GetBitmapSourceFromHBitmap(hBitmap);

				// Deallocate the bitmap
				InvUtil.DeleteGdiObject(hBitmap);


				// Update the items, we will do this two ways depending on whether the total number of items is the same or not.
				//
				// (an alternative is to blow away all items at the first sign of some thing new and just rebuild them
				// this would be more costly in cpu time but would insure all items are updated).
				
				// Note: the _DoFullUpdate() method might clear the Current selection.
				//
				if (Items.Count == comboItems.Length)
					_DoItemsUpdate(comboItems, comboBitmapSource);
				else
					_DoFullUpdate(comboItems, comboBitmapSource);

				SetCurSel(nIndex);
				_UpdateToolTip(strToolTip);


				// Delete the old bitmap
				comboBitmapSource = null;

				// Perform any post-update content changes
				_PostUpdate();
			}
		}

		#endregion // Public methods

		#region // Protected methods

		protected virtual void _PreUpdate() {; }
		protected virtual void _PostUpdate() {; }
		protected virtual InvFlowRibbonComboBoxItem _BuildNew(string name, BitmapSource comboBitmapSource)
		{
			InvFlowRibbonComboBoxItem comboItem = new InvFlowRibbonComboBoxItem
			{
				Name = name,
				Image = comboBitmapSource,
				Id = ItemUID
			};

			InvFlowRibbonUtil.InitializeButton(comboItem, false);

			return comboItem;
		}

		private void _DoItemsUpdate(string[] comboItems, BitmapSource comboBitmapSource)
		{
			for (int i = 0; i < comboItems.Length; i++)
			{
				InvFlowRibbonComboBoxItem comboButton = Items[i] as InvFlowRibbonComboBoxItem;
				if (comboButton == null || !string.Equals(comboButton.Name, comboItems[i]))
					_ReplaceItem(i, _BuildNew(comboItems[i], comboBitmapSource));
			}
		}

		private void _DoFullUpdate(string[] comboItems, BitmapSource comboBitmapSource)
		{
			// Now remove everything from the list...
			Items.Clear();

			// Finally add the new items back into the combo.
			foreach (string item in comboItems)
			{
				InvFlowRibbonComboBoxItem comboItem = _BuildNew(item, comboBitmapSource);

				Items.Add(comboItem);
			}
		}

		protected void _UpdateToolTip(string strToolTip)
		{
			if (string.IsNullOrWhiteSpace(strToolTip))
			{
				if (ToolTip == null)
					ToolTip = Text;
			}
			else
				ToolTip = strToolTip;
		}

		protected void _ReplaceItem(int n, object obj)
		{
			Items.RemoveAt(n);
			Items.Insert(n, obj);
		}

		protected override void OnInitialized(object sender, EventArgs e)
		{
			InvFlowRibbonComboBox ribbonCombo = sender as InvFlowRibbonComboBox;
			object currentItem = ribbonCombo?.Current;	// save it

			base.OnInitialized(sender, e);

			if (ribbonCombo == null)
				return;

			// Tell the InvFlowRibbonUtil class that we have been initialized...
			// This will raise an event on the Inventor LookResources side.
			//
			InvFlowRibbonUtil.MessageDispatcher.InitializeRibbonCombo(ribbonCombo);


			if (ribbonCombo.MaxDropDownHeight > SystemParameters.PrimaryScreenHeight)
				ribbonCombo.MaxDropDownHeight = SystemParameters.PrimaryScreenHeight;


			// Restore
			ribbonCombo.Current = currentItem;

			// If no item was selected, i.e. if none of the items of the combobox is checked, show the label in the button if label visible in list is set to true.
			//
			if (ribbonCombo.Current == null)
			{
				// Ensure Combobox picks the right label for the button.
				if (ribbonCombo.ShowLabel)
					ribbonCombo.ShowLabelItem();
			}

			if (m_hasCheckList)
			{
				m_checkList = new InvFlowRibbonMenuItemCheckList(Id, m_checkImage);
				m_checkListItems = new RibbonCommandItemCollection();
			}

			// After all is done, do this...
			DesignedDropDownWidth = DropDownWidth;
		}

		protected override void OnCurrentChanging(RibbonPropertyChangingEventArgs args)
		{
			base.OnCurrentChanging(args);

			if (IsUpdating && !bSettingCurSel)
				args.NewValue = Current;
		}

		protected override void OnCurrentChanged(RibbonPropertyChangedEventArgs args)
		{
			if (IsUpdating)
				return;

			base.OnCurrentChanged(args);

			// Force the mouse capture to clear just in case
			//
			Mouse.Capture(null);

			OnSelectionChanged(args.NewValue as RibbonItem);
		}

		// If we want to do anything with the selection of an item in the combo, it needs to be done here.
		//
		protected virtual void OnSelectionChanged(RibbonItem curSelItem)
		{
			if (curSelItem == null)
				return;

			#region // Build list with item names
			int count = Items.Count;
			string[] comboItems = new string[count];

			int counter = 0;
			int nIndex = -1;

			string strItem = curSelItem.Name;
			foreach (RibbonItem item in Items)
			{
				comboItems[counter] = item.Name;
				if (item.Name == strItem)
					nIndex = counter;

				counter++;
			}
			#endregion

			// Dispatch the event...
			InvFlowRibbonUtil.MessageDispatcher.RibbonComboSelectionChanged(Id, comboItems, count, nIndex, this);
		}


		#endregion // Protected methods

		#region // Event handlers

		#region // DropDown events
		private void OnDropDownOpened(object sender, EventArgs e)
		{
			InvFlowRibbonComboBox ribbonCombo = sender as InvFlowRibbonComboBox;
			if (ribbonCombo == null)
				return;

			if (ribbonCombo.MaxDropDownHeightPercentage < 1.0d && ribbonCombo.MaxDropDownHeightPercentage > 0.0d)
			{
				Size mainFrameSize = new Size(0.0d, 0.0d);
				InvFlowRibbonUtil.MessageDispatcher.GetMainFrameSize(ref mainFrameSize);
				ribbonCombo.MaxDropDownHeight = mainFrameSize.Height * MaxDropDownHeightPercentage;
			}

			// Let the Inventor side fill the list before it is shown to the user.
			//
			if (ribbonCombo.HandleOpenComboList)
			{
				if (!ribbonCombo.m_HandleOpenComboListForEmptyOnly || ribbonCombo.Items.Count < 1)
					InvFlowRibbonUtil.MessageDispatcher.OnOpenRibbonComboList(ribbonCombo);
			}
				

			if (ribbonCombo.Current != null)
			{
				if (ribbonCombo.Current is InvFlowRibbonComboBoxItem comboItem)
				{
					m_strPreviousSelectedItemText = comboItem.Name;
					comboItem.IsChecked = false;
				}
			}

			if (ribbonCombo.Current == ribbonCombo.LabelItem)
				ribbonCombo.SetCurSel((RibbonItem)null);

			// Temporarily remove any Labels from the Items collection so when the popup
			// is opened the label isn't displayed twice.
			ribbonCombo.Items.Remove(ribbonCombo.LabelItem);

			// Add any check list items
			if (m_hasCheckList && m_checkList != null)
			{
				var commands = new RibbonCommandItemCollection();
				m_checkList.BuildCheckList(ref commands, this);
				foreach (RibbonCommandItem item in commands)
				{
					MenuItems.Add(item);
					m_checkListItems.Add(item);
				}

				if (MenuItems.Count > 0)
					UpdateDropDownWidth(MenuItems, DropDownWidth);
			}
		}

		private void OnDropDownClosed(object sender, EventArgs e)
		{
			InvFlowRibbonComboBox ribbonCombo = sender as InvFlowRibbonComboBox;
			if (ribbonCombo == null)
				return;

			// Force the mouse capture to clear
			//
			Mouse.Capture(null);


			// Check for any edits
			ApplyEdits();


			if (ribbonCombo.Current != null && ribbonCombo.Current is InvFlowRibbonComboBoxItem)
			{
				string selectedItemText = "";
				selectedItemText = ((InvFlowRibbonComboBoxItem)ribbonCombo.Current).Name;

				if (selectedItemText != m_strPreviousSelectedItemText && selectedItemText != "")
				{
					int nItemToSelect = 0;
					InvFlowRibbonUtil.MessageDispatcher.OnRibbonComboLostKeyboardFocus(ribbonCombo.Id, selectedItemText, ref nItemToSelect);
				}
				else if (ribbonCombo.Current is InvFlowRibbonComboBoxItem comboItem)
				{
					if (comboItem.IsChecked)
						OnSelectionChanged(ribbonCombo.Current as RibbonItem);
				}
				m_strPreviousSelectedItemText = selectedItemText;
			}

			// If no item was selected, i.e. if none of the items of the combobox is checked, show the label in the button if label visible in list is set to true.
			//
			if (ribbonCombo.Current == null)
			{
				// Ensure Combobox picks the right label for the button.
				if (ribbonCombo.ShowLabel)
					ribbonCombo.ShowLabelItem();
			}

			// Remove any check list items/separator
			if (m_hasCheckList && m_checkListItems != null)
			{
				foreach (RibbonCommandItem item in m_checkListItems)
				{
					MenuItems.Remove(item);
				}
				m_checkListItems.Clear();
			}
		}

		#endregion

		#endregion // Event handlers

		#region // Virtual methods - expected to be derived

		internal virtual bool NeedsUpdate()
		{
			return InvFlowRibbonUtil.MessageDispatcher.RibbonComboNeedsUpdate(Id);
		}

		// Subclasses should handle this method if they need to take action when the drop down closed
		protected virtual void ApplyEdits()
		{ }

		#endregion // Virtual methods - expected to be derived

		#region // Public properties
		/// <summary>
		/// Id assigned to the items built for the InvFlowRibbonComboBox.
		/// </summary>
		public string ItemUID
		{
			set
			{
				if (m_ItemUID == value)
					return;

				m_ItemUID = value;
				NotifyPropertyChanged("ItemUID");
			}

			get
			{
				return m_ItemUID;
			}
		}

		/// <summary>
		/// If set to true, raises an event on the Inventor LookResources side of things before
		/// the list of the combo box opens so its items may be filled up.
		///
		/// By default this only happens when the ribbon combo box is empty.
		/// </summary>
		public bool HandleOpenComboList
		{
			set
			{
				if (m_HandleOpenComboList == value)
					return;

				m_HandleOpenComboList = value;

				NotifyPropertyChanged("HandleOpenComboList");
			}

			get
			{
				return m_HandleOpenComboList;
			}
		}

		public bool HandleOpenComboListForEmptyOnly
		{
			set
			{
				if (m_HandleOpenComboListForEmptyOnly == value)
					return;

				m_HandleOpenComboListForEmptyOnly = value;

				NotifyPropertyChanged("HandleOpenComboListForEmptyOnly");
			}

			get
			{
				return m_HandleOpenComboListForEmptyOnly;
			}
		}

		public bool HasCheckList
		{
			set
			{
				if (m_hasCheckList == value)
					return;

				m_hasCheckList = value;

				NotifyPropertyChanged("HasCheckList");
			}

			get
			{
				return m_hasCheckList;
			}
		}

		public string CheckImage
		{
			set
			{
				if (m_checkImage == value)
					return;

				m_checkImage = value;

				NotifyPropertyChanged("CheckImage");
			}

			get
			{
				return m_checkImage;
			}
		}

		public double MaxDropDownHeightPercentage
		{
			set
			{
				if (m_maxDropDownHeightPercentage == value)
					return;

				m_maxDropDownHeightPercentage = value;

				NotifyPropertyChanged("MaxDropDownHeightPercentage");
			}

			get
			{
				return m_maxDropDownHeightPercentage;
			}
		}

		public bool IsUpdating
		{
			set
			{
				bUpdating = value;
			}

			get
			{
				return bUpdating;
			}
		}

		#endregion // Public properties

		#region // Public methods

		public void SetCurSel(int nIndex)
		{
			bool oldIsUpdating = IsUpdating;

			IsUpdating = true;
			bSettingCurSel = true;

			if (nIndex >= 0 && nIndex < Items.Count)
				Current = Items[nIndex];
			else
				Current = null;

			bSettingCurSel = false;
			IsUpdating = oldIsUpdating;
		}

		public void SetCurSel(RibbonItem curItem)
		{
			bool oldIsUpdating = IsUpdating;

			IsUpdating = true;
			bSettingCurSel = true;

			Current = curItem;

			bSettingCurSel = false;
			IsUpdating = oldIsUpdating;
		}

        // The selection of the items can come from the C# side in Inventor.
        // So there is a special method to fire the OnSelectionChanged event.
        public void OnSelectionChanged(string itemName)
		{
			foreach (InvFlowRibbonComboBoxItem item in Items)
			{
				if (itemName == item.Name)
				{
					OnSelectionChanged (item);
					return;
				}
			}
		}

		public void ShowLabelItem()
		{
			// Don't allow the label to show when something has already been selected...
			if ((Current != null) || !ShowLabel
				|| Label == null || Label == "")
				return;

			// Add the item to the list if it isn't there already...
			if (!Items.Contains(LabelItem))
			{
				LabelItem.Text = Label;
				LabelItem.Name = Label;
				Items.Add(LabelItem);
			}

			//If there is a label and ItemsLabelVisibleInList is set to true, set the labels visibility to false because it is shown by the combobox itself.
			if (ShowLabelInList)
				LabelItem.IsVisible = false;

			SetCurSel(LabelItem);
		}


		#endregion // Public Methods
	}// End InvFlowRibbonComboBox class definition
}
