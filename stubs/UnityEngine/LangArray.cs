// A stand-in for the UnityScript runtime's Array, as far as the game's scripts use it.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		readonly List<object> Items = new List<object>();
		public Array() { }
		public Array(IEnumerable<object> items) { Items.AddRange(items); }
		public int length { get { return Items.Count; } }
		public object this[int index] { get { return Items[index]; } set { Items[index] = value; } }
		public void RemoveAt(int index) { Items.RemoveAt(index); }
		public Array Concat(Array other) { Array joined = new Array(Items); joined.Items.AddRange(other.Items); return joined; }
		public static implicit operator Array(string[] items) { return new Array(items); }
	}
}
