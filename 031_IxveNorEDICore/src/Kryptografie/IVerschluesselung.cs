/*
 * Contract for encrypting and decrypting strings with a caller-held vector, creating such vectors,
 * and hashing licence keys.
 */
namespace IxveNor.EDI.Core.Kryptografie
{
    public interface IVerschlüsselung
    {
        string Verschlüsseln(string eingabe, byte[] vector);
        string Entschlüsseln(string eingabe, byte[] vector);
        byte[] GeneriereVector();
        string ErzeugeHash(string lizenzKey);
    }
}
