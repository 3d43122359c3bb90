/*
 * Adds debug text to a ribbon item's tooltip: the item's id and the file name of its image. For a
 * RibbonToolTip the text replaces the custom content; otherwise it is appended to the existing
 * tooltip.
 */
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    class InvFlowRibbonDebugToolTip
    {
        static public void AddDebugToolTipContent(RibbonItem item)
        {
            string invNameRes = item.Id;
            string imageDisplayName = GetImageDisplayName(item.Image);
            if (item.ToolTip is RibbonToolTip)
                ((RibbonToolTip)item.ToolTip).CustomContent = invNameRes + "\n" + imageDisplayName;
            else
                item.ToolTip += "\n" + invNameRes + "\n" + imageDisplayName;
        }

        static private string GetImageDisplayName(System.Windows.Media.ImageSource image)
        {
            string retVal = string.Empty;

            if (image != null)
            {
                retVal = image.ToString();
                retVal = retVal.Replace("pack://application:,,,", "");
                int i = retVal.LastIndexOf('/');
                if (i == -1)
                {
                    i = retVal.LastIndexOf('\\');
                }
                if (i != -1)
                {
                    retVal = retVal.Substring(i + 1);
                }
            }

            if(retVal == string.Empty)
            {
                retVal = "No Image";
            }

            return retVal;
        }
    }
}
