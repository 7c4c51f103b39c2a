// Stand-in for JsonFx (JsonFx.NET): JsonReader and JsonWriter, handing on to System.Text.Json.
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JsonFx.Json {
    public class JsonReader {
        internal static readonly JsonSerializerOptions Options = MakeOptions();

        /// <summary>Reads JSON into T; where T wants a string, JSON numbers and bools give their text.</summary>
        public static T Deserialize<T>(string value) {
            return JsonSerializer.Deserialize<T>(value, Options);
        }

        private static JsonSerializerOptions MakeOptions() {
            var options = new JsonSerializerOptions {
                IncludeFields = true,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
            };
            options.Converters.Add(new LenientStringConverter());
            return options;
        }

        private sealed class LenientStringConverter : JsonConverter<string> {
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
                switch (reader.TokenType) {
                    case JsonTokenType.String: return reader.GetString();
                    case JsonTokenType.Number:
                        return Encoding.UTF8.GetString(reader.HasValueSequence ? System.Buffers.BuffersExtensions.ToArray(reader.ValueSequence) : reader.ValueSpan.ToArray());
                    case JsonTokenType.True: return "true";
                    case JsonTokenType.False: return "false";
                    case JsonTokenType.Null: return null;
                    default: throw new JsonException("JsonReader: expected a string, found " + reader.TokenType);
                }
            }

            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) {
                writer.WriteStringValue(value);
            }
        }
    }

    public class JsonWriter {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions {
            IncludeFields = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static string Serialize(object value) {
            return JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), Options);
        }
    }
}
