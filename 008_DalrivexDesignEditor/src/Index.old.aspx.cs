/*
 * On load, resolves the configuration and token service from the container and finds the default
 * user for the current request. It then reuses that user's first "ccinternal" token or creates a
 * new one, and keeps its id in _token.
 */
using System;
using System.Web;
using System.Web.UI;

using Autofac;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Extensions;
using System.Linq;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;

namespace Dalrivex.DesignEditor
{
    public partial class OldIndex : Page
    {
        protected String _token;

        protected override void OnLoad(EventArgs e)
        {
            ISpConfiguration configuration = Injector.Instance.Resolve<ISpConfiguration>();
            string userId = EditorInitController.GetDefaultUserId(HttpContext.Current, configuration);

            ITokenService tokenService = Injector.Instance.Resolve<ITokenService>();
            // A new token is created only when FirstOrDefault finds none and returns null.
            var apiToken = tokenService.GetUserTokens(userId, "ccinternal").FirstOrDefault() ?? tokenService.CreateToken(userId, 3600, true, "ccinternal");
            _token = apiToken.TokenId;
            base.OnLoad(e);
        }

    }


}
