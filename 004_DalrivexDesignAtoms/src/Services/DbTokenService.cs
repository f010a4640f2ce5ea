/*
 * Stores and checks access tokens through CcDbContext, opening a fresh context in each operation
 * so that no entity stays tracked between calls. CreateToken writes a row with a random GUID key
 * and an expiry. ValidateToken loads a token by id, checks its expiry and user ids, and pushes a
 * sliding token's expiry forward by OriginalSeconds. UpdateToken renews or extends a token, and
 * every delete, including UpdateDb, runs under a per-instance write lock. All times are local
 * DateTime.Now values; logged failures are rethrown except in the two bulk deletes.
 */
using Dalrivex.DesignAtoms.Data;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Services
{
    public class DbTokenService: ITokenService
    {
        /// <summary>
        /// Evaluates to 600000, i.e. ten minutes.
        /// </summary>
        public int UpdateTimeoutMs => 10*60*1000; //minutes * sec * ms

        /// <summary>
        /// A positive validSeconds sets ExpireTime to now plus that many seconds, e.g. 3600 at
        /// 12:00 gives 13:00. Zero or a negative value gives DateTime.MaxValue, and because
        /// OriginalSeconds is then not positive, UpdateTokenOnCall never moves that expiry. The
        /// returned entity is detached once the context is disposed.
        /// </summary>
        public Token CreateToken(string userId, int validSeconds = 3600, bool updateOnCall = true, string userData = null)
        {
            _logger.TraceExt($"CreateToken userId={userId} validSeconds={validSeconds} updateOnCall={updateOnCall} userData={userData} begin...");
            try
            {
                using (var db = new CcDbContext())
                {
                    var tokenId = Guid.NewGuid().ToString();
                    var expireTime = validSeconds > 0 ? DateTime.Now.AddSeconds(validSeconds) : DateTime.MaxValue;
                    var token = new Token
                    {
                        TokenId = tokenId,
                        UserId = userId,
                        ExpireTime = expireTime,
                        OriginalSeconds = validSeconds,
                        UpdateOnCall = updateOnCall,
                        UserData = userData
                    };

                    db.Tokens.Add(token);
                    db.SaveChanges();
                    return token;
                }

            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, $"Exception in CreateToken(userId: {userId}, validSeconds: {validSeconds}, updateOnCall: {updateOnCall}, userData: {userData})");
                throw;
            }
            finally
            {
                _logger.TraceExt($"CreateToken userId={userId} validSeconds={validSeconds} updateOnCall={updateOnCall} userData={userData} end");
            }
        }

        /// <summary>
        /// Returns null when no row has this id. Callers hand that null to ValidateToken, which
        /// treats it as invalid.
        /// </summary>
        private Token GetTokenById(string tokenId)
        {
            _logger.Trace("GetTokenById tokenId=" + tokenId + " begin...");
            try
            {
                using (var db = new CcDbContext())
                {
                    return db.Tokens.FirstOrDefault(x => x.TokenId == tokenId);
                }
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, "Exception in GetTokenById " + tokenId);
                throw;
            }
            finally
            {
                _logger.Trace("GetTokenById tokenId=" + tokenId + " end");
            }
        }

        /// <summary>
        /// Every requested id must equal either UserId or AdditionalUserId: with UserId "a" and
        /// AdditionalUserId "b", the ids {"a","b"} pass while {"a","c"} fail. An ExpireTime equal
        /// to now already counts as expired. Only a passing check renews a sliding token, and the
        /// renewal writes to the database before true is returned, so a failed write surfaces as an
        /// exception rather than a result.
        /// </summary>
        private bool ValidateToken(Token token, string[] userIds)
        {
            if (token == null) return false;
            if ((userIds == null) || (userIds.Length == 0)) return false;
            if (token.ExpireTime <= DateTime.Now) return false;
            foreach (var userId in userIds)
            {
                if ((token.UserId != userId) && (token.AdditionalUserId != userId)) return false;
            }
            if (token.UpdateOnCall) UpdateTokenOnCall(token);
            return true;
        }

        /// <summary>
        /// The token passed in comes from a context that is already disposed. The row is therefore
        /// loaded again in a new context so the change is tracked and saved, while the caller's
        /// object keeps its old ExpireTime. If the row was deleted in between, nothing happens.
        /// </summary>
        private void UpdateTokenOnCall(Token token)
        {
            _logger.TraceExt("UpdateTokenOnCall tokenId=" + token.TokenId + " update on call begin...");
            try
            {
                using (var db = new CcDbContext())
                {
                    var tt = db.Tokens.FirstOrDefault(x => x.TokenId == token.TokenId);
                    if (tt != null && token.OriginalSeconds > 0)
                    {
                        // Tokens with OriginalSeconds of 0 never expire, so their expiry is kept
                        // as is.
                        tt.ExpireTime = DateTime.Now.AddSeconds(token.OriginalSeconds);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, "Exception in UpdateTokenOnCall tokenId=" + token.TokenId + " update on call begin...");
                throw;
            }
            finally
            {
                _logger.TraceExt("UpdateTokenOnCall tokenId=" + token.TokenId + " update on call end");
            }
        }

        public bool ValidateToken(string tokenId, string[] userIds)
        {
            // Checks the list before querying, so a null or empty list costs no database read.
            if ((userIds == null) || (!userIds.Any())) return false;
            var token = GetTokenById(tokenId);
            return ValidateToken(token, userIds);
        }

        public bool ValidateToken(string tokenId, string userId)
        {
            // A null user id is rejected without reading the token.
            if (userId == null) return false;
            var token = GetTokenById(tokenId);
            return ValidateToken(token, new []{userId});
        }
        
        /// <summary>
        /// Matches only on UserId, not AdditionalUserId, and returns only unexpired tokens. A null
        /// userData accepts any UserData value; otherwise it must match exactly.
        /// </summary>
        public List<Token> GetUserTokens(string userId, string userData = null)
        {
            _logger.TraceExt("GetUserTokens userId=" + userId + " userData=" + userData + " begin...");
            try
            {
                using (var db = new CcDbContext())
                {
                    // Now is taken once, so every row is compared against the same local time that
                    // CreateToken and UpdateToken write.
                    var nowDate = DateTime.Now;
                    return db.Tokens.Where(x => (x.UserId == userId) && ((userData == null) || (x.UserData == userData)) && (x.ExpireTime > nowDate)).ToList();
                }
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, "Exception in GetUserTokens(userId: " + userId + ", userData: " + userData + ")");
                throw;
            }
            finally
            {
                _logger.TraceExt("GetUserTokens userId=" + userId + " userData=" + userData + " end");
            }
        }

        /// <summary>
        /// Deletes every token owned by userId, expired or not; tokens where the user is only the
        /// AdditionalUserId stay. When no rows match, nothing is written.
        /// </summary>
        public void DeleteUserTokens(string userId)
        {
            _logger.TraceExt("DeleteUserTokens userId=" + userId + " begin...");
            try
            {
                using (var db = new CcDbContext())
                {
                    var tokens = db.Tokens.Where(x => x.UserId == userId);
                    if (tokens.Any())
                    {
                        SafeDeleteTokens(db, tokens);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, "Exception in DeleteUserToken userId=" + userId);
                throw;
            }
            finally
            {
                _logger.TraceExt("DeleteUserTokens userId=" + userId + " end");
            }
        }

        /// <summary>
        /// An unknown id throws TokenNotFoundException, which the catch below also logs before
        /// rethrowing.
        /// </summary>
        public void DeleteToken(string tokenId)
        {
            _logger.TraceExt("DeleteToken tokenId=" + tokenId + " begin...");
            try
            {
                using (var db = new CcDbContext())
                {
                    var token = db.Tokens.FirstOrDefault(x => x.TokenId == tokenId);
                    if (token == null)
                    {
                        throw new TokenNotFoundException(tokenId);
                    }
                    SafeDeleteTokens(db, new[] {token});
                }
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, "Exception in DeleteToken tokenId=" + tokenId);
                throw;
            }
            finally
            {
                _logger.TraceExt("DeleteToken tokenId=" + tokenId + " end");
            }
        }

        /// <summary>
        /// A given seconds value sets ExpireTime to now plus that value without changing
        /// OriginalSeconds, so 0 or less makes the token invalid at once. Without seconds, the
        /// token is renewed by OriginalSeconds (e.g. 3600 gives one hour from now), unless
        /// OriginalSeconds is 0 or less. A non-null additionalUserId replaces any earlier one. The
        /// save runs only when something changed, and the returned token is detached.
        /// </summary>
        public Token UpdateToken(string tokenId, int? seconds = null, string additionalUserId = null)
        {
            _logger.TraceExt($"UpdateToken tokenId={tokenId} seconds={seconds} additionalUserId={additionalUserId} begin");
            try
            {
                using (var db = new CcDbContext())
                {
                    var token = db.Tokens.FirstOrDefault(x => x.TokenId == tokenId);
                    if (token == null)
                    {
                        throw new TokenNotFoundException(tokenId);
                    }

                    var hasChanges = false;
                    if (seconds != null)
                    {
                        token.ExpireTime = DateTime.Now.AddSeconds(seconds.Value);
                        hasChanges = true;
                    }
                    else if (token.OriginalSeconds > 0)
                    {
                        token.ExpireTime = DateTime.Now.AddSeconds(token.OriginalSeconds);
                        hasChanges = true;
                    }

                    if (additionalUserId != null)
                    {
                        token.AdditionalUserId = additionalUserId;
                        hasChanges = true;
                    }

                    if (hasChanges)
                    {
                        db.SaveChanges();
                    }

                    return token;
                }
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, $"Exception in UpdateToken tokenId={tokenId} seconds={seconds} additionalUserId={additionalUserId}");
                throw;
            }
            finally
            {
                _logger.TraceExt($"UpdateToken tokenId={tokenId} seconds={seconds} additionalUserId={additionalUserId} end");
            }
        }

        public void DeleteAllTokens()
        {
            _logger.InfoExt("Delete ALL tokens begin...");
            try
            {
                var sql = "DELETE FROM TOKENS where ExpireDate < @expire";
                using (var db = new CcDbContext())
                {
                    try
                    {
                        _lock.EnterWriteLock();
                        var expireParameter = new System.Data.Entity.Core.EntityClient.EntityParameter("expire", System.Data.DbType.DateTime)
                        {
                            Value = DateTime.Now
                        };
                        db.Database.ExecuteSqlCommand(sql, expireParameter);                        
                    }
                    finally
                    {
                        _lock.ExitWriteLock();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged here, so the caller is not told that the delete failed.
                _logger.ErrorExt(e, "Exception in DeleteAllTokens");
            }
            finally
            {
                _logger.InfoExt("Delete ALL tokens end");
            }
        }

        /// <summary>
        /// Takes the instance's write lock and reloads the rows by id inside it, so only rows still
        /// present are removed. The lock covers only this service instance, not other instances or
        /// processes. tokens may be an unexecuted query; it is read once here to collect the ids.
        /// </summary>
        private void SafeDeleteTokens(CcDbContext db, IEnumerable<Token> tokens)
        {
            try
            {
                _lock.EnterWriteLock();

                var tokenIds = tokens.Select(x => x.TokenId).ToArray();
                var tokensToDelete = db.Tokens.Where(x => tokenIds.Contains(x.TokenId));
                if (tokensToDelete.Any())
                {
                    db.Tokens.RemoveRange(tokensToDelete);
                    db.SaveChanges();
                }
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes tokens whose ExpireTime is earlier than now with one raw SQL statement, so
        /// tokens that expire at DateTime.MaxValue stay. The parameter comes from
        /// CreateDateTimeParameter so that it matches the SQLite or SQL Server connection. Failures
        /// are logged and not rethrown.
        /// </summary>
        public void UpdateDb()
        {
            _logger.InfoExt("Delete EXPIRED tokens begin...");
            try
            {
                var sql = "DELETE FROM TOKENS where ExpireTime < @expire";
                using (var db = new CcDbContext())
                {
                    try
                    {
                        _lock.EnterWriteLock();
                        var expireParameter = db.CreateDateTimeParameter("expire", DateTime.Now);
                        db.Database.ExecuteSqlCommand(sql, expireParameter);
                    }
                    finally
                    {
                        _lock.ExitWriteLock();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, "Exception in DeleteExpiredTokens");
            }
            finally
            {
                _logger.InfoExt("Delete EXPIRED tokens end");
            }
        }
        
        /// <summary>
        /// All log output of this class goes to the logger named TokenService.
        /// </summary>
        private readonly NLog.Logger _logger = LogManager.GetLogger("TokenService");
        /// <summary>
        /// Taken only in write mode, around each delete. It does not guard creation, validation or
        /// updates.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
    }
}
