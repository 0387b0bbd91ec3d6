/*
 * Exposes a result that can be read as a JSON object or array.
 */
using System.Text.Json.Nodes;

namespace JsonWorkaround
{
    public interface IJsonResult
    {
        JsonObject ToObject();

        JsonArray ToArray();
    }
}
