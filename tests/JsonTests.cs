/*
 * These xUnit tests pin down JsonObject parsing and text output and JsonFormatter's stream round
 * trips. The Serialize and RoundTrip helpers hand the stream from JsonFormatter.Serialize straight
 * to Deserialize without rewinding it, so they rely on Serialize leaving the position at 0, which
 * one test checks directly. Fixture classes carry [Serializable] except Plain, which exists to
 * trigger rejection. The culture test swaps CurrentCulture and restores it in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Json;
using System.Text;
using Xunit;

namespace Json.Tests
{
	public enum Color { Red, Green }

	[Serializable]
	public class Inner
	{
		public string Name;
	}

	[Serializable]
	public class Sample
	{
		public int Count;
		public string Text;
		public double Ratio;
		public bool Flag;
		public Color Shade;
		public Inner Child;
		public int[] Numbers;
		/// <summary>
		/// Missing is left unset by MakeSample, so the expected text has null here and the round
		/// trip must bring back null.
		/// </summary>
		public string Missing;
	}

	[Serializable]
	public class Fraction
	{
		public double Value;
		public decimal Price;
	}

	[Serializable]
	public class Stamp
	{
		/// <summary>
		/// Entry adds no members, so the DateTime round trip only passes if state declared on the
		/// base class is written and read back.
		/// </summary>
		private DateTime when;
		public DateTime When { get { return when; } set { when = value; } }
	}

	[Serializable]
	public class Entry : Stamp
	{
	}

	/// <summary>
	/// Plain lacks [Serializable], and the tests expect both Serialize and Deserialize to reject
	/// it.
	/// </summary>
	public class Plain
	{
		public int Count;
	}

	public class JsonTests
	{
		/// <summary>
		/// The exact text expected for MakeSample: keys follow field declaration order, " : "
		/// separates key and value, commas have no space, the enum is written by name and the unset
		/// string as null.
		/// </summary>
		const string SampleJson = "{\"Count\" : 7,\"Text\" : \"hi\",\"Ratio\" : 2.5,\"Flag\" : true,\"Shade\" : \"Green\",\"Child\" : {\"Name\" : \"in\"},\"Numbers\" : [1,2,3],\"Missing\" : null}";

		static Sample MakeSample()
		{
			return new Sample { Count = 7, Text = "hi", Ratio = 2.5, Flag = true, Shade = Color.Green, Child = new Inner { Name = "in" }, Numbers = new[] { 1, 2, 3 } };
		}

		static MemoryStream Serialize(object obj)
		{
			MemoryStream stream = new MemoryStream();
			JsonFormatter.Serialize(obj, stream);
			return stream;
		}

		static T RoundTrip<T>(T obj)
		{
			// No rewind happens here; position 0 comes from Serialize itself.
			return (T)JsonFormatter.Deserialize(typeof(T), Serialize(obj));
		}

		[Fact]
		public void ParseReadsValuesAndTypes()
		{
			JsonObject jso = JsonObject.Parse("{\"obj\": {\"a\": 1}, \"arr\": [5, \"s\", null, {\"b\": 2}, []], \"ok\": true, \"none\": null, \"f\": 9.99}");

			JsonObject obj = (JsonObject)jso.GetElementByKey("obj").Value;
			// Small integers parse to sbyte, so the expected values are cast, while 9.99 comes
			// back as a double.
			Assert.Equal((sbyte)1, obj.GetElementByKey("a").Value);
			JsonArray arr = (JsonArray)jso.GetElementByKey("arr").Value;
			Assert.Equal(5, arr.Count);
			Assert.Equal((sbyte)5, arr[0]);
			Assert.Equal("s", arr[1]);
			Assert.Null(arr[2]);
			Assert.Equal((sbyte)2, ((JsonObject)arr[3]).GetElementByKey("b").Value);
			Assert.Empty((JsonArray)arr[4]);
			Assert.Equal(true, jso.GetElementByKey("ok").Value);
			Assert.Null(jso.GetElementByKey("none").Value);
			Assert.Equal(9.99, jso.GetElementByKey("f").Value);
			// Input of only whitespace yields null rather than an exception.
			Assert.Null(JsonObject.Parse(" \t\n"));
		}

		[Fact]
		public void GetElementByKeyFindsKeyOrNull()
		{
			JsonObject jso = JsonObject.Parse("{\"a\": \"x\", \"b\": \"y\"}");
			Assert.Equal("y", jso.GetElementByKey("b").Value);
			Assert.Null(jso.GetElementByKey("c"));
		}

		[Fact]
		public void ToStringWritesJsonThatParsesBack()
		{
			JsonObject jso = new JsonObject {
				new JsonElement { Key = "s", Value = "v" },
				new JsonElement { Key = "i", Value = 3 },
				new JsonElement { Key = "d", Value = 0.5 },
				new JsonElement { Key = "n", Value = null },
				new JsonElement { Key = "a", Value = new JsonArray { 1, "x", new JsonArray() } }
			};
			// Reparsing the written text and writing it again must give identical text.
			string text = "{\"s\" : \"v\",\"i\" : 3,\"d\" : 0.5,\"n\" : null,\"a\" : [1,\"x\",[]]}";
			Assert.Equal(text, jso.ToString());
			Assert.Equal(text, JsonObject.Parse(text).ToString());
		}

		[Fact]
		public void SerializeWritesJsonAndRewinds()
		{
			MemoryStream stream = Serialize(MakeSample());
			Assert.Equal(0, stream.Position);
			Assert.Equal(SampleJson, Encoding.UTF8.GetString(stream.ToArray()));

			// Messages are compared word for word, so any change to their wording breaks these
			// assertions.
			Assert.Equal("Null object can not be serialized", Assert.Throws<Exception>(() => JsonFormatter.Serialize(null, new MemoryStream())).Message);
			Assert.Equal("Class object is not a serializable", Assert.Throws<Exception>(() => JsonFormatter.Serialize(new Plain(), new MemoryStream())).Message);
		}

		[Fact]
		public void DeserializeRebuildsObject()
		{
			Sample back = RoundTrip(MakeSample());
			Assert.Equal(7, back.Count);
			Assert.Equal("hi", back.Text);
			Assert.Equal(2.5, back.Ratio);
			Assert.True(back.Flag);
			Assert.Equal(Color.Green, back.Shade);
			Assert.Equal("in", back.Child.Name);
			Assert.Equal(new[] { 1, 2, 3 }, back.Numbers);
			Assert.Null(back.Missing);
			DateTime when = new DateTime(2026, 12, 13, 1, 2, 3, 456);
			Assert.Equal(when, RoundTrip(new Entry { When = when }).When);

			Assert.Equal("Class object is not a serializable", Assert.Throws<Exception>(() => JsonFormatter.Deserialize(typeof(Plain), Serialize(MakeSample()))).Message);
			// Both keys exist on Sample but appear in the opposite order to its fields, and this
			// is expected to be rejected.
			MemoryStream swapped = new MemoryStream(Encoding.UTF8.GetBytes("{\"Text\" : \"hi\",\"Count\" : 7}"));
			Assert.Equal("Class doesn't much Json format", Assert.Throws<Exception>(() => JsonFormatter.Deserialize(typeof(Sample), swapped)).Message);
		}

		[Fact]
		public void FractionsReadBackExactUnderEachCulture()
		{
			CultureInfo before = CultureInfo.CurrentCulture;
			try {
				// An empty name gives the invariant culture, while de-DE uses a comma as decimal
				// separator, so any number formatting or parsing that follows the current culture
				// fails here.
				foreach (string culture in new[] { "", "de-DE" }) {
					CultureInfo.CurrentCulture = new CultureInfo(culture);
					JsonObject jso = JsonObject.Parse("{\"a\": 1.5, \"b\": 0.1}");
					Assert.Equal(1.5, jso.GetElementByKey("a").Value);
					Assert.Equal(0.1, jso.GetElementByKey("b").Value);
					Fraction back = RoundTrip(new Fraction { Value = 0.1, Price = 2.25m });
					Assert.Equal(0.1, back.Value);
					Assert.Equal(2.25m, back.Price);
					Assert.Equal(1.5, RoundTrip(new Fraction { Value = 1.5 }).Value);
				}
			}
			finally {
				// Restoring the culture keeps the change from leaking into other tests in the same
				// run.
				CultureInfo.CurrentCulture = before;
			}
		}

		[Fact]
		public void BoolsQuotesBackslashesAndWideCharactersSurvive()
		{
			Assert.Equal("[true,1]", new JsonArray { true, 1 }.ToString());

			// The parsed value holds escaped quotes, and ToString must write those escapes back
			// exactly.
			string text = "{\"q\" : \"say \\\"hi\\\"\",\"a\" : [\"\\\"\"]}";
			JsonObject jso = JsonObject.Parse(text);
			Assert.Equal("say \"hi\"", jso.GetElementByKey("q").Value);
			Assert.Equal("\"", ((JsonArray)jso.GetElementByKey("a").Value)[0]);
			Assert.Equal(text, jso.ToString());

			Assert.Equal("say \"hi\"", RoundTrip(new Inner { Name = "say \"hi\"" }).Name);
			// A non-ASCII character must survive the UTF-8 bytes in the stream.
			Assert.Equal("€5", RoundTrip(new Inner { Name = "€5" }).Name);
			Assert.Equal("a\\", RoundTrip(new Inner { Name = "a\\" }).Name);
			// A trailing backslash must not be read as escaping the closing quote, both in
			// JsonArray's output and in parsing.
			Assert.Equal("b\\", ((JsonArray)JsonObject.Parse("{\"a\" : " + new JsonArray { "b\\" } + "}").GetElementByKey("a").Value)[0]);
		}
	}
}
