using System.Collections.Generic;
using UnityEngine;

public class PreallocList<T> {

	//Backing array
	private T[] array;

	//directly access the (0 index based) number of elements in the list. 
	//This is essentially the end of the array where valid elements end.
	public int Count { get; private set; }

	//construct a list of size. 
	public PreallocList(int size) {
		array = new T[size];
		Count = 0;
	}

	//Construct from an existing array, size and count both get set to 
	//array.length, and the array gets copied.
	public PreallocList(T[] a) {
		array = new T[a.Length];
		Count = a.Length;
		for (int i = 0; i < a.Length; i++) array[i] = a[i];
	}

	//Direct reference indexing into the list, uses Count to check for exceptions
	//element at Count or higher will always throw an exception.
	public T this[int index] {
		get {
			// Only the getter checks against Count. The setter writes any slot of the backing
			// array, including slots at or past Count.
			if (index >= Count) throw new System.IndexOutOfRangeException();
			else return array[index];
		}
		set {
			array[index] = value;
		}
	}

	public T First {
		get {
			return array[0];
		}
		set {
			array[0] = value;
		}
	}

	public T Last {
		get {
			// With Count at 0 this reads index -1 and throws.
			return array[Count - 1];
		}
		set {
			array[Count - 1] = value;
		}
	}

    //copies from a source list starting at a specific startIndex, copying numElements into this list, resizing Count if needed.
    public void CopyFrom(PreallocList<T> source, int startIndex, int numElements) {
		// The backing array never grows here, so it must hold numElements. Reads go through the
		// source indexer, so startIndex + numElements must not exceed source.Count.
		for (int i = 0; i < numElements; i++) {
			array[i] = source[i + startIndex];
		}
		Count = numElements;
	}

    //copy all of another PreallocList
    public void CopyFrom(PreallocList<T> source) {
		CopyFrom(source, 0, source.Count);
	}

    //copy part of an Array
    public void CopyFrom(T[] source, int startIndex, int numElements) {
		for (int i = 0; i < numElements; i++) {
			array[i] = source[i + startIndex];
		}
		Count = numElements;

	}

    //copy all of an Array
    public void CopyFrom(T[] source) {
        CopyFrom(source, 0, source.Length);
	}

    //copy all of a basic list
    public void CopyFrom(List<T> source) {
        for (int i = 0; i < source.Count; i++) {
            array[i] = source[i];
        }
        Count = source.Count;
    }

    //remove an element at a specific index, shift all elements left by 1
    public void RemoveAt(int index, int num = 1) {
	    if (num == 0) return;
	    // The shift runs across the whole backing array, not just up to Count, so slots past Count
	    // move left as well.
	    for (int i = index; i < array.Length - num; i++) {
		    array[i] = array[i + num];
	    }
	    Count-= num;
	}

    //remove the elements at the given (ascending) indicies, shifting the rest left
    public void RemoveAt(PreallocList<int> indicies) {
	    if (indicies.Count == 0) return;
	    var offset = 0;
	    // offset grows as each listed index is reached, so each kept element moves left by the
	    // number of removed indices before it. Indices must be ascending and distinct. For
	    // example, removing 1 and 3 from [a,b,c,d,e] gives [a,c,e].
	    for (int i = indicies[0]; i < array.Length - indicies.Count; i++) {
		    while (offset < indicies.Count && i + offset == indicies[offset])
		    	offset++;
		    array[i] = array[i + offset];
	    }
	    Count-= indicies.Count;
	}

    //Removes an element if obj.Equals(element). Return false if no element was removed.
	//This is O(n)!
    internal bool Remove(T element) {
        bool foundIt = false;
        for (int i = 0; i < Count; i++) {
            if (object.Equals(array[i], element)) foundIt = true;
            // After the first match, every later element shifts left by one. Only the first equal
            // element is removed.
            if (foundIt && i < Count - 1) array[i] = array[i + 1];
        }
		if (foundIt) Count--;
        return foundIt;
        
    }

    //Copies starting at index to the end of the list into tailList.
    public void SplitInto(int index, PreallocList<T> tailList) {
        // tailList's backing array must hold Count - index elements. This list keeps its array,
        // and only Count shrinks.
        tailList.CopyFrom(array, index, Count - index);
        Count = index;
    }

    //Set the element count of the list, use carefully
	public void SetCount(int count) {
		Count = count;
	}

	public void SetElement(int index, T element) {
        array[index] = element;
    }

    //Clears the array by setting Count to 0
    internal void Clear() {
		Count = 0;
	}

    //Add another element to the list, doubling the backing array when it is full.
    internal void Add(T element) {
        if (Count == array.Length){
            // An empty backing array grows to one element, as doubling zero stays zero.
            int size = Mathf.Max(1, array.Length * 2);
            Debug.LogError($"Prealloc list of {typeof(T)} resizing from {array.Length} to {size}");
            System.Array.Resize(ref array, size);
        }
        array[Count++] = element;
    }

    //Reverse the order of things in the list
	internal void Reverse() {
		{
		// With an odd Count the middle element stays in place.
		int half = Count / 2;
		T tmp;
		int mirrorIndex;
		for (int i = 0; i < half; i++) {
			mirrorIndex = Count - 1 - i;
			tmp = array[i];
			array[i] = array[mirrorIndex];
			array[mirrorIndex] = tmp; 
		}
		}
	}

    //Append newTail's elements to this array, growing the backing array if they don't fit

	internal void Append(PreallocList<T> newTail) {
		if (Count + newTail.Count > array.Length)
			System.Array.Resize(ref array, Mathf.Max(Count + newTail.Count, array.Length * 2));
		int oldCount = Count;
        Count += newTail.Count;
		for (int i = 0; i < newTail.Count; i++) {
			array[i + oldCount] = newTail[i];
		}
        
	}
}
