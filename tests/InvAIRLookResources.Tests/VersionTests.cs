/*
 * Checks the highlight new helpers. VersionInfo parses and compares release strings.
 * ComparisonVersions keeps the older releases to compare with. HighlightNewCmdStates keeps
 * launched commands in a file under a folder, and Initialize reloads that file.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Inventor.InvRibbonUIResources.ResourceFilesHandling;
using Xunit;

// Highlight new: release strings, the releases to compare with, and the launched-command file (issue 5).
// HighlightNewCmdStates.Instance is a singleton: only this class uses it, and tests of one class do not run in parallel.
public class VersionTests
{
    /// <summary>
    /// Shorthand for parsing a release string.
    /// </summary>
    private static VersionInfo V(string s) => VersionInfo.ParseVersion(s);

    [Fact]
    public void VersionsCompareByReleaseNumbersAndRefuseOtherText()
    {
        // Empty sorts below any release, and any version sorts above null.
        Assert.True(VersionInfo.Compare(VersionInfo.Empty, V("1")) < 0);
        Assert.True(VersionInfo.Compare(V("2020"), null) > 0);
        // Text of only blanks parses to the shared Empty instance.
        Assert.Same(VersionInfo.Empty, V("  "));
        // Missing trailing parts count as zero, so 2025 equals 2025.0.0.
        Assert.Equal(0, VersionInfo.Compare(V("2025"), V("2025.0.0")));
        Assert.True(VersionInfo.Compare(V("2025.1"), V("2025")) > 0);
        Assert.True(VersionInfo.Compare(V("2024.3"), V("2025")) < 0);
        // Each part is compared as a number, so 10 is above 9.
        Assert.True(VersionInfo.Compare(V("2025.10"), V("2025.9")) > 0);
        // The raw string is trimmed but otherwise kept, with its trailing .0.
        Assert.Equal("2025.0", V(" 2025.0 ").RawVersionString);

        Assert.True(VersionInfo.Comparer.Equals(V("2025"), V("2025.0")));
        // Versions that the comparer calls equal also share a hash code, so 2025 and 2025.0 behave
        // alike in hashed sets.
        Assert.Equal(VersionInfo.Comparer.GetHashCode(V("2025")), VersionInfo.Comparer.GetHashCode(V("2025.0")));
        Assert.Contains(V("2024.0"), new[] { V("2023"), V("2024") }, VersionInfo.Comparer);
        Assert.False(VersionInfo.Comparer.Equals(V("2025"), VersionInfo.Empty));

        // A part that is not digits, or a leading sign, throws FormatException.
        Assert.Throws<FormatException>(() => V("2025.x"));
        Assert.Throws<FormatException>(() => V("-2025"));
    }

    [Fact]
    public void ComparisonVersionsKeepOlderReleasesNewestFirst()
    {
        var versions = new ComparisonVersions();
        var given = new[] { "2023", "2025", "2026", "2024.1", "2024" }.Select(v => new ComparisonVersion { Value = v });

        // Against 2025.0, the equal 2025 and the newer 2026 are left out. The rest are kept newest
        // first, and the newest kept one becomes the default.
        versions.SetupVersionInfo("2025.0", given);

        Assert.Equal(new[] { "2024.1", "2024", "2023" }, versions.Items.Select(v => v.Value));
        Assert.Equal("2024.1", versions.DefaultCompareVersionInfo.RawVersionString);
        Assert.Equal(0, VersionInfo.Compare(V("2025"), versions.CurrentSoftwareVersionInfo));
        // With 2023 as current, none of the given releases is older, and the call throws.
        Assert.Throws<InvalidOperationException>(() => versions.SetupVersionInfo("2023", given));
    }

    [Fact]
    public void LaunchedCommandsSurviveARestartUntilCleared()
    {
        // A fresh folder for each run, so no earlier launch file is read.
        string folder = Path.Combine(Path.GetTempPath(), "HighlightNewTests-" + Guid.NewGuid().ToString("N"));
        string[] keys = { "Part.PartExtrudeCmd", "AppMeasureCmd" };
        var states = HighlightNewCmdStates.Instance;
        try
        {
            HighlightNewCmdStates.Initialize(folder, keys);
            states.Register("Part.PartExtrudeCmd", true);
            // UnknownCmd was not among the keys given to Initialize, so registering it records
            // nothing. AddCmdStates adds AddInCmd as a key first, so its launch is kept.
            states.Register("UnknownCmd", true);
            states.AddCmdStates("AddInCmd");
            states.Register("AddInCmd", true);
            Assert.False(states.IsCmdLaunched("UnknownCmd"));

            // Initializing again reads the file back, so launches registered before are still
            // there.
            HighlightNewCmdStates.Initialize(folder, keys);
            Assert.True(states.IsCmdLaunched("Part.PartExtrudeCmd"));
            Assert.True(states.IsCmdLaunched("AddInCmd"));
            Assert.False(states.IsCmdLaunched("AppMeasureCmd"));

            states.Register("Part.PartExtrudeCmd", false);
            Assert.False(states.IsCmdLaunched("Part.PartExtrudeCmd"));
            // Clear removes the saved launches, so after the next Initialize the added command is
            // no longer launched.
            states.Clear();
            HighlightNewCmdStates.Initialize(folder, keys);
            Assert.False(states.IsCmdLaunched("AddInCmd"));
        }
        finally
        {
            HighlightNewCmdStates.Initialize(null, null);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }
}
