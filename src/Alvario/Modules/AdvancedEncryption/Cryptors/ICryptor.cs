namespace Alvario.Modules.AdvancedEncryption.Cryptors
{
    /// <summary>
    /// Low-level AES operations on bytes, strings and files.
    /// </summary>
    public interface ICryptor
    {
        /// <summary>
        /// Decrypts the given bytesToBeDecrypted with the given passwordBytes.
        /// </summary>
        /// <param name="bytesToBeDecrypted" type="System.Byte[]">
        ///     <para>
        ///          The bytes that shall be decrypted.
        ///     </para>
        /// </param>
        /// <param name="passwordBytes" type="System.Byte[]">
        ///     <para>
        ///          The byte-encoded password that should be used for decryption.
        ///     </para>
        /// </param>
        /// <returns name="decryptedBytes" type="System.Byte[]">
        ///     <para>
        ///          The decrypted bytes.
        ///     </para>
        /// </returns>
        byte[] Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes);

        /// <summary>
        /// Encrypts the passed bytes using the passwordBytes.
        /// </summary>
        /// <param name="bytesToBeEncrypted" type="System.Byte[]">
        ///     <para>
        ///          The bytes that should be encrypted.
        ///     </para>
        /// </param>
        /// <param name="passwordBytes" type="System.Byte[]">
        ///     <para>
        ///          The password bytes that should be used for encryption.
        ///     </para>
        /// </param>
        /// <returns name="encryptedBytes" type="System.Byte[]">
        ///     <para>
        ///          The encrypted bytes.
        ///     </para>
        /// </returns>
        byte[] Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes);

        /// <summary>
        /// Decrypts the given text and optionally decompresses the result.
        /// </summary>
        /// <param name="text" type="System.String">
        /// <para>
        ///          The text that should be decrypted.
        /// </para>
        /// </param>
        /// <param name="password" type="System.String">
        /// <para>
        ///         The password that should be used.
        /// </para>
        /// </param>
        /// <param name="decompressText" type="System.Boolean">
        /// <para>
        ///         Whether the decrypted text should be decompressed.
        /// </para>
        /// </param>
        /// <returns name="decryptedText" type="System.String">
        /// <para>
        ///         The decrypted text.
        /// </para>
        /// </returns>
        string DecryptString (string text, string password, bool decompressText = true);

        /// <summary>
        /// Optionally compresses the given text and encrypts it.
        /// </summary>
        /// 
        /// <param name="text" type="System.String">
        /// <para>
        ///          The text that should be encrypted.
        /// </para>
        /// </param>
        /// <param name="password" type="System.String">
        /// <para>
        ///         The password that should be used for encryption.
        /// </para>
        /// </param>
        /// <param name="compressText" type="System.Boolean">
        /// <para>
        ///         Whether the text should be compressed before encryption.
        /// </para>
        /// </param>
        /// <returns name="encryptedText" type="System.String">
        /// <para>
        ///         The encrypted text.
        /// </para>
        /// </returns>
        string EncryptString (string text, string password, bool compressText = true);
        
        byte[] EncryptFile(string filePath, string password);

        byte[] DecryptFile(string filePath, string password);
    }
}
