using System;

namespace Quavarel.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Parses a value name (or number); throws ArgumentException for an unknown name.
        /// </summary>
        public static T GetEnum<T>(string value, bool ignoreCase) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }
    }
}
