/*
 * Extension methods that wrap a string in rich-text tags, where each named color method passes a
 * fixed hex value to colorize. Calls chain, each adding an outer tag, so "a".red().bold() gives a
 * bold tag around a color tag around "a".
 */
namespace Quavarel.Extensions.RichString
{	
	public static class RichString
	{		
		public static string red(this string str)
		{
			return colorize(str, "C92E36");
		}
		
		public static string blue(this string str)
		{
			return colorize(str, "18608C");
		}

		public static string aqua(this string str)
		{
			return colorize(str, "2196DE");
		}

		public static string purple(this string str)
		{
			return colorize(str, "4C1BA1");
		}

		public static string orange(this string str)
		{
			return colorize(str, "BA720D");
		}
		
		public static string yellow(this string str)
		{
			return colorize(str, "F2FF00");
		}

		public static string green(this string str)
		{
			return colorize(str, "35753C");
		}

		public static string black(this string str)
		{
			return colorize(str, "000000");
		}

		public static string white(this string str)
		{
			return colorize(str, "FFFFFF");
		}

		public static string colorize(this string str, string color)
		{
			// The color is passed without a leading '#', which the format adds, and both values
			// are inserted without escaping.
			return string.Format("<color=\"#{0}\">{1}</color>", color, str);
		}

		public static string bold(this string str)
		{
			return string.Format("<b>{0}</b>", str);
		}

		public static string italics(this string str)
		{
			return string.Format("<i>{0}</i>", str);
		}

		public static string size(this string str, int size)
		{
			return string.Format("<size={0}>{1}</size>", size, str);
		}
	}
}
