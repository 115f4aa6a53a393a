// Stand-in for the GameUp SDK and service (GameUp, the game's server, not rebuilt): a plain local
// stand-in with no network. The datastore lives in the JSON file named by the WORDGAME_DATASTORE setting (unset:
// in memory only), read again at each call so two runs share it. Like the service, each gamer owns their own
// entries: an entry is stored under (table, owner, key), the owner being the Facebook user the session signed in
// with, and a query searches every owner's entries of the table. Put stores the object serialised to JSON with
// metadata updated_at (a stamp that grows with each put); Query reads the entries back through JSON (numbers
// come back as long or double, objects as Dictionary<string, object>), keeps those whose value at a path
// matches a query `value.data.FIELD: VALUE`, sorts on a path (`value.metadata.updated_at:desc`) and applies
// the limit. Callbacks are called at once, before the call returns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Facebook.MiniJSON;

namespace GameUp
{
	public enum DatastorePermission
	{
		IO_READ_ALL
	}

	public class DatastoreObject
	{
		public Dictionary<string, object> Data { get; private set; }

		internal DatastoreObject(Dictionary<string, object> data)
		{
			Data = data;
		}
	}

	public class DatastoreSearchResultList
	{
		public List<DatastoreObject> Results { get; private set; }

		public int Count
		{
			get { return Results.Count; }
		}

		internal DatastoreSearchResultList(List<DatastoreObject> results)
		{
			Results = results;
		}
	}

	public static class Client
	{
		public static string ApiKey { get; set; }

		public static void LoginOAuthFacebook(string accessToken, Action<SessionClient> onSuccess, Action<int, string> onFailure)
		{
			if (string.IsNullOrEmpty(ApiKey))
			{
				if (onFailure != null)
				{
					onFailure(401, "Missing API key");
				}
				return;
			}
			if (string.IsNullOrEmpty(accessToken))
			{
				if (onFailure != null)
				{
					onFailure(401, "Missing Facebook access token");
				}
				return;
			}
			// The service asks Facebook whose token this is; here the local Facebook stand-in knows.
			string owner = accessToken;
			Facebook.Unity.AccessToken current = Facebook.Unity.AccessToken.CurrentAccessToken;
			if (current != null && current.TokenString == accessToken)
			{
				owner = "facebook:" + current.UserId;
			}
			if (onSuccess != null)
			{
				onSuccess(new SessionClient("session-" + accessToken, owner));
			}
		}
	}

	public class SessionClient
	{
		static string memoryStore = null;

		readonly string token;
		readonly string owner;

		internal SessionClient(string token, string owner)
		{
			this.token = token;
			this.owner = owner;
		}

		public override bool Equals(object other)
		{
			SessionClient session = other as SessionClient;
			return session != null && session.token == token && session.owner == owner;
		}

		public override int GetHashCode()
		{
			return (token + "\n" + owner).GetHashCode();
		}

		public void Ping(Action onSuccess, Action<int, string> onFailure)
		{
			if (onSuccess != null)
			{
				onSuccess();
			}
		}

		public string Serialize()
		{
			Dictionary<string, object> state = new Dictionary<string, object>();
			state["token"] = token;
			state["owner"] = owner;
			return Json.Serialize(state);
		}

		/// <summary>Null when the text is not a serialised session.</summary>
		public static SessionClient Deserialize(string serialized)
		{
			Dictionary<string, object> state = Json.Deserialize(serialized) as Dictionary<string, object>;
			if (state == null || !(state.ContainsKey("token") && state["token"] is string) || !(state.ContainsKey("owner") && state["owner"] is string))
			{
				return null;
			}
			return new SessionClient((string)state["token"], (string)state["owner"]);
		}

		public void DatastorePut<T>(string table, string key, T value, DatastorePermission permission, Action onSuccess, Action<int, string> onFailure)
		{
			Dictionary<string, object> store;
			string error;
			if (!ReadStore(out store, out error))
			{
				if (onFailure != null)
				{
					onFailure(500, error);
				}
				return;
			}
			List<object> entries = store.ContainsKey(table) ? store[table] as List<object> : null;
			if (entries == null)
			{
				entries = new List<object>();
				store[table] = entries;
			}

			// The stamp grows with each put, also across runs sharing the file.
			long stamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			foreach (object tableEntries in store.Values)
			{
				List<object> others = tableEntries as List<object>;
				if (others == null)
				{
					continue;
				}
				foreach (object other in others)
				{
					object updatedAt = PathValue(other, "value.metadata.updated_at");
					if (updatedAt is long && (long)updatedAt >= stamp)
					{
						stamp = (long)updatedAt + 1;
					}
				}
			}

			Dictionary<string, object> metadata = new Dictionary<string, object>();
			metadata["updated_at"] = stamp;
			metadata["permission"] = permission.ToString();
			Dictionary<string, object> stored = new Dictionary<string, object>();
			stored["data"] = Json.Deserialize(Json.Serialize(value));
			stored["metadata"] = metadata;
			Dictionary<string, object> entry = new Dictionary<string, object>();
			entry["owner"] = owner;
			entry["key"] = key;
			entry["value"] = stored;

			bool replaced = false;
			for (int i = 0; i < entries.Count; i++)
			{
				if (owner.Equals(PathValue(entries[i], "owner")) && key.Equals(PathValue(entries[i], "key")))
				{
					entries[i] = entry;
					replaced = true;
					break;
				}
			}
			if (!replaced)
			{
				entries.Add(entry);
			}

			if (!WriteStore(store, out error))
			{
				if (onFailure != null)
				{
					onFailure(500, error);
				}
				return;
			}
			if (onSuccess != null)
			{
				onSuccess();
			}
		}

