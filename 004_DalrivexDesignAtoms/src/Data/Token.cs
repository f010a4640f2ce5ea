/*
 * Entity for the Tokens table: the token key, the users it validates for, expiry, lifetime in
 * seconds, sliding flag and extra data.
 */
using System;

namespace Dalrivex.DesignAtoms.Data
{
    public class Token
    {
        public string TokenId { get; set; }
        public string UserId { get; set; }
        public string AdditionalUserId { get; set; }
        public DateTime ExpireTime { get; set; }
        public int OriginalSeconds { get; set; }
        public bool UpdateOnCall { get; set; }
        public string UserData { get; set; }
    }
}
