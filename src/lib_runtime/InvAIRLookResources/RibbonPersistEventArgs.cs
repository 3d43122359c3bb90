namespace Autodesk.Inventor.InvAIRLookResources
{
    using System;
    using Autodesk.Windows;

    /// <summary>
    /// Event arguments providing the ribbon control, tab and panel to restore
    /// user customization
    /// </summary>
    public class RibbonPersistEventArgs : EventArgs
    {
        /// <summary>Empty constructor</summary>
        public RibbonPersistEventArgs()
        {
        }
        
        /// <summary>Constructor</summary>
        /// <param name="ctrl">ribbon control</param>
        /// <param name="tab">ribbon tab</param>
        /// <param name="panel">ribbon panel</param>
        public RibbonPersistEventArgs(RibbonControl ctrl, RibbonTab tab, RibbonPanel panel)
        {
            RControl = ctrl;
            RTab = tab;
            RPanel = panel;
        }

        /// <summary>Ribbon control</summary>
        public RibbonControl RControl { get; set; }

        /// <summary>Ribbon tab</summary>
        public RibbonTab RTab { get; set; }

        /// <summary>Ribbon panel</summary>
        public RibbonPanel RPanel { get; set; }
    };
}
