/*
 * Implements a dictionary from types to registration actions that keeps insertion order by
 * wrapping a non-generic OrderedDictionary, so the actions enumerate in the order they were added.
 * Typed members cast values going into and out of the inner dictionary, and EnumeratorWrapper
 * turns its entries into KeyValuePair items. Merge builds a new dictionary from this one followed
 * by another, and the later entry for a key wins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autofac;

namespace Dalrivex.DesignAtoms.Configuration
{
	public class TypeRegistrationOrderedDict : IDictionary<Type, Action<ContainerBuilder>>
	{
		/// <summary>
		/// Adapts the inner dictionary's enumerator to the generic interface, and Dispose has
		/// nothing to release.
		/// </summary>
		private class EnumeratorWrapper : IEnumerator<KeyValuePair<Type, Action<ContainerBuilder>>>
		{
			private readonly IDictionaryEnumerator _internalEnumerator;

			public EnumeratorWrapper(IDictionaryEnumerator internalEnumerator)
			{
				_internalEnumerator = internalEnumerator;
			}

			public void Dispose()
			{
			}

			public bool MoveNext()
			{
				return _internalEnumerator.MoveNext();
			}

			public void Reset()
			{
				_internalEnumerator.Reset();
			}

			public KeyValuePair<Type, Action<ContainerBuilder>> Current
			{
				// Each read builds a new pair by casting the entry's key and value, which relies
				// on the typed Add methods and indexer having stored only Type keys and
				// Action<ContainerBuilder> values.
				get { return new KeyValuePair<Type, Action<ContainerBuilder>>((Type)_internalEnumerator.Key, (Action<ContainerBuilder>)_internalEnumerator.Value); }
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}
		}

		private readonly OrderedDictionary _internalDict = new OrderedDictionary();

		public IEnumerator<KeyValuePair<Type, Action<ContainerBuilder>>> GetEnumerator()
		{
			return new EnumeratorWrapper(_internalDict.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(KeyValuePair<Type, Action<ContainerBuilder>> item)
		{
			// OrderedDictionary throws ArgumentException on a duplicate key, so Add never replaces
			// an entry, and replacing one takes the indexer.
			_internalDict.Add(item.Key, item.Value);
		}

		public void Clear()
		{
			_internalDict.Clear();
		}

		public bool Contains(KeyValuePair<Type, Action<ContainerBuilder>> item)
		{
			// A pair matches only when the key exists and the stored delegate equals the given one
			// under delegate equality.
			return item.Key != null && _internalDict.Contains(item.Key) && Equals(_internalDict[item.Key], item.Value);
		}

		public void CopyTo(KeyValuePair<Type, Action<ContainerBuilder>>[] array, int arrayIndex)
		{
			// Pairs are copied in insertion order, starting at arrayIndex.
			foreach (var pair in this)
				array[arrayIndex++] = pair;
		}

		public bool Remove(KeyValuePair<Type, Action<ContainerBuilder>> item)
		{
			if (!Contains(item))
				return false;

			_internalDict.Remove(item.Key);
			return true;
		}

		public int Count
		{
			get { return _internalDict.Count; }
		}

		public bool IsReadOnly
		{
			get { return _internalDict.IsReadOnly; }
		}

		public bool ContainsKey(Type key)
		{
			return _internalDict.Contains(key);
		}

		public void Add(Type key, Action<ContainerBuilder> value)
		{
			_internalDict.Add(key, value);
		}

		public bool Remove(Type key)
		{
			_internalDict.Remove(key);
			return true;
		}

		public bool TryGetValue(Type key, out Action<ContainerBuilder> value)
		{
			if (key != null && _internalDict.Contains(key))
			{
				value = (Action<ContainerBuilder>)_internalDict[key];
				return true;
			}

			value = null;
			return false;
		}

		public Action<ContainerBuilder> this[Type key]
		{
			get { return (Action<ContainerBuilder>)_internalDict[key]; }
			// Setting an existing key replaces its value and keeps its position, while a new key
			// is appended at the end.
			set { _internalDict[key] = value; }
		}

		public ICollection<Type> Keys
		{
			// Returns a new list on each call, so later changes to the dictionary do not show in
			// it.
			get { return _internalDict.Keys.Cast<Type>().ToList(); }
		}

		public ICollection<Action<ContainerBuilder>> Values
		{
			get { return _internalDict.Values.Cast<Action<ContainerBuilder>>().ToList(); }
		}

		/// <summary>
		/// Merging two OrderedDictionaries (self and other) by order of the keys. 
		/// If value for the same key is present in both dicts, the <paramref name="other"/> value will be used.
		/// </summary>
		/// <param name="other">Other OrderedDict to be merged with self.</param>
		public TypeRegistrationOrderedDict Merge(TypeRegistrationOrderedDict other)
		{
			// Neither input is modified, and the result is a fresh dictionary.
			var merged = new TypeRegistrationOrderedDict();
			foreach (var pair in (IEnumerable<KeyValuePair<Type, Action<ContainerBuilder>>>) this.Concat(other))
			{
				// A key seen again is removed and re-added, so it moves to the position of its
				// last occurrence with the last value: [A,B,C] merged with [A,D] gives [B,C,A,D],
				// and A carries the other dictionary's action.
				if (merged.ContainsKey(pair.Key))
					merged.Remove(pair.Key);

				merged.Add(pair);
			}

			return merged;
		}
	}
}
