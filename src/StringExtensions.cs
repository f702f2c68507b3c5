/*
 * String helpers used by the table formatter, chiefly splitting text on newlines and wrapping a
 * line to a width at spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ScrapValueDetector;

internal static class StringExtensions
{
    public static string PadMiddle(this string str, int totalWidth)
    {
        return str.PadLeft(totalWidth / 2).PadRight(totalWidth);
    }

    /// <summary>
    /// N.B.: Cheeky Extension!
    /// </summary>
    public static string Repeat(this char charToRepeat, int repeat)
    {
        return new string(charToRepeat, repeat);
    }

    public static string Repeat(this string stringToRepeat, int repeat)
    {
        var sb = new StringBuilder(repeat * stringToRepeat.Length);
        for (int i = 0; i < repeat; i++)
        {
            sb.Append(stringToRepeat);
        }
        return sb.ToString();
    }

    public static string[] SplitLines(this string str)
    {
        // Splits on '\n' only, so a '\r' before it stays in the line.
        return str.Split('\n');
    }

    public static string[] WrapLines(this string str, int maxWidth)
    {
        // This is only a capacity estimate: 25 characters at width 10 reserves 3 entries.
        var list = new List<string>((int)Math.Ceiling((float)str.Length / maxWidth));
        var span = str.AsSpan();

        while (span.Length > maxWidth) {
            // Example: "hello world foo" at width 8 breaks at the space at index 5, giving
            // "hello"; then " world f" breaks at index 6, giving "world"; the tail is "foo".
            int pos = span.Slice(0, maxWidth).LastIndexOf(' ');
            // No space, or a space only at index 0, forces a hard break at exactly maxWidth
            // characters.
            if (pos <= 0)
            {
                // break the line at max width
                pos = maxWidth;
            }
            else
            {
                // break after last whitespace
                pos = Math.Min(pos, maxWidth);
            }

            // split line and trim:
            var line = span.Slice(0, pos);
            span = span.Slice(pos, span.Length - pos);
            list.Add(line.Trim().ToString());
        }

        // add the tail as a new line:
        list.Add(span.Trim().ToString());

        return list.ToArray();
    }
}
