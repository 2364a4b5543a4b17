/*
 * Newtonsoft converter for SynchroEntity and its subclasses. When writing, it adds a "typename"
 * property holding the runtime class name. When reading, it picks the concrete class from that
 * property and then populates it. This lets SynchroClient send a mixed list of declarations and
 * details, and lets Pull test pulled entities with "is". A per-thread flag stops the nested
 * serialization inside WriteJson from re-entering this converter.
 */
namespace Velveno.Hunter.Api.Client
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    public class SynchroConverter : JsonConverter
    {
        // One instance serves every thread, so the flag is kept per thread.
        [ThreadStatic]
        private static bool isWriting;

        /// <summary>
        /// Reports false while the flag is set, so the nested FromObject call writes the same
        /// object with default handling instead of calling WriteJson again.
        /// </summary>
        public override bool CanWrite
        {
            get { return !isWriting; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // Writing is turned off during FromObject so the nested serialization does not call
            // back into this converter; it is turned on again even if FromObject throws.
            isWriting = true;
            JToken t;
            try
            {
                t = JToken.FromObject(value, serializer);
            }
            finally
            {
                isWriting = false;
            }

            // Non-object tokens are written unchanged. An object gets typename as its first
            // property, so a Declaration is written as {"typename":"Declaration", followed by its
            // own properties.
            if (t.Type != JTokenType.Object)
            {
                t.WriteTo(writer);
            }
            else
            {
                var o = (JObject)t;
                o.AddFirst(new JProperty("typename", new JValue(value.GetType().Name)));
                o.WriteTo(writer);
            }
        }

        /// <summary>
        /// A JSON null gives null. Otherwise the whole item is loaded first so Create can read
        /// typename before any property is set, and Populate then fills the new instance through a
        /// fresh reader over that object.
        /// </summary>
        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var jObject = JObject.Load(reader);

            var target = this.Create(objectType, jObject);
            serializer.Populate(jObject.CreateReader(), target);

            return target;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, and objectType is not consulted. A missing or
        /// unrecognized typename, such as "declaration" in lower case, falls through to
        /// SpeciesCategory.
        /// </summary>
        private Object Create(Type objectType, JObject jObject)
        {
            if ("Species".Equals(jObject.Value<String>("typename")))
            {
                return new Species();
            }

            if ("Declaration".Equals(jObject.Value<String>("typename")))
            {
                return new Declaration();
            }

            if ("DeclarationDetails".Equals(jObject.Value<String>("typename")))
            {
                return new DeclarationDetails();
            }

            if ("Department".Equals(jObject.Value<String>("typename")))
            {
                return new Department();
            }

            if ("Quota".Equals(jObject.Value<String>("typename")))
            {
                return new Quota();
            }

            if ("SpeciesGrouping".Equals(jObject.Value<String>("typename")))
            {
                return new SpeciesGrouping();
            }

            if ("Grouping".Equals(jObject.Value<String>("typename")))
            {
                return new Grouping();
            }

            if ("AppVersion".Equals(jObject.Value<String>("typename")))
            {
                return new AppVersion();
            }

            if ("HuntingMode".Equals(jObject.Value<String>("typename")))
            {
                return new HuntingMode();
            }

            if ("HuntingModeGrouping".Equals(jObject.Value<String>("typename")))
            {
                return new HuntingModeGrouping();
            }

            if ("Calque".Equals(jObject.Value<String>("typename")))
            {
                return new Calque();
            }

            return new SpeciesCategory();
        }

        /// <summary>
        /// True for SynchroEntity itself and for any class derived from it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(SynchroEntity).IsAssignableFrom(objectType);
        }
    }
}
