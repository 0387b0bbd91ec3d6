using System;
using JsonWorkaround;
using Newtonsoft.Json;
using UnityEngine;
using Alvario.Modules.Core;
using System.Linq;

namespace Alvario.Modules.ChecksumChecker
{
    /// <summary>
    /// Stores checksums by identifier and checks strings or files against them.
    /// </summary>
    public interface IChecksumCheckerModule : IModule
    {
        string JsonRepresentation { get; }

        void InitializeFromJson (string json);

        string GetChecksumById (string id);

        string GetChecksumByFile (string url);

        /// <summary>
        /// Adds a hash to the dictionary for integrity checking.
        /// </summary>
        /// <param name="identifier">Identifier.</param>
        /// <param name="fileUrl">File URL.</param>
        void AddHashForFile (string identifier, string fileUrl, string algorithm);

        void AddHashForString (string identifier, string content, string algorithm);

        /// <summary>
        /// Removes a hash from the repo.
        /// </summary>
        /// <param name="identifier">Identifier.</param>
        void RemoveHash (string identifier);

        /// <summary>
        /// Clears the hashes from the repo.
        /// </summary>
        void ClearHashes ();

        /// <summary>
        /// True when the hash of contentToHash matches the hash stored under the identifier.
        /// </summary>
        bool CheckString (string identifier, string contentToHash);

        /// <summary>
        /// Checks the file against its saved checksum.
        /// </summary>
        /// <returns><c>true</c>, if file was checked, <c>false</c> otherwise.</returns>
        /// <param name="fileUrl">File URL.</param>
        bool CheckFile (string fileUrl, string fileToCheck);

        /// <summary>
        /// Creates a hash from the input file.
        /// </summary>
        /// <returns>The hash.</returns>
        /// <param name="filePath">The path of the file.</param>
        string CreateHashFromFile (string filePath, string algorithm);

        /// <summary>
        /// Creates a hash from the specified string.
        /// </summary>
        /// <returns>The hash from string.</returns>
        /// <param name="toHash">String to hash.</param>
        string CreateHashFromString (string toHash, string algorithm);
    }
}
