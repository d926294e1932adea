// Stand-in for Pathfinding.Serialization.JsonFx (JsonReader / JsonWriter, the JsonFx copy bundled with A* Pathfinding), over Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader
	{
		/// Parses value into a T the way JsonFx does: public fields and properties by name, a JSON null
		/// into a number or enum gives 0, and untyped values (object, Dictionary&lt;string, object&gt;) become
		/// Dictionary&lt;string, object&gt;, object[], int / long / double, string, bool.
		public static T Deserialize<T>(string value)
		{
			return JsonFxSettings.Serializer.Deserialize<T>(new JsonTextReader(new System.IO.StringReader(value)) { DateParseHandling = DateParseHandling.None });
		}
	}

	public class JsonWriter
	{
		/// Writes data as JsonFx does: public fields and the public properties that can be set (get-only
		/// properties such as Vector3.normalized are skipped), enums by name.
		public static string Serialize(object data)
		{
			System.IO.StringWriter text = new System.IO.StringWriter(CultureInfo.InvariantCulture);
			JsonFxSettings.Serializer.Serialize(text, data);
			return text.ToString();
		}
	}

	static class JsonFxSettings
	{
		internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new JsonFxContractResolver(),
			Converters = { new UntypedConverter(), new ValueConverter() },
			DateParseHandling = DateParseHandling.None,
			Culture = CultureInfo.InvariantCulture,
			Formatting = Formatting.None,
		});
	}

	// JsonFx looks only at public members and ignores [DataContract] / [DataMember] / [NonSerialized].
	class JsonFxContractResolver : DefaultContractResolver
	{
		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			bool anonymous = type.IsDefined(typeof(CompilerGeneratedAttribute), false);
			List<JsonProperty> result = new List<JsonProperty>();

			foreach (JsonProperty property in base.CreateProperties(type, MemberSerialization.OptOut))
			{
				MemberInfo member = type.GetMember(property.UnderlyingName, BindingFlags.Instance | BindingFlags.Public) is MemberInfo[] found && found.Length > 0 ? found[0] : null;
				if (member == null) continue;

				PropertyInfo info = member as PropertyInfo;
				if (info != null)
				{
					if (info.GetIndexParameters().Length > 0 || !info.CanRead) continue;
					if (!info.CanWrite && !anonymous) continue;
					property.Writable = info.CanWrite;
				}
				else if (member is FieldInfo)
				{
					property.Writable = true;
				}
				else continue;

				property.PropertyName = property.UnderlyingName;
				property.Ignored = false;
				result.Add(property);
			}
			return result;
		}
	}

	// Values JsonFx gives where the target type says nothing (object, values of Dictionary<string, object>).
	class UntypedConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) { return objectType == typeof(object); }

		public override bool CanWrite { get { return false; } }

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return Read(reader);
		}

		static object Read(Newtonsoft.Json.JsonReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					Dictionary<string, object> map = new Dictionary<string, object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndObject)
					{
						string key = (string)reader.Value;
						reader.Read();
						map[key] = Read(reader);
					}
					return map;
				case JsonToken.StartArray:
					List<object> list = new List<object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray) list.Add(Read(reader));
					return list.ToArray();
				case JsonToken.Integer:
					if (reader.Value is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
					return reader.Value;
				case JsonToken.Null:
				case JsonToken.Undefined:
					return null;
				default:
					return reader.Value;
			}
		}
	}

	// Numbers, bools and enums (written by name): a JSON null gives the type's zero (Newtonsoft would throw); text is
	// converted as JsonFx's type coercion does.
	class ValueConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType.IsEnum || objectType.IsPrimitive || objectType == typeof(decimal);
		}

		// JsonFx writes an enum by its name.
		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is Enum) writer.WriteValue(value.ToString());
			else writer.WriteValue(value);
		}

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			object value = reader.Value;
			if (reader.TokenType == JsonToken.Null || reader.TokenType == JsonToken.Undefined || value == null) return Activator.CreateInstance(objectType);
			if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)
			{
				throw new JsonSerializationException("Cannot read " + reader.TokenType + " into " + objectType.Name + " at " + reader.Path);
			}

			if (objectType.IsEnum)
			{
				if (value is string name) return Enum.Parse(objectType, name, true);
				return Enum.ToObject(objectType, Convert.ChangeType(value, Enum.GetUnderlyingType(objectType), CultureInfo.InvariantCulture));
			}
			if (value is string text && text.Length == 0) return Activator.CreateInstance(objectType);
			return Convert.ChangeType(value, objectType, CultureInfo.InvariantCulture);
		}
	}
}
