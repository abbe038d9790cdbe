using System;
using UnityEngine;

namespace Quavarel
{
  /// <summary>
  /// Class with generic math helper functions.
  /// </summary>
  public static class KoMathTools
  {

    /// <summary>
    /// Swaps from Big to Little Endian and back. Basically just shifts bytes around to flip from MSB first vs LSB first.
    /// </summary>
    public static uint SwapEndianness(uint x)
    {
      // Each byte is masked out and moved to its mirrored position, so 0x11223344 becomes
      // 0x44332211. The masked parts never overlap, so adding them gives the same result as OR-ing
      // them.
      return ((x & 0x000000ff) << 24) + ((x & 0x0000ff00) << 8) + ((x & 0x00ff0000) >> 8) + ((x & 0xff000000) >> 24);
    }


    /// <summary>
    /// Swaps from Big to Little Endian and back. Basically just shifts bytes around to flip from MSB first vs LSB first.
    /// </summary>
    public static int SwapEndianness(int x)
    {
      // The top byte goes through uint first so the right shift is logical. An arithmetic shift of
      // a negative int would fill the result with sign bits.
      return ((x & 0x000000ff) << 24) + ((x & 0x0000ff00) << 8) + ((x & 0x00ff0000) >> 8) + (int)((uint)(x & unchecked((int)0xff000000)) >> 24);
    }


    /// <summary>
    /// Stores or retrieves a value by performing an XOR against it. Useful for storing local data in a way
    /// that makes it slightly harder to cheat the value. It's security via obscurity. You need a key to
    /// store and retrieve the value. Just XOR against the value to store, and XOR a second time to retrieve.
    /// </summary>
    /// <param name="i">Value to obfuscate for storage or deobfuscate when you want to use it.</param>
    /// <param name="key">Secret key to use.</param>
    /// <returns>If i was passed in before, it returns the original value. If the value was deobfuscated and passed in
    /// ,the obfuscated value will be returned.</returns>
    public static int Obfuscate(int i, int key)
    {
      // XOR with the same key undoes itself, so this call both hides and restores a value. For
      // example, 5 ^ 3 = 6, and 6 ^ 3 = 5.
      return i ^ key;
    }

    /// <summary>
    /// Stores or retrieves a value by performing an XOR against it. Useful for storing local data in a way that makes
    /// it slightly harder to cheat the value. It's security via obscurity.
    /// You need a key to store and retrieve the value. Just do theSame XOR operation using the same key twice in a row
    /// to retrieve the original value.
    /// </summary>
    /// <param name="f">Value to obfuscate for storage or deobfuscate when you want to use it.</param>
    /// <param name="key">Secret key to use.</param>
    /// <returns>If f was passed in before, it returns the original value. If the value was deobfuscated and passed in
    /// ,the obfuscated value will be returned.</returns>
    public static float Obfuscate(float f, int key)
    {
      // Convert our float into an Int
      int i = BitConverter.ToInt32(BitConverter.GetBytes(f), 0);
      // The XOR works on the raw IEEE bits and not on the numeric value, so the float round-trips
      // exactly. The hidden value may read as NaN or infinity, and it must be passed back here
      // unchanged before it is used.
      i ^= key; // Obfuscate it with our key
      // Convert the Int back into a float and return it
      return BitConverter.ToSingle(BitConverter.GetBytes(i), 0);
    }


    /// <summary>
    /// Stores or retrieves a value by performing an XOR against it. Useful for storing local data in a way that makes
    /// it slightly harder to cheat the value. It's security via obscurity. You need a key to store and retrieve the 
    /// value. Just do the same XOR operation using the same key twice in a row to retrieve the original value.
    /// </summary>
    /// <param name="d">Value to obfuscate for storage or deobfuscate when you want to use it.</param>
    /// <param name="key">Secret key to use.</param>
    /// <returns>If d was passed in before, it returns the original value. If the value was deobfuscated and passed in
    /// ,the obfuscated value will be returned.</returns>
    public static double Obfuscate(double d, long key)
    {
      // Convert our double into a Long
      long l = BitConverter.ToInt64(BitConverter.GetBytes(d), 0);
      // As with the float version, the XOR is applied to the 64-bit pattern. The key is a long so
      // that the whole pattern gets masked.
      l ^= key; // Obfuscate it with our key
      // Convert the Long back into a double and return it
      return BitConverter.ToDouble(BitConverter.GetBytes(l), 0);
    }


    /// <summary>
    /// The IConvertible constraint does not force T to be an enum. Enum.GetValues throws at run
    /// time for a struct that is not an enum.
    /// </summary>
    public static void EnumForEach<T> (Action<T> action) where T : struct, IConvertible
    {
      var enumValues = Enum.GetValues(typeof(T));
      for (int x = 0; x < enumValues.Length; x++)
      {
        var enumValue = enumValues.GetValue(x);
        // This unboxes to the enum type itself, which works because GetValues returns boxed values
        // of T.
        action.Invoke((T)enumValue);
      }
    }



  }
} // End of Quavarel namespace
