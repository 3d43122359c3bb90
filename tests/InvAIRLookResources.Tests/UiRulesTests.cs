using System;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Inventor.InvAIRLookResources;
using Autodesk.Inventor.InvAIRLookResources.ToolTip;
using Autodesk.Windows;
using Xunit;

// The first commit's plain UI rules: separators, tooltip images, CIP data, debug visibility, editions (issue 8).
public class UiRulesTests
{
    [Fact]
    public void TrimSeparatorsHidesLeadingDoubledAndTrailingSeparators()
    {
        var leading = new RibbonSeparator();
        var kept = new RibbonSeparator { IsVisible = false };
        var doubled = new RibbonSeparator();
        var afterHidden = new RibbonSeparator();
        var trailing = new RibbonSeparator();
        var items = new RibbonItemCollection
        {
            leading, new RibbonButton { Id = "A" }, kept, doubled,
            new RibbonButton { Id = "Hidden", IsVisible = false }, afterHidden,
            new RibbonButton { Id = "B" }, trailing,
        };

        UpdateUIUtil.TrimSeparators(items);

        Assert.False(leading.IsVisible);
        Assert.True(kept.IsVisible);
        Assert.False(doubled.IsVisible);
        Assert.False(afterHidden.IsVisible);
        Assert.False(trailing.IsVisible);
    }

    [Fact]
    public void FileImageReadsEachImageBackFromTheCompoundFile()
    {
        byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 1, 2, 3 };
        byte[] png2 = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 9 };
        string[] names = { "PartExtrudeCmd", "PartShellCmd" };
        int header = 8 + names.Sum(n => 4 + n.Length + 8);
        string path = Path.GetTempFileName();
        try
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(header);
                w.Write(names.Length);
                w.Write(names[0].Length); w.Write(Encoding.ASCII.GetBytes(names[0])); w.Write(header); w.Write(png.Length);
                w.Write(names[1].Length); w.Write(Encoding.ASCII.GetBytes(names[1])); w.Write(header + png.Length); w.Write(png2.Length);
                w.Write(png);
                w.Write(png2);
            }

            var image = new FileImage(path);

            Assert.Equal(png, ((MemoryStream)image.GetMemoryFile("PartExtrudeCmd")).ToArray());
            Assert.Equal(png2, ((MemoryStream)image.GetMemoryFile("PartShellCmd")).ToArray());
            Assert.Null(image.GetMemoryFile("UnknownCmd"));
            Assert.Null(new FileImage(path + ".missing").GetMemoryFile("PartExtrudeCmd"));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void CipNumbersComeFromTheShippedDataPerRibbon()
    {
        var data = new InvFlowRibbonSearchCIPData();
        Assert.Equal(9500, data.GetCIPNumber("PartExtrudeCmd", "Part"));
        Assert.Equal(4200, data.GetCIPNumber("PartRevolveCmd", "Part"));
        Assert.Equal(0, data.GetCIPNumber("PartExtrudeCmd", "Assembly"));
        Assert.Equal(0, data.GetCIPNumber("UnknownCmd", "Part"));
        Assert.Equal(0, data.GetCIPNumber(null, "Part"));
    }

    [Fact]
    public void DebugVisibilityIsKeptForItemsAndPanelSources()
    {
        var item = new RibbonButton();
        var panel = new RibbonPanelSource();
        item.SetDebugVisibility(DebugVisibilityType.Debug);
        panel.SetDebugVisibility(DebugVisibilityType.Debug);
        "neither".SetDebugVisibility(DebugVisibilityType.Debug);

        Assert.Equal(DebugVisibilityType.Debug, item.GetDebugVisibility());
        Assert.Equal(DebugVisibilityType.Debug, panel.GetDebugVisibility());
        Assert.Equal(DebugVisibilityType.Normal, new RibbonButton().GetDebugVisibility());
        Assert.Equal(DebugVisibilityType.Normal, "neither".GetDebugVisibility());
    }

    [Fact]
    public void EditionsDefaultToAllIncludedNoneExcludedUntilSet()
    {
        var item = new RibbonButton();
        Assert.Equal(InvEdition.ALL, InvEditions.GetInclude(item));
        Assert.Equal(InvEdition.NONE, InvEditions.GetExclude(item));

        InvEditions.SetInclude(item, InvEdition.INVENTOR | InvEdition.DESKTOP_VIEWER);
        InvEditions.SetExclude(item, InvEdition.ALL_OEM);
        Assert.Equal(InvEdition.INVENTOR | InvEdition.DESKTOP_VIEWER, InvEditions.GetInclude(item));
        Assert.Equal(InvEdition.ALL_OEM, InvEditions.GetExclude(item));
        Assert.Equal(InvEdition.ALL, InvEditions.GetInclude(new RibbonButton()));

        item.RemoveInvEditionData();
        Assert.Equal(InvEdition.ALL, InvEditions.GetInclude(item));
        Assert.Equal(InvEdition.NONE, InvEditions.GetExclude(item));
    }
}
