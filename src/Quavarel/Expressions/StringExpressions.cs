namespace Quavarel.Expressions
{
    public static class StringExpressions
    {
        /// <summary>
        /// Substitutes the arguments into the {0}, {1}... placeholders, as string.Format does.
        /// </summary>
        public static string CTSubs(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
