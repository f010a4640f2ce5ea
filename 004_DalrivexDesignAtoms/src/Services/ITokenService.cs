/*
 * Contract for creating, validating, listing, extending and deleting user tokens, with an update
 * timeout and a storage flush.
 */
namespace Dalrivex.DesignAtoms.Services
{
    using Dalrivex.DesignAtoms;
    using Dalrivex.DesignAtoms.Data;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime.Caching;

    public interface ITokenService
    {
        /// <summary>
        /// With the defaults, a token lasts 3600 seconds (one hour), updateOnCall is true, and
        /// userData is null.
        /// </summary>
        Token CreateToken(string userId, int validSeconds = 3600, bool updateOnCall = true, string userData = null);

        bool ValidateToken(string tokenId, string userId);

        /// <summary>
        /// Checks one token against several user ids.
        /// </summary>
        bool ValidateToken(string tokenId, string[] userIds);

        List<Token> GetUserTokens(string userId, string userData = null);

        void DeleteUserTokens(string userId);

        void DeleteToken(string tokenId);

        /// <summary>
        /// With null seconds and additionalUserId, callers rely on the implementation's defaults.
        /// </summary>
        Token UpdateToken(string tokenId, int? seconds = null, string additionalUserId = null);

        void DeleteAllTokens();

        int UpdateTimeoutMs { get; }
        void UpdateDb();
    }

}
