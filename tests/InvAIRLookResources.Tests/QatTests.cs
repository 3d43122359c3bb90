/*
 * Checks QatPersistentObjectSource, which keeps quick access toolbar contents for each ribbon
 * name. Items and separators are kept in separate lists. Calls without a ribbon name use
 * CurrentRibbon. A cookie is given only for items of the current ribbon and for separators that
 * some ribbon knows. Toolbar separators are taken only for ribbons marked for checking.
 */
using System;
using Autodesk.Inventor.InvAIRLookResources;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;
using Xunit;

// QatPersistentObjectSource: what the quick access toolbar of each ribbon holds (issue 8).
public class QatTests
{
    /// <summary>
    /// Builds a plain button with the given id and nothing else set.
    /// </summary>
    private static RibbonButton Button(string id) => new RibbonButton { Id = id };

    [Fact]
    public void ItemsAndSeparatorsAreKeptPerRibbon()
    {
        var source = new QatPersistentObjectSource();
        RibbonButton extrude = Button("PartExtrudeCmd"), place = Button("AssemblyPlaceCmd");
        var separator = new RibbonSeparator();

        source.Add("Part", extrude);
        // A separator goes to the separator list of that ribbon, not its item list.
        source.Add("Part", separator);
        source.Add("Assembly", place);
        Assert.Equal(new RibbonItem[] { extrude }, source.GetItems("Part"));
        Assert.Equal(new RibbonItem[] { separator }, source.GetSeparators("Part"));
        Assert.Equal(new RibbonItem[] { place }, source.GetItems("Assembly"));
        // A ribbon that has items but no separators gives an empty separator list, while a name
        // with nothing stored gives null items.
        Assert.Empty(source.GetSeparators("Assembly"));
        Assert.Null(source.GetItems(""));

        source.CurrentRibbon = "Assembly";
        var measure = Button("AppMeasureCmd");
        // Add without a ribbon name uses CurrentRibbon and appends the item after what that ribbon
        // already holds.
        source.Add(measure);
        Assert.Equal(new RibbonItem[] { place, measure }, source.GetItems("Assembly"));

        // Remove finds a separator in the separator list and an item in the item list.
        source.Remove("Part", separator);
        source.Remove("Part", extrude);
        Assert.Empty(source.GetSeparators("Part"));
        Assert.Empty(source.GetItems("Part"));
    }

    [Fact]
    public void ReplaceKeepsThePlaceOfTheOldItem()
    {
        var source = new QatPersistentObjectSource();
        RibbonButton a = Button("A"), b = Button("B"), c = Button("C");
        source.Add("Part", a);
        source.Add("Part", b);

        // The new item takes the index of the old one, so the order becomes c, b.
        source.Replace("Part", a, c);

        Assert.Equal(new RibbonItem[] { c, b }, source.GetItems("Part"));
        // The old item is no longer there, so replacing it again throws.
        Assert.Throws<InvalidOperationException>(() => source.Replace("Part", a, Button("D")));
    }

    [Fact]
    public void CookieIsGivenOnlyForItemsOfTheCurrentRibbonAndKnownSeparators()
    {
        var source = new QatPersistentObjectSource { CurrentRibbon = "Part" };
        RibbonButton extrude = Button("PartExtrudeCmd"), place = Button("AssemblyPlaceCmd");
        RibbonSeparator known = new RibbonSeparator(), unknown = new RibbonSeparator();
        source.Add("Part", extrude);
        source.Add("Assembly", place);
        source.Add("Assembly", known);

        // An item of the current ribbon gives its own Cookie. The same kind of item stored under
        // another ribbon gives null.
        Assert.Equal(extrude.Cookie, source.GetCookieForObject(extrude));
        Assert.Null(source.GetCookieForObject(place));
        // A separator stored under any ribbon, here Assembly while Part is current, gives the type
        // name as its cookie. A separator that was never added gives null, and so does an object
        // that is not a ribbon item.
        Assert.Equal("RibbonSeparator", source.GetCookieForObject(known));
        Assert.Null(source.GetCookieForObject(unknown));
        Assert.Null(source.GetCookieForObject("not an item"));
    }

    [Fact]
    public void AddSeparatorsTakesTheToolbarSeparatorsOnlyForRibbonsThatCheckForThem()
    {
        var source = new QatPersistentObjectSource();
        var qat = new QuickAccessToolBarSource();
        var separator = new RibbonSeparator();
        qat.Items.Add(Button("A"));
        qat.Items.Add(separator);

        // Part is not marked for checking yet, so its separators are not taken.
        source.AddSeparators(qat, "Part");
        Assert.Empty(source.GetSeparators("Part"));

        source.CheckForSeparators("Part");
        Assert.True(source.MustCheckForSeparators("Part"));
        source.AddSeparators(qat, "Part");
        // A second pass over the same toolbar adds no duplicate.
        source.AddSeparators(qat, "Part");
        Assert.Equal(new RibbonItem[] { separator }, source.GetSeparators("Part"));

        // Removing the mark also drops the separators that were taken for that ribbon.
        source.RemoveCheckForSeparators("Part");
        Assert.False(source.MustCheckForSeparators("Part"));
        Assert.Empty(source.GetSeparators("Part"));
    }

    [Fact]
    public void MissingArgumentsAreRefused()
    {
        var source = new QatPersistentObjectSource();
        var item = Button("A");
        Assert.Throws<ArgumentNullException>(() => source.Add("Part", null));
        // An empty ribbon name counts as missing, just like null.
        Assert.Throws<ArgumentNullException>(() => source.Add("", item));
        // Add without a ribbon name fails while CurrentRibbon is unset.
        Assert.Throws<InvalidOperationException>(() => source.Add(item));
        Assert.Throws<ArgumentNullException>(() => source.Remove(null, item));
        Assert.Throws<ArgumentNullException>(() => source.Replace("Part", item, null));
        Assert.Throws<ArgumentNullException>(() => source.Replace("Part", null, item));
        Assert.Throws<ArgumentNullException>(() => source.CheckForSeparators(null));
        Assert.Throws<ArgumentNullException>(() => source.MustCheckForSeparators(""));
        Assert.Throws<ArgumentNullException>(() => source.AddSeparators(new QuickAccessToolBarSource(), null));
    }
}
