using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace Autodesk.Inventor.InvRibbonUIResources.ResourceFilesHandling
{
    /// <summary>A release the user can compare the commands with.</summary>
    public class ComparisonVersion
    {
        private string m_DisplayName;

        /// <summary>The version string ("2024"), as handed to and taken back from the host.</summary>
        public string Value
        {
            get { return VersionInfo.RawVersionString; }
            set { VersionInfo = VersionInfo.ParseVersion(value); }
        }

        /// <summary>The text of the release's menu item; the version string when the data gives none.</summary>
        public string DisplayName
        {
            get { return string.IsNullOrEmpty(m_DisplayName) ? Value : m_DisplayName; }
            set { m_DisplayName = value; }
        }

        public VersionInfo VersionInfo { get; private set; } = VersionInfo.Empty;
    }

    /// <summary>
    /// The current release and the older releases to compare with, newest first.
    /// The shipped data is Resources/HighlightNew/ComparisonVersions.xaml, an instance of this class.
    /// </summary>
    [ContentProperty("Items")]
    public class ComparisonVersions
    {
        private const string DataUri = "/InvRibbonUIResources;component/Resources/HighlightNew/ComparisonVersions.xaml";

        public string CurrentSoftwareVersion
        {
            get { return CurrentSoftwareVersionInfo.RawVersionString; }
            set { CurrentSoftwareVersionInfo = VersionInfo.ParseVersion(value); }
        }

        public VersionInfo CurrentSoftwareVersionInfo { get; private set; } = VersionInfo.Empty;

        /// <summary>The release before the current one: the newest of Items.</summary>
        public VersionInfo DefaultCompareVersionInfo { get; private set; } = VersionInfo.Empty;

        public List<ComparisonVersion> Items { get; } = new List<ComparisonVersion>();

        /// <summary>Reads the releases from the data shipped in this assembly.</summary>
        public void SetupVersionInfo()
        {
            ComparisonVersions data = (ComparisonVersions)System.Windows.Application.LoadComponent(new Uri(DataUri, UriKind.Relative));
            SetupVersionInfo(data.CurrentSoftwareVersion, data.Items);
        }

        /// <summary>Keeps the releases older than the current one, newest first, and takes the newest as the default.</summary>
        internal void SetupVersionInfo(string currentVersion, IEnumerable<ComparisonVersion> versions)
        {
            VersionInfo current = VersionInfo.ParseVersion(currentVersion);
            List<ComparisonVersion> older = versions
                .Where(v => VersionInfo.Compare(v.VersionInfo, current) < 0 && VersionInfo.Compare(v.VersionInfo, VersionInfo.Empty) != 0)
                .OrderByDescending(v => v.VersionInfo, Comparer<VersionInfo>.Create(VersionInfo.Compare))
                .ToList();
            if (older.Count == 0)
                throw new InvalidOperationException("No release older than " + currentVersion + " to compare with.");
            CurrentSoftwareVersionInfo = current;
            Items.Clear();
            Items.AddRange(older);
            DefaultCompareVersionInfo = older[0].VersionInfo;
        }
    }
}
