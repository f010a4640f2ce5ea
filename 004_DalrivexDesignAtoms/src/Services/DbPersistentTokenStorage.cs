/*
 * Stores tokens in the database through CcDbContext. GetAll reads only tokens that have not yet
 * expired, without change tracking, and returns an empty array if anything throws. Update runs
 * under a single-slot semaphore: it upserts the given tokens, removes the listed ids, and then
 * purges every row whose expiry has passed. Each step saves on its own, so a failure partway
 * through leaves the earlier steps committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Data;
using Dalrivex.DesignAtoms.Model;
using NLog;
using System.Threading;

namespace Dalrivex.DesignAtoms.Services
{
    public class DbPersistentTokenStorage : IPersistentTokenStorage
    {
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1);

        public Token[] GetAll()
        {
            try
            {
                using (var db = new CcDbContext())
                {
                    var nowDate = DateTime.Now;
                    // The comparison is strict, so a token that expires exactly now is already
                    // left out.
                    return db.Tokens.AsNoTracking().Where(x => x.ExpireTime > nowDate).ToArray();
                }
            }
            catch (Exception)
            {
                return Array.Empty<Token>();
            }
        }

        public void Update(List<Token> tokensToUpdate, List<string> tokensToDelete)
        {
            try
            {
                _lock.Wait();
                using (var db = new CcDbContext())
                {
                    UpdateTokensInDb(db, tokensToUpdate);
                    DeleteTokensInDb(db, tokensToDelete);
                    var param = db.CreateDateTimeParameter("expire", DateTime.Now);
                    // The strict < keeps a row that expires exactly now, even though GetAll would
                    // no longer return it.
                    db.Database.ExecuteSqlCommand("DELETE FROM TOKENS where ExpireTime < @expire", param);
                }
            }
            finally
            {
                _lock.Release();
            }
        }

        private void UpdateTokensInDb(CcDbContext db, List<Token> tokensToUpdate)
        {
            // An empty list returns before any query or save.
            if (!tokensToUpdate.Any())
            {
                return;
            }

            var ids = tokensToUpdate.Select(token => token.TokenId).ToArray();

            // check what tokens are already present in db
            var dbTokens = db.Tokens.Where(token => ids.Contains(token.TokenId)).ToArray();

            foreach (var token in tokensToUpdate)
            {
                var dbToken = dbTokens.FirstOrDefault(x => x.TokenId == token.TokenId);
                // if token is not present in db, then add it
                if (dbToken == null)
                {
                    db.Tokens.Add(token);
                }
                else
                {
                    // Only the expiry and the additional user id are copied, so all other stored
                    // columns keep their database values.
                    dbToken.ExpireTime = token.ExpireTime;
                    dbToken.AdditionalUserId = token.AdditionalUserId;
                }
            }
            db.SaveChanges();
        }

        private void DeleteTokensInDb(CcDbContext db, List<string> tokenIdsToDelete)
        {
            if (!tokenIdsToDelete.Any())
            {
                return;
            }
            var tokensToDelete = db.Tokens.Where(x => tokenIdsToDelete.Contains(x.TokenId)).ToList();
            db.Tokens.RemoveRange(tokensToDelete);
            db.SaveChanges();
        }
    }
}
