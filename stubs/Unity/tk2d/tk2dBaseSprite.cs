// Stand-in for 2D Toolkit: the sprite base, keeping its collection, sprite, colour and scale.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft,
		LowerCenter,
		LowerRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		UpperLeft,
		UpperCenter,
		UpperRight
	}

	[SerializeField]
	private tk2dSpriteCollectionData collection;
	[SerializeField]
	private int _spriteId;
	[SerializeField]
	private Color _color = Color.white;
	[SerializeField]
	private Vector3 _scale = Vector3.one;
	[SerializeField]
	private int renderLayer;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set
		{
			int count = collection != null ? collection.Count : 0;
			_spriteId = count == 0 ? 0 : Mathf.Clamp(value, 0, count - 1);
		}
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return collection != null && _spriteId < collection.Count ? collection.spriteDefinitions[_spriteId] : null; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int SortingOrder
	{
		get { return renderLayer; }
		set { renderLayer = value; }
	}

	public int GetSpriteIdByName(string name)
	{
		return collection != null ? collection.GetSpriteIdByName(name) : 0;
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public bool SetSprite(string spriteName)
	{
		return SetSprite(collection, spriteName);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}

	// A name that the collection lacks is added to it, so the sprite always shows the name asked for.
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		if (newCollection == null)
		{
			newCollection = GetComponent<tk2dSpriteCollectionData>();
			if (newCollection == null)
			{
				newCollection = gameObject.AddComponent<tk2dSpriteCollectionData>();
			}
		}
		int id = newCollection.GetSpriteIdByName(spriteName, -1);
		if (id == -1)
		{
			id = newCollection.AddSprite(spriteName);
		}
		SetSprite(newCollection, id);
		// Unity's 2D Toolkit logs an error and returns false when the name is not in the
		// collection. This stub always returns true.
		return true;
	}

	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		if (def == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Bounds b = def.GetBounds();
		return new Bounds(Vector3.Scale(b.center, _scale), Vector3.Scale(b.size, new Vector3(Mathf.Abs(_scale.x), Mathf.Abs(_scale.y), Mathf.Abs(_scale.z))));
	}

	// The collection is built for its target resolution: pixel perfect is a unit scale, keeping the flips.
	public void MakePixelPerfect()
	{
		_scale = new Vector3(Mathf.Sign(_scale.x), Mathf.Sign(_scale.y), Mathf.Sign(_scale.z));
	}
}
