/*
 * Holds frame configurations keyed by composite "shortcut|marker" strings, usually filled from
 * JSON by FromString or FromStream, and resolves either part back to its configuration. The first
 * lookup makes InitDictionaries build two reverse indexes from each part to the full key. Later
 * lookups reuse them, so keys added afterwards are not indexed.
 */
#nullable enable
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Convert
{
    public class TemplateConfigShortcuts : Dictionary<string, TemplateConfig.FrameConfig>
    {
        private Dictionary<string, string>? _byMarkerNameDic;
        private Dictionary<string, string>? _byShortcutNameDic;

        public bool ContainsMarker(string markerName)
        {
            InitDictionaries();
            return _byMarkerNameDic!.ContainsKey(markerName);
        }

        public bool ContainsShortcut(string shortcutName)
        {
            InitDictionaries();
            return _byShortcutNameDic!.ContainsKey(shortcutName);
        }

        /// <summary>
        /// Marker names are checked first, so a string that is a marker of one key and a shortcut
        /// of another resolves through the marker. Returns null when neither matches.
        /// </summary>
        public TemplateConfig.FrameConfig? GetConfig(string shortcut)
        {
            InitDictionaries();

            string? fullName;
            if (_byMarkerNameDic!.ContainsKey(shortcut))
            {
                fullName = _byMarkerNameDic[shortcut];
            }
            else
            {
                if (_byShortcutNameDic!.ContainsKey(shortcut))
                {
                    fullName = _byShortcutNameDic[shortcut];
                }
                else
                {
                    return null;
                }
            }

            return this[fullName];
        }

        private void InitDictionaries()
        {
            if (_byMarkerNameDic != null)
            {
                return;
            }

            _byMarkerNameDic = new Dictionary<string, string>();
            _byShortcutNameDic = new Dictionary<string, string>();

            var keys = this.Keys;

            foreach (var str in keys)
            {
                // For "hd|header" the shortcut is "hd" and the marker is "header". Parts after the
                // second are ignored, and keys without '|' are not indexed. A repeated shortcut or
                // marker part makes Add throw.
                var frameParts = str.Split('|');
                if (frameParts.Length > 1)
                {
                    var shortcut = frameParts[0];
                    var markerName = frameParts[1];
                    _byMarkerNameDic.Add(markerName, str);
                    _byShortcutNameDic.Add(shortcut, str);
                }
            }
        }

        public static TemplateConfigShortcuts? FromStream(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            // Reads UTF-8 and detects a byte-order mark; leaveOpen is true, so the caller keeps
            // ownership of the stream.
            using (var rdr = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                return TemplateConfigShortcuts.FromString(rdr.ReadToEnd());
            }
        }

        public static TemplateConfigShortcuts? FromString(string str)
        {
            // Null or empty text yields null instead of being deserialized.
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<TemplateConfigShortcuts>(str);
        }
    }
}
