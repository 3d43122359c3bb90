using System;
using System.Linq;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;   //for BitmapSource
using AdUiaSupport.Uia;               //UiaElementSerializationVisibilityAttribute
using System.Windows;


namespace Autodesk.Inventor.InvAIRLookResources
{
	[UiaElementSerializationVisibility(UiaElementSerializationVisibility.Visible)]
	public class InvFlowRibbonSplitButton : FlowRibbonSplitButton, IInvFlowRibbonUpdateUI
	{
		#region Constructor
		public InvFlowRibbonSplitButton()
		{
			// replace the images on the new split button when it is opened.
			DropDownOpened += new EventHandler<System.EventArgs>(InvFlowRibbonSplitButton_DropDownOpened);
		}
		#endregion

		#region Overrides
		protected override void OnInitialized(object sender, EventArgs e)
		{
			base.OnInitialized(sender, e);
			if (_InitialCurrentIndex >= 0 && _InitialCurrentIndex < Items.Count)
			{
				Current = Items[_InitialCurrentIndex];
			}
			_DoneInitialize = true;
		}

		public virtual bool DoUpdate(bool maintainHiddenItems, bool firstTime)
		{
			return UpdateUIUtil.DoUpdateUI(this, maintainHiddenItems, firstTime);
		}

		protected override void OnCurrentChanging(RibbonPropertyChangingEventArgs args)
		{
			//If the new value is not enabled then set the value back to current so we don't change the current item.
			base.OnCurrentChanging(args);	//BaseClass
			InvFlowRibbonCommandItem pNewValue = args.NewValue as InvFlowRibbonCommandItem;
			if ((pNewValue != null) && (!pNewValue.IsSelectable))
				args.NewValue = Current;
		}
		#endregion // Overrides

		#region Private Methods
		/// <summary>
		/// Replaces the button images with the highlited images before the context menu pops up
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void InvFlowRibbonSplitButton_DropDownOpened(object sender, EventArgs e)
		{
			InvFlowRibbonSplitButton pSB = sender as InvFlowRibbonSplitButton;
			if (pSB == null)
				return;
			foreach (RibbonItem item in pSB.Items)
			{
				InvFlowRibbonCommandItem pCommandItem = item as InvFlowRibbonCommandItem;
				if (pCommandItem == null)
					continue;

				if (pCommandItem.IsChecked)
				{
					BitmapSource pBitmap = InvFlowRibbonUtil.Image(pCommandItem, false, ImageState.Pressed);
					if (pBitmap != null)
						pCommandItem.Image = pBitmap;
					pBitmap = InvFlowRibbonUtil.Image(pCommandItem, true, ImageState.Pressed);
					if (pBitmap != null)
						pCommandItem.LargeImage = pBitmap;

				}
				else
				{
					if (!(pCommandItem.Image is BitmapSource))
						pCommandItem.Image = InvFlowRibbonUtil.Image(pCommandItem, false);

					if (!(pCommandItem.LargeImage is BitmapSource))
						pCommandItem.LargeImage = InvFlowRibbonUtil.Image(pCommandItem, true);

				}
			}
		}
		#endregion // Private Methods

		#region Public Properties

		/// <summary>
		/// Public property to set and get CurrentIndex
		/// Use this instead of Current
		/// </summary>
		public int CurrentIndex
		{
			get 
			{
				if (!_DoneInitialize)
					return _InitialCurrentIndex;
				return Items.IndexOf(Current);
			}

			set 
			{
				if (!_DoneInitialize) // store the index to initialize later.  Setting the Current before initialize causes problems with the top release image being right
				{
					_InitialCurrentIndex = value;
					return;
				}
				if (value >= 0 && value < Items.Count)		// to handle properly, valid indexes for Current.Also no exceptions get thrown.
					Current = Items[value];

			}
		}
		#endregion // Public properties

		#region Private Members

		private bool _DoneInitialize = false;
		private int _InitialCurrentIndex = -1;
		
		#endregion //private members

	}
}
