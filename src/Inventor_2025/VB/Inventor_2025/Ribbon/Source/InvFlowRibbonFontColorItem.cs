/*
 * A combo box item that carries a color string and raises a "Color" property change only when the
 * value differs. BaseCommandID is a fixed offset that the font color combo adds to an item's id
 * number.
 */
namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvFlowRibbonFontColorItem : InvFlowRibbonComboBoxItem
    {
        public string Color
        {
            get
            {
                return mColor;
            }
            set
            {
                if (value == mColor)
                {
                    return;
                }

                mColor = value;
                NotifyPropertyChanged("Color");
            }
        }

        public static int BaseCommandID
        {
            get
            {
                return 30264;
            }
        }

        private string mColor = "";
    }

}
