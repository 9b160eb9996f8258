using Board;
using Xunit;

namespace TackNote.Tests;

public class MarkdownRendererTests
{
    [Theory]
    [InlineData("# Heading")]
    [InlineData("intro\n   ### Indented heading")]
    [InlineData("```\ncode\n```")]
    [InlineData("a **bold** word")]
    [InlineData("an *italic* word")]
    [InlineData("run `make`")]
    [InlineData("see [site](https://example.com)")]
    public void EachMarkdownMark_ShowsThePreview(string text)
    {
        Assert.True(MarkdownRenderer.HasMarkdown(text));
    }

    [Fact]
    public void PlainTextAndHalfMarks_StayInTheEditor()
    {
        Assert.False(MarkdownRenderer.HasMarkdown("buy milk\nand bread"));
        // "#" with no space after it is not a heading.
        Assert.False(MarkdownRenderer.HasMarkdown("#tag and #1984"));
        Assert.False(MarkdownRenderer.HasMarkdown("C# # notes"));
        // More than six "#" is not a heading.
        Assert.False(MarkdownRenderer.HasMarkdown("####### seven"));
        // Bold has to close on the same line.
        Assert.False(MarkdownRenderer.HasMarkdown("**bold\nacross lines**"));
        Assert.False(MarkdownRenderer.HasMarkdown("a*b and **c"));
        Assert.False(MarkdownRenderer.HasMarkdown("one ` tick\nother ` tick"));
        // A space between "]" and "(" breaks the link.
        Assert.False(MarkdownRenderer.HasMarkdown("[text] (https://example.com)"));
        // An empty code span does not count.
        Assert.False(MarkdownRenderer.HasMarkdown("``"));
    }
}
