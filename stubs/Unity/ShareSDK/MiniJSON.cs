// Stands in for the MiniJSON class that ShareSDK ships (its jsonEncode), declared in the global
// namespace so that the game's unqualified MiniJSON.jsonEncode resolves. It hands on to System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

public static class MiniJSON
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        IncludeFields = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters = { new JsonStringEnumConverter() },
    };

    /// <summary>JSON text of a Hashtable (or any value): objects for dictionaries, arrays for lists.</summary>
    public static string jsonEncode(object json)
    {
        return JsonSerializer.Serialize(json, Options);
    }
}
