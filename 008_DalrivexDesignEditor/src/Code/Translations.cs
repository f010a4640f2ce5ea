/*
 * Loads a JSON bundle that maps language codes to translation objects and keeps it in MemoryCache
 * until the bundle file changes. Returns one language's translations with any missing keys filled
 * in from the fallback language.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dalrivex.DesignEditor.Code.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Caching;

namespace Dalrivex.DesignEditor.Code
{
	public class Translations
	{
		public static string FallbackLanguage = "en";
		private static readonly object _lock = new object();

		public static JObject GetTranslationForLang(string lang, ISpConfiguration configuration)
		{
			Dictionary<string, JObject> loadedTranslations = GetTranslations(configuration);

			JObject result = loadedTranslations.ContainsKey(lang) ? loadedTranslations[lang] : new JObject();
			if (lang != FallbackLanguage && loadedTranslations.ContainsKey(FallbackLanguage))
			{
				// Copying the fallback keeps the cached object unchanged; merging the requested
				// language on top lets its keys win, e.g. en {a:1,b:2} plus de {a:5} gives
				// {a:5,b:2}.
				JObject fallbackResult = new JObject(loadedTranslations[FallbackLanguage]);
				fallbackResult.Merge(result);

				return fallbackResult;
			}
			return result;
		}

		private static Dictionary<string, JObject> GetTranslations(ISpConfiguration configuration)
		{
			var cache = MemoryCache.Default;
			var fileContents = cache["translations"] as Dictionary<string, JObject>;

			if (fileContents != null) return fileContents;

			lock (_lock)
			{
				// Checks the cache again under the lock, so after a miss only one thread reads and
				// caches the file.
				fileContents = cache["translations"] as Dictionary<string, JObject>;
				if (fileContents != null) return fileContents;

				if (!string.IsNullOrEmpty(configuration.TranslationsBundleFile))
				{
					fileContents = JsonConvert.DeserializeObject<Dictionary<string, JObject>>(File.ReadAllText(configuration.TranslationsBundleFile));
					var policy = new CacheItemPolicy();
					policy.ChangeMonitors.Add(new HostFileChangeMonitor(new List<string> { configuration.TranslationsBundleFile }));
					cache.Set("translations", fileContents, policy);
				}
				else
				{
					// This empty result is not cached, so every later call takes the lock again.
					fileContents = new Dictionary<string, JObject>();
				}
			}

			return fileContents;
		}
	}
}
