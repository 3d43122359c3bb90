/*
 * Checks the private helpers that choose the neighbour next to which a restored tab or panel is
 * placed, given the current ids and the saved order.
 */
using System.Reflection;
using Autodesk.Inventor.InvAIRLookResources;
using Xunit;

// Where a restored tab or panel goes among the current ones, from the saved order (issue 16).
public class RestoredPositionTests
{
    /// <summary>
    /// The helpers are private static members of InvRibbonPersistMgr, so they are called by
    /// reflection. Each gets the target id, "default" as its second argument, then the current ids
    /// and the restored ids.
    /// </summary>
    private static string Find(string function, string targetId, string[] currentIds, string[] restoredIds) =>
        (string)typeof(InvRibbonPersistMgr).GetMethod(function, BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { targetId, "default", currentIds, restoredIds });

    [Fact]
    public void TheTargetIsSteppedOverOnlyWhereItStandsAmongTheCurrentIds()
    {
        Assert.Equal("Z", Find("_FindIdAfter", "T", new[] { "A", "B", "Z" }, new[] { "A", "B", "T", "C" }));
        Assert.Equal("Z", Find("_FindIdAfter", "T", new[] { "Q", "A", "T", "Z" }, new[] { "A", "T", "C" }));
        Assert.Equal("A", Find("_FindIdBefore", "T", new[] { "A", "T", "C" }, new[] { "T", "C" }));
        Assert.Equal("B", Find("_FindIdBefore", "T", new[] { "A", "B", "C" }, new[] { "A", "T", "C" }));
    }
}
