// Stand-in backend: loads the seed JSON files once and hands them to the endpoint maps.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AlveRex.Backend;

public sealed class Seed(string dir)
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    /// <summary>Reads seed/{name}.json as T; "{port}" stands for the port the backend listens on.</summary>
    public T Load<T>(string name) =>
        JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dir, name + ".json"))
            .Replace("{port}", new Uri(AlveRex.Shared.ApiConstants.BaseUrl).Port.ToString()), Json)!;

    public JsonNode Node(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, name + ".json")))!;
}
