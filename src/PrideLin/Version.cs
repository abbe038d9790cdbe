using System;
using System.ComponentModel;
using System.Globalization;

namespace PrideLin
{
    /// <summary>
    /// A "major.minor.build" version packed in a uint as major &lt;&lt; 16 | minor &lt;&lt; 8 | build,
    /// so packed values order like versions and the build is the lowest byte (which the download
    /// cache masks out). Minor and build keep 8 bits, major 16. JSON reads and writes it as the
    /// "1.2.3" text.
    /// </summary>
    [TypeConverter(typeof(VersionConverter))]
    public struct Version : IEquatable<Version>
    {
        private uint value;

        public Version(string version)
        {
            value = 0;
            AsString = version;
        }

        public Version(uint version)
        {
            value = version;
        }

        public uint AsUInt
        {
            get { return value; }
            set { this.value = value; }
        }

        public uint Build
        {
            get { return value & 0xFF; }
            set { this.value = (this.value & 0xFFFFFF00) | (value & 0xFF); }
        }

        /// <summary>
        /// Missing or unreadable parts count as 0, and parts after the third are ignored.
        /// </summary>
        public string AsString
        {
            get { return ToString(); }
            set
            {
                string[] parts = (value ?? string.Empty).Split('.');
                uint[] numbers = new uint[3];

                for (int i = 0; i < numbers.Length && i < parts.Length; i++)
                {
                    uint.TryParse(parts[i].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]);
                }

                this.value = ((numbers[0] & 0xFFFF) << 16) | ((numbers[1] & 0xFF) << 8) | (numbers[2] & 0xFF);
            }
        }

        public static explicit operator Version(uint version)
        {
            return new Version(version);
        }

        public static bool operator ==(Version lhs, Version rhs)
        {
            return lhs.value == rhs.value;
        }

        public static bool operator !=(Version lhs, Version rhs)
        {
            return lhs.value != rhs.value;
        }

        public static bool operator >(Version lhs, Version rhs)
        {
            return lhs.value > rhs.value;
        }

        public static bool operator <(Version lhs, Version rhs)
        {
            return lhs.value < rhs.value;
        }

        public bool Equals(Version other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is Version && Equals((Version)obj);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", value >> 16, (value >> 8) & 0xFF, value & 0xFF);
        }
    }

    /// <summary>
    /// Converts a Version to and from its "1.2.3" text, and from a packed number.
    /// </summary>
    public class VersionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(long) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return new Version((string)value);
            }

            if (value is long)
            {
                return new Version((uint)(long)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
