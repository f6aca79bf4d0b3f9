using System.Collections.Generic;

public class PreallocListPool<T> {

    int elementSize;
    List<PreallocList<T>> pool = new List<PreallocList<T>>();

    public PreallocListPool(int numPools, int elementSize) {
        this.elementSize = elementSize;
        for (int i = 0; i < numPools; i++)
            pool.Add(new PreallocList<T>(elementSize));

    }

    /// <summary>
    /// Nothing to stop you from adding to a non-existant place in the pool.
    /// </summary>
    public PreallocList<T> this[int index] {
        get {
            // Reading past the end grows the pool with fresh lists up to that index, so any
            // non-negative index returns a list.
            while (index >= pool.Count)
                pool.Add(new PreallocList<T>(elementSize));
            return pool[index];
        }
    }
}
