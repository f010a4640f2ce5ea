using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrivex.DesignAtoms.Data;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Exceptions;
using NLog;

namespace Dalrivex.DesignAtoms.Services
{
    /// <summary>
    /// Represents service that stores tokens via memory storage
    /// </summary>
    public class MemoryTokenService : ITokenService
    {
        /// <summary>
        /// Minimum gap between database flushes. UpdateDb uses this value, not UpdateTimeoutMs, for
        /// its throttle.
        /// </summary>
        private int _minUpdateTimeoutMs
        {
            get
            {
                return 1000;
            }
        }

        /// <summary>
        /// Gets minimum interval between db updates
        /// </summary>
        public int UpdateTimeoutMs { get; } = 2000;

        /// <summary>
        /// Gets the logger
        /// </summary>
        private readonly NLog.Logger _logger = LogManager.GetLogger("TokenService");

        /// <summary>
        /// Synchronization primitive to prevent multiple Update() calls from happening
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1);

        /// <summary>
        /// Collection of tokens, where TokenId is key, Token is value
        /// </summary>
        private readonly ConcurrentDictionary<string, Token> _tokensByTokenId = new ConcurrentDictionary<string, Token>();

        /// <summary>
        /// Tokens pending update in storage, where TokenId is key, Token is value
        /// </summary>
        private readonly ConcurrentDictionary<string, Token> _tokensToUpdate = new ConcurrentDictionary<string, Token>();

        /// <summary>
        /// Ids of tokens pending deletion from storage
        /// </summary>
        private readonly ConcurrentBag<string> _tokensToDelete = new ConcurrentBag<string>();

        /// <summary>
        /// Token storage
        /// </summary>
        private readonly IPersistentTokenStorage _storage;

        /// <summary>
        /// Date of last update db
        /// </summary>
        private DateTime _lastUpdateTime = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryTokenService"/> class.
        /// </summary>
        /// <param name="storage">Persistent token storage</param>
        public MemoryTokenService(IPersistentTokenStorage storage)
        {
            // Startup blocks on loading all unexpired tokens. If loading fails, the service starts
            // empty.
            _storage = storage;
            var tokens = _storage.GetAll();
            foreach (var token in tokens)
            {
                // A duplicate id in the loaded set keeps the last instance.
                _tokensByTokenId.AddOrUpdate(token.TokenId, tId => token, (tId, oldToken) => token);
            }
        }

