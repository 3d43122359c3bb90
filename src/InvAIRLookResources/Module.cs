using System;
using System.Windows;

namespace Autodesk.Inventor.InvAIRLookResources
{
    /// <summary>
    /// The module's resources: the command-to-image-id dictionary the host fills,
    /// and loaders for the XAML resources of the resource assemblies (pack paths).
    /// </summary>
    public static class Module
    {
        private static readonly ResourceDictionary s_resources = new ResourceDictionary();

        public static ResourceDictionary Resources
        {
            get { return s_resources; }
        }

        public static T LoadObject<T>(string path) where T : class
        {
            return Application.LoadComponent(new Uri(path, UriKind.RelativeOrAbsolute)) as T;
        }

        public static ResourceDictionary LoadResourceDirectionary(string path)
        {
            return new ResourceDictionary { Source = new Uri(path, UriKind.RelativeOrAbsolute) };
        }
    }
}
