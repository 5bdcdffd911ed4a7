using System;
using System.Windows.Forms;
using System.Collections;

namespace Ixnelix
{
	/// <summary>
	/// Provides specialized properties and methods for the collection of TreeNode objects contained within a TreeNodes object.
	/// </summary>
	public class TreeNodeCollection : ArrayList
	{
		/// <summary>
		/// An enumerator implementation class used by the TreeNodeCollection class.
		/// </summary>
		public class TreeNodeCollectionEnumerator : IEnumerator
		{
			/// <summary>
			/// -1 means positioned before the first element; Reset returns here.
			/// </summary>
			private int _index;
			private TreeNode _currentElement;
			private TreeNodeCollection _collection;

			internal TreeNodeCollectionEnumerator(TreeNodeCollection collection)
			{
				_index      = -1; 
				_collection = collection;
			}
			/// <summary>
			/// Gets the current element in the TreeNodeCollection.
			/// </summary>
			public TreeNode Current 
			{
				get 
				{
					// Both before the first MoveNext (-1) and after the last one (Count) count as
					// no current element.
					if (_index == -1 || _index >= _collection.Count)
						throw new IndexOutOfRangeException("Enumerator not started.");
					else
						return _currentElement;
				}
			}

			object IEnumerator.Current 
			{
				get 
				{
					if (_index == -1 || _index >= _collection.Count)
						throw new IndexOutOfRangeException("Enumerator not started.");
					else
						return _currentElement;
				}
			}

			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the collection.
			/// </summary>
			public void Reset()
			{
				_index      = -1; 
				_currentElement = null;
			}

			/// <summary>
			/// Advances the enumerator to the next element of the collection.
			/// </summary>
			/// <returns>
			/// true if the enumerator was successfully advanced to the next element;
			/// false if the enumerator has passed the end of the collection.
			/// </returns>
			public bool MoveNext()
			{
				if (_index < _collection.Count - 1)
				{
					_index++;
					// Throws InvalidCastException if a non-TreeNode item was stored through the
					// inherited ArrayList.Add(object) or indexer, which these typed overloads
					// don't block.
					_currentElement = (TreeNode)_collection[_index];
					return true; 
				}
				else
				{
					// Pinning the index at Count keeps Current throwing after the end, even though
					// the message says "not started".
					_index = _collection.Count;
					return false;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the TreeNodeCollection class.
		/// </summary>
		public TreeNodeCollection() {}

		/// <summary>
		/// Gets a TreeNode with the specified index.
		/// </summary>
		/// <param name="index">The index of the item to be retrieved.</param>
		/// <returns>The TreeNode at the specified zero-based index.</returns>
		public TreeNode Get(int index)
		{
			// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the
			// ArrayList indexer.
			return (TreeNode)this[index];
		}

		/// <summary>
		/// Adds a TreeNode to the end of the collection.
		/// </summary>
		/// <param name="value">The TreeNode to be added to the end of the TreeNodeCollection.</param>
		/// <returns>The TreeNodeCollection index at which the value had been added. Also see the Insert method.</returns>
		public int Add(TreeNode value) 
		{
			return base.Add(value); 
		}

		/// <summary>
		/// Gets a value indicating whether the TreeNodeCollection contains the specified TreeNode object.
		/// </summary>
		/// <param name="value">The Object to locate in the TreeNodeCollection.</param>
		/// <returns>true if the TreeNodeCollection contains the specified value; otherwise, false. If value is null then the return value is false.</returns>
		public bool Contains(TreeNode value) 
		{
			return base.Contains(value); 
		}

		/// <summary>
		/// Searches for the specified TreeNode object and returns its index value.
		/// </summary>
		/// <param name="value">An Object representing the TreeNode to locate in the TreeNodeCollection.</param>
		/// <returns>The zero-based index of the first occurrence of value within the entire TreeNodeCollection, if inner holds a TreeNode object equal to value; otherwise – 1.</returns>
		public int IndexOf(TreeNode value) 
		{
			return base.IndexOf(value); 
		}

		/// <summary>
		/// Removes the specified TreeNode from the TreeNodeCollection. 
		/// </summary>
		/// <param name="value">The TreeNode to be removed from the TreeNodeCollection. The value can be null.</param>
		public void Remove(TreeNode value) 
		{
			// Removes only the first matching occurrence; a missing value is ignored.
			base.Remove(value); 
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the TreeNodeCollection.
		/// </summary>
		/// <returns>An TreeNodeCollection.TreeNodeCollectionEnumerator for the entire TreeNodeCollection.</returns>
		public new TreeNodeCollection.TreeNodeCollectionEnumerator GetEnumerator()
		{
			return new TreeNodeCollectionEnumerator(this);
		}

		/// <summary>
		/// Inserts a TreeNode object at the specified index location in the TreeNodeCollection.
		/// </summary>
		/// <param name="index">The zero-based index location at which the TreeNode should be inserted.</param>
		/// <param name="value">The TreeNode to be inserted into the TreeNodeCollection. The value can be null.</param>
		public void Insert(int index, TreeNode value)
		{
			// An index equal to Count appends; anything larger or negative throws
			// ArgumentOutOfRangeException.
			base.Insert(index, value); 
		}
	}
}
