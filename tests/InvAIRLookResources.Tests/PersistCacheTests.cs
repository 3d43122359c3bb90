/*
 * Checks the persistence caches and the ribbon item host through their public calls, and one
 * private copy helper through reflection. CustomPanelCache keeps ordered items for each tab. It
 * keeps the first entry of a repeated command, drops calls with no tab or no id, and hands out a
 * list that the caller can change without touching the cache. SlideoutCache and ResizeButtonCache
 * keep one entry per button. The host writes itself as attributes of a custom item element and is
 * read back from them.
 */
using System.Linq;
using System.Reflection;
using System.Xml;
using Autodesk.Inventor.InvAIRLookResources.InvFlowRibbonItemHost;
using Autodesk.Inventor.InvAIRLookResources.PersistCache;
using Autodesk.Ribbon.FlowRibbon;
using Autodesk.Windows;
using Xunit;

// What InvRibbonPersistMgr caches of a ribbon customization, and the item host's XML (issue 3).
public class PersistCacheTests
{
    /// <summary>
    /// The id that the cache marks as a separator. Unlike a command id, it may occur more than once
    /// in a tab.
    /// </summary>
    private const string Separator = "=separator=";

    [Fact]
    public void CustomPanelCacheKeepsEachTabsItemsInOrderWithoutDuplicateCommands()
    {
        var cache = new CustomPanelCache("Part");
        var host = new InvFlowRibbonItemHostBase("Assembly", "Assemble", "Component");
        // The first call for a command sets its flags: a large button without text.
        cache.Cache("Model", "PartExtrudeCmd", true, false, null);
        cache.Cache("Model", Separator, false, false, null);
        // This repeats a command already in the tab, so it is dropped and the flags from the first
        // call stay.
        cache.Cache("Model", "PartExtrudeCmd", false, true, null);
        // A second separator is kept, so separators are not treated as duplicates.
        cache.Cache("Model", Separator, false, false, null);
        cache.Cache("Model", "AssemblyPlaceCmd", false, true, host);
        cache.Cache("Sketch", "SketchLineCmd", false, true, null);
        // A call with a null tab is ignored, and so is a call with an empty id below it.
        cache.Cache(null, "PartShellCmd", false, true, null);
        cache.Cache("Model", "", false, true, null);

        var model = cache.GetCustomPanelItems("Model");
        Assert.Equal(new[] { "PartExtrudeCmd", Separator, Separator, "AssemblyPlaceCmd" }, model.Select(i => i.Id));
        Assert.Equal(new[] { false, true, true, false }, model.Select(i => i.IsSeparator));
        Assert.True(model[0].ShowLargeButton);
        Assert.False(model[0].ShowText);
        Assert.Same(host, model[3].Host);
        Assert.Equal("SketchLineCmd", Assert.Single(cache.GetCustomPanelItems("Sketch")).Id);
        // A tab that was never cached gives null, not an empty list.
        Assert.Null(cache.GetCustomPanelItems("Tools"));

        // Clearing the returned list leaves the cached tab at four items, so each call hands out a
        // list of its own.
        model.Clear();
        Assert.Equal(4, cache.GetCustomPanelItems("Model").Count);
    }

    [Fact]
    public void CustomPanelCopiesTheItemAnExpandedFlyoutItemStandsFor()
    {
        var hole = new RibbonButton { Id = "PartHoleCmd", Text = "Hole" };
        var expanded = new FlowRibbonExpandedCommandItem(hole, new RibbonListButton { Id = "PartHoleFlyout" });

        // Copy is private and static, so the test reaches it by reflection. Given an expanded
        // flyout entry, it copies the button that entry wraps, not the list button.
        var copy = (RibbonItem)typeof(CustomPanelCache).GetMethod("Copy", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { expanded });

        Assert.IsType<RibbonButton>(copy);
        Assert.Equal(("PartHoleCmd", "Hole"), (copy.Id, copy.Text));
    }

    [Fact]
    public void SlideoutAndResizeCachesKeepOneEntryPerButton()
    {
        var slideout = new SlideoutCache("Part");
        slideout.Cache("Model", "Create", "PartShellCmd");
        // An identical tab, panel and command triple is kept once. The same command in another
        // panel gets its own entry.
        slideout.Cache("Model", "Create", "PartShellCmd");
        slideout.Cache("Model", "Modify", "PartShellCmd");
        Assert.Equal(new[] { ("Model", "Create", "PartShellCmd"), ("Model", "Modify", "PartShellCmd") }, slideout.Items);

        var resize = new ResizeButtonCache("Part");
        resize.Cache("Model", "Create", "PartExtrudeCmd", "Large");
        resize.Cache("Model", "Create", "PartRevolveCmd", "Large");
        // Caching a button again replaces its size where it stands, so PartExtrudeCmd stays ahead
        // of PartRevolveCmd with its new size.
        resize.Cache("Model", "Create", "PartExtrudeCmd", "Standard");
        Assert.Equal(new[] { ("Model", "Create", "PartExtrudeCmd", "Standard"), ("Model", "Create", "PartRevolveCmd", "Large") }, resize.Items);
    }

    [Fact]
    public void ItemHostRoundTripsThroughTheCustomItemElement()
    {
        var doc = new XmlDocument();
        XmlElement full = doc.CreateElement("InvCustomItem"), ribbonOnly = doc.CreateElement("InvCustomItem"), none = doc.CreateElement("InvCustomItem");

        new InvFlowRibbonItemHostBase("Assembly", "Assemble", "Component").SaveToXML(full);
        new InvFlowRibbonItemHostBase("Drawing", null, null).SaveToXML(ribbonOnly);
        // A host without a ribbon id writes no attributes at all, even when it has a tab and a
        // panel. An element like that loads back as null.
        new InvFlowRibbonItemHostBase(null, "Assemble", "Component").SaveToXML(none);

        var host = InvFlowRibbonItemHostBase.LoadFromXML(full);
        Assert.Equal(("Assembly", "Assemble", "Component"), (host.RibbonId, host.TabId, host.PanelId));
        // Only the ribbon id is written when the tab and panel are null.
        Assert.Equal(1, ribbonOnly.Attributes.Count);
        Assert.Equal("Drawing", InvFlowRibbonItemHostBase.LoadFromXML(ribbonOnly).RibbonId);
        Assert.Equal(0, none.Attributes.Count);
        Assert.Null(InvFlowRibbonItemHostBase.LoadFromXML(none));
        Assert.Null(InvFlowRibbonItemHostBase.LoadFromXML(null));
    }
}
