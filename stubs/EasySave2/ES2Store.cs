// Stand-in for Easy Save 2 (Moodkie): ES2Internal, the file store behind ES2 (System.Text.Json files under persistentDataPath).
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace ES2Internal {
    internal static class ES2Store {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        // A value saved without a tag is kept under this key.
        private const string NoTag = "";

        /// <summary>Splits "file?tag=name" into the file and the tag (null when none).</summary>
        public static string Split(string identifier, out string tag) {
            tag = null;
            identifier = identifier ?? "";
            int q = identifier.IndexOf('?');
            if (q < 0)
                return identifier;
            foreach (string part in identifier.Substring(q + 1).Split('&'))
                if (part.StartsWith("tag=", StringComparison.Ordinal))
                    tag = part.Substring(4);
            return identifier.Substring(0, q);
        }

        public static string PathOf(string file) {
            return Path.Combine(Application.persistentDataPath, file);
        }

        private static JsonObject ReadAll(string file) {
            string path = PathOf(file);
            if (!File.Exists(path))
                return null;
            string text = File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(text))
                return new JsonObject();
            return JsonNode.Parse(text) as JsonObject ?? new JsonObject();
        }

        private static void WriteAll(string file, JsonObject values) {
            string path = PathOf(file);
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            // Writes the whole file as indented JSON text, whereas Easy Save 2 itself writes its
            // files in its own binary format.
            File.WriteAllText(path, values.ToJsonString(Options));
        }

        public static void Write<T>(string file, string tag, T value) {
            JsonObject values = ReadAll(file) ?? new JsonObject();
            values[tag ?? NoTag] = JsonSerializer.SerializeToNode(value, typeof(T), Options);
            WriteAll(file, values);
        }

        public static T Read<T>(string file, string tag) {
            JsonObject values = ReadAll(file);
            if (values == null)
                throw new FileNotFoundException("ES2: no file " + PathOf(file));
            JsonNode node;
            if (!values.TryGetPropertyValue(tag ?? NoTag, out node))
                throw new InvalidOperationException("ES2: tag '" + tag + "' not found in " + file);
            return node == null ? default(T) : node.Deserialize<T>(Options);
        }

        public static bool Has(string file, string tag) {
            JsonObject values = ReadAll(file);
            if (values == null)
                return false;
            return string.IsNullOrEmpty(tag) || values.ContainsKey(tag);
        }
    }
}
