/*
 * Builds lighting style combo items from encoded names, keeping the part before the last '%' as
 * the item name and using the part after it to look up the image.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonLightingStyleCombo : InvFlowRibbonImageCombo
    {
        protected override InvFlowRibbonComboBoxItem _BuildNew(string name, BitmapSource comboBitmapSource)
        {
            InvFlowRibbonComboBoxItem item = new InvFlowRibbonComboBoxItem() { Id = ItemUID};

            // Names are formed as '<Lighting Style Name>%<Lighting Style GUI Name>'
            string[] strNames = name.Split('%');
            // "Day%Daylight" gives the GUI name "Daylight" and the item name "Day", and "A%B%C"
            // gives "C" and "A%B". A name with no '%' makes LastIndexOf return -1, and Remove then
            // throws.
            string strGUIName = strNames[strNames.Length - 1];
            string strName = "%" + strGUIName;
            item.Name = name.Remove(name.LastIndexOf(strName));
            item.Image = (BitmapSource)InvFlowRibbonUtil.Image(strGUIName, false, false);
            InvFlowRibbonUtil.InitializeButton(item, false);

            return item;
        }
    }
}
