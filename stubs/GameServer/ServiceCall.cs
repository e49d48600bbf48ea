// One call of a service: the form fields (each a JSON value), the calling user found by session, and the login a reply may start.
using System.Collections.Generic;
using System.Text.Json;

namespace GameServerStub
{
	public delegate object ServiceHandler(ServiceCall call);

	public class ServiceCall
	{
		public readonly ServerState State;
		public readonly Dictionary<string, string> Fields;
		public UserState User;
		public UserState LoggedIn;

		public ServiceCall(ServerState state, Dictionary<string, string> fields, UserState user)
		{
			State = state;
			Fields = fields;
			User = user;
		}

		public bool Has(string name)
		{
			return Fields.ContainsKey(name);
		}

		// The field's JSON value; a missing field is a bad request.
		public JsonElement Field(string name)
		{
			string text;
			if (!Fields.TryGetValue(name, out text))
			{
				throw new ServiceException(400, "missing field " + name);
			}
			return JsonDocument.Parse(text).RootElement;
		}

		public string String(string name)
		{
			return Field(name).GetString();
		}

		public int Int(string name)
		{
			return Field(name).GetInt32();
		}

		public long Long(string name)
		{
			return Field(name).GetInt64();
		}

		// Makes this call's user the session's user, with the static model version the client sent; the server answers with the session cookie.
		public void Login(UserState user)
		{
			User = user;
			LoggedIn = user;
			if (Has("staticModelVersion"))
			{
				user.StaticModelVersion = Int("staticModelVersion");
			}
		}
	}
}
