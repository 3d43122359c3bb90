using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Ribbon.Primitives;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public static class InvControls
	{
		// Key is forced to be a RibbonItem, so no need to store type info in value.
		static Dictionary<RibbonItem, DebugVisibilityType> mDebugVisibilityItems = new System.Collections.Generic.Dictionary<RibbonItem, DebugVisibilityType>();

		// Key is forced to be a RibbonPanelSource, so no need to store type info in value.
		static Dictionary<RibbonPanelSource, DebugVisibilityType> mDebugVisibilityPanelSources = new System.Collections.Generic.Dictionary<RibbonPanelSource, DebugVisibilityType>();

		// A cache for helping speed up the check of debug visibility type
		// since checking the valid type via IsDebugTypeEnabled is expensive.
		static Dictionary<DebugVisibilityType, bool> _enabledMap = null;

        internal static InvFlowRibbonItem GetInvFlowRibbonItem(RibbonItem item)
        {
            IFlowRibbonItem invFlowItem = item as IFlowRibbonItem;
            if (invFlowItem != null)
            {
                return invFlowItem.FlowItem as InvFlowRibbonItem;
            }
            return null;
        }
        
		public static void SetSubId(this RibbonItem item, string subId)
        {
            InvFlowRibbonItem itm = GetInvFlowRibbonItem(item);
            if (itm != null)
            {
                itm.SubId = subId;
            }
        }

        public static string GetSubId(this RibbonItem item)
        {
            var flowRibbonItem = GetInvFlowRibbonItem(item);
            if (flowRibbonItem == null)
            {
                return null;
            }
            return flowRibbonItem.SubId;
        }

		// The following two functions used RibbonItem and RibbonPanelSource.
		// But there shouldn't be a way to provide compile-time support to such
		// generic function (i.e. Accepting the base types as function parameter)
		// Unless one give up crossing .NET/C++ boundary and use C++/CLR instead.
		// And to help OpenXaml call into these functions, one need to expliticly
		// specify the exact types of these general objects in XAML.
		// That's why there are two different names for the same set of functions.
		public static void SetDebugVisibility(this object item, DebugVisibilityType type)
		{
			if (item is RibbonItem)
				mDebugVisibilityItems.Add((RibbonItem)item, type);
			else if (item is RibbonPanelSource)
				mDebugVisibilityPanelSources.Add((RibbonPanelSource)item, type);
		}

		public static DebugVisibilityType GetDebugVisibility(this object item)
		{
			DebugVisibilityType type = DebugVisibilityType.Normal;
			try
			{
				if (item is RibbonItem)
					mDebugVisibilityItems.TryGetValue((RibbonItem)item, out type);
				else if (item is RibbonPanelSource)
					mDebugVisibilityPanelSources.TryGetValue((RibbonPanelSource)item, out type);
			}
			catch
			{ }
			return type;
		}

		public static void RemoveInconsistentDebugVisibilityItems(InvFlowRibbonControl ctrl)
		{
			RemoveInconsistentDebugVisibilityRibbonItems(ctrl);
			RemoveInconsistentDebugVisibilityPanels(ctrl);
		}

		/// <summary>
		/// Clean the cache map when reinitializing the debug visiblity map.
		/// </summary>
		public static void CleanCacheMap()
		{
			_enabledMap = null;
		}

		static bool IsDebugTypeEnabled(DebugVisibilityType type)
		{
			// 'Normal' type ui elements should always be enabled.
			if (type == DebugVisibilityType.Normal)
				return true;

			// Use cache map for speed up.
			bool flag = false;
			if (_enabledMap == null)
				_enabledMap = new Dictionary<DebugVisibilityType, bool>();

			if( !_enabledMap.TryGetValue(type, out flag) )
			{
				flag = (bool)InvFlowRibbonUtil.MessageDispatcher.IsDebugTypeEnabled(type);
				_enabledMap.Add(type, flag);
			}

			return flag;			
		}

		static void RemoveInconsistentDebugVisibilityPanels(InvFlowRibbonControl ctrl)
		{
			if (mDebugVisibilityPanelSources.Count == 0)
				return;

			// For all the ribbon tabs in the ui ...
			foreach (RibbonTab tab in ctrl.Tabs)
			{
				// Remember down all the ui panels need to be removed.
				System.Collections.Generic.List<RibbonPanel> panels = new System.Collections.Generic.List<RibbonPanel>();
				foreach (RibbonPanel panel in tab.Panels)
				{
					// Compute if the current panel should be included in ui or should be removed.
					if (!IsDebugTypeEnabled(panel.Source.GetDebugVisibility()))
						panels.Add(panel);
				}

				// Remove all the panels marked for removal.
				foreach (RibbonPanel panel in panels)
					tab.Panels.Remove(panel);
			}
			mDebugVisibilityPanelSources.Clear();
		}
		static void RemoveInconsistentDebugVisibilityRibbonItems(InvFlowRibbonControl ctrl)
		{
			foreach (KeyValuePair<Autodesk.Windows.RibbonItem, DebugVisibilityType> pair in mDebugVisibilityItems)
			{
				if (!IsDebugTypeEnabled(pair.Value))
					pair.Key.IsVisible = false;
			}
			mDebugVisibilityItems.Clear();
		}

		public static void SetItemAvailable(this RibbonItem item, bool bAvailable)
		{
			InvFlowRibbonItem itm = GetInvFlowRibbonItem(item);
			if (itm != null)
				itm.ItemAvailable = bAvailable;
		}
		public static bool GetItemAvailable(this RibbonItem item)
		{
			var invFlowRibbonItem = GetInvFlowRibbonItem(item);
			if (invFlowRibbonItem == null)
			{
				return true;
			}
			return invFlowRibbonItem.ItemAvailable;
		}

		public static void SetImageId(this RibbonItem item, string imageId)
		{
			InvFlowRibbonItem itm = GetInvFlowRibbonItem(item);
			if (itm != null)
				itm.ImageId = imageId;
		}

		public static string GetImageId(this RibbonItem item)
		{
			InvFlowRibbonItem itm = GetInvFlowRibbonItem(item);
			if (itm != null)
				return itm.ImageId;
			return null;
		}

		public static void SetClientId(this IInvFlowRibbonItemContainer container, string clientId)
		{
			if (container != null)
				container.InvFlowItemContainer.ClientId = clientId;
		}

		public static string GetClientId(this IInvFlowRibbonItemContainer container)
		{
			if (container == null)
				return null;
			return container.InvFlowItemContainer.ClientId;
		}

		public static void SetIsAPICreated(this IInvFlowRibbonItemContainer container, bool isAPICreated)
		{
			if (container != null)
				container.InvFlowItemContainer.IsAPICreated = isAPICreated;
		}

		public static bool GetIsAPICreated(this IInvFlowRibbonItemContainer container)
		{
			if (container == null)
				return false;
			return container.InvFlowItemContainer.IsAPICreated;
		}

		public static void SetIsAPICreated(this RibbonItem item, bool isAPICreated)
		{
            var invFlowRibbonItem = GetInvFlowRibbonItem(item);
            if (invFlowRibbonItem != null)
			{
				invFlowRibbonItem.IsAPICreated = isAPICreated;
			}
		}

		public static bool GetIsAPICreated(this RibbonItem item)
		{
            var invFlowRibbonItem = GetInvFlowRibbonItem(item);
            if (invFlowRibbonItem == null)
			{
				return false;
			}
			return invFlowRibbonItem.IsAPICreated;
		}

		public static void SetForcedOff(this IInvFlowRibbonItemContainer container, bool forcedOff)
		{
			if (container != null)
				container.InvFlowItemContainer.ForcedOff = forcedOff;
		}

		public static bool GetForcedOff(this IInvFlowRibbonItemContainer container)
		{
			if (container == null)
				return false;
			return container.InvFlowItemContainer.ForcedOff;
		}

		public static void SetForcedOff(this RibbonItem item, bool bForcedOff)
		{
			InvFlowRibbonItem itm = GetInvFlowRibbonItem(item);
			if (itm != null)
				itm.ForcedOff = bForcedOff;
		}

		public static bool GetForcedOff(this RibbonItem item)
		{
			InvFlowRibbonItem itm = GetInvFlowRibbonItem(item);
			if (itm == null)
				return false;
			return itm.ForcedOff;
		}
	}
}
