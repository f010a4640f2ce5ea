/*
 * Picks the configured route rule that applies to the current Web API request. GetRouteConfig
 * keeps every route whose path and HTTP method fit the request, and FindBestRoute then chooses
 * among several matches by where each one's "{*}" sits. Paths are split on '/' and compared
 * segment by segment: a "{name}" segment matches any value, and "{*}" accepts all remaining
 * segments. The static helpers turn the chosen rule, or no rule at all, into the auth-required and
 * unsafe-HTTP decisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http.Controllers;
using NLog;

namespace Dalrivex.DesignEditor.Code.Configuration.Authorization
{
	public class AuthRouteValidator
	{
		private readonly HttpActionContext _actionContext;
		private readonly ILogger _logger;
		private readonly AuthConfig _authConfig;

		/// <summary>
		/// Matches a braced word such as "{id}". "{*}" does not match because '*' is not a word
		/// character, so the wildcard is handled separately.
		/// </summary>
		public static readonly Regex RouteVariableRegex = new Regex(@"\{\w{1,}\}", RegexOptions.Compiled);
		static readonly char _uriSeparator = '/';
		static readonly char _whiteSpace = ' ';

		public AuthRouteValidator(HttpActionContext actionContext, AuthConfig authConfig, ILogger logger)
		{
			_actionContext = actionContext;
			_authConfig = authConfig;
			_logger = logger;
		}

		public AuthRouteConfig GetRouteConfig()
		{
			// Without a section, no rule applies, and the static helpers fall back to their
			// defaults.
			if (_authConfig == null)
				return null;

			var routesConfigs = _authConfig.Routes
				.Cast<AuthRouteConfig>()
				.Where(route => IsUriMatchToPath(route) && IsContainsMethod(route))
				.ToList();

			return FindBestRoute(routesConfigs);
		}

		private AuthRouteConfig FindBestRoute(IReadOnlyCollection<AuthRouteConfig> routesConfigs)
		{
			if (routesConfigs.Count <= 1)
			{
				return routesConfigs.FirstOrDefault();
			}

			// Among several matches, the route whose "{*}" comes latest wins. For example,
			// "api/designs/{*}" (index 2) beats "api/{*}" (index 1). On equal scores the earlier
			// route is kept.
			var maxIndexIgnoreAfterConst = -1;
			AuthRouteConfig foundRouteConfig = null;

			foreach (var routeConfig in routesConfigs)
			{
				var authRouteSegments = GetRouteSegments(routeConfig);
				var indexIgnoreAfter = GetIgnoreOtherSegmentIndex(authRouteSegments);

				if (indexIgnoreAfter > maxIndexIgnoreAfterConst)
				{
					foundRouteConfig = routeConfig;
					maxIndexIgnoreAfterConst = indexIgnoreAfter;
				}
			}

			return foundRouteConfig;
		}

		private bool IsContainsMethod(AuthRouteConfig route)
		{
			// If the first entry is "*", every verb is accepted. Otherwise the request verb must
			// appear in the list, ignoring case.
			return route.Methods.FirstOrDefault() == "*" ||
			       route.Methods.FirstOrDefault(m => m.Equals(_actionContext.Request.Method.Method, StringComparison.InvariantCultureIgnoreCase)) != null;
		}

		private string[] GetRouteSegments(AuthRouteConfig routeConfig)
		{
			// Spaces and slashes are stripped from both ends first, so " /api/items/ " yields
			// ["api","items"].
			return routeConfig.Path
				.Trim(_whiteSpace, _uriSeparator)
				.Split(new[] {_uriSeparator});
		}

		private bool IsUriMatchToPath(AuthRouteConfig routeConfig)
		{
			var authRouteSegments = GetRouteSegments(routeConfig);
			var firstSegment = authRouteSegments.FirstOrDefault();

			// An empty path, or one made only of slashes, yields a single empty segment and is
			// rejected.
			if (String.IsNullOrEmpty(firstSegment))
			{
				_logger.Error($"The route '{routeConfig.Name}' path cannot contains an empty segment. Please, check your AuthSetting.config.");
				return false;
			}

			if (RouteVariableRegex.IsMatch(firstSegment))
			{
				_logger.Error($"The route '{routeConfig.Name}' path cannot begin with route variable '{firstSegment}'. Please, check your AuthSetting.config.");
				return false;
			}

			// A path that starts with "{*}" matches any URI.
			if (IgnoreOtherSegments(authRouteSegments.FirstOrDefault()))
				return true;

			// Alignment begins at the first URI segment that contains the rule's first segment,
			// ignoring case. For example, "api/items/{id}" against "/app/api/items/5" aligns to
			// ["api","items","5"].
			var requestedRouteSegments = GetUriSegmentsStartWith(firstSegment).ToArray();
			if (!requestedRouteSegments.Any() || !IsValidSegmentsLength(authRouteSegments, requestedRouteSegments))
				return false;

			return CompareBySegment(authRouteSegments, requestedRouteSegments);
		}

		private bool IsValidSegmentsLength(string[] authRouteSegments, string[] uriSegments)
		{
			var ignoreOtherSegmentIndex = GetIgnoreOtherSegmentIndex(authRouteSegments);

			// With "{*}" at index k, the URI needs at least k segments; without it, the counts
			// must be equal. For example, "api/{*}" accepts both ["api"] and ["api","x","y"].
			if (ignoreOtherSegmentIndex >= 0 && uriSegments.Length >= ignoreOtherSegmentIndex)
				return true;

			if (ignoreOtherSegmentIndex < 0 && authRouteSegments.Length == uriSegments.Length)
				return true;

			return false;
		}

		private bool CompareBySegment(string[] authRouteSegments, string[] uriSegments)
		{
			// The length check above keeps every index used here within the URI segments: the loop
			// stops at "{*}", lets a "{name}" pass, and requires literals to be equal, ignoring
			// case.
			for (var i = 0; i < authRouteSegments.Length; i++)
			{
				if (IgnoreOtherSegments(authRouteSegments[i]))
					return true;

				if (!RouteVariableRegex.IsMatch(authRouteSegments[i]) &&
				    !authRouteSegments[i].Equals(uriSegments[i], StringComparison.InvariantCultureIgnoreCase))
					return false;
			}

			return true;
		}

		private int GetIgnoreOtherSegmentIndex(string[] routeSegments)
		{
			for (int i = 0; i < routeSegments.Length; i++)
			{
				if (IgnoreOtherSegments(routeSegments[i]))
					return i;
			}

			return -1;
		}

		private static bool IgnoreOtherSegments(string segment)
		{
			return !String.IsNullOrEmpty(segment) && segment.Equals("{*}");
		}

		private IEnumerable<string> GetUriSegmentsStartWith(string start)
		{
			// Uri.Segments keep their trailing slash (for example "items/"), which is why the
			// aligned segments are trimmed of '/'.
			var segments = _actionContext.Request.RequestUri.Segments;
			for (int i = 0; i < segments.Length; i++)
			{
				if (segments[i].IndexOf(start, StringComparison.InvariantCultureIgnoreCase) >= 0)
					return segments.Skip(i).Select(segment => segment.Trim(_uriSeparator));
			}

			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// A missing rule or Default mode defers to the caller's global setting, while Enabled and
		/// Disabled override it. Any other value throws.
		/// </summary>
		public static bool UnsafeHttpEnabled(AuthRouteConfig route, bool defaultUnsafeHttpEnabled)
		{
			if (route == null)
			{
				return defaultUnsafeHttpEnabled;
			}

			switch (route.UnsafeHttpMode)
			{
				case UnsafeHttpMode.Default:
					return defaultUnsafeHttpEnabled;
				case UnsafeHttpMode.Enabled:
					return true;
				case UnsafeHttpMode.Disabled:
					return false;
				default:
					throw new NotSupportedException($"Not supported unsafeMode '{route.UnsafeHttpMode}'.");
			}
		}

		public static bool IsAuthRequired(AuthRouteConfig route)
		{
			// When no rule matches, authentication is required.
			return route?.IsAuthRequired ?? true;
		}
	}
}
