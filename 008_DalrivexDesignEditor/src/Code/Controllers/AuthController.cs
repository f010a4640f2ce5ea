/*
 * Exposes access-token management over Web API by passing each action's query parameters to the
 * injected ITokenService and returning its result as JSON, a Token or a bare status response. The
 * service is the only state the controller keeps, and it is supplied through the constructor.
 * Actions share the route names Tokens and Token through ActionName, so the HTTP verb decides
 * whether a call lists, creates, updates or deletes.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Collections.Generic;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Utils;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Data;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// Usage examples:
    /// <code>
    /// CreateToken
    /// curl -X POST http://localhost:52354/api/auth/tokens
    ///
    /// GetTokens
    /// curl http://localhost:52354/api/auth/tokens?userId=2
    ///
    /// UpdateToken
    /// curl -X PUT http://localhost:52354/api/auth/token?tokenId=e5465a7d3c054827919dfa7af716c6f6
    ///
    /// DeleteToken
    /// curl -X DELETE http://localhost:52354/api/auth/token?tokenId=e5465a7d3c054827919dfa7af716c6f6
    ///
    /// DeleteTokens
    /// curl -X DELETE http://localhost:52354/api/auth/tokens?userId=2
    /// </code>
    /// </summary>
    [ApiKeyAuthorizationFilter(true)]
    public class AuthController : ApiController
    {
        private readonly ITokenService _tokenService;

        public AuthController(ITokenService tokenService)
        {
            _tokenService = tokenService;
        }

        /// <summary>
        /// Returns the user's tokens wrapped in GetTokensResponse, so the JSON body is an object
        /// with a Tokens list rather than a bare array.
        /// </summary>
        [HttpGet]
        public GetTokensResponse Tokens(string userId)
        {
            var tokens = _tokenService.GetUserTokens(userId);

            return new GetTokensResponse
            {
                Tokens = tokens
            };
        }

        [HttpPost]
        [ActionName("Tokens")]
        public Token CreateToken(string userId, int? seconds = null, bool updateOnCall = true)
        {
            // A missing seconds value becomes 3600, so a token made without it gets the service's
            // handling of a one-hour lifetime.
            return _tokenService.CreateToken(userId, seconds ?? 3600, updateOnCall);
        }

        [HttpDelete]
        [ActionName("Tokens")]
        public HttpResponseMessage DeleteTokens(string userId)
        {
            _tokenService.DeleteUserTokens(userId);

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        [HttpDelete]
        [ActionName("Token")]
        public HttpResponseMessage DeleteToken(string tokenId = null, bool expired = false)
        {
            // With no tokenId, the expired flag chooses between the service's UpdateDb call and
            // DeleteAllTokens, so a bare DELETE with neither parameter removes every token.
            if (tokenId != null)
            {
                try
                {
                    _tokenService.DeleteToken(tokenId);
                }
                catch (TokenNotFoundException)
                {
                    // Only TokenNotFoundException becomes a 404; any other service failure
                    // propagates to Web API.
                    return ControllerHelper.ErrorMessageToResponse("Token not found", HttpStatusCode.NotFound);
                }
                
            }
            else
            {
                if (expired)
                {
                    _tokenService.UpdateDb();
                }
                else
                {
                    _tokenService.DeleteAllTokens();
                }
            }

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        [HttpPut]
        [ActionName("Token")]
        public Token UpdateToken(string tokenId, int? seconds = null, string additionalUserId = null)
        {
            // A null tokenId is rejected here, while a null seconds or additionalUserId is passed
            // on to the service unchanged.
            if (tokenId == null)
            {
                throw new ArgumentNullException();
            }
            
            return _tokenService.UpdateToken(tokenId, seconds, additionalUserId);
        }
    }

    public class GetTokensResponse
    {
        public List<Token> Tokens { get; set; }
    }
}
