// Host stand-in for Inventor's theme and API image services (Autodesk.Inventor.InvIntegration): the current theme
// and its icon folder, and the images add-ins give their API-created ribbon commands.
using System.IO;
using System.Windows.Media.Imaging;

namespace Autodesk.Inventor.InvIntegration
{
    public enum InvThemeType { LightTheme, DarkTheme }

    public class InvThemeManager
    {
        public static InvThemeManager Instance { get; } = new InvThemeManager();

        public InvThemeType CurrentThemeType { get; set; } = InvThemeType.LightTheme;

        // The installed icon folder: "Images" next to this assembly unless the host sets another one.
        public string ImageFolder { get; set; } = Path.Combine(Path.GetDirectoryName(typeof(InvThemeManager).Assembly.Location) ?? ".", "Images");

        // The folder of the theme's icons ("Light/" or "Dark/" under ImageFolder), ending with a separator.
        public string GetThemeImagePath(bool bForceUseLightIcon)
        {
            bool light = bForceUseLightIcon || CurrentThemeType == InvThemeType.LightTheme;
            return Path.Combine(ImageFolder, light ? "Light" : "Dark") + Path.DirectorySeparatorChar;
        }
    }

    public static class APIRibbonItemImages
    {
        // The images add-ins give the commands they create through the API; no add-in runs with this stand-in.
        public static BitmapSource GetCachedRibbonImages(string commandId, bool bLarge) => null;
    }
}
