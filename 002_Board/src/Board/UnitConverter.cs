/*
 * Evaluates one line of calculator input, either as a unit or temperature conversion such as "5 km
 * to mm" or as an arithmetic expression. Evaluate tries the conversion pattern first and falls
 * back to math. The math path rewrites the text into plain operators and numbers, tokenizes it,
 * reorders it with shunting-yard, and evaluates the postfix form on a stack. Both paths return
 * text built by Format, or null when the line cannot be evaluated.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using App.Resources;

namespace Board;

internal static partial class UnitConverter
{
    // Unit name -> (category, factor to the category's base unit).
    private static readonly Dictionary<string, (string Cat, double Factor)> Units = BuildUnits();
    /// <summary>
    /// Names are compared after lowercasing, so "C" and "°F" still match; if either side of a
    /// conversion is in this set, both sides must be temperature units.
    /// </summary>
    private static readonly HashSet<string> Temps = new() { "c", "f", "k", "celsius", "fahrenheit", "kelvin", "°c", "°f", "°k" };

    /// <summary>Evaluate one calculator/converter line. Returns the result text or null if not evaluable.</summary>
    public static string? Evaluate(string line)
    {
        var expr = line.Split('=', 2)[0].Trim(); // strip a trailing "= anything"
        if (expr.Length == 0) return null;

        // Conversion wins when both could apply; a null from it lets the arithmetic path try the
        // same text.
        return TryConvert(expr) ?? TryMath(expr);
    }

    // ---------- Math ----------

    [GeneratedRegex(@"(\d*\.?\d+)\s*%\s*of\s*(\d*\.?\d+)")] private static partial Regex PercentOf();
    [GeneratedRegex(@"(?<=\d)\s*x\s*(?=\d)")] private static partial Regex TimesSign();
    [GeneratedRegex(@"[a-z_]+")] private static partial Regex Ident();
    [GeneratedRegex(@"(?<=\d),(?=\d)")] private static partial Regex ThousandsSeparators();
    [GeneratedRegex(@"^[0-9\s+\-*/^().]+$")] private static partial Regex MathCharsOnly();
    [GeneratedRegex(@"\d\s*[-+*/^]\s*[-\d(]")] private static partial Regex LooksLikeMath();

    private static string? TryMath(string expr)
    {
        // Certain strings, taken from StringTable, are rewritten to "*" or to another replacement
        // before the regex passes, on the lowercased text.
        var s = expr.ToLowerInvariant().Replace(StringTable.CachedString749(), "*").Replace(StringTable.CachedString751(), "*")
            .Replace(StringTable.CachedString752(), StringTable.CachedString471());
        // For example "15% of 80" becomes "(15*80/100)", which evaluates to 12.
        s = PercentOf().Replace(s, "($1*$2/100)");
        // An "x" between digits is multiplication, so "3 x 4" becomes "3*4".
        s = TimesSign().Replace(s, "*");
        s = Ident().Replace(s, StringTable.CachedString557());
        // A comma between digits is dropped, so "1,000+1" becomes "1000+1".
        s = ThousandsSeparators().Replace(s, "");
        var clean = s.Trim();
        // LooksLikeMath needs a digit, an operator, and then a digit, minus or parenthesis, so a
        // bare "42" returns null instead of echoing itself.
        if (clean.Length == 0 || !MathCharsOnly().IsMatch(clean) || !LooksLikeMath().IsMatch(clean))
            return null;

        double? v = EvaluateExpression(clean);
        // Overflow such as a huge power gives Infinity or NaN, which is reported as null instead
        // of being formatted.
        return v is { } d && double.IsFinite(d) ? Format(d) : null;
    }

    private static double? EvaluateExpression(string expr)
    {
        // Tokenize: numbers become doubles, operators and parentheses stay chars.
        // A '+' or '-' at the start or after '(' gets an implicit 0 in front; right after another
        // operator it signs the number that follows, so 2 * -3 is -6.
        var tokens = new List<object>();
        int i = 0;
        while (i < expr.Length)
        {
            char ch = expr[i];
            if (ch == ' ') { i++; continue; }
            // Only a '+' or '-' directly after another operator and directly before a digit or '.'
            // is read as part of the number, e.g. in "2*-3" the token is -3.
            bool signed = ch is '+' or '-' && tokens.Count > 0 && tokens[^1] is char prior && prior is '+' or '-' or '*' or '/' or '%' or '^'
                          && i + 1 < expr.Length && (char.IsDigit(expr[i + 1]) || expr[i + 1] == '.');
            if (char.IsDigit(ch) || ch == '.' || signed)
            {
                int start = i;
                if (signed) i++;
                while (i < expr.Length && (char.IsDigit(expr[i]) || expr[i] == '.')) i++;
                // Digits and dots are consumed greedily, so "1.2.3" fails to parse and the whole
                // expression is rejected.
                if (!double.TryParse(expr.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    return null;
                tokens.Add(number);
                continue;
            }

            if (ch is '(' or ')')
            {
                tokens.Add(ch);
            }
            else if (ch is '+' or '-' or '*' or '/' or '%' or '^')
            {
                // A leading sign, or one after '(', becomes a binary operation on 0, so "-5" is
                // evaluated as 0-5.
                if (ch is '+' or '-' &&
                    (tokens.Count == 0 || tokens[^1] is char prev && (prev == '(' || prev is '+' or '-' or '*' or '/' or '%' or '^')))
                    tokens.Add(0d);
                tokens.Add(ch);
            }
            else
            {
                // Any character other than digits, '.', spaces, parentheses and the six operators
                // rejects the expression.
                return null;
            }
            i++;
        }

        // Shunting-yard to postfix; '^' is right-associative.
        var output = new List<object>();
        var ops = new Stack<char>();
        foreach (var token in tokens)
        {
            if (token is double) { output.Add(token); continue; }
            char op = (char)token;
            if (op == '(')
            {
                ops.Push(op);
            }
            else if (op == ')')
            {
                while (ops.Count > 0 && ops.Peek() != '(') output.Add(ops.Pop());
                // A ')' with no matching '(' on the stack rejects the expression.
                if (ops.Count == 0) return null;
                ops.Pop();
            }
            else
            {
                // Operators of higher precedence are popped first, and equal precedence is popped
                // only for left-associative operators, so 8-3-2 is (8-3)-2 = 3 while 2^3^2 is
                // 2^(3^2) = 512.
                while (ops.Count > 0 && ops.Peek() != '(' &&
                       (OperatorPrecedence(ops.Peek()) > OperatorPrecedence(op) ||
                        OperatorPrecedence(ops.Peek()) == OperatorPrecedence(op) && op != '^'))
                    output.Add(ops.Pop());
                ops.Push(op);
            }
        }
        while (ops.Count > 0)
        {
            char op = ops.Pop();
            // Any '(' left here was never closed, so the expression is rejected.
            if (op is '(' or ')') return null;
            output.Add(op);
        }

        var stack = new Stack<double>();
        foreach (var token in output)
        {
            if (token is double value) { stack.Push(value); continue; }
            // Every operator is binary here; with fewer than two operands available, as in "2+",
            // evaluation fails.
            if (stack.Count < 2) return null;
            double right = stack.Pop();
            double left = stack.Pop();
            switch ((char)token)
            {
                case '+': stack.Push(left + right); break;
                case '-': stack.Push(left - right); break;
                case '*': stack.Push(left * right); break;
                case '/':
                    // Division by zero returns null instead of producing Infinity.
                    if (right == 0) return null;
                    stack.Push(left / right);
                    break;
                // As a binary operator '%' means left percent of right, e.g. 20 % 50 gives 10.
                case '%': stack.Push(left * right / 100); break;
                case '^': stack.Push(Math.Pow(left, right)); break;
                default: return null;
            }
        }
        // Leftover values, as from two numbers with no operator between them, leave more than one
        // item and yield null.
        return stack.Count == 1 ? stack.Pop() : null;
    }

    // ---------- Unit / temperature conversion ----------

    [GeneratedRegex(@"^\s*([-+]?\d*\.?\d+)\s*([a-zA-Z°]+)\s+(?:in|to|as)\s+([a-zA-Z°]+)\s*$")]
    private static partial Regex ConvertPattern();

    private static string? TryConvert(string expr)
    {
        var m = ConvertPattern().Match(expr);
        // The regex takes a signed number, a unit word, "in", "to" or "as", and a second unit
        // word; any other shape falls through to the math path.
        if (!m.Success || !double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            return null;
        var from = m.Groups[2].Value.ToLowerInvariant();
        var to = m.Groups[3].Value.ToLowerInvariant();

        if (Temps.Contains(from) || Temps.Contains(to))
        {
            // Temperatures go through Celsius, e.g. "212 f to c" gives (212-32)*5/9 = 100 and then
            // 100; an unknown unit on either side gives null.
            if (ToC(value, from) is not { } c || FromC(c, to) is not { } r) return null;
            return Format(r);
        }

        // Both names must be known and in the same category; mixing categories such as length and
        // mass yields null.
        if (!Units.TryGetValue(from, out var f) || !Units.TryGetValue(to, out var t) || f.Cat != t.Cat)
            return null;
        // Value times the source factor gives the category's base unit, and dividing by the target
        // factor converts out of it, e.g. 2 km to mm is 2*1000/0.001 = 2000000.
        return Format(value * f.Factor / t.Factor);
    }
    /// <summary>
    /// Returns null for any name it does not know, which makes a mixed temperature and
    /// non-temperature conversion fail.
    /// </summary>
    private static double? ToC(double v, string unit) => unit switch
    {
        "c" or "celsius" or "°c" => v,
        "f" or "fahrenheit" or "°f" => (v - 32) * 5 / 9,
        "k" or "kelvin" or "°k" => v - 273.15,
        _ => null
    };

    private static double? FromC(double v, string unit) => unit switch
    {
        "c" or "celsius" or "°c" => v,
        "f" or "fahrenheit" or "°f" => v * 9 / 5 + 32,
        "k" or "kelvin" or "°k" => v + 273.15,
        _ => null
    };

    /// <summary>
    /// Each category maps names to a factor relative to one base unit, so any two names in the same
    /// category convert via one multiply and one divide.
    /// </summary>
    private static Dictionary<string, (string, double)> BuildUnits()
    {
        // The case-insensitive comparer lets the lowercased input still find entries spelled with
        // capitals, such as "kB".
        var map = new Dictionary<string, (string, double)>(StringComparer.OrdinalIgnoreCase);
        // A name given twice keeps the last factor and category, because the indexer overwrites.
        void Add(string cat, double f, params string[] names) { foreach (var n in names) map[n] = (cat, f); }

        // length -> metre
        Add("m", 0.001, "mm", "millimeter", "millimetre");
        Add("m", 0.01, StringTable.CachedString758(), StringTable.CachedString759(), StringTable.CachedString760());
        Add("m", 1, StringTable.CachedString761(), StringTable.CachedString762(), StringTable.CachedString763(), StringTable.CachedString764(), StringTable.CachedString765());
        Add("m", 1000, "km", "kilometer", "kilometre");
        Add("m", 0.0254, StringTable.CachedString769(), StringTable.CachedString770(), StringTable.CachedString771());
        Add("m", 0.3048, StringTable.CachedString772(), StringTable.CachedString773(), StringTable.CachedString774());
        Add("m", 0.9144, StringTable.CachedString775(), StringTable.CachedString776(), StringTable.CachedString777());
        Add("m", 1609.344, StringTable.CachedString778(), StringTable.CachedString779(), StringTable.CachedString780());

        // mass -> gram
        Add("kg", 0.001, StringTable.CachedString781(), StringTable.CachedString782(), StringTable.CachedString783());
        Add("kg", 1, StringTable.CachedString785(), StringTable.CachedString786(), StringTable.CachedString787());
        Add("kg", 1000, StringTable.CachedString788(), StringTable.CachedString789(), StringTable.CachedString790());
        Add("kg", 28.349523125, StringTable.CachedString791(), StringTable.CachedString792(), StringTable.CachedString793());
        Add("kg", 453.59237, StringTable.CachedString794(), StringTable.CachedString795(), StringTable.CachedString796(), StringTable.CachedString797());
        Add("kg", 6350.29318, StringTable.CachedString798(), StringTable.CachedString799(), StringTable.CachedString800());

        // volume -> l
        Add("l", 0.001, "ml", "milliliters", "millilitre");
        Add("l", 1, StringTable.CachedString805(), StringTable.CachedString806(), StringTable.CachedString807(), StringTable.CachedString808(), StringTable.CachedString809());
        Add("l", 0.00492892159, StringTable.CachedString810(), StringTable.CachedString811(), StringTable.CachedString812());
        Add("l", 0.0147867648, StringTable.CachedString813(), StringTable.CachedString814(), StringTable.CachedString815());
        Add("l", 0.0295735296, StringTable.CachedString816(), StringTable.CachedString817(), StringTable.CachedString818());
        Add("l", 0.2365882365, StringTable.CachedString819(), StringTable.CachedString820());
        Add("l", 0.473176473, StringTable.CachedString697(), StringTable.CachedString821(), StringTable.CachedString822());
        Add("l", 0.946352946, StringTable.CachedString823(), StringTable.CachedString824(), StringTable.CachedString825());
        Add("l", 3.785411784, StringTable.CachedString826(), StringTable.CachedString827(), StringTable.CachedString828());
        Add("B", 1000, "kB", "kilobytes", "KBs");
        Add("B", 1_000_000, StringTable.CachedString833(), StringTable.CachedString834(), StringTable.CachedString835());
        Add("B", 1_000_000_000, StringTable.CachedString836(), StringTable.CachedString837(), StringTable.CachedString838());
        Add("B", 1_000_000_000_000, StringTable.CachedString839(), StringTable.CachedString840(), StringTable.CachedString841());

        return map;
    }

    /// <summary>
    /// Anything not listed, including '+' and '-', gets the lowest precedence of 1.
    /// </summary>
    internal static int OperatorPrecedence(char op) => op switch { '^' => 3, '*' or '/' or '%' => 2, _ => 1 };

    private static string Format(double value)
    {
        // Values indistinguishable from an integer print as one.
        if (Math.Abs(value - Math.Round(value)) < 1e-9 && Math.Abs(value) < 1e15)
            return ((long)Math.Round(value)).ToString(CultureInfo.InvariantCulture);
        // Small magnitudes use scientific notation with up to ten fraction digits, e.g. 0.05
        // prints as "5E-2", while 2.5 prints as "2.5".
        return value.ToString(Math.Abs(value) < 0.1 ? "0.##########E0" : "0.##########", CultureInfo.InvariantCulture);
    }
}