		public void DatastoreQuery(string table, string query, string sortBy, int limit, Action<DatastoreSearchResultList> onSuccess, Action<int, string> onFailure)
		{
			Dictionary<string, object> store;
			string error;
			if (!ReadStore(out store, out error))
			{
				if (onFailure != null)
				{
					onFailure(500, error);
				}
				return;
			}

			// A query is `PATH: VALUE` (e.g. value.data.player_id: 1234); an empty one keeps every entry.
			string queryPath = null;
			string queryValue = null;
			if (!string.IsNullOrEmpty(query))
			{
				int colon = query.IndexOf(':');
				if (colon <= 0)
				{
					if (onFailure != null)
					{
						onFailure(400, "Unsupported query: " + query);
					}
					return;
				}
				queryPath = query.Substring(0, colon).Trim();
				queryValue = query.Substring(colon + 1).Trim();
			}

			List<object> matches = new List<object>();
			List<object> entries = store.ContainsKey(table) ? store[table] as List<object> : null;
			if (entries != null)
			{
				foreach (object entry in entries)
				{
					if (queryPath == null || ValueText(PathValue(entry, queryPath)) == queryValue)
					{
						matches.Add(entry);
					}
				}
			}

			// sortBy is `PATH` or `PATH:asc` or `PATH:desc`; the sort keeps the stored order of equal entries.
			if (!string.IsNullOrEmpty(sortBy))
			{
				string sortPath = sortBy.Trim();
				bool descending = false;
				int colon = sortPath.LastIndexOf(':');
				if (colon > 0)
				{
					descending = sortPath.Substring(colon + 1).Trim().Equals("desc", StringComparison.OrdinalIgnoreCase);
					sortPath = sortPath.Substring(0, colon).Trim();
				}
				for (int i = 1; i < matches.Count; i++)
				{
					object moving = matches[i];
					int j = i - 1;
					while (j >= 0 && Compare(PathValue(matches[j], sortPath), PathValue(moving, sortPath)) * (descending ? -1 : 1) > 0)
					{
						matches[j + 1] = matches[j];
						j--;
					}
					matches[j + 1] = moving;
				}
			}

			List<DatastoreObject> results = new List<DatastoreObject>();
			foreach (object entry in matches)
			{
				if (limit > 0 && results.Count >= limit)
				{
					break;
				}
				results.Add(new DatastoreObject(PathValue(entry, "value.data") as Dictionary<string, object>));
			}
			if (onSuccess != null)
			{
				onSuccess(new DatastoreSearchResultList(results));
			}
		}

		static object PathValue(object entry, string path)
		{
			object current = entry;
			foreach (string part in path.Split('.'))
			{
				Dictionary<string, object> dictionary = current as Dictionary<string, object>;
				if (dictionary == null || !dictionary.ContainsKey(part))
				{
					return null;
				}
				current = dictionary[part];
			}
			return current;
		}

		static string ValueText(object value)
		{
			if (value == null)
			{
				return null;
			}
			if (value is string)
			{
				return (string)value;
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			if (value is long || value is double)
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return Json.Serialize(value);
		}

		/// <summary>Numbers by value, then text; a missing value comes first.</summary>
		static int Compare(object a, object b)
		{
			if (a == null || b == null)
			{
				return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			}
			if ((a is long || a is double) && (b is long || b is double))
			{
				if (a is long && b is long)
				{
					return ((long)a).CompareTo((long)b);
				}
				return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
			}
			return string.CompareOrdinal(ValueText(a), ValueText(b));
		}

		static string StorePath()
		{
			string path = Environment.GetEnvironmentVariable("WORDGAME_DATASTORE");
			return string.IsNullOrEmpty(path) ? null : path;
		}

		static bool ReadStore(out Dictionary<string, object> store, out string error)
		{
			store = null;
			error = null;
			string path = StorePath();
			string text = memoryStore;
			if (path != null)
			{
				try
				{
					text = File.Exists(path) ? File.ReadAllText(path) : null;
				}
				catch (Exception e)
				{
					error = "Could not read the datastore file " + path + ": " + e.Message;
					return false;
				}
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				store = new Dictionary<string, object>();
				return true;
			}
			store = Json.Deserialize(text) as Dictionary<string, object>;
			if (store == null)
			{
				error = "The datastore " + (path ?? "in memory") + " is not a JSON object";
				return false;
			}
			return true;
		}

		static bool WriteStore(Dictionary<string, object> store, out string error)
		{
			error = null;
			string text = Json.Serialize(store);
			string path = StorePath();
			if (path == null)
			{
				memoryStore = text;
				return true;
			}
			try
			{
				string folder = Path.GetDirectoryName(Path.GetFullPath(path));
				if (!string.IsNullOrEmpty(folder))
				{
					Directory.CreateDirectory(folder);
				}
				// Written beside it, then moved over it, so a run reading at the same time sees a whole file.
				string temporary = path + ".tmp" + Environment.ProcessId;
				File.WriteAllText(temporary, text);
				File.Move(temporary, path, true);
				return true;
			}
			catch (Exception e)
			{
				error = "Could not write the datastore file " + path + ": " + e.Message;
				return false;
			}
		}
	}
}
