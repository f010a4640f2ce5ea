/*
 * Thrown when a token lookup finds no row; it carries the requested token id.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class TokenNotFoundException : ApplicationException
    {
        public string TokenId { get; private set; }

        public TokenNotFoundException(string tokenId)
        {
            TokenId = tokenId;
        }
    }
}
