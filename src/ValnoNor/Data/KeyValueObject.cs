using System.Collections.Generic;
using System.Linq;

namespace ValnoNor.Data
{
	/// <summary>
	/// Named values of any type.
	/// </summary>
	public class KeyValueObject
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public ICollection<string> keys
		{
			get { return _values.Keys; }
		}

		public void SetKeyValue(string key, object value)
		{
			_values[key] = value;
		}

		/// <summary>
		/// The stored value, or null.
		/// </summary>
		public object GetValue(string key)
		{
			object value;
			return _values.TryGetValue(key, out value) ? value : null;
		}

		public override string ToString()
		{
			return "{" + string.Join(", ", _values.Select(pair => pair.Key + ": " + pair.Value).ToArray()) + "}";
		}
	}
}
