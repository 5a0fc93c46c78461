// Stand-in for the Facebook SDK's MiniJSON: hands the parsing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long and
		/// other numbers double; text that is not JSON gives null.
		/// </summary>
		public static object Deserialize (string json)
		{
			try {
				using (JsonDocument document = JsonDocument.Parse (json)) {
					return Convert (document.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert (JsonElement element)
		{
			switch (element.ValueKind) {
			case JsonValueKind.Object:
				return element.EnumerateObject ().ToDictionary (property => property.Name, property => Convert (property.Value));
			case JsonValueKind.Array:
				return element.EnumerateArray ().Select (Convert).ToList ();
			case JsonValueKind.String:
				return element.GetString ();
			case JsonValueKind.Number:
				return element.TryGetInt64 (out long whole) ? whole : element.GetDouble ();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
