// Stand-in for the Lumina library: a sheet text, kept with its macros as written.
using System.Text;

namespace Lumina.Text.ReadOnly;

public readonly struct ReadOnlySeString(string macroString)
{
    public string ToMacroString() => macroString;

    /// <summary>The text with its macros dropped, nested ones included, and &lt;br&gt; as a line break.</summary>
    public override string ToString()
    {
        var text = new StringBuilder();
        int macros = 0, conditions = 0;
        for (var i = 0; i < macroString.Length; i++)
        {
            var c = macroString[i];
            if (macros == 0 && macroString.AsSpan(i).StartsWith("<br>"))
            {
                text.Append('\n');
                i += 3;
            }
            else if (macros > 0 && c is '[' or ']')
                conditions += c == '[' ? 1 : -1;
            else if (conditions == 0 && c == '<')
                macros++;
            else if (conditions == 0 && c == '>' && macros > 0)
                macros--;
            else if (macros == 0)
                text.Append(c);
        }

        return text.ToString();
    }
}
