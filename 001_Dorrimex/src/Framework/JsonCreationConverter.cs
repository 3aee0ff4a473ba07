using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Reads a JSON object into the T that <see cref="Create"/> builds from it, so an abstract or
    /// interface type can be read back as the concrete type the JSON names. Writing is left to the
    /// default serializer.
    /// </summary>
    internal abstract class JsonCreationConverter<T> : JsonConverter
    {
        public override bool CanWrite => false;

        /// <summary>
        /// Builds the complete object from the JSON; the converter sets nothing on it afterwards.
        /// </summary>
        protected abstract T Create(Type objectType, JObject jObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            return Create(objectType, JObject.Load(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
