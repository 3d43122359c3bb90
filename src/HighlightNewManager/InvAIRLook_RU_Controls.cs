/*
 * Provides application-menu pieces for the ribbon, plus two values that are looked up once and
 * then cached. A menu item subclass carries an extra key and also copies its split flag and its
 * flow item's image id when CopyFrom runs. A static command forwards to the application menu's own
 * handler; if the menu is open, it closes it and runs again at idle priority. A static class asks
 * the message dispatcher for the application type once and keeps it. A singleton loads a color
 * image resource dictionary once and answers lowercase name lookups.
 */
using Autodesk.Inventor.InvAIRLookResources;
using System;
using Autodesk.Windows;
using Autodesk.Ribbon.FlowRibbon;
using System.Windows.Input;
using Autodesk.Inventor.InvRibbonUIResources.ResourceFilesHandling;
using System.Windows.Markup;
using System.Linq;

namespace Autodesk.Inventor.InvAIRLookResources
{
    public class InvApplicationMenuItem : FlowRibbonApplicationMenuItem
    {
        public string TypeKey
        {
            get;
            set;
        }

        /// <summary>
        /// Base members are copied first. The key and split flag are copied only when the source is
        /// also an InvApplicationMenuItem, and the image id only when both flow items are
        /// InvFlowRibbonItem; otherwise each keeps its current value.
        /// </summary>
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            var sourceItem = source as InvApplicationMenuItem;
            if (sourceItem == null)
                return;
            // The base class doesn't copy the members below, so copy them here
            this.TypeKey = sourceItem.TypeKey;
            this.IsSplit = sourceItem.IsSplit;
            var thisInvFlowRibbonItem = this.FlowItem as InvFlowRibbonItem;
            if (thisInvFlowRibbonItem != null)
            {
                var sourceInvFlowRibbonItem = sourceItem.FlowItem as InvFlowRibbonItem;
                if (sourceInvFlowRibbonItem != null)
                {
                    thisInvFlowRibbonItem.ImageId = sourceInvFlowRibbonItem.ImageId;
                }
            }
        }
    }

    public class InvApplicationMenuThumbnailItem : InvApplicationMenuItem
    {
    }

    public static class InvApplicationMenu
    {
        public static ICommand CommandHandler { get; } = new InvApplicationMenuCommandHandler();
    }

    class InvApplicationMenuCommandHandler : ICommand
    {
        /// <summary>
        /// Lets Execute queue itself on the dispatcher together with its parameter.
        /// </summary>
        private delegate void ExecuteDelegate(object parameter);

        /// <summary>
        /// Add and remove do nothing, so subscribers never get a change notification and callers
        /// must ask CanExecute directly.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            var command = ComponentManager.ApplicationMenu.CommandHandler;
            // A menu with no handler counts as executable, so the command is enabled by default.
            return command == null || command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            var menu = ComponentManager.ApplicationMenu;
            if (menu == null)
                return;

            // The open menu is closed, and the same call is queued at ApplicationIdle so the
            // wrapped handler runs after the close is processed. On that second pass IsOpen is
            // false and control reaches the handler.
            if (menu.IsOpen)
            {
                menu.IsOpen = false;
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new ExecuteDelegate(Execute), parameter);
                return;
            }
            var command = menu.CommandHandler;
            if (command != null)
                command.Execute(parameter);
        }
    }

    static class InvApplicationType
    {
        public static ApplicationType Type
        {
            get
            {
                // Only the first read queries the dispatcher. Later reads return the stored value,
                // so a later change in application type is not seen.
                if (!sType.HasValue)
                    sType = (ApplicationType)InvFlowRibbonUtil.MessageDispatcher.GetApplicationType();
                return sType.Value;
            }
        }

        public static bool IsOEM
        {
            get { return Type == ApplicationType.eAppTypeInventorOEM; }
        }

        private static ApplicationType? sType;
    }

    sealed class InvColorImageDictionary
    {
        /// <summary>
        /// Returns early once a dictionary is loaded, so each instance loads at most once.
        /// </summary>
        void InitDictionary()
        {
            if (_colorIconList != null)
                return;

            string resPath = "/InvAIRLookColorImages;component/Resources/" + "InvColorImageDictionary" + ".xaml";
            Uri resourceLocater = new Uri(resPath, System.UriKind.RelativeOrAbsolute);
            // The as cast leaves the field null if the loaded object is not a ResourceDictionary;
            // Contains then returns false for every name.
            _colorIconList = System.Windows.Application.LoadComponent(resourceLocater) as System.Windows.ResourceDictionary;
        }

        private System.Windows.ResourceDictionary _colorIconList;

        static InvColorImageDictionary _Instance = null;

        /// <summary>
        /// The instance is created and its dictionary loaded on first access, then reused.
        /// </summary>
        public static InvColorImageDictionary Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new InvColorImageDictionary();
                    _Instance.InitDictionary();
                }
                return _Instance;
            }
        }

        public bool Contains(string fileName)
        {
            if (_colorIconList == null)
                return false;

            // Names are matched in lower case, so "Part.PNG" is looked up as "part.png". fileName
            // must not be null.
            return _colorIconList.Contains(fileName.ToLower());
        }
    }
}
