using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool that remembers the items it gave out, so a new match can take them all back.
/// </summary>
public class TrackedPool<T> : Pool<T> where T : MonoBehaviour
{
    private readonly List<T> givenItems = new List<T>();

    public override T GetItem()
    {
        T item = base.GetItem();
        if (item != null)
            givenItems.Add(item);
        return item;
    }

    public override void ReturnItem(T item)
    {
        // Only items out of the pool go back, so a double return cannot queue one twice.
        if (givenItems.Remove(item))
            base.ReturnItem(item);
    }

    protected void ReturnAll()
    {
        for (int i = givenItems.Count - 1; i >= 0; i--)
            ReturnItem(givenItems[i]);
    }
}
