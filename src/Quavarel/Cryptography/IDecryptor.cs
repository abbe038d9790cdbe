/*
 * A contract for turning one string into another by decrypting it.
 */
namespace Quavarel.Cryptography
{
    public interface IDecryptor
    {
        string Decrypt(string data);
    }
}
