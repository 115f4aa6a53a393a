// Stand-in for the deltaDNA analytics SDK (DeltaDNA, an analytics service, not rebuilt): a plain local stand-in
// with no network. StartSDK logs that it started; RecordEvent writes the event to the log as one line,
// `DDNA event NAME {key=value, ...}`, parameters in the order they were added, so a run shows what was recorded.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DeltaDNA
{
	public static class Logger
	{
		public enum Level
		{
			DEBUG,
			INFO,
			WARNING,
			ERROR
		}
	}

	public class DDNA
	{
		static readonly DDNA instance = new DDNA();

		Logger.Level loggingLevel = Logger.Level.DEBUG;

		public static DDNA Instance
		{
			get { return instance; }
		}

		public string ClientVersion { get; set; }

		DDNA()
		{
		}

		/// <summary>
		/// The level is stored but nothing in this stub reads it, while the real SDK filters its
		/// own logging by it.
		/// </summary>
		public void SetLoggingLevel(Logger.Level level)
		{
			loggingLevel = level;
		}

		/// <summary>
		/// The key and both URLs are ignored and nothing is sent; the real SDK starts against those
		/// endpoints.
		/// </summary>
		public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
		{
			UnityEngine.Debug.Log("DDNA started (local stand-in, no network): user " + userID + ", client version " + ClientVersion);
		}

		/// <summary>
		/// Only logs the event, where the real SDK queues it for upload.
		/// </summary>
		public void RecordEvent(GameEvent gameEvent)
		{
			UnityEngine.Debug.Log("DDNA event " + gameEvent.ToString());
		}

		internal static string Format(object value)
		{
			if (value == null)
			{
				return "null";
			}
			if (value is string)
			{
				return (string)value;
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			if (value is Product)
			{
				return value.ToString();
			}
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	public class GameEvent
	{
		readonly string name;
		readonly List<string> keys = new List<string>();
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public GameEvent(string name)
		{
			this.name = name;
		}

		public GameEvent AddParam(string key, object value)
		{
			if (!values.ContainsKey(key))
			{
				keys.Add(key);
			}
			values[key] = value;
			return this;
		}

		public override string ToString()
		{
			StringBuilder text = new StringBuilder(name).Append(" {");
			for (int i = 0; i < keys.Count; i++)
			{
				if (i > 0)
				{
					text.Append(", ");
				}
				text.Append(keys[i]).Append('=').Append(DDNA.Format(values[keys[i]]));
			}
			return text.Append('}').ToString();
		}
	}

	public class Product
	{
		readonly List<string> parts = new List<string>();
		string realCurrency;

		public Product AddItem(string name, string type, int amount)
		{
			parts.Add("item " + name + " " + type + " x" + amount.ToString(CultureInfo.InvariantCulture));
			return this;
		}

		public Product AddVirtualCurrency(string name, string type, int amount)
		{
			parts.Add("virtual currency " + name + " " + type + " " + amount.ToString(CultureInfo.InvariantCulture));
			return this;
		}

		public Product SetRealCurrency(string type, int amount)
		{
			realCurrency = "real currency " + type + " " + amount.ToString(CultureInfo.InvariantCulture);
			return this;
		}

		public override string ToString()
		{
			List<string> all = new List<string>(parts);
			if (realCurrency != null)
			{
				all.Add(realCurrency);
			}
			return "Product[" + string.Join(", ", all) + "]";
		}
	}
}
