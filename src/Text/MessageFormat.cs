/*
 * Static helpers for composite formatting and for measuring or shortening text to a pixel width.
 * Measuring uses a Graphics made from a window handle and disposed on each call; CutText searches
 * for the longest prefix that still fits once CutTextEnding is added.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace BackupAgent.Utils.Text
{
	/// <summary>
	/// Summary description for MessageFormat.
	/// </summary>
	public sealed class MessageFormat
	{
		/// <summary>
		/// Appended to each shortened CutText result and included in its width measurement, so
		/// changing it affects every caller.
		/// </summary>
		public static string CutTextEnding = "...";

		/// <summary>
		/// Placeholders {0}, {1}, ... are filled from args; an index beyond args makes AppendFormat
		/// throw FormatException.
		/// </summary>
		public static string Format(string format, object[] args)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(format, args);
			return sb.ToString();
		}

		public static string DoFormat(string format, object arg)
		{
			return Format(format, new object[] { arg });
		}

		public static string DoFormat(string format, object arg1, object arg2)
		{
			return Format(format, new object[] { arg1, arg2 });
		}

		public static string DoFormat(string format, object arg1, object arg2, object arg3)
		{
			return Format(format, new object[] { arg1, arg2, arg3 });
		}

		public static string DoFormat(string format, object arg1, object arg2, object arg3, object arg4)
		{
			return Format(format, new object[] { arg1, arg2, arg3, arg4 });
		}

		public static Size GetTextSize(string text, Font font, IntPtr hWnd)
		{
			// Null or empty text measures as zero without creating a Graphics.
			if (string.IsNullOrEmpty(text))
				return new Size(0, 0);
			using (Graphics g = Graphics.FromHwnd(hWnd))
			{
				Size size = g.MeasureString(text, font).ToSize();
				return size;
			}
		}

		public static Size GetTextSize(string text, Control control)
		{
			// Reading Handle creates the control's window if it does not exist yet.
			return GetTextSize(text, control.Font, control.Handle);
		}

		public static string CutText(string text, Font font, int maxWidth, IntPtr hWnd)
		{
			// Nothing fits in a non-positive width.
			if (string.IsNullOrEmpty(text) || maxWidth <= 0)
				return string.Empty;

			int minLength = 0;
			int maxLength = Math.Max(0, text.Length - 1);
			string textTmp = text;

			using (Graphics g = Graphics.FromHwnd(hWnd))
			{
				SizeF txtSize = g.MeasureString(text, font);
				Size iTxtSize = txtSize.ToSize();
				int textWidth = iTxtSize.Width;

				if (textWidth <= maxWidth)
					return text;

				// The first guess scales the length by the width ratio; e.g. 101 chars measuring
				// 200 px with maxWidth 100 gives 100*100/201 = 49.
				int length = Math.Min(maxWidth * maxLength / (textWidth + 1), maxLength);
				// Stops once the fitting and too-wide lengths are adjacent.
				while (minLength < maxLength - 1)
				{
					textTmp = text.Substring(0, length) + CutTextEnding;
					textWidth = g.MeasureString(textTmp, font).ToSize().Width;
					if (textWidth > maxWidth)
					{
						// Too wide: this length becomes the upper bound and the next try is
						// halfway down toward minLength.
						maxLength = length;
						length = (length + minLength) >> 1;
					}
					else if (textWidth < maxWidth)
					{
						minLength = length;
						// Grows toward the upper bound, by at least one, but never past the midpoint,
						// so the search cannot jump beyond a known-too-long length.
						length = Math.Min(Math.Max(length << 1, 1), (maxLength + length) >> 1);
					}
					else
					{
						// An exact width match ends the search, with textTmp as the result.
						break;
					}
				}
				// The last length tried may have been too wide; minLength is the longest that fit.
				if (textWidth > maxWidth)
					textTmp = text.Substring(0, minLength) + CutTextEnding;
			}
			return textTmp;
		}

		public static string CutText(string text, Control control, int maxWidth)
		{
			return CutText(text, control.Font, maxWidth, control.Handle);
		}
	}
}
