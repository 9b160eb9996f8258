using Board;
using Xunit;

namespace TackNote.Tests;

public class UnitConverterTests
{
    [Fact]
    public void EnterOnAMathLine_AppendsTheResultOnce()
    {
        var result = UnitConverter.Evaluate("12 + 30");
        Assert.Equal("42", result);
        // NoteCard.Build writes "line = result"; a second Enter on that line must see it as done.
        var written = "12 + 30" + MathLine.EqualsSign + result;
        Assert.EndsWith(MathLine.EqualsSign + UnitConverter.Evaluate(written), written);
    }

    [Fact]
    public void Arithmetic_KeepsPrecedenceParenthesesAndPower()
    {
        Assert.Equal("14", UnitConverter.Evaluate("2 + 3 * 4"));
        Assert.Equal("20", UnitConverter.Evaluate("(2 + 3) * 4"));
        // Power is right-associative: 2^(3^2) is 512, not (2^3)^2, which is 64.
        Assert.Equal("512", UnitConverter.Evaluate("2^3^2"));
        Assert.Equal("3", UnitConverter.Evaluate("-2 + 5"));
        // A comma is read as a thousands separator, so "1,000" is 1000.
        Assert.Equal("1500", UnitConverter.Evaluate("1,000 + 500"));
        // "x" between numbers multiplies.
        Assert.Equal("12", UnitConverter.Evaluate("3 x 4"));
    }

    [Fact]
    public void ANegativeOperandAfterAnOperator_IsNegated()
    {
        Assert.Equal("-6", UnitConverter.Evaluate("2 * -3"));
        Assert.Equal("-2", UnitConverter.Evaluate("10 / -5"));
    }

    [Fact]
    public void NonIntegerAndHugeResults_PrintAsPlainNumbers()
    {
        Assert.Equal("2.5", UnitConverter.Evaluate("10 / 4"));
        // Results are cut to ten decimal places, and integers print with no decimals.
        Assert.Equal("0.3333333333", UnitConverter.Evaluate("1 / 3"));
        // Large results print in full, with no exponent form.
        Assert.Equal("100000000000000000000", UnitConverter.Evaluate("10^20"));
    }

    [Fact]
    public void PercentOf_TakesThatShare()
    {
        Assert.Equal("10", UnitConverter.Evaluate("20% of 50"));
    }

    [Fact]
    public void Conversions_WithinACategoryAndForTemperature()
    {
        Assert.Equal("2500000", UnitConverter.Evaluate("2.5 km to mm"));
        Assert.Equal("212", UnitConverter.Evaluate("100 C in F"));
        // 273.15 K is 0 °C.
        Assert.Equal("0", UnitConverter.Evaluate("273.15 kelvin to celsius"));
        // Units from different categories, or an unknown unit such as "k", give null.
        Assert.Null(UnitConverter.Evaluate("5 km to ml"));
        Assert.Null(UnitConverter.Evaluate("5 km to k"));
    }

    [Fact]
    public void UnitNamesWithCapitals_AreFound()
    {
        // Unit names are matched without regard to case, and a plural form is accepted.
        Assert.Equal("3", UnitConverter.Evaluate("3 kB to KBs"));
        Assert.Equal("2", UnitConverter.Evaluate("2 Kilobytes to kB"));
    }

    [Fact]
    public void TextThatIsNotMath_GivesNoResult()
    {
        Assert.Null(UnitConverter.Evaluate(""));
        Assert.Null(UnitConverter.Evaluate("= 4"));
        Assert.Null(UnitConverter.Evaluate("buy milk"));
        // A lone number has nothing to compute, so it gives no result, and neither does division
        // by zero.
        Assert.Null(UnitConverter.Evaluate("42"));
        Assert.Null(UnitConverter.Evaluate("10 / 0"));
        Assert.Null(UnitConverter.Evaluate("(2 + 3"));
        Assert.Null(UnitConverter.Evaluate("2 + 3)"));
        Assert.Null(UnitConverter.Evaluate("2 ** 3"));
        Assert.Null(UnitConverter.Evaluate("1.2.3 + 4"));
    }
}
