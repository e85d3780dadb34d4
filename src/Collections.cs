using System.Collections;
using System.Text;

namespace SocialInsights
{
	internal class ParameterMap
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public string Qt(string name) => this.values.GetValueOrDefault(name);

		public void SL(string name, string value)
		{
			if (name.EndsWith("#"))
			{
				int index = 1;
				while (this.values.ContainsKey(name + index))
				{
					index++;
				}
				name += index;
			}
			if (value == null)
			{
				this.values.Remove(name);
			}
			else
			{
				this.values[name] = value;
			}
		}

		public void QF(string name) => this.values.Remove(name);

		public string[] QL() => this.values.Keys.ToArray();
	}

	internal class KeyedMap<K, V> : Dictionary<K, V>
	{
		public void v(K key, V value) => this[key] = value;

		public V R(K key) => this.GetValueOrDefault(key);

		public bool Contains(K key) => this.ContainsKey(key);

		public KeyEnumerator Y() => new KeyEnumerator(this.Keys.Cast<object>().ToArray());
	}

	internal class KeyEnumerator
	{
		private readonly object[] keys;
		private int index;

		public KeyEnumerator(object[] keys)
		{
			this.keys = keys;
		}

		public bool Qh() => this.index < this.keys.Length;

		public object Qe() => this.keys[this.index++];
	}

	internal class StringList : List<string>
	{
		public int A() => this.Count;

		public string Lj(int index) => this[index];

		public StringEnumerator c() => new StringEnumerator(this.GetEnumerator());
	}

	internal class StringEnumerator : IDisposable
	{
		private readonly IEnumerator<string> items;

		public StringEnumerator(IEnumerator<string> items)
		{
			this.items = items;
		}

		public bool MoveNext() => this.items.MoveNext();

		public string get_Current() => this.items.Current;

		public void Dispose() => this.items.Dispose();
	}

	internal class RowList : ArrayList
	{
		public int Y() => this.Count;

		public object c(int index) => this[index];
	}

	internal class TextBuilder
	{
		private readonly StringBuilder builder;

		public TextBuilder() : this(16)
		{
		}

		public TextBuilder(int capacity)
		{
			this.builder = new StringBuilder(capacity);
		}

		public void NG(string value) => this.builder.Append(value);

		public void NG(char value) => this.builder.Append(value);

		public int A() => this.builder.Length;

		public override string ToString() => this.builder.ToString();
	}

	internal class ResultRow : Dictionary<string, List<string>>
	{
		public ResultRow() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public string T(string name) => this.SL(name, 1);

		public string SL(string name, int position) => this.TryGetValue(name, out List<string> values) && position <= values.Count ? values[position - 1] : null;

		public int E(string name) => this.TryGetValue(name, out List<string> values) ? values.Count : 0;

		public void VZ(string name, string value)
		{
			if (value == null)
			{
				this.Remove(name);
			}
			else
			{
				this[name] = new List<string> { value };
			}
		}

		public void Qk(string name) => this.Remove(name);

		public KeyValuePair<string, List<string>>[] R() => this.ToArray();

		public void c(KeyValuePair<string, List<string>>[] entries)
		{
			foreach (KeyValuePair<string, List<string>> entry in entries)
			{
				this[entry.Key] = new List<string>(entry.Value);
			}
		}
	}

	internal class QueryOptions
	{
		private readonly Dictionary<string, StringList> values = new Dictionary<string, StringList>(StringComparer.OrdinalIgnoreCase);
		private bool enhancedSql;

		public void W(bool enabled) => this.enhancedSql = enabled;

		public bool E() => this.enhancedSql;

		public StringList s(string key)
		{
			if (!this.values.ContainsKey(key))
			{
				this.values[key] = new StringList();
			}
			return this.values[key];
		}
	}
}
