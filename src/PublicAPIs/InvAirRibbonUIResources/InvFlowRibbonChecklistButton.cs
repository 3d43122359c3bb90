using System;
using System.Linq;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using System.Windows.Media.Imaging;   //for BitmapSource

namespace Autodesk.Inventor.InvAIRLookResources
{
	public class InvFlowRibbonChecklistButton : FlowRibbonChecklistButton, IInvToggleButton, IInvFlowRibbonUpdateUI
	{
		#region Constructor/Events
		public InvFlowRibbonChecklistButton()
		{
			DropDownOpened += new EventHandler<System.EventArgs>(InvFlowRibbonChecklistButton_DropDownOpened);
			DropDownClosed += new EventHandler<System.EventArgs>(InvFlowRibbonChecklistButton_DropDownClosed);
		}

		public bool DoUpdate(bool maintainHiddenItems, bool firstTime)
		{
			UpdateImage();
			return UpdateUIUtil.DoUpdateUI(this, maintainHiddenItems, firstTime);
		}

		#endregion

		#region Private methods

		private void UpdateImage()
		{
			if (IsToggle)
			{
				bool bOn = true, bOff = true;
				string strNewImage;

				if (ImgToggledByIndexes != null)
				{
					foreach (int ii in ImgToggledByIndexes)
					{
						if (ii < base.Items.Count)
						{
							RibbonCommandItem pCommItem;
							pCommItem = base.Items[ii] as RibbonCommandItem;
							if (pCommItem != null)
							{
								if (pCommItem.IsCheckable && !pCommItem.IsChecked)
									bOn = false;
								else if (pCommItem.IsCheckable && pCommItem.IsChecked)
									bOff = false;
							}
						}
					}
				}
				else
				{
					foreach (RibbonItem pItem in base.Items)
					{
						if (pItem is RibbonCommandItem)
						{
							RibbonCommandItem pCommItem = pItem as RibbonCommandItem;
							if (pCommItem.IsCheckable && !pCommItem.IsChecked)
								bOn = false;
							else if (pCommItem.IsCheckable && pCommItem.IsChecked)
								bOff = false;
						}
					}
				}

				strNewImage = null;

				if (bOn)
					strNewImage = this.OnImage;
				else if (bOff)
					strNewImage = this.OffImage;
				else
					strNewImage = this.MixedImage;

				// We only rebuild the button images if we actually changed images. It's possible for the
				// user to have a flicker pane open and have the image change but not affect the button since
				// it will still be grey (mixed).
				if (strNewImage != InvControls.GetImageId(this))
				{
					InvControls.SetImageId(this, strNewImage);
					Image = InvFlowRibbonUtil.Image(this, false);
					LargeImage = InvFlowRibbonUtil.Image(this, true);
				}
			}
		}
		private void InvFlowRibbonChecklistButton_DropDownOpened(object sender, System.EventArgs e)
		{
			InvFlowRibbonControl.SetPopupOpenedFlag(true);	//suppress auto-hide while dropdown is open
			InvFlowRibbonUtil.HighlightNewRibbonAutoHide(this.Id);
		}
		private void InvFlowRibbonChecklistButton_DropDownClosed(object sender, System.EventArgs e)
		{
			InvFlowRibbonControl.SetPopupOpenedFlag(false); //allow auto-hide when popup dropdown closes
		}
		#endregion	//#private methods

		#region Public properties

		/// <summary>
		/// Gets or sets the image to use when all checkable children are checked
		/// </summary>
		public string OnImage
		{
			get { return m_OnImage; }
			set { if (m_OnImage != value) { m_OnImage = value; NotifyPropertyChanged("OnImage"); } }
		}

		/// <summary>
		/// Gets or sets the image to use when no checkable children are checked
		/// </summary>
		public string OffImage
		{
			get { return m_OffImage; }
			set { if (m_OffImage != value) { m_OffImage = value; NotifyPropertyChanged("OffImage"); } }
		}

		/// <summary>
		/// Gets or sets the image to use when checkable children are mixed between checked and unchecked
		/// </summary>
		public string MixedImage
		{
			get { return m_MixedImage; }
			set { if (m_MixedImage != value) { m_MixedImage = value; NotifyPropertyChanged("MixedImage"); } }
		}

		/// <summary>
		/// Gets or sets the child indices which will be used to determine the images to show
		/// </summary>
		public Int32[] ImgToggledByIndexes { get; set; }

		public bool IsToggle { get { return m_IsToggle; } set { if (m_IsToggle != value) { m_IsToggle = value; NotifyPropertyChanged("IsToggle"); } } }

		#endregion	//#public properties

		#region Private Members
		private String m_OnImage;
		private String m_OffImage;
		private String m_MixedImage;
		private bool m_IsToggle;

		#endregion	//#private members

	}
}
