using System.Collections.Generic;
using System.Globalization;
using DRAVATRO.MiniJSON;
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
        JSONObject parsed = JSONObject.Create(json);
        Assert.Equal("He said \\\"hi\\\", then left", parsed.GetField("clue").str);
        Assert.Equal(400, int.Parse(parsed.GetField("value").Print(false)));
        Assert.Equal(json, parsed.Print(false));

        JSONObject built = JSONObject.Create(JSONObject.Type.OBJECT);
        built.AddField("clue", "a \\\"b\\\"");
        Assert.Equal("{\"clue\":\"a \\\"b\\\"\"}", built.Print(false));
    }

    [Fact]
    public void JSONObject_NumbersPrintInvariantAndReadBackUnderCommaCulture()
    {
        CultureInfo saved = CultureInfo.CurrentCulture;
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
            Assert.Equal("{\"timer\":5,\"left\":2.5,\"gameid\":123456789}", o.Print(false));

            JSONObject back = JSONObject.Create(o.Print(false));
            Assert.Equal(5f, float.Parse(back.GetField("timer").Print(false)));
            Assert.Equal(5, int.Parse(back.GetField("timer").Print(false)));
            Assert.Equal(2.5f, back.GetField("left").n);
            Assert.Equal(2.5f, float.Parse(back.GetField("left").Print(false), CultureInfo.InvariantCulture));
            Assert.Equal(123456789, int.Parse(back.GetField("gameid").Print(false)));

            int resultCode; // BaseCommand.HasError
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
            JSONObject point = JSONObject.Create(JSONObject.Type.NUMBER);
            point.AddField("startPoint", start);
            Assert.Equal(JSONObject.Type.OBJECT, point.type);
            points.Add(point);
        }
        Assert.Equal(JSONObject.Type.ARRAY, points.type);
        Assert.Equal("[{\"startPoint\":3},{\"startPoint\":7}]", points.Print(false));
        JSONObject back = JSONObject.Create(points.Print(false));
        Assert.Equal(7, int.Parse(back.list[1].GetField("startPoint").Print(false)));

        JSONObject array = JSONObject.Create(JSONObject.Type.ARRAY);
        array.Add(1);
        array.AddField("name", "x");
        Assert.Equal(JSONObject.Type.OBJECT, array.type);
        Assert.Equal("{\"0\":1,\"name\":\"x\"}", array.Print(false));
    }

    [Fact]
    public void JSONObject_EmptyInputGivesNullType()
    {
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
        Assert.Null(o.GetField("error"));
        Assert.False(o.HasField("error"));
        Assert.Null(JSONObject.Create("[1,2]").GetField("a"));
    }

    // ---- (b) MiniJSON ----

    [Fact]
    public void MiniJson_GivesMiniJsonResultTypes()
    {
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
        Assert.Equal(5, ((object)5L).ResultToInt());
        Assert.Equal(5, ((object)5.0).ResultToInt());
        Assert.Equal(5, ((object)"5").ResultToInt());
        Assert.Equal(4, ((Dictionary<string, object>)Json.Deserialize("{\"rank\":3}"))["rank"].ResultToInt() + 1);
        Assert.Equal("123", ((object)123L).ResultToString());
    }
}
