/*
 * A contract for turning one string into its encrypted string form.
 */
namespace Quavarel.Cryptography
{
    public interface IEncryptor
    {
        string Encrypt(string data);
    }
}
