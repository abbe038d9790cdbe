using UnityEngine;
using System;

namespace Quavarel
{
  public static class KoRandomizer
  {


    /// <summary>
    /// Gets a random number between int.MinValue and int.MaxValue. Note that this is doesn't use System.Random because it is bad at it.
    /// </summary>
    /// <returns>Int between int.MinValue and int.MaxValue</returns>
    public static int Next()
    {
      // In Unity's int overload of Range, the maximum is exclusive, so int.MaxValue itself is
      // never returned.
      return UnityEngine.Random.Range(int.MinValue, int.MaxValue);
    }


    /// <summary>
    /// Gets a random number between Int64.MinValue and Int64.MaxValue. Note that this is doesn't use System.Random because it is bad at it.
    /// </summary>
    /// <returns>Long between Int64.MinValue and Int64.MaxValue</returns>
    public static long NextLong()
    {
      // Two 32-bit values are joined to make a 64-bit one, because Range has no long overload.
      int randomA = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
      int randomB = UnityEngine.Random.Range(int.MinValue, int.MaxValue);

      byte[] bytesA = BitConverter.GetBytes(randomA);
      byte[] bytesB = BitConverter.GetBytes(randomB);
      // The bytes of randomA become the first four bytes of the result. On a little-endian
      // platform, randomA therefore fills the low half and randomB the high half. Because randomB
      // can never be int.MaxValue, some high values cannot occur.
      byte[] both = new byte[] { bytesA[0], bytesA[1], bytesA[2], bytesA[3], bytesB[0], bytesB[1], bytesB[2], bytesB[3] };
      return BitConverter.ToInt64(both, 0);
    }


    /// <summary>
    /// Gets a random number between 0.0 and 1.0. Note that this is doesn't use System.Random because it is bad at it.
    /// </summary>
    /// <returns>Double between 0.0 and 1.0</returns>
    public static double NextDouble()
    {
      // Unity's value is a float in the inclusive range 0 to 1, so 1.0 can be returned and
      // precision is only single.
      return UnityEngine.Random.value;
    }


  } // End of class KoRandomizer
} // End of Quavarel namespace
