using System.Text;

namespace PrideLin
{
    /// <summary>
    /// Stable string hashes, the same on every run and platform.
    /// </summary>
    public static class Hash
    {
        /// <summary>
        /// 32-bit FNV-1a over the UTF-8 bytes; null hashes like the empty string.
        /// </summary>
        public static uint StringToUInt(string text)
        {
            uint hash = 2166136261;
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);

            for (int i = 0; i < bytes.Length; i++)
            {
                hash = unchecked((hash ^ bytes[i]) * 16777619);
            }

            return hash;
        }
    }
}
