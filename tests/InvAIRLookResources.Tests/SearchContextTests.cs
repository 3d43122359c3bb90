/*
 * Checks InvSearchResultContext. It turns the typed text into escaped keywords and three regex
 * patterns: loose, whole word and exact. It then sorts collected results and hands them to an
 * ISearchResults sink. Delivery goes by group, then match rate, then CIP number from high to low,
 * with equal numbers left in the order they were added. Delivery stops when the sink reports it
 * was canceled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Inventor.InvAIRLookResources;
using Autodesk.Windows;
using Xunit;
using Group = Autodesk.Inventor.InvAIRLookResources.InventorSearchResult.GroupType;
using Rate = Autodesk.Inventor.InvAIRLookResources.InvFlowRibbonSearcher.MatchRate;

// InvSearchResultContext: the patterns and keywords the searcher matches with, and the result order (issue 4).
public class SearchContextTests
{
    /// <summary>
    /// A sink that records each delivered result. It reports cancellation once it holds CancelAfter
    /// results.
    /// </summary>
    private sealed class Feedback : ISearchResults
    {
        public int CancelAfter = int.MaxValue;
        public List<RibbonItem> Added { get; } = new List<RibbonItem>();
        public bool IsCanceled => Added.Count >= CancelAfter;
        public void Add(RibbonItem result) => Added.Add(result);
    }

    /// <summary>
    /// The patterns are tried without regard to case.
    /// </summary>
    private static bool Matches(string text, string pattern) => Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase);

    [Fact]
    public void PatternsMatchPartlyAsWholeWordsOrExactly()
    {
        var ctx = new InvSearchResultContext("extrude face", new Feedback());

        Assert.True(Matches("Extrude Faces", ctx.SearchText));
        // The loose pattern allows any whitespace between keywords, a line break included, and
        // also a partial word such as Faces.
        Assert.True(Matches("Extrude\r\nFace", ctx.SearchText));
        // The whole word pattern rejects Faces but accepts text around the words, as in
        // Re-Extrude.
        Assert.False(Matches("Extrude Faces", ctx.SearchTextPortionMatch));
        Assert.True(Matches("Re-Extrude Face now", ctx.SearchTextPortionMatch));
        Assert.False(Matches("Re-Extrude Face now", ctx.SearchTextExactlyMatch));
        // The exact pattern allows surrounding and doubled spaces, but no other word, even on a
        // new line.
        Assert.True(Matches(" Extrude  FACE ", ctx.SearchTextExactlyMatch));
        Assert.False(Matches("Extrude Face\nPlane", ctx.SearchTextExactlyMatch));
    }

    [Fact]
    public void TypedTextIsSplitIntoEscapedKeywords()
    {
        // The text is split on whitespace, and regex metacharacters are escaped, so the dot in a.b
        // matches only a literal dot.
        var ctx = new InvSearchResultContext("  a.b   (2D*  ", new Feedback());

        Assert.Equal(new[] { @"a\.b", @"\(2D\*" }, ctx.SearchTestSeparateKeywords);
        Assert.False(Matches("axb (2D*", ctx.SearchText));
        Assert.True(Matches("A.B (2d*", ctx.SearchTextExactlyMatch));
        // Text of only blanks gives no keywords.
        Assert.Empty(new InvSearchResultContext("   ", new Feedback()).SearchTestSeparateKeywords);
        Assert.Throws<ArgumentNullException>(() => new InvSearchResultContext("x", null));
    }

    [Fact]
    public void ResultsAreDeliveredByGroupThenMatchRateThenCipNumber()
    {
        var feedback = new Feedback();
        var ctx = new InvSearchResultContext("extrude", feedback);
        InventorSearchResult Result(string id, Group group, Rate rate, int cip)
        {
            var r = new InventorSearchResult { Id = id, ResultGroupType = group, ResultMatchRate = rate, CIPNumber = cip };
            ctx.SearchResults.Add(r);
            return r;
        }
        // The group comes first: the related result is delivered last even though it is an exact
        // match.
        Result("related", Group.RelatedResult, Rate.ExactlyMatch, 9000);
        Result("portion", Group.BestMatch, Rate.PortionMatchAtBeginning, 9000);
        // Among exact best matches, 500 comes before 0. The two results at 0 keep the order in
        // which they were added.
        Result("exactNoData", Group.BestMatch, Rate.ExactlyMatch, 0);
        Result("exactUsed", Group.BestMatch, Rate.ExactlyMatch, 500);
        Result("exactNoData2", Group.BestMatch, Rate.ExactlyMatch, 0);

        ctx.SortResultsToFeedback();

        Assert.Equal(new[] { "exactUsed", "exactNoData", "exactNoData2", "portion", "related" }, feedback.Added.Select(r => r.Id));
    }

    [Fact]
    public void CancelingStopsTheDelivery()
    {
        // The sink reports canceled after one result, so b is never delivered and the context
        // records the cancel.
        var feedback = new Feedback { CancelAfter = 1 };
        var ctx = new InvSearchResultContext("extrude", feedback);
        ctx.SearchResults.Add(new InventorSearchResult { Id = "a" });
        ctx.SearchResults.Add(new InventorSearchResult { Id = "b" });

        ctx.SortResultsToFeedback();

        Assert.Single(feedback.Added);
        Assert.True(ctx.IsSearchCanceled);
    }
}
