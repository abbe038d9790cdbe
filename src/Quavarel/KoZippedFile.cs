using System;

namespace Quavarel
{
    /// <summary>
    /// Zipped file wrapper class. Needed since we have store the binary data somewhere.
    /// </summary>
	public class KoZippedFile
	{
		/// <summary>
		/// Fields are public and start empty; the caller fills them after unpacking.
		/// </summary>
		public KoZippedFile ()
		{
		}

        /// <summary>
        /// File's name.
        /// </summary>
		public string name;

        /// <summary>
        /// File's size.
        /// </summary>
        public long size;

        /// <summary>
        /// File's creation date. Useful when trying to subclass and find and choose from
        /// different versions of the file.
        /// </summary>
        public DateTime creationTime;

        /// <summary>
        /// File's data stored as a byte array.
        /// </summary>
        public Byte[] data;

        /// <summary>
        /// File's original source, Where it is stored before de-serialization.
        /// </summary>
		public string source;
	}
}
