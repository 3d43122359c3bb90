using System;
using System.Windows;

namespace Autodesk.Inventor.InvRibbonUIResources
{
    /// <summary>
    /// The XAML resources of this assembly that code elsewhere reads.
    /// </summary>
    public static class ResourceModules
    {
        private const string StringResourcesPath = "/InvRibbonUIResources;component/Resources/StringResources.xaml";

        private static ResourceDictionary s_stringResources;

        /// <summary>
        /// The UI strings (Resources/StringResources.xaml), loaded on first use.
        /// </summary>
        public static ResourceDictionary StringResources
        {
            get
            {
                if (s_stringResources == null)
                {
                    s_stringResources = (ResourceDictionary)Application.LoadComponent(new Uri(StringResourcesPath, UriKind.Relative));
                }
                return s_stringResources;
            }
        }
    }
}
