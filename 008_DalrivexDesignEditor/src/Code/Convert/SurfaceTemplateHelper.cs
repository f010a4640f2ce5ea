using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignAtoms.StorageServices;
using Dalrivex.DesignEditor.Code.StateManagement;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.Code.Convert
{
    /// <summary>
    /// The files a template is made from, and its fingerprint: its settings, the name, size and
    /// time of each of its files, the state it takes surfaces from, and the template config
    /// shortcuts. Equal fingerprints mean the same product.
    /// </summary>
    public static class SurfaceTemplateHelper
    {
        public static IEnumerable<string> GetDesignFiles(BaseTemplate template)
        {
            switch (template)
            {
                case SurfaceTemplate surface:
                    return new[] { surface.DesignFilename, surface.SecondPrintArea?.Filename }.Where(f => f != null);
                case MultipageTemplate multipage:
                    return new[] { multipage.Filename }.Where(f => f != null);
                default:
                    return Enumerable.Empty<string>();
            }
        }

        public static IEnumerable<string> GetMockupFiles(BaseTemplate template)
        {
            if (!(template is SurfaceTemplate surface))
            {
                return Enumerable.Empty<string>();
            }
            return new[] { surface.MockupFileNameUp, surface.MockupFileNameDown }
                .Concat(surface.PreviewMockupsFileNamesUp ?? new List<string>())
                .Concat(surface.PreviewMockupsFileNamesDown ?? new List<string>())
                .Where(f => f != null);
        }

        /// <summary>
        /// Without a template storage the files count by name only. A state is looked for in the
        /// external storage when that is on, else in the state storage; a state of the master user
        /// counts under the master user's id.
        /// </summary>
        public static IEnumerable<byte> GetBytes(SurfaceTemplateValidator.ValidatorContext context, BaseTemplate template, string userId,
            string masterUserId, ITemplateStorage templateStorage, IStateStorage stateStorage,
            IExternalStateStorage externalStateStorage, ITemplateConfigShortcutsService shortcutsService)
        {
            var settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Objects,
                ContractResolver = new StateExcludingContractResolver()
            };
            var bytes = new List<byte>(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(template, settings)));

            foreach (var file in GetDesignFiles(template).Select(f => (TemplateImageType.Design, f))
                         .Concat(GetMockupFiles(template).Select(f => (TemplateImageType.Mockup, f))))
            {
                bytes.AddRange(Encoding.UTF8.GetBytes(file.Item2));
                var metadata = templateStorage != null && templateStorage.IsExists(file.Item1, file.Item2)
                    ? templateStorage.GetMetadata(file.Item1, file.Item2)
                    : null;
                if (metadata != null)
                {
                    bytes.AddRange(System.BitConverter.GetBytes(metadata.FileSize));
                    bytes.AddRange(System.BitConverter.GetBytes(metadata.LastModified.ToBinary()));
                }
            }

            if (template is StateSurfaceTemplate stateTemplate && stateTemplate.StateId != null)
            {
                bytes.AddRange(GetStateHash(context, stateTemplate.StateId, userId, masterUserId, stateStorage, externalStateStorage));
            }

            if (shortcutsService != null)
            {
                bytes.AddRange(shortcutsService.GetBytes() ?? new byte[0]);
            }
            return bytes;
        }

        private static byte[] GetStateHash(SurfaceTemplateValidator.ValidatorContext context, string stateId, string userId,
            string masterUserId, IStateStorage stateStorage, IExternalStateStorage externalStateStorage)
        {
            var key = $"{userId}/{stateId}";
            if (context.StateHashes.TryGetValue(key, out var cached))
            {
                return cached;
            }

            byte[] hash = null;
            if (externalStateStorage != null && externalStateStorage.Enabled)
            {
                hash = externalStateStorage.GetStateHash(userId, stateId).Result;
            }
            else if (stateStorage != null && stateStorage.StateExists(stateId))
            {
                hash = stateStorage.GetStateHash(stateId);
            }
            hash = Encoding.UTF8.GetBytes(hash == null ? $"{masterUserId}/{stateId}" : key).Concat(hash ?? new byte[0]).ToArray();
            context.StateHashes[key] = hash;
            return hash;
        }

        /// <summary>
        /// Leaves out a state template's loaded state: the state counts by its hash.
        /// </summary>
        private class StateExcludingContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.DeclaringType == typeof(StateSurfaceTemplate) && member.Name == nameof(StateSurfaceTemplate.State))
                {
                    property.ShouldSerialize = _ => false;
                }
                return property;
            }
        }
    }
}
