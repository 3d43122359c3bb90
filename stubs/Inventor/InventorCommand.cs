// Host stand-in for Inventor's command manager as the ribbon framework reaches it (ComponentManager.CommandHandler,
// ApplicationMenu.CommandHandler): it runs the command of the item it is given the plain way, writing its id to the trace.
using System;
using System.Diagnostics;
using System.Windows.Input;
using Autodesk.Windows;

namespace Autodesk.Inventor.InvIntegration
{
    public class InventorCommand : ICommand
    {
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            if (parameter is RibbonItem item)
                Trace.WriteLine("Execute " + GlobalCommandHandler.TranslateCommandId(item.Id));
        }
    }
}