        /// <summary>
        /// Creates a token
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="validSeconds">If greater than 0, token will expire in validSeconds from creation. Otherwise token will never expire.</param>
        /// <param name="updateOnCall">If true, token's expiration date will be updated each time validateToken is called</param>
        /// <param name="userData">Some additional data. Token's expiration date will not be updated if userData isn't null and not empty and not equal to passed in UserUpdate()</param>
        /// <returns>New token</returns>
        public Token CreateToken(string userId, int validSeconds = 3600, bool updateOnCall = true, string userData = null)
        {
            _logger.TraceExt($"{nameof(CreateToken)} userId={userId} validSeconds={validSeconds} updateOnCall={updateOnCall} userData={userData} begin...");
            try
            {
                var tokenId = Guid.NewGuid().ToString();

                // A value of 0 or less means the token never expires, and it is then also never
                // extended on use. For example, 3600 gives now plus one hour.
                var expiredTime = validSeconds > 0 
                    ? DateTime.Now.AddSeconds(validSeconds) 
                    : DateTime.MaxValue;

                var token = new Token()
                {
                    TokenId = tokenId,
                    UserId = userId,
                    ExpireTime = expiredTime,
                    OriginalSeconds = validSeconds,
                    UpdateOnCall = updateOnCall,
                    UserData = userData
                };

                // The same instance is stored in both maps, so later in-place edits to ExpireTime
                // are seen by the pending flush.
                _tokensByTokenId.AddOrUpdate(token.TokenId, tId => token, (tId, oldToken) => token);
                _tokensToUpdate.AddOrUpdate(tokenId, tId => token, (tId, oldToken) => token);
                return token;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"Exception in {nameof(CreateToken)}(userId: {userId}, validSeconds: {validSeconds}, updateOnCall: {updateOnCall}, userData: {userData})");
                throw;
            }
            finally
            {
                _logger.TraceExt($"{nameof(CreateToken)} userId={userId} validSeconds={validSeconds} updateOnCall={updateOnCall} userData={userData} end");
            }
        }

        /// <summary>
        /// Validates the token
        /// </summary>
        /// <param name="tokenId">Token id</param>
        /// <param name="userIds">Collection of users to test the token for</param>
        /// <returns>true, if token is valid, otherwise false</returns>
        public bool ValidateToken(string tokenId, string[] userIds)
        {
            // An empty user list is rejected up front, because Any over no users would otherwise
            // vacuously pass the user check.
            if (userIds == null || !userIds.Any())
            {
                return false;
            }
            var token = GetTokenById(tokenId);
            return ValidateToken(token, userIds);
        }

        /// <summary>
        /// Validates the token
        /// </summary>
        /// <param name="tokenId">Token id</param>
        /// <param name="userId">User to test the token for</param>
        /// <returns>true, if token is valid, otherwise false</returns>
        public bool ValidateToken(string tokenId, string userId)
        {
            if (userId == null)
            {
                return false;
            }
            var token = GetTokenById(tokenId);
            return ValidateToken(token, new[] { userId });
        }

        /// <summary>
        /// Returns all user tokens with the same userData.
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="userData">Some additional data</param>
        /// <returns>List of user tokens</returns>
        public List<Token> GetUserTokens(string userId, string userData = null)
        {
            var nowDate = DateTime.Now;
            // Expired tokens that have not yet been purged are filtered out here. A null or empty
            // userData applies no userData filter.
            var tokens = _tokensByTokenId.Values.Where(token => token.UserId == userId).Where(token => token.ExpireTime > nowDate);
            if (!string.IsNullOrEmpty(userData))
            {
                tokens = tokens.Where(token => token.UserData == userData);
            }
            return tokens.ToList();
        }

        /// <summary>
        /// Deletes all user tokens.
        /// </summary>
        /// <param name="userId">User id</param>
        public void DeleteUserTokens(string userId)
        {
            // Ids are snapshotted with ToArray so that DeleteToken can remove entries while the
            // loop runs.
            foreach (var tokenId in _tokensByTokenId.Values.Where(token => token.UserId == userId).Select(token => token.TokenId).ToArray())
            {
                DeleteToken(tokenId);
            }
        }

        /// <summary>
        /// Updates token
        /// </summary>
        /// <param name="tokenId">Token id</param>
        /// <param name="seconds">If set, new validation time = current time + seconds, otherwise new validation time = current time + original seconds</param>
        /// <param name="additionalUserId">Secondary user id</param>
        /// <returns>Updated token</returns>
        public Token UpdateToken(string tokenId, int? seconds = null, string additionalUserId = null)
        {
            _logger.TraceExt($"{nameof(UpdateToken)} tokenId={tokenId} seconds={seconds} additionalUserId={additionalUserId} begin");

            try
            {
                Token tokenToUpdate;
                if (!_tokensByTokenId.TryGetValue(tokenId, out tokenToUpdate))
                {
                    throw new TokenNotFoundException(tokenId);
                }

                var updated = false;

                // An explicit seconds value wins, even when it is 0 or negative, which sets the
                // expiry at or before now. Without it, a never-expiring token (OriginalSeconds of
                // 0 or less) keeps its expiry.
                if (seconds != null)
                {
                    tokenToUpdate.ExpireTime = DateTime.Now.AddSeconds(seconds.Value);
                    updated = true;
                }
                else if (tokenToUpdate.OriginalSeconds > 0)
                {
                    tokenToUpdate.ExpireTime = DateTime.Now.AddSeconds(tokenToUpdate.OriginalSeconds);
                    updated = true;
                }

                if (additionalUserId != null)
                {
                    tokenToUpdate.AdditionalUserId = additionalUserId;
                    updated = true;
                }

                // Only a real change queues a database write. A call with no seconds, a
                // non-expiring token and no additionalUserId writes nothing.
                if (updated)
                {
                    _tokensToUpdate.AddOrUpdate(tokenId, tId => tokenToUpdate, (tId, oldToken) => tokenToUpdate);
                }
                return tokenToUpdate;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"Exception in UpdateToken tokenId={tokenId} seconds={seconds} additionalUserId={additionalUserId}");
                throw;
            }
            finally
            {
                _logger.TraceExt($"{nameof(UpdateToken)} tokenId={tokenId} seconds={seconds} additionalUserId={additionalUserId} end");
            }
        }

        /// <summary>
        /// Deletes token
        /// </summary>
        /// <param name="tokenId">Token id</param>
        public void DeleteToken(string tokenId)
        {
            Token token;
            // The token is removed from memory and from the pending updates before its id is
            // queued. This prevents a later flush from re-inserting it before it is deleted.
            _tokensByTokenId.TryRemove(tokenId, out token);
            _tokensToUpdate.TryRemove(tokenId, out token);
            _tokensToDelete.Add(tokenId);
        }

        /// <summary>
        /// Deletes all tokens
        /// </summary>
        public void DeleteAllTokens()
        {
            // Pending updates are cleared first so no flush writes back tokens that are about to
            // be deleted.
            _tokensToUpdate.Clear();
            foreach (var tokenId in _tokensByTokenId.Keys.ToArray())
            {
                _tokensToDelete.Add(tokenId);
            }
            _tokensByTokenId.Clear();
        }

        /// <summary>
        /// Actualize db storage
        /// </summary>
        public void UpdateDb()
        {
            // This cheap check skips locking when the last flush was less than a second ago. For
            // example, 999.6 ms rounds to 1000 and passes.
            if (Math.Round((DateTime.Now - _lastUpdateTime).TotalMilliseconds) < _minUpdateTimeoutMs)
            {
                return;
            }

            _logger.TraceExt($"{nameof(UpdateDb)} tokens begin...");
            try
            {
                // Wait is inside the try, so a failure before acquiring still reaches Release in
                // the finally.
                _lock.Wait();
                //Double check lastUpdateTime after lock
                if (Math.Round((DateTime.Now - _lastUpdateTime).TotalMilliseconds) < _minUpdateTimeoutMs)
                {
                    return;
                }

                // Expired tokens are purged from memory here, and their ids are queued for
                // deletion in the same flush.
                var expiredTokens = _tokensByTokenId.Values.Where(x => x.ExpireTime < DateTime.Now).ToArray();
                foreach (var expiredToken in expiredTokens)
                {
                    DeleteToken(expiredToken.TokenId);
                }

                var tokensToUpdate = GetTokensToUpdate();
                var tokensToDelete = GetTokensToDelete();
                if (tokensToUpdate.Any() || tokensToDelete.Any())
                {
                    _logger.InfoExt("Updating tokens in storage begin");
                    // The pending items have already been drained, so if Update throws they are
                    // queued again for the next flush before the catch below logs the error.
                    try
                    {
                        _storage.Update(tokensToUpdate, tokensToDelete);
                    }
                    catch
                    {
                        foreach (var token in tokensToUpdate.Where(t => _tokensByTokenId.ContainsKey(t.TokenId)))
                        {
                            _tokensToUpdate.TryAdd(token.TokenId, token);
                        }
                        foreach (var tokenId in tokensToDelete)
                        {
                            _tokensToDelete.Add(tokenId);
                        }
                        throw;
                    }
                    _logger.InfoExt("Updating tokens in storage end");
                }

                // The timestamp is only advanced after a successful flush, so a failure lets the
                // next call retry immediately.
                _lastUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, "Exception in UpdateDb");
            }
            finally
            {
                _lock.Release();
                _logger.TraceExt($"{nameof(UpdateDb)} tokens end");
            }
        }

        private List<Token> GetTokensToUpdate()
        {
            var result = new List<Token>();
            // Each entry is removed while being read. An entry re-queued by a concurrent update
            // after its removal waits for the next flush.
            foreach (var tokenId in _tokensToUpdate.Keys)
            {
                Token token;
                if (_tokensToUpdate.TryRemove(tokenId, out token))
                {
                    result.Add(token);
                }
            }
            return result;
        }

        private List<string> GetTokensToDelete()
        {
            if (_tokensToDelete.IsEmpty)
            {
                return new List<string>();
            }

            var ids = new List<string>();
            // The bag is drained until empty. Duplicate ids can appear, and the storage layer
            // ignores them.
            while (_tokensToDelete.TryTake(out var id))
            {
                ids.Add(id);
            }
            return ids;
        }

        /// <summary>
        /// Gets token by id
        /// </summary>
        /// <param name="tokenId">Token id</param>
        /// <returns>Token</returns>
        private Token GetTokenById(string tokenId)
        {
            _logger.Trace("GetTokenById tokenId=" + tokenId + " begin...");
            try
            {
                // Between ContainsKey and the indexer, a concurrent delete can remove the key, and
                // the indexer then throws KeyNotFoundException.
                return _tokensByTokenId.ContainsKey(tokenId) ? _tokensByTokenId[tokenId] : null;
            }
            catch (Exception exc)
            {
                _logger.ErrorExt(exc, "Exception in GetTokenById " + tokenId);
                throw;
            }
            finally
            {
                _logger.Trace("GetTokenById tokenId=" + tokenId + " end");
            }
        }

        private bool ValidateToken(Token token, string[] userIds)
        {
            if (token == null)
            {
                return false;
            }
            if (userIds == null || userIds.Length == 0)
            {
                return false;
            }
            if (token.ExpireTime <= DateTime.Now)
            {
                return false;
            }
            // Every supplied user must match either UserId or AdditionalUserId. For example, {A,
            // B} passes only if the token pairs A and B.
            if (userIds.Any(userId => token.UserId != userId && token.AdditionalUserId != userId))
            {
                return false;
            }
            // Successful validation slides the expiry forward by the original lifetime and queues
            // a write for it. Tokens that never expire are left untouched.
            if (token.UpdateOnCall && token.OriginalSeconds > 0)
            {
                UpdateTokenOnCall(token);
            }
            return true;
        }

        private void UpdateTokenOnCall(Token token)
        {
            _logger.TraceExt($"{nameof(UpdateTokenOnCall)} tokenId=" + token.TokenId + " update on call begin...");
            try
            {
                // The token is mutated in place without a lock, so a concurrent validation or
                // update can overwrite this expiry. The later write wins.
                token.ExpireTime = DateTime.Now.AddSeconds(token.OriginalSeconds);
                _tokensToUpdate.AddOrUpdate(token.TokenId, tId => token, (tId, oldToken) => token);
            }
            catch (Exception exc)
            {
                _logger.ErrorExt(exc, $"Exception in {nameof(UpdateTokenOnCall)} tokenId={token.TokenId} update on call begin...");
                throw;
            }
            finally
            {
                _logger.TraceExt($"{nameof(UpdateTokenOnCall)} tokenId=" + token.TokenId + " update on call end");
            }
        }
    }
}
