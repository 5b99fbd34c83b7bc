// Stand-in for the socket plug-in's JSON value: only what the game's scripts call. Parsing and
// writing are handed on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
    readonly JsonValueKind kind;
    readonly List<string> keys = new List<string>();
    readonly List<JSONObject> list = new List<JSONObject>();
    public string str;
    public float f;

    public JSONObject()
    {
        kind = JsonValueKind.Object;
    }

    JSONObject(JsonValueKind kind)
    {
        this.kind = kind;
    }

    public static JSONObject StringObject(string value) => new JSONObject(JsonValueKind.String) { str = value };
    public static JSONObject CreateStringObject(string value) => StringObject(value);

    public void AddField(string name, string value)
    {
        Add(name, StringObject(value));
    }

    public void AddField(string name, float value)
    {
        Add(name, new JSONObject(JsonValueKind.Number) { f = value });
    }

    void Add(string name, JSONObject value)
    {
        keys.Add(name);
        list.Add(value);
    }

    public JSONObject GetField(string name)
    {
        int i = keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }

    public JSONObject this[int index] => list[index];

    public static JSONObject Parse(JsonElement e)
    {
        JSONObject o = new JSONObject(e.ValueKind);
        switch (e.ValueKind)
        {
            case JsonValueKind.String:
                o.str = e.GetString();
                break;
            case JsonValueKind.Number:
                o.f = e.GetSingle();
                break;
            case JsonValueKind.Array:
                o.list.AddRange(e.EnumerateArray().Select(Parse));
                break;
            case JsonValueKind.Object:
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    o.Add(p.Name, Parse(p.Value));
                }
                break;
        }
        return o;
    }

    /// <summary>The value as JSON text.</summary>
    public override string ToString()
    {
        switch (kind)
        {
            case JsonValueKind.String:
                return JsonSerializer.Serialize(str);
            case JsonValueKind.Number:
                return f.ToString(CultureInfo.InvariantCulture);
            case JsonValueKind.Array:
                return "[" + string.Join(",", list) + "]";
            case JsonValueKind.Object:
                return "{" + string.Join(",", keys.Select((k, i) => JsonSerializer.Serialize(k) + ":" + list[i])) + "}";
            case JsonValueKind.True:
                return "true";
            case JsonValueKind.False:
                return "false";
            default:
                return "null";
        }
    }
}
