using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;

namespace Quavarel
{
  public static class KoTextTools
  {
    #region Zip Utilities
    /// <summary>
    /// Compresses a string so the save file is much smaller. Use Unzip() to inflate the string back into json. Your base64 encoding is never destroyed.
    /// </summary>
    /// <param name="text">Text to compress.</param>
    /// <returns>The zipped and base64 string.</returns>
    public static string Zip(string text)
    {
      // Zip the JSON
      byte[] bytes = Encoding.UTF8.GetBytes(text);
      var memoryStream = new MemoryStream();
      var gZipOutputStream = new GZipOutputStream(memoryStream);

      gZipOutputStream.Write(bytes, 0, bytes.Length);
      // The memory stream must not be owned by the gzip stream here, so that Close flushes the
      // gzip trailer but leaves the memory stream open for the read below.
      gZipOutputStream.IsStreamOwner = false;
      gZipOutputStream.Close();

      // Now convert to base64
      memoryStream.Seek(0, SeekOrigin.Begin);
      // The length is read only after Close, because the footer is written only then and the data
      // would otherwise be cut short.
      var outBuffer = new byte[memoryStream.Length];
      memoryStream.Read(outBuffer, 0, outBuffer.Length);

      return Convert.ToBase64String(outBuffer);
    }


    /// <summary>
    /// Decompresses a string. Base 64 decoding is additionally handled.
    /// </summary>
    /// <param name="text">Text to decompress.</param>
    /// <returns>Decompressed text</returns>
    public static string Unzip(string text)
    {
      byte[] bytes = System.Convert.FromBase64String(text);
      MemoryStream memoryStream = new MemoryStream(bytes);

      var gZipInputStream = new GZipInputStream(memoryStream);

      // 2kbs at a time...
      var data = new byte[2048];
      var charArray = new char[2048];
      // A stateful Decoder is used because a multi-byte UTF-8 character can be split between two
      // 2048-byte reads. Decoding each chunk on its own would corrupt that character.
      var decoder = System.Text.Encoding.UTF8.GetDecoder();
      var sb = new StringBuilder();

      // Until we've read all bytes
      while (true)
      {

        // read a few kb's worth
        var readSize = gZipInputStream.Read(data, 0, data.Length);

        // If end of stream, we're done
        if (readSize == 0)
          break;

        // Bytes left over from the previous chunk can make this chunk decode to more than 2048
        // chars, so charArray is grown when needed.
        int charCount = decoder.GetCharCount(data, 0, readSize);
        if (charArray.Length < charCount)
          charArray = new char[charCount];
        int charLen = decoder.GetChars(data, 0, readSize, charArray, 0);
        sb.Append(charArray, 0, charLen);
      }
      return sb.ToString();
    }


    /// <summary>
    /// This is a round-trip self-check that logs the size change and any mismatch.
    /// </summary>
    public static bool TestSharpZipLib ()
   {
     bool toReturn = true;
     string inString = "This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n" +
"This is a string to compress\n";

      string zip = Zip (inString);
      Debug.LogFormat ("length change {0}->{1}", inString.Length, zip.Length);
      string outStr = Unzip (zip);
      if (outStr != inString)
      {
        Debug.LogError("string compression/decompression did not work. compressed=\n" + zip + "\n\nRecovered=\n" + outStr);
      }

     // It always returns true. A failed round-trip shows up only in the error log.
     return toReturn;
   }
    #endregion

  }
} // End of Quavarel namespace
