namespace Alvario.Modules.AdvancedEncryption
{
    /// <summary>
    /// Password-based AES string and file encryption.
    /// </summary>
    public interface IAdvancedEncryptionModule : Core.IModule
    {
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        string Password { get; set; }

        /// <summary>
        /// Encrypts an UTF-8 encoded string using the configured AES standard encryption procedure.
        /// </summary>
        /// <param name="text" type="System.String">
        ///     <para>
        ///          The text that shall be encrypted.
        ///     </para>
        /// </param>
        /// <param name="password" type="System.String">
        ///     <para>
        ///          The password that shall be used for encryption.
        ///     </para>
        /// </param>
        /// <param name="compressText" type="System.Boolean">
        ///     <para>
        ///          Whether or not the string should be compressed before being encrypted.
        ///     </para>
        /// </param>
        /// <returns name="encryptedText" type="System.String">
        ///     <para>
        ///          The encrypted text encoded in .Base64.
        ///     </para>
        /// </returns>
        string EncryptString(string text, string password = "",
            bool compressText = false);

        /// <summary>
        /// Decrypts a .Base64 encoding string using the configured AES standard decryption procedure.
        /// </summary>
        /// <param name="text" type="System.String">
        ///     <para>
        ///          The text that shall be decrypted (in .Base64).
        ///     </para>
        /// </param>
        /// <param name="password" type="System.String">
        ///     <para>
        ///          The password that shall be used for decryption.
        ///     </para>
        /// </param>
        /// <returns name="decryptedText" type="System.String">
        ///     <para>
        ///          The decrypted text.
        ///     </para>
        /// </returns>
        string DecryptString(string text, string password = "", 
            bool decompressText = false);

        /// <summary>
        /// Encrypts a text file using the configured AES standard encryption procedure.
        /// </summary>
        /// <param name="filePath" type="System.String">
        ///     <para>
        ///          The path of the file that should be encrypted.
        ///     </para>
        /// </param>
        /// <param name="password" type="System.String">
        ///     <para>
        ///          The password that should be used for encryption.
        ///     </para>
        /// </param>
        /// <returns name="encryptedData" type="System.Byte[]">
        ///     <para>
        ///          The encrypted file in bytes.
        ///     </para>
        /// </returns>
        byte[] EncryptFile(string filePath, string password);

        /// <summary>
        /// Decrypts a formerly encrypted .encrypted file and reconstructs the former file.
        /// </summary>
        /// <param name="filePath" type="System.String">
        ///     <para>
        ///          The path to the .encrypted file.
        ///     </para>
        /// </param>
        /// <param name="password" type="System.String">
        ///     <para>
        ///          The password that should be used for decryption.
        ///     </para>
        /// </param>
        /// <returns name="decryptedData" type="System.Byte[]">
        ///     <para>
        ///          The decrypted file in bytes.
        ///     </para>
        /// </returns>
        byte[] DecryptFile(string filePath, string password);
    }
}
