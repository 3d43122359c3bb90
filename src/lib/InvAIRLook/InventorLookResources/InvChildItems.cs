using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
	public static class InvChildItems
	{
		public static RibbonItemCollection GetChildItems(this RibbonItem item)
		{
			if (item is RibbonListButton listButton)
				return listButton.Items;

			if (item is RibbonRowPanel rowPanel)
				return rowPanel.Items;

			if (item is RibbonGallery gallery)
			{
				// Gallery items are not held in a RibbonItemCollection, so gather them into one.
				RibbonItemCollection childItems = new RibbonItemCollection();
				foreach (RibbonItem child in gallery.Items)
					childItems.Add(child);
				return childItems;
			}

			return null;
		}
	}
}
