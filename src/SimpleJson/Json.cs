using System.Diagnostics.CodeAnalysis;

namespace SimpleJson
{
#pragma warning disable 0219

	/// <summary>
	/// Static entry point that passes parsing to JsonNode.Parse and returns the root node.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Create a node tree from a json string
		/// </summary>
		public static JsonNode Parse(string aJson)
		{
			return JsonNode.Parse(aJson);
		}
	}

	#pragma warning restore 0219

}
