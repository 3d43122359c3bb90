/*
 * Handles a mouse press inside a combo item's template: a left-button press on an element
 * templated by a ContentPresenter checks the InvFlowRibbonComboBoxItem that the presenter shows.
 * Other buttons, releases and content of other types are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public partial class InvFlowRibbonImageComboDictionary
    {
        public void MouseButtonEventHandler(object sender, MouseButtonEventArgs args)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null && args.ChangedButton == MouseButton.Left && args.ButtonState == MouseButtonState.Pressed)
            {
                object item = null;
                ContentPresenter cp = fe.TemplatedParent as ContentPresenter;
                if (cp != null)
                {
                    item = cp.Content;
                }

                InvFlowRibbonComboBoxItem cbItem = item as InvFlowRibbonComboBoxItem;
                if (cbItem != null)
                    cbItem.IsChecked = true;
            }
        }
    }
}
