using System.Collections.Generic;
using System.Windows.Markup;

namespace Autodesk.Inventor.InvRibbonUIResources.ResourceFilesHandling
{
    /// <summary>The release a command was created in and the release it was last updated in (Empty when never).</summary>
    public class CmdVersionInfo
    {
        public CmdVersionInfo()
        {
            CreatedVersion = VersionInfo.Empty;
            UpdatedVersion = VersionInfo.Empty;
        }

        public CmdVersionInfo(VersionInfo createdVersion, VersionInfo updatedVersion)
        {
            CreatedVersion = createdVersion ?? VersionInfo.Empty;
            UpdatedVersion = updatedVersion ?? VersionInfo.Empty;
        }

        public VersionInfo CreatedVersion { get; set; }

        public VersionInfo UpdatedVersion { get; set; }
    }

    /// <summary>One entry of a CmdUpdateInfos file: the command's internal name and its versions.</summary>
    public class CmdUpdateInfo : CmdVersionInfo
    {
        public string InternalName { get; set; }
    }

    /// <summary>Root of the XAML files Resources/HighlightNew/[RibbonId|Common]CmdUpdateInfos.xaml.</summary>
    [ContentProperty("Items")]
    public class CmdUpdateInfos
    {
        public List<CmdUpdateInfo> Items { get; } = new List<CmdUpdateInfo>();
    }
}
