/*
 * Static wrappers that turn objects into JSON text and back, using Newtonsoft Json.NET defaults.
 */
using Newtonsoft.Json;

namespace Assets.Script.Framework.Util
{
	public static class Json
	{
		//Uses Newtonsoft json .net plugin
		public static string Serialize(object anObject)
		{
			return JsonConvert.SerializeObject(anObject);
		}

		public static T Deserialize<T>(string jsonString)
		{
			return JsonConvert.DeserializeObject<T>(jsonString);
		}

	}
}
