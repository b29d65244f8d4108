using System;
using System.IO;
using System.Json;

namespace Example
{
	[Serializable]
	public class Point
	{
		public int X;
		public double Y;
		public string Label;
	}

	public static class Program
	{
		public static void Main()
		{
			// parse a JSON text and look a key up
			JsonObject parsed = JsonObject.Parse("{\"name\": \"box\", \"size\": [2, 3.5], \"open\": false}");
			Console.WriteLine("parsed: " + parsed);
			Console.WriteLine("size: " + parsed.GetElementByKey("size").Value);

			// write a JsonObject built in code
			JsonObject built = new JsonObject {
				new JsonElement { Key = "id", Value = 1 },
				new JsonElement { Key = "tags", Value = new JsonArray { "a", true } }
			};
			Console.WriteLine("built: " + built);

			// serialize an object to a stream and read it back
			MemoryStream stream = new MemoryStream();
			JsonFormatter.Serialize(new Point { X = 4, Y = 0.1, Label = "p" }, stream);
			Console.WriteLine("serialized: " + new StreamReader(stream).ReadToEnd());
			stream.Position = 0;
			Point back = (Point)JsonFormatter.Deserialize(typeof(Point), stream);
			Console.WriteLine("deserialized: X=" + back.X + " Y=" + back.Y + " Label=" + back.Label);
		}
	}
}
