/*
 * Keeps a ribbon color combo in step with state fetched from InvFlowRibbonUtil.MessageDispatcher
 * on each idle update. The fetched names, textures, selection index and tooltip go to _DoUpdate.
 * It patches items in place when the counts match and otherwise rebuilds the list, then applies
 * the selection and the tooltip.
 */
namespace Autodesk.Inventor.InvAIRLookResources
{
	public class InvFlowRibbonColorCombo : InvFlowRibbonComboBox
	{
		public InvFlowRibbonColorCombo()
			: base()
		{
			TextPath = "Name";
		}


		protected override void _DoIdleUpdateContent()
		{
			string[] comboItems = null;
			string[] textures = null;
			int nSelect = -1;
			bool bDoUpdateList = true;
			string strTooltip = "";
			InvFlowRibbonUtil.MessageDispatcher.UpdateRibbonColorComboUI( this.Id, out bDoUpdateList, out comboItems, out textures, out nSelect, out strTooltip);
			
			_DoUpdate(comboItems, textures, nSelect, strTooltip);
			return;
		}

		public void _DoUpdate(string[] comboItems, string[] textures, int nSelect, string tooltip)
		{
			// Equal lengths (for example, 5 items shown and 5 names fetched) take the per-slot
			// path. A null or differently sized array rebuilds the list, and null leaves it empty.
			if (comboItems != null && this.Items.Count == comboItems.Length)
				_DoItemsUpdate(comboItems, textures);
			else
				_DoFullUpdate(comboItems, textures);
			SetCurSel(nSelect);
			_UpdateToolTip(tooltip);
		}
		private void _DoItemsUpdate(string[] comboItems, string[] textures)
		{
			for (int ii = 0; ii < comboItems.Length; ii++)
			{
				InvFlowRibbonColorComboItem comboItem;
				comboItem = this.Items[ii] as InvFlowRibbonColorComboItem;
				// A slot is replaced only when it isn't a color item or its name or texture
				// differs, so unchanged slots keep their existing objects. textures is indexed
				// alongside comboItems, so it must be at least as long.
				if (comboItem == null || (comboItem.Name != comboItems[ii]  || comboItem.TextureFile != textures[ii]))
				{
					_ReplaceItem(ii, comboItems[ii], textures[ii]);
				}

			}
		}


		private void _ReplaceItem(int n, string name, string texture)
		{
			InvFlowRibbonColorComboItem item = _BuildNew(name, texture);
			_ReplaceItem(n, item);
		}
		
		private void _DoFullUpdate(string[] comboItems, string[] textures)
		{
			this.Items.Clear();
			int ii = 0;
			if (comboItems != null)
			{
				foreach (string str in comboItems)
				{
					InvFlowRibbonColorComboItem comboItem = _BuildNew(str, textures[ii]);
					this.Items.Add(comboItem);
					ii++;
				}
			}
		}

		private InvFlowRibbonColorComboItem _BuildNew(string name, string texture)
		{
			InvFlowRibbonColorComboItem newColorComboItem = new InvFlowRibbonColorComboItem()
			{
				TextureFile = texture,
				Name = name,
				Text = name,
				Id = ItemUID
			};
			InvFlowRibbonUtil.InitializeButton(newColorComboItem, false); //sets images using the file name
			return newColorComboItem;
		}
	}
	
	/// <summary>
	/// A combo entry carrying a texture file; its setter raises change notification only when the
	/// value differs.
	/// </summary>
	public class InvFlowRibbonColorComboItem : InvFlowRibbonComboBoxItem
	{
		#region Public Properties
		public string TextureFile
		{
			get
			{
				return mTextureFile;
			}
			set
			{
				if (mTextureFile == value)
				{
					return;
				}
				mTextureFile = value;
				NotifyPropertyChanged("TextureFile");
			}
		}
		#endregion Public Properties

		#region Constructor
		public InvFlowRibbonColorComboItem() { }
		#endregion // Constructor

		#region Private Non-Static Members
		private string mTextureFile;
		#endregion // Private Non-Static Members
	}
}
