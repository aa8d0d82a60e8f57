/*
 * List<T> that raises Changed after mutations made through its own Add, AddRange, Clear, Remove,
 * RemoveAll and Swap, and only when the contents actually changed.
 */
using System;
using System.Collections.Generic;
using System.Collections;

[Serializable()]
public class ListWithChangedEvent<T> : List<T>
{
    public event ChangedEventHandler Changed;

    protected virtual void OnChanged()
    {
        if (Changed != null)
        {
            Changed();
        }
    }

    /// <summary>
    /// These methods hide rather than override. Calls made through a List&lt;T&gt; or interface
    /// reference raise nothing, and neither do inherited members such as Insert or the indexer
    /// setter.
    /// </summary>
    public new void Add(T item)
    {
        base.Add(item);
        OnChanged();
    }

    public new void AddRange(IEnumerable<T> collection)
    {
        int a = Count;
        base.AddRange(collection);
        if (a != Count) { OnChanged(); };
    }



    public new void Clear()
    {
        int a = Count;
        base.Clear();
        if (a != Count) { OnChanged(); };
    }

 

    public new bool Remove(T item)
    {
        bool success = base.Remove(item);
        if (success) { OnChanged(); };
        return success;
    }

    public new int RemoveAll(Predicate<T> match)
    {
        int iCount = base.RemoveAll(match);
        if (iCount >= 1) { OnChanged(); };
        return iCount;
    }

    public void Swap(int index1, int index2)
    {
        // Equal indexes raise nothing; out-of-range ones throw from the indexer before anything is
        // swapped.
        if (index1 != index2)
        {
            T t = this[index1];
            this[index1] = this[index2];
            this[index2] = t;

            OnChanged();
        }
    }
}
