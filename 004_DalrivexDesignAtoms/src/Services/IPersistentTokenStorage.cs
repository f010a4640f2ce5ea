/*
 * Contract for loading every stored token and saving one batch of updated tokens plus deleted
 * string keys.
 */
namespace Dalrivex.DesignAtoms.Services
{
    using Dalrivex.DesignAtoms.Data;
    using System.Collections.Generic;


    public interface IPersistentTokenStorage
    {
        Token[] GetAll();

        void Update(List<Token> tokensToUpdate, List<string> tokensToDelete);
    }
}
