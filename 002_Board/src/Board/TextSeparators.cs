namespace Board;

/// <summary>Line breaks between a note's stored text and the editor's text.</summary>
internal static class LineBreaks
{
    /// <summary>The note's line separator (U+2028) inside a paragraph.</summary>
    public const string LineSep = "\u2028";
    /// <summary>The editor's soft line break (Shift+Enter).</summary>
    public const string Soft = "\v";
    public const string Newline = "\n";
}

/// <summary>What joins a math or unit line to its result, as UnitConverter reads it back ("2+2 = 4").</summary>
internal static class MathLine
{
    public const string EqualsSign = " = ";
}

internal static class Separators
{
    public const string Newline = "\n";
}
