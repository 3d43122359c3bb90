/*
 * An Inventor-specific wrapper for FlowRibbon items that carries extra state such as a sub id, an
 * image id, whether the item came from the API, and whether it takes part in new-item
 * highlighting. InstallFlowRibbonItemCreator registers a factory with FlowRibbonItem so that it
 * builds InvFlowRibbonItem wrappers for ribbon items.
 */
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Ribbon.Primitives;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public class InvFlowRibbonItem : FlowRibbonItem, IInvFlowRibbonType
	{
		public string SubId { get; set; }

		private bool mIsAPICreated = false;	// Whether or not the UI element is created from Inventor API.

		#region Properties

		private string m_ImageId;
		private bool m_bForcedOff;
        private bool? _InvolveInHighlightNew = null;

		static FlowRibbonItem InvFlowRibbonItemCreator(RibbonItem item)
		{
			return new InvFlowRibbonItem(item);
		}

		public static void InstallFlowRibbonItemCreator()
		{
			FlowRibbonItem.SetFlowRibbonItemCreator(InvFlowRibbonItemCreator);
		}

		protected InvFlowRibbonItem(RibbonItem item)
			: base(item)
		{
			//we have to initialize this since we can't know all the explicit
			//flow button types (ie RadioToggleButton)
			ItemAvailable = item.IsVisible;
		}

		/// <summary>
		/// Set by the constructor from the wrapped item's IsVisible. It is a copy and does not
		/// follow later visibility changes unless it is set again.
		/// </summary>
		private bool bItemAvailable = true;
		public bool ItemAvailable
		{
			get{return bItemAvailable;}
			set{ bItemAvailable = value; }
		}

		public bool ForcedOff
		{
			get { return m_bForcedOff; }
			set { m_bForcedOff = value; }
		}

		public string ImageId
		{
			get { return m_ImageId; }
			set
			{
				if (m_ImageId == value)
					return;

				m_ImageId = value;
			}
		}

		public bool IsAPICreated
		{
			get { return mIsAPICreated; }
			set
			{
				mIsAPICreated = value;
			}
		}

        /// <summary>
        /// null means the value is not set, as opposed to an explicit true or false.
        /// </summary>
        public bool? InvolveInHighlightNew
        {
            get { return _InvolveInHighlightNew; }
            set
            {
                if (_InvolveInHighlightNew != value)
                    _InvolveInHighlightNew = value;
            }
        }
		#endregion
	}
}
