// Stand-in for the sprite UI library's scroll list and list item container, written from the app's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public object Data { get; set; }
	public int Index { get; set; }

	// Nothing to scan: the stand-in draws and clips nothing.
	public void ScanChildren() { }
}

// A vertical list: items sit under the child "Mover", one below the other (item height: its SpriteRoot's
// height, else 1, plus itemSpacing). ScrollPosition runs from 0 (first item) to 1 (last item).
public class UIScrollList : MonoBehaviour
{
	public Vector2 viewableArea;
	public float itemSpacing;
	public float extraEndSpacing;
	public bool repositionOnEnable = true;

	private readonly List<IUIListObject> m_items = new List<IUIListObject>();
	private float m_scrollPosition;

	public int Count { get { return m_items.Count; } }

	public float ScrollPosition
	{
		get { return m_scrollPosition; }
		set { m_scrollPosition = Math.Max(0f, Math.Min(1f, value)); }
	}

	// Instantiates the prefab (an inactive template is activated), adds it and returns it.
	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.SetActive(true);
		AddItem(go);
		return GetItem(m_items.Count - 1);
	}

	// An object without a list component gets a UIListItemContainer.
	public void AddItem(GameObject itemGO)
	{
		UIListItemContainer container = itemGO.GetComponent<UIListItemContainer>();
		UIListItem listItem = itemGO.GetComponent<UIListItem>();
		IUIListObject item = container != null ? container : listItem != null ? (IUIListObject)listItem : itemGO.AddComponent<UIListItemContainer>();
		item.Index = m_items.Count;
		itemGO.transform.parent = Mover;
		m_items.Add(item);
		RepositionItems();
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < m_items.Count ? m_items[index] : null;
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in m_items)
		{
			MonoBehaviour mb = item as MonoBehaviour;
			if (mb == null)
				continue;
			if (destroy)
				Destroy(mb.gameObject);
			else
				mb.transform.parent = null;
		}
		m_items.Clear();
		m_scrollPosition = 0f;
	}

	public void RepositionItems()
	{
		float y = 0f;
		for (int i = 0; i < m_items.Count; i++)
		{
			MonoBehaviour mb = m_items[i] as MonoBehaviour;
			if (mb == null)
				continue;
			m_items[i].Index = i;
			mb.transform.localPosition = new Vector3(0f, -y, 0f);
			SpriteRoot sprite = mb.GetComponent<SpriteRoot>();
			y += (sprite != null ? sprite.height : 1f) + itemSpacing;
		}
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		ScrollPosition = m_items.Count > 1 ? (float)index / (m_items.Count - 1) : 0f;
	}

	// The delay is not waited for: the list is laid out and scrolled to the top at once.
	public void ForceRefreshDisplay(float delay)
	{
		RepositionItems();
		ScrollPosition = 0f;
	}

	private Transform Mover
	{
		get
		{
			Transform mover = transform.Find("Mover");
			if (mover == null)
			{
				mover = new GameObject("Mover").transform;
				mover.parent = transform;
				mover.localPosition = Vector3.zero;
				mover.localScale = Vector3.one;
			}
			return mover;
		}
	}

	private void OnEnable()
	{
		if (repositionOnEnable)
			RepositionItems();
	}
}
