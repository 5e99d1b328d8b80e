/*
 * A queue-based pool of prefab instances. Warm creates a fixed number up front, GetItem hands them
 * out and ReturnItem puts them back at the start position. GetItem never creates items, so it
 * returns null once the queue is empty. Warm must run before GetItem, ReturnItem or GetItemCount,
 * because Warm creates the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pool<T> : MonoBehaviour, IBasePoolInterface<T> where T : MonoBehaviour {

	public Transform itemContainer;
	public T itemPrefab;

	protected Queue<T> items;
	protected T tempItem;
	protected Vector3 initialPosition;
	protected int initialCount;
	protected int createdItemCount;


	public void SetInitialPosition(Vector3 initialPosition) {
		// Depth is forced to 0, so items spawn and return at z = 0.
		initialPosition.z = 0;
		this.initialPosition = initialPosition;
	}

	public void Warm(int initialCount) {
		this.initialCount = initialCount;
		items = new Queue<T> ();
		for(int i=0;i<initialCount;i++) {
			items.Enqueue (CreateItem ());
		}
	}

	public T CreateItem() {
		createdItemCount++;
		return Instantiate (itemPrefab, initialPosition, Quaternion.identity, itemContainer);
	}

	public virtual T GetItem() {
		if (items.Count > 0) {
			T x = items.Dequeue ();
			return x;
		}
		return null;
	}

	public virtual void ReturnItem(T item) {
		// Only the position is reset; the item's active state and other fields stay as the caller
		// left them.
		item.transform.position = initialPosition;
		items.Enqueue (item);
	}

	public int GetItemCount() {
		return items.Count;
	}
}
