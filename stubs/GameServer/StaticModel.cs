// The game's static model file as the server reads it: SM* objects by class name and id.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServerStub
{
	public class StaticModel
	{
		private readonly Dictionary<string, Dictionary<string, JsonElement>> classes = new Dictionary<string, Dictionary<string, JsonElement>>();

		// The folder of the static model file, which also holds the game's other data files.
		public readonly string Folder;
		// The file as read: the static model file the server hands out (GET static/staticmodel/<version>.json).
		public readonly string Text;
		private JsonElement admin;

		public StaticModel(string path)
		{
			Folder = Path.GetDirectoryName(Path.GetFullPath(path));
			Text = File.ReadAllText(path);
			using (JsonDocument document = JsonDocument.Parse(Text))
			{
				foreach (JsonProperty smClass in document.RootElement.EnumerateObject())
				{
					Dictionary<string, JsonElement> objects = new Dictionary<string, JsonElement>();
					if (smClass.Value.ValueKind == JsonValueKind.Array)
					{
						foreach (JsonElement obj in smClass.Value.EnumerateArray())
						{
							objects[obj.GetProperty("_id").GetString()] = obj.Clone();
						}
					}
					classes[smClass.Name] = objects;
				}
			}
		}

		// A value of the admin settings the game ships beside its static model (AdminModel.json).
		public JsonElement Admin(string key)
		{
			if (admin.ValueKind == JsonValueKind.Undefined)
			{
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(Path.Combine(Folder, "AdminModel.json"))))
				{
					admin = document.RootElement.Clone();
				}
			}
			return admin.GetProperty(key);
		}

		public IEnumerable<JsonElement> All(string className)
		{
			Dictionary<string, JsonElement> objects;
			return classes.TryGetValue(className, out objects) ? objects.Values : new JsonElement[0];
		}

		// The object of that class and id, or null when the model has none.
		public JsonElement? Find(string className, string id)
		{
			Dictionary<string, JsonElement> objects;
			JsonElement obj;
			if (id != null && classes.TryGetValue(className, out objects) && objects.TryGetValue(id, out obj))
			{
				return obj;
			}
			return null;
		}

		// A numeric field of an object, written as a number or as a string (SMConfig values are strings); 0 when absent.
		public static int Int(JsonElement obj, string field)
		{
			JsonElement value;
			if (!obj.TryGetProperty(field, out value))
			{
				return 0;
			}
			return value.ValueKind == JsonValueKind.String ? int.Parse(value.GetString()) : value.GetInt32();
		}

		public int ConfigInt(string id)
		{
			JsonElement? config = Find("SMConfig", id);
			return config.HasValue ? Int(config.Value, "value") : 0;
		}

		public JsonElement? UserLevel(int level)
		{
			foreach (JsonElement userLevel in All("SMUserLevel"))
			{
				if (Int(userLevel, "level") == level)
				{
					return userLevel;
				}
			}
			return null;
		}
	}
}
