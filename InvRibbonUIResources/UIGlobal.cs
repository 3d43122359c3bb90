using System;
using System.IO;

namespace Autodesk.Inventor.InvRibbonUIResources
{
    public static class UIGlobal
    {
        /// <summary>
        /// The user's folder for ribbon customization data (e.g. the highlight-new command states):
        /// %APPDATA%\Autodesk\Inventor\UICustomization. Not created here; writers create it when they save.
        /// </summary>
        public static string UICustomizationFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Inventor", "UICustomization");
            }
        }
    }
}
