using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Web.Http;
using Autofac;
using Autofac.Core.Lifetime;
using Dalrivex.DesignAtoms.Data;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.Controllers;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// The token database behind the auth API, each call in a container of its own as after a
    /// restart of the editor.
    /// </summary>
    public class TokenDatabaseTests
    {
        /// <summary>
        /// Runs the action in a request scope of a new container, with the token database made ready
        /// as the start does, then has the token service write to the database (it does so at most
        /// once a second).
        /// </summary>
        private static T Call<T>(Func<AuthController, ITokenService, T> action)
        {
            using (var container = CustomersCanvasInitialization.BuildContainer(new HttpConfiguration(), TestConfiguration.Create(
                ("MessageBusConfiguration", MessageBusConfiguration.FromAppSettings(new NameValueCollection())))))
            using (var scope = container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag))
            {
                CcDbContext.Initialize();
                var result = action(scope.Resolve<AuthController>(), scope.Resolve<ITokenService>());
                Thread.Sleep(1100);
                scope.Resolve<AuthController>().DeleteToken(expired: true);
                return result;
            }
        }

        [Fact]
        public void TokensMadeThroughTheApiOutliveARestartAndADeletedOneIsGone()
        {
            var user = Guid.NewGuid().ToString("N");
            var (kept, deleted) = Call((auth, _) => (auth.CreateToken(user).TokenId, auth.CreateToken(user).TokenId));

            Assert.True(Call((auth, tokens) => tokens.ValidateToken(kept, user) && tokens.ValidateToken(deleted, user) && auth.DeleteToken(deleted).IsSuccessStatusCode));
            Assert.Equal(new[] { kept }, Call((auth, _) => auth.Tokens(user).Tokens.Select(t => t.TokenId).ToArray()));
        }

        [Fact]
        public void ANeverExpiringTokenOfTheDatabaseServiceStaysValidWhenChecked()
        {
            var user = Guid.NewGuid().ToString("N");
            Assert.True(Call((_, __) =>
            {
                var tokens = new DbTokenService();
                var tokenId = tokens.CreateToken(user, 0).TokenId;
                var valid = tokens.ValidateToken(tokenId, user) && tokens.ValidateToken(tokenId, user);
                tokens.DeleteToken(tokenId);
                return valid;
            }));
        }
    }
}
