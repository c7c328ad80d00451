/*
 * Pins down behaviours of three serialization layers that game code relies on: the JSONObject tree
 * parser and printer, the MiniJSON deserializer with its ResultTo extensions, and the
 * DravatroSerializer binary reader and writer. Each fact builds input, parses or writes it, and
 * asserts the exact printed text or the values read back, so any change in a library's output
 * format fails here first. The culture fact swaps CurrentCulture and restores it in finally. The
 * binary fact writes many values into one MemoryStream and must read them back in the same order,
 * because the stream carries no field names.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DRAVATRO.MiniJSON;
using DravatroSerialization;
using Xunit;

// Rules the game's scripts depend on in JSONObject, DRAVATRO.MiniJSON and DravatroSerialization.
public class JsonRulesTests
{
	// ---- (a) JSONObject ----

	[Fact]
	public void JSONObject_KeepsRawStringsWithEscapedQuotes()
	{
		// GameDataManager escapes quotes itself (EscapeClues) and undoes it (PlaceQuotes): JSONObject must not touch them.
		string json = "{\"clue\":\"He said \\\"hi\\\", then left\",\"value\":400}";
		// The escaped quotes stay in str as backslash-quote pairs, and printing gives back the
		// input text unchanged, which the third assertion checks character for character.
		JSONObject parsed = JSONObject.Create(json);
		Assert.Equal("He said \\\"hi\\\", then left", parsed.GetField("clue").str);
		// Integers are read by printing the NUMBER node and parsing that text, so 400 must print
		// with no fraction or exponent.
		Assert.Equal(400, int.Parse(parsed.GetField("value").Print(false)));
		Assert.Equal(json, parsed.Print(false));

		// A string that already holds backslash escapes is printed as it stands by AddField, with
		// no second round of escaping.
		JSONObject built = JSONObject.Create(JSONObject.Type.OBJECT);
		built.AddField("clue", "a \\\"b\\\"");
		Assert.Equal("{\"clue\":\"a \\\"b\\\"\"}", built.Print(false));
	}

	[Fact]
	public void JSONObject_NumbersPrintInvariantAndReadBackUnderCommaCulture()
	{
		// The culture is saved so the finally block can put it back; otherwise later tests in the
		// same process would run under the comma culture.
		CultureInfo saved = CultureInfo.CurrentCulture;
		// The invariant culture is read-only, so a writable clone gets a comma decimal separator
		// and a dot group separator, under which culture-aware formatting of 2.5 would give "2,5".
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		try
		{
			JSONObject o = JSONObject.Create(JSONObject.Type.OBJECT);
			o.AddField("timer", 5f);
			o.AddField("left", 2.5f);
			o.AddField("gameid", 123456789);
			// Printing ignores the current culture: 2.5f prints with a dot, and 5f prints as "5"
			// with no fraction, which is what lets int.Parse at the timer line succeed.
			Assert.Equal("{\"timer\":5,\"left\":2.5,\"gameid\":123456789}", o.Print(false));

			JSONObject back = JSONObject.Create(o.Print(false));
			// Under this culture float.Parse of "5" still gives 5, but "2.5" would treat the dot
			// as a group separator, so "left" is checked through n and through an invariant parse
			// instead.
			Assert.Equal(5f, float.Parse(back.GetField("timer").Print(false)));
			Assert.Equal(5, int.Parse(back.GetField("timer").Print(false)));
			Assert.Equal(2.5f, back.GetField("left").n);
			Assert.Equal(2.5f, float.Parse(back.GetField("left").Print(false), CultureInfo.InvariantCulture));
			Assert.Equal(123456789, int.Parse(back.GetField("gameid").Print(false)));

			int resultCode; // BaseCommand.HasError
			// The resultCode check parses ToString of a NUMBER node, so ToString must yield bare
			// digits, here 200.
			Assert.True(int.TryParse(JSONObject.Create("{\"resultCode\":200}").GetField("resultCode").ToString(), out resultCode));
			Assert.Equal(200, resultCode);
		}
		finally
		{
			CultureInfo.CurrentCulture = saved;
		}
	}

	[Fact]
	public void JSONObject_AddMakesAnArrayAndAddFieldMakesAnObject()
	{
		// GameDataManager.GetDashModeStartPoints: AddField on a NUMBER, Add on an OBJECT.
		JSONObject points = JSONObject.Create(JSONObject.Type.OBJECT);
		foreach (int start in new[] { 3, 7 })
		{
			// Starting from a NUMBER node, AddField turns it into an OBJECT, as the type assertion
			// below checks.
			JSONObject point = JSONObject.Create(JSONObject.Type.NUMBER);
			point.AddField("startPoint", start);
			Assert.Equal(JSONObject.Type.OBJECT, point.type);
			// Add on the empty OBJECT turns the container into an ARRAY, so after both points it
			// prints as a two-element array.
			points.Add(point);
		}
		Assert.Equal(JSONObject.Type.ARRAY, points.type);
		Assert.Equal("[{\"startPoint\":3},{\"startPoint\":7}]", points.Print(false));
		JSONObject back = JSONObject.Create(points.Print(false));
		Assert.Equal(7, int.Parse(back.list[1].GetField("startPoint").Print(false)));

		// Going the other way, AddField on an ARRAY that holds 1 turns it into an OBJECT, and the
		// existing element gets the key "0".
		JSONObject array = JSONObject.Create(JSONObject.Type.ARRAY);
		array.Add(1);
		array.AddField("name", "x");
		Assert.Equal(JSONObject.Type.OBJECT, array.type);
		Assert.Equal("{\"0\":1,\"name\":\"x\"}", array.Print(false));
	}

	[Fact]
	public void JSONObject_EmptyInputGivesNullType()
	{
		// Null, empty and whitespace-only text all give a non-null node of type NULL, so callers
		// test IsNull rather than comparing with null.
		foreach (string text in new[] { null, "", "  \n" })
		{
			JSONObject o = JSONObject.Create(text);
			Assert.NotNull(o);
			Assert.Equal(JSONObject.Type.NULL, o.type);
			Assert.True(o.IsNull);
		}
	}

	[Fact]
	public void JSONObject_GetFieldOfAbsentKeyIsNull()
	{
		JSONObject o = JSONObject.Create("{\"a\":1}");
		// An absent key gives null from GetField, and so does any key on an array, so every lookup
		// result needs a null check.
		Assert.Null(o.GetField("error"));
		Assert.False(o.HasField("error"));
		Assert.Null(JSONObject.Create("[1,2]").GetField("a"));
	}

	// ---- (b) MiniJSON ----

	[Fact]
	public void MiniJson_GivesMiniJsonResultTypes()
	{
		// Integers come back boxed as long and fractions as double, so a direct cast such as
		// (int)data["Quantity"] would throw. Arrays arrive as List<object> with JSON null kept as
		// a null entry, and nested objects arrive as Dictionary<string, object>.
		var data = (Dictionary<string, object>)Json.Deserialize("{\"Quantity\":2,\"Price\":0.99,\"list\":[true,null,\"x\"],\"sub\":{\"rank\":-4}}");
		Assert.IsType<long>(data["Quantity"]);
		Assert.Equal(2L, (long)data["Quantity"]);
		Assert.IsType<double>(data["Price"]);
		Assert.Equal(0.99, (double)data["Price"]);
		Assert.Equal(new List<object> { true, null, "x" }, (List<object>)data["list"]);
		Assert.Equal(-4L, ((Dictionary<string, object>)data["sub"])["rank"]);
	}

	[Fact]
	public void MiniJson_DecodesEscapes()
	{
		var data = (Dictionary<string, object>)Json.Deserialize("{\"name\":\"O\\\"Neil \\\\ \\/ \\u00e9\\n\"}");
		Assert.Equal("O\"Neil \\ / \u00e9\n", data["name"]);
		Assert.Equal(data["name"], Json.Deserialize(Json.Serialize(data["name"])));
	}

	[Fact]
	public void MiniJson_ResultToIntAcceptsLongDoubleAndString()
	{
		// ResultToInt takes a boxed long, a boxed double or a numeric string, so MiniJSON values
		// can be turned into ints without knowing their boxed type; the rank of 3 becomes 3, plus
		// 1 gives 4.
		Assert.Equal(5, ((object)5L).ResultToInt());
		Assert.Equal(5, ((object)5.0).ResultToInt());
		Assert.Equal(5, ((object)"5").ResultToInt());
		Assert.Equal(4, ((Dictionary<string, object>)Json.Deserialize("{\"rank\":3}"))["rank"].ResultToInt() + 1);
		Assert.Equal("123", ((object)123L).ResultToString());
	}

	// ---- (c) DravatroSerialization ----

	private class Options : IDravatroSerializable
	{
		/// <summary>
		/// Defaults to true before any read or reset.
		/// </summary>
		public bool m_Sound = true;
		public int m_Volume;

		public void Clean() { }
		public void ResetData() { m_Sound = true; m_Volume = 10; }
		/// <summary>
		/// The reads must follow WriteBinary's order, bool then int, because the stream holds only
		/// raw values.
		/// </summary>
		public IDravatroSerializable ReadBinary(BinaryReader aInput)
		{
			DravatroSerializer<bool>.Read(aInput, ref m_Sound);
			DravatroSerializer<int>.Read(aInput, ref m_Volume);
			return this;
		}
		public void WriteBinary(BinaryWriter aOutput)
		{
			DravatroSerializer<bool>.Write(aOutput, m_Sound);
			DravatroSerializer<int>.Write(aOutput, m_Volume);
		}
	}

	[Fact]
	public void DravatroSerializer_RoundTripsOneStream()
	{
		// Every value below goes into one stream, back to back, and is read in the same order.
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		DravatroSerializer<bool>.Write(writer, true);
		DravatroSerializer<int>.Write(writer, -42);
		DravatroSerializer<List<bool>, bool>.Write(writer, new List<bool> { true, false, true });
		DravatroSerializer<List<string>, string>.Write(writer, new List<string> { "streak-1", "", "é\"x" });
		DravatroSerializer<Dictionary<string, string>, string, string>.Write(writer, new Dictionary<string, string> { { "id_Play", "Play" }, { "id_Quit", "Quit" } });
		DravatroSerializerClass<Options>.Write(writer, new Options { m_Sound = false, m_Volume = 3 });
		DravatroSerializer<int>.Write(writer, 7);

		// The stream is rewound so the reader starts at the first byte written.
		stream.Position = 0;
		BinaryReader reader = new BinaryReader(stream);
		bool flag = false;
		int number = 0, last = 0;
		// The targets are prefilled on purpose: the asserts expect exactly the written contents,
		// so Read replaces the one stale bool, replaces the stale dictionary pair, and creates the
		// null list.
		List<bool> answered = new List<bool> { false };
		List<string> streaks = null;
		Dictionary<string, string> texts = new Dictionary<string, string> { { "stale", "x" } };
		Options options;
		DravatroSerializer<bool>.Read(reader, ref flag);
		DravatroSerializer<int>.Read(reader, ref number);
		DravatroSerializer<List<bool>, bool>.Read(reader, ref answered);
		DravatroSerializer<List<string>, string>.Read(reader, ref streaks);
		DravatroSerializer<Dictionary<string, string>, string, string>.Read(reader, ref texts);
		// Options is read through its own ReadBinary into a fresh instance handed back by the out
		// parameter.
		DravatroSerializerClass<Options>.Read(reader, out options);
		DravatroSerializer<int>.Read(reader, ref last);

		Assert.True(flag);
		Assert.Equal(-42, number);
		Assert.Equal(new List<bool> { true, false, true }, answered);
		Assert.Equal(new List<string> { "streak-1", "", "é\"x" }, streaks);
		Assert.Equal(new Dictionary<string, string> { { "id_Play", "Play" }, { "id_Quit", "Quit" } }, texts);
		Assert.False(options.m_Sound);
		Assert.Equal(3, options.m_Volume);
		Assert.Equal(7, last);
		// The position reaching the length shows that every byte written was consumed, with
		// nothing left over between the values.
		Assert.Equal(stream.Length, stream.Position);
	}
}
