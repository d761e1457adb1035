// Replaces the JSON library's JSONObject (only the members the game calls), handing parsing and writing on to System.Text.Json.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace JSON
{
	public class JSONObject
	{
		readonly JsonObject m_node;

		public JSONObject() : this(new JsonObject())
		{
		}

		JSONObject(JsonObject node)
		{
			m_node = node;
		}

		// Null for text that isn't a JSON object.
		public static JSONObject Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			try
			{
				JsonObject node = JsonNode.Parse(text) as JsonObject;
				return node == null ? null : new JSONObject(node);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		// Null when the key is missing or not an object.
		public JSONObject GetObject(string key)
		{
			JsonObject node = m_node[key] as JsonObject;
			return node == null ? null : new JSONObject(node);
		}

		// 0 when the key is missing or not a number.
		public double GetNumber(string key)
		{
			JsonNode node = m_node[key];
			if (node == null || node.GetValueKind() != JsonValueKind.Number)
			{
				return 0;
			}
			return double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture);
		}

		// Null when the key is missing or not a string.
		public string GetString(string key)
		{
			JsonNode node = m_node[key];
			if (node == null || node.GetValueKind() != JsonValueKind.String)
			{
				return null;
			}
			return node.GetValue<string>();
		}

		public void Add(string key, int value) { m_node[key] = value; }
		public void Add(string key, double value) { m_node[key] = value; }
		public void Add(string key, string value) { m_node[key] = value; }
		public void Add(string key, JSONObject value) { m_node[key] = value.m_node; }

		public override string ToString()
		{
			return m_node.ToJsonString();
		}
	}
}
