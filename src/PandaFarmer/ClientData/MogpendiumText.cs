/*
 * Expands the inline markup in game text into plain strings. Render copies ordinary characters and
 * hands the body of each balanced <...> tag to Evaluate. Evaluate parses the tag as a function
 * call, resolves its arguments through Value and Split, and renders its output again, so tags nest
 * to any depth up to a fixed limit. Sheet text comes from the supplied delegate, and named values
 * come from the parameter map. Anything that cannot be evaluated comes out as a bracketed
 * placeholder rather than an exception.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace PandaFarmer.ClientData;

/// <summary>
/// The sheet delegate takes a sheet name, row and column and returns raw marked-up text; parameters
/// are checked by exact name before an argument is rendered as markup.
/// </summary>
internal sealed class MogpendiumText(
    Func<string, uint, int, string> sheet,
    IReadOnlyDictionary<string, string> parameters)
{
    internal string Render(string text, int depth = 0)
    {
        // Depth rises by one per tag level and per nested sheet render, so self-referencing sheet
        // text ends here instead of recursing without bound.
        if (depth > 20)
            return "[text recursion limit]";

        var result = new StringBuilder();
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] != '<')
            {
                result.Append(text[i]);
                continue;
            }

            // Finds the matching '>' by counting nested '<' pairs, ignoring everything inside
            // [...], so "<if([a>1],x,y)>" is not closed by the '>' in the condition.
            var end = i + 1;
            var nested = 1;
            var brackets = 0;
            for (; end < text.Length; end++)
            {
                if (text[end] == '[')
                    brackets++;
                if (text[end] == ']')
                    brackets--;
                if (brackets != 0)
                    continue;

                if (text[end] == '<')
                    nested++;
                if (text[end] == '>' && --nested == 0)
                    break;
            }

            // An unterminated tag is copied as-is with the rest of the text, and scanning stops.
            if (end == text.Length)
            {
                result.Append(text[i..]);
                break;
            }

            // Setting i to the closing '>' lets the loop's increment resume just after the tag.
            result.Append(Evaluate(text[(i + 1)..end], depth + 1));
            i = end;
        }

        return result.ToString();
    }

    private string Evaluate(string expression, int depth)
    {
        // A non-numeric resolved value makes Parse throw, which the catch turns into the
        // unresolved placeholder.
        uint Number(string value) => uint.Parse(Value(value),
            System.Globalization.CultureInfo.InvariantCulture);

        string Value(string value) =>
            parameters.TryGetValue(value, out var bound) ? bound : Render(value, depth);

        try
        {
            if (expression == "br")
                return Environment.NewLine;

            var open = expression.IndexOf('(');
            if (open < 0 || !expression.EndsWith(')'))
                return $"[unresolved:{expression}]";

            var function = expression[..open];
            var arguments = Split(expression[(open + 1)..^1]);
            if (function == "if")
            {
                // The condition must be the whole bracketed first argument. Example: "[lnum1>=2]"
                // with lnum1 bound to "3" gives 3 >= 2, which is true, so argument 1 is returned.
                var condition = Regex.Match(arguments[0], @"^\[(.+?)(==|!=|>=|<=|>|<)(.+)\]$");
                if (!condition.Success)
                    return "[unresolved condition]";
                var left = Number(condition.Groups[1].Value);
                var right = Number(condition.Groups[3].Value);
                var truth = condition.Groups[2].Value switch
                {
                    "==" => left == right,
                    "!=" => left != right,
                    ">=" => left >= right,
                    "<=" => left <= right,
                    ">" => left > right,
                    _ => left < right
                };
                return Value(arguments[truth ? 1 : 2]);
            }

            if (function == "num")
                return Value(arguments[0]);
            if (function == "switch")
            {
                // Index 1 selects arguments[1]; 0 or past the end yields the placeholder, and a
                // value above int.MaxValue casts negative and fails the same test.
                var index = (int)Number(arguments[0]);
                return index > 0 && index < arguments.Count ? Value(arguments[index]) : "[unresolved switch]";
            }

            if (function is "head" or "caps" or "lower")
                return Value(arguments[0]);
            // Styling tags contribute no text at all.
            if (function is "color" or "edgecolor" or "italic")
                return "";

            // Any function ending in "noun" reads column 0 of the sheet named by argument 0, at
            // the row given by argument 2.
            if (function.EndsWith("noun", StringComparison.Ordinal))
                return sheet(arguments[0], Number(arguments[2]), 0);

            if (function == "sheet")
            {
                var rendered = sheet(arguments[0], Number(arguments[1]),
                    arguments.Count > 2 ? (int)Number(arguments[2]) : 0);
                if (arguments.Count <= 3)
                    return Render(rendered, depth);

                // Arguments from index 3 on are bound in order, so argument 3 becomes lnum1/lstr1
                // and argument 4 becomes lnum2/lstr2. The child renderer sees only these bindings,
                // not the outer parameters.
                var bindings = new Dictionary<string, string>();
                for (var i = 3; i < arguments.Count; i++)
                {
                    var value = Value(arguments[i]);
                    bindings[$"lnum{i - 2}"] = value;
                    bindings[$"lstr{i - 2}"] = value;
                }

                return new MogpendiumText(sheet, bindings).Render(rendered, depth);
            }

            if (function == "string")
                return Value(arguments[0]);
        }
        catch (Exception)
        {
        }

        // Reached for unknown functions and for any exception above, such as a failed parse or a
        // missing argument index.
        return $"[unresolved:{expression}]";
    }

    /// <summary>
    /// Splits on top-level commas only. Example: "a,&lt;x(b,c)&gt;,[d,e]" gives "a",
    /// "&lt;x(b,c)&gt;" and "[d,e]". An empty source still yields one empty part.
    /// </summary>
    private static List<string> Split(string source)
    {
        var parts = new List<string>();
        var grouping = 0;
        var brackets = 0;
        var start = 0;
        for (var i = 0; i < source.Length; i++)
        {
            if (source[i] == '[')
                brackets++;
            if (source[i] == ']')
                brackets--;
            if (brackets == 0)
            {
                if (source[i] is '(' or '<')
                    grouping++;
                if (source[i] is ')' or '>')
                    grouping--;
            }

            if (source[i] != ',' || grouping != 0 || brackets != 0)
                continue;
            parts.Add(source[start..i]);
            start = i + 1;
        }

        parts.Add(source[start..]);
        return parts;
    }
}
