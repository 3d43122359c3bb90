using System;

namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>
    /// Child item that will display a ribbon check list
    /// </summary>
    public class InvFlowRibbonMenuItemCheckList : Autodesk.Ribbon.FlowRibbon.FlowRibbonMenuItemCheckList
    {
        string m_checkListId;
        string m_checkImage = "INV_Check";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="checkListId">The id of the check list to build</param>
        /// <param name="checkImage">The check image to display</param>
        public InvFlowRibbonMenuItemCheckList(string checkListId, string checkImage)
        {
            m_checkListId = checkListId;
            m_checkImage = checkImage;
        }

        /// <summary>
        /// Use the event dispatcher to build the check list
        /// </summary>
        /// <param name="checkListItems"></param>
        /// <param name="parentItem"></param>
        public void BuildCheckList(ref Autodesk.Windows.RibbonCommandItemCollection checkListItems, Autodesk.Windows.RibbonItem parentItem)
        {
            string[] itemNames = new string[1];
            string[] itemValues = new string[1];
            int selectedIndex = 0;;
            InvFlowRibbonUtil.MessageDispatcher.OnOpenRibbonMenuItemCheckList(m_checkListId, ref itemNames, ref itemValues, ref selectedIndex);
            if (itemNames.Length == itemValues.Length) // if we don't have the same number of names and values it won't work.
            {
                for (int i = 0; i < itemNames.Length; ++i)
                {
                    InvFlowRibbonMenuItem item = new InvFlowRibbonMenuItem();
                    item.Name = itemNames[i];
                    item.Id = itemValues[i];
                    item.ParentItem = parentItem;
                    if (selectedIndex == i)
                    {
                        item.ShowImage = true;
                        InvControls.SetImageId(item, m_checkImage);
                    }
                    else
                        item.ShowImage = false;

                   InvFlowRibbonUtil.InitializeButton(item, false);
                   item.CommandHandler = new CheckListCommandHandler();
                    checkListItems.Add(item);

                }
            }
        }

        /// <summary>
        /// Command handler inner class for check list command
        /// </summary>
        internal class CheckListCommandHandler : System.Windows.Input.ICommand
        {
            /// <summary>
            /// Can Execute Changed implementation
            /// </summary>
            public event System.EventHandler CanExecuteChanged;
    
            /// <summary>
            /// Can Execute
            /// </summary>
            /// <param name="parameter"></param>
            /// <returns></returns>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// Execute called from button parent class
            /// </summary>
            /// <param name="parameter"></param>
            public void Execute(object parameter)
            {
                if (parameter is InvFlowRibbonMenuItem)
                {
                    InvFlowRibbonMenuItem item = parameter as InvFlowRibbonMenuItem;
                    Autodesk.Windows.RibbonItem parentItem = item.ParentItem;
                    InvFlowRibbonUtil.MessageDispatcher.RibbonMenuItemCheckListSelectionChanged(parentItem.Id, item.Name, item.Id);
                }
                RaiseCanExecuteChanged();
            }

            /// <summary>
            /// Protected method to raise the can execute changed event
            /// </summary>
            void RaiseCanExecuteChanged()
            {
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, new EventArgs());
                }
            }
        }
    }
}
