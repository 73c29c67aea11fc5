// Stands in for LitJson's JsonData and JsonMapper (in the global namespace, where MainStart reads JsonData):
// the parsing is System.Text.Json's.
using System.Text.Json.Nodes;

public class JsonData
{
    readonly JsonNode mNode;

    JsonData(JsonNode node)
    {
        mNode = node;
    }

    internal static JsonData Wrap(JsonNode node)
    {
        return node == null ? null : new JsonData(node);
    }

    public JsonData this[string prop_name]
    {
        get { return Wrap(mNode.AsObject()[prop_name]); }
    }

    public static explicit operator string(JsonData data)
    {
        return data == null ? null : data.mNode.GetValue<string>();
    }
}

public class JsonMapper
{
    public static JsonData ToObject(string json)
    {
        return JsonData.Wrap(JsonNode.Parse(json));
    }
}
