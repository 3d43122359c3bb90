/*
 * Checks three small UI rules. TrimSeparators sets the visibility of every separator in a
 * collection. FileImage reads named images from one file that has an offset table.
 * InvFlowRibbonSearchCIPData gives a CIP number for each command and ribbon, with 0 when none is
 * known.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Inventor.InvAIRLookResources;
using Autodesk.Inventor.InvAIRLookResources.ToolTip;
using Autodesk.Windows;
using Xunit;

// The first commit's plain UI rules: separators, tooltip images, CIP data (issue 8).
public class UiRulesTests
{
    [Fact]
    public void TrimSeparatorsHidesLeadingDoubledAndTrailingSeparators()
    {
        var leading = new RibbonSeparator();
        // This separator starts hidden and ends up shown, so TrimSeparators sets visibility and
        // does not only hide.
        var kept = new RibbonSeparator { IsVisible = false };
        var doubled = new RibbonSeparator();
        // Only a hidden button lies between doubled and this separator, so it counts as a doubled
        // separator and is hidden too.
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
        // The header holds two ints of 4 bytes each, plus one entry per name: a 4 byte length, the
        // name bytes, then an offset and a length of 4 bytes each. For names of 14 and 12
        // characters that is 8 + 26 + 24 = 58.
        int header = 8 + names.Sum(n => 4 + n.Length + 8);
        string path = Path.GetTempFileName();
        try
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // Layout: the header size, the entry count, the entries, then the images. Offsets
                // count from the start of the file, so the images start at 58 and 69.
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
            // An unknown name gives null, and so does a file that does not exist, instead of
            // throwing.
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
        // A command's number depends on the ribbon. The same command under another ribbon gives 0,
        // and so do an unknown or null command.
        Assert.Equal(9500, data.GetCIPNumber("PartExtrudeCmd", "Part"));
        Assert.Equal(4200, data.GetCIPNumber("PartRevolveCmd", "Part"));
        Assert.Equal(0, data.GetCIPNumber("PartExtrudeCmd", "Assembly"));
        Assert.Equal(0, data.GetCIPNumber("UnknownCmd", "Part"));
        Assert.Equal(0, data.GetCIPNumber(null, "Part"));
    }
}
