/*
 * A font color combo that opts out of automatic updates. When a font color item is selected, its
 * id is turned into a command number and that command is executed; any other selection gets the
 * base handling.
 */
namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonFontColorCombo : InvFlowRibbonComboBox
    {
        internal override bool NeedsUpdate()
        {
            //This combo is later update manually.
            return false;
        }

        protected override void OnSelectionChanged(Autodesk.Windows.RibbonItem curSelItem)
        {
            InvFlowRibbonFontColorItem colorItem = curSelItem as InvFlowRibbonFontColorItem;
            if (colorItem != null)
            {
                // For an id of "X:3", the text after the first ':' parses to 3, and adding
                // BaseCommandID 30264 gives 30267. With no ':' in the id, IndexOf returns -1 and
                // the whole id is parsed; non-numeric text throws FormatException.
                int cmdId = int.Parse(curSelItem.Id.Substring(curSelItem.Id.IndexOf(":") + 1)) + InvFlowRibbonFontColorItem.BaseCommandID;
                InvFlowRibbonUtil.MessageDispatcher.ExecuteIntCommand(cmdId);
                return;
            }

            base.OnSelectionChanged(curSelItem);
        }
}
}
