/*
 * Loads color profiles from a profile manager ahead of time, keyed by profile description, and
 * then serves them synchronously by description. Most factories funnel into LoadProfiles, which
 * awaits the manager once per description. From builds its dictionary directly from a GraphicsMill
 * color instead. Each instance holds its own copy of the dictionary and is only read after
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ColorManagement.Storage;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.GraphicsMill;
using Color = Dalrivex.DesignAtoms.Model.Color.Color;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public class ColorProfilesPreloader : IColorProfilesProvider
    {
        private readonly IReadOnlyDictionary<string, ColorProfile> _colorProfiles = new Dictionary<string, ColorProfile>();

        private ColorProfilesPreloader(IDictionary<string, ColorProfile> colorProfiles)
        {
            _colorProfiles = new Dictionary<string, ColorProfile>(colorProfiles);
        }

        /// <summary>
        /// Each access builds a new provider, and every lookup on it returns null.
        /// </summary>
        public static IColorProfilesProvider Empty => new ColorProfilesPreloader(new Dictionary<string, ColorProfile>());

        public static async Task<IColorProfilesProvider> LoadProfileOf(IColorProfileManager colorProfileManager, Color color) 
        {
            // A null color gives an empty provider instead of an exception.
            if (color == null) return Empty;

            var colorProfileDescription = ColorUtils.GetColorProfileDescription(color);
            IColorProfilesProvider colorProfilesProvider;

            if (string.IsNullOrWhiteSpace(colorProfileDescription))
            {
                colorProfilesProvider = Empty;
            }
            else
            {
                colorProfilesProvider = await LoadProfile(colorProfileManager, colorProfileDescription);
            }

            return colorProfilesProvider;
        }

        public static Task<IColorProfilesProvider> LoadProfilesOf(IColorProfileManager colorProfileManager, IEnumerable<Color> colors)
        {
            // Nulls and blank descriptions are dropped. Distinct keeps each description to one
            // request, which also keeps LoadProfiles from hitting a repeated key.
            var profilesDescriptions = colors
                .Where(color => color != null)
                .Select(ColorUtils.GetColorProfileDescription)
                .Where(profile => !string.IsNullOrWhiteSpace(profile))
                .Distinct();

            return LoadProfiles(colorProfileManager, profilesDescriptions);
        }

        public static Task<IColorProfilesProvider> LoadProfile(IColorProfileManager colorProfileManager, string profileDescription)
        {
            return LoadProfiles(colorProfileManager, new[] { profileDescription });
        }

        public static async Task<IColorProfilesProvider> LoadProfiles(IColorProfileManager colorProfileManager, IEnumerable<string> profileDescriptions)
        {
            var profiles = new Dictionary<string, ColorProfile>();

            // Profiles are fetched one after another, not concurrently. Passing the same
            // description twice makes Dictionary.Add throw ArgumentException.
            foreach (var description in profileDescriptions)
            {
                var colorProfile = await colorProfileManager.GetColorProfileAsync(description);
                profiles.Add(description, colorProfile);
            }

            return new ColorProfilesPreloader(profiles);
        }

        /// <summary>
        /// Wraps the profile already attached to a GraphicsMill color, keyed by its own
        /// Description, without calling any manager.
        /// </summary>
        public static IColorProfilesProvider From(Dalrivex.GraphicsMill.Color color)
        {
            if (color.Profile == null) return Empty;

            IColorProfilesProvider colorProfileProvider = new ColorProfilesPreloader(new Dictionary<string, ColorProfile>
            {
                [color.Profile.Description] = color.Profile
            });

            return colorProfileProvider;
        }

        /// <summary>
        /// An unknown description returns null rather than throwing. A null description still
        /// throws from the dictionary.
        /// </summary>
        public ColorProfile GetColorProfileOrDefault(string profileDescription)
        {
            if (!_colorProfiles.ContainsKey(profileDescription))
            {
                return null;
            }

            return _colorProfiles[profileDescription];
        }
    }
}
