/*
 * Renders a header and rows of text as a box-drawing table, one string per output line, for the
 * plugin log. FormatBoxTable sizes the table from the longest header or row and clamps that width
 * between the given bounds. A private formatter holding that width then builds the top border, the
 * centered header, a separator, one left-aligned line per wrapped row piece, and the footer. Rows
 * are split on newlines and each piece is wrapped to the content width, but the header is never
 * wrapped. Output is lazy, so nothing is built until the sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ScrapValueDetector;

internal static class BoxTableFormatter
{
    public static IEnumerable<string> FormatBoxTable(string header, string[] rows, int minWidth, int maxWidth)
    {
        // Width counts whole rows before newline splitting, so a multi-line row sizes the table by
        // its full length; an empty rows array falls back to the header alone.
        int longestLine = Math.Max(header.Length, rows.Length != 0 ? rows.Max(row => row.Length) : 0);
        // Example: a longest line of 30 with bounds 40..80 gives 34, which is clamped up to 40 and
        // leaves 36 content columns.
        int tableWidth = Math.Clamp(longestLine + BoxTableFormatterInternal.HORIZONTAL_PADDING, minWidth, maxWidth);
        var formatter = new BoxTableFormatterInternal(tableWidth);
        int contentWidth = formatter.ContentWidth;

        yield return formatter.FormatTableTop();
        yield return formatter.FormatTableHeader(header);
        yield return formatter.FormatTableSeparator();
        foreach (var row in rows)
        {
            // An empty row still yields one blank table line, since splitting and then wrapping an
            // empty string each give one empty piece.
            foreach (var line in row.SplitLines())
            {
                foreach (var wrapped in line.WrapLines(contentWidth))
                {
                    yield return formatter.FormatTableRow(wrapped);
                }
            }
        }
        yield return formatter.FormatTableFooter();
    }

    private class BoxTableFormatterInternal
    {
        /// <summary>
        /// Total width in characters, including both border characters; it is fixed for the life of
        /// the formatter.
        /// </summary>
        private int tableWidth;

        public const int HORIZONTAL_PADDING = 4; // A border and a space on each side of the content.

        public BoxTableFormatterInternal(int tableWidth)
        {
            this.tableWidth = tableWidth;
        }

        /// <summary>
        /// Content width without borders and horizontal padding on each side.
        /// So for instance, total table width of 10 chars will result in width
        /// of 6 for content, e.g. "│ abcdef │", not accounting for spaces in-between
        /// given text. 
        /// </summary>
        public int ContentWidth => tableWidth - HORIZONTAL_PADDING;

        public string FormatTableTop()
        {
            return FormatSimpleRepeat('╒', '═', '╕');
        }

        public string FormatTableHeader(string text)
        {
            return FormatTableRowCentered('│', text, '│');
        }

        public string FormatTableSeparator()
        {
            return FormatSimpleRepeat('╞', '═', '╡');
        }

        public string FormatTableFooter()
        {
            return FormatSimpleRepeat('╘', '═', '╛');
        }

        public string FormatTableRow(string text)
        {
            return FormatTableRowLeftAligned('│', text, '│');
        }

        private string FormatSimpleRepeat(char start, char middle, char end)
        {
            var sb = new StringBuilder(tableWidth);
            sb.Append(start);
            // Fills tableWidth - 2 columns between the corner characters, so the borders match the
            // width of content rows.
            for (int i = 0, length = tableWidth - 2; i < length; i += 1)
            {
                sb.Append(middle);
            }
            sb.Append(end);
            return sb.ToString();
        }

        private string FormatTableRowCentered(char start, string middle, char end)
        {
            var sb = new StringBuilder(tableWidth);
            sb.Append(start);

            sb.Append(' ');
            // Odd leftover space goes to the right: a content width of 36 and a 5-character header
            // give 15 spaces before it and 16 after.
            int leftIndent = (ContentWidth - middle.Length) / 2;
            // A header wider than the content area is appended without padding, so that line runs
            // past the right border.
            if (leftIndent < 0)
            {
                sb.Append(middle);
            }
            else
            {
                for (int i = 0; i < leftIndent; i += 1)
                {
                    sb.Append(' ');
                }
                sb.Append(middle);
                for (int i = leftIndent + middle.Length; i < ContentWidth; i += 1)
                {
                    sb.Append(' ');
                }
            }
            sb.Append(' ');

            sb.Append(end);
            return sb.ToString();
        }

        private string FormatTableRowLeftAligned(char start, string middle, char end)
        {
            var sb = new StringBuilder(tableWidth);
            sb.Append(start);

            sb.Append(' ');
            sb.Append(middle);
            // Pads up to the content width, and a longer piece gets no padding; FormatBoxTable
            // wraps rows first so that they fit.
            for (int i = middle.Length; i < ContentWidth; i += 1)
            {
                sb.Append(' ');
            }
            sb.Append(' ');

            sb.Append(end);
            return sb.ToString();
        }
    }
}
