/*
 * Thin wrappers over .NET collections that give the rest of the code Get/Set/Size style access.
 * They cover a case-insensitive string map for parameters, a generic keyed map with a snapshot key
 * enumerator, a string list, an untyped row list and a case-insensitive row type that holds
 * several values per column. ResultRow.Set and ParameterMap.Set both treat a null value as removal
 * and never store it.
 */
using System.Collections;
using System.Text;

namespace SocialInsights
{
	internal class ParameterMap
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public string Get(string name) => this.values.GetValueOrDefault(name);

		public void Set(string name, string value)
		{
			// A name ending in # gets the first free numeric suffix, so setting "FieldName#" three
			// times stores FieldName#1, FieldName#2 and FieldName#3. InsightsRequest reads these
			// back in order until one is missing.
			if (name.EndsWith("#"))
			{
				int index = 1;
				while (this.values.ContainsKey(name + index))
				{
					index++;
				}
				name += index;
			}
			// After removal, Get returns null, just as for a name that was never set.
			if (value == null)
			{
				this.values.Remove(name);
			}
			else
			{
				this.values[name] = value;
			}
		}

		public void Remove(string name) => this.values.Remove(name);

		public string[] Names() => this.values.Keys.ToArray();
	}

	internal class KeyedMap<K, V> : Dictionary<K, V>
	{
		public void Put(K key, V value) => this[key] = value;

		public V Get(K key) => this.GetValueOrDefault(key);

		public bool Contains(K key) => this.ContainsKey(key);

		/// <summary>
		/// The keys are copied to an array at the time of the call, so later changes to the map do
		/// not affect the enumerator.
		/// </summary>
		public KeyEnumerator GetKeys() => new KeyEnumerator(this.Keys.Cast<object>().ToArray());
	}

	internal class KeyEnumerator
	{
		private readonly object[] keys;
		private int index;

		public KeyEnumerator(object[] keys)
		{
			this.keys = keys;
		}

		public bool HasNext() => this.index < this.keys.Length;

		public object Next() => this.keys[this.index++];
	}

	internal class StringList : List<string>
	{
		public int Size() => this.Count;

		public string Get(int index) => this[index];

		public StringEnumerator Enumerate() => new StringEnumerator(this.GetEnumerator());
	}

	internal class StringEnumerator : IDisposable
	{
		private readonly IEnumerator<string> items;

		public StringEnumerator(IEnumerator<string> items)
		{
			this.items = items;
		}

		public bool MoveNext() => this.items.MoveNext();

		public string Current => this.items.Current;

		public void Dispose() => this.items.Dispose();
	}

	internal class RowList : ArrayList
	{
		public int Size() => this.Count;

		public object Get(int index) => this[index];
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

		public void Append(string value) => this.builder.Append(value);

		public void Append(char value) => this.builder.Append(value);

		public int Length() => this.builder.Length;

		public override string ToString() => this.builder.ToString();
	}

	internal class ResultRow : Dictionary<string, List<string>>
	{
		public ResultRow() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public string Get(string name) => this.GetAt(name, 1);

		/// <summary>
		/// Positions start at 1, so GetAt(name, 1) is the first value. A missing name, or a
		/// position past the end of the list, gives null.
		/// </summary>
		public string GetAt(string name, int position) => this.TryGetValue(name, out List<string> values) && position <= values.Count ? values[position - 1] : null;

		public int CountOf(string name) => this.TryGetValue(name, out List<string> values) ? values.Count : 0;

		public void Set(string name, string value)
		{
			if (value == null)
			{
				this.Remove(name);
			}
			else
			{
				// This replaces all values of the column with one value, unlike the JSON
				// flattening in GraphConnection, which appends to the list.
				this[name] = new List<string> { value };
			}
		}

		public KeyValuePair<string, List<string>>[] Entries() => this.ToArray();

		public void CopyFrom(KeyValuePair<string, List<string>>[] entries)
		{
			foreach (KeyValuePair<string, List<string>> entry in entries)
			{
				// Each value list is copied, so later changes to either row do not show in the
				// other.
				this[entry.Key] = new List<string>(entry.Value);
			}
		}
	}

	internal class QueryOptions
	{
		private readonly Dictionary<string, StringList> values = new Dictionary<string, StringList>(StringComparer.OrdinalIgnoreCase);
		private bool enhancedSql;

		public void SetEnhancedSql(bool enabled) => this.enhancedSql = enabled;

		public bool EnhancedSql() => this.enhancedSql;

		public StringList Values(string key)
		{
			// The list is created and stored on first request, so callers can AddRange straight
			// into it, as InsightsReader does.
			if (!this.values.ContainsKey(key))
			{
				this.values[key] = new StringList();
			}
			return this.values[key];
		}
	}
}
