using System;
using Newtonsoft.Json;

namespace ELREVIA.VirtualPlcCommunicator
{
    /// <summary>
    ///     This converter fixes the transformation from string to bool while deserializing
    ///     the instance configuration,
    /// </summary>
    public class BooleanConverter : JsonConverter<bool>
    {
        public override void WriteJson(JsonWriter writer, bool value, JsonSerializer serializer)
        {
            // Writes the bool as a string, because the tool expects "true"/"false" text rather
            // than JSON booleans.
            writer.WriteValue(value ? "true" : "false");
        }

        public override bool ReadJson(JsonReader reader, Type objectType, bool existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            // Accepts only a string token; a JSON boolean token makes the string cast throw
            // InvalidCastException. Any text other than "true" (in any letter case) reads as
            // false, and a null token throws.
            return ((string) (reader.Value ?? throw new Exception())).ToLower() == "true";
        }
    }
}
