// Stand-in for the NGUI UI library: widgets (UIWidget, UILabel, UISprite, UITexture) and UIPanel; they hold their values. Nothing is drawn.
using System;
using UnityEngine;

/// <summary>Base of every drawable UI element: colour (with alpha), depth, material, texture.</summary>
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public Material material;
	public Texture mainTexture;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Would size the widget to its art; there is no art, so nothing changes.</summary>
	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
}

/// <summary>
/// Groups the widgets under it. It clips while clipRange has a size: clipRange is (centre x,
/// centre y, width, height) in the panel's local space, and an axis of size 0 is not clipped.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange = Vector4.zero;
	public bool widgetsAreStatic;

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public bool IsVisible(Vector3 worldPos)
	{
		bool clipX = clipRange.z > 0f;
		bool clipY = clipRange.w > 0f;
		if (!clipX && !clipY)
		{
			return true;
		}
		Vector3 p = cachedTransform.InverseTransformPoint(worldPos);
		if (clipX && Math.Abs(p.x - clipRange.x) > clipRange.z * 0.5f)
		{
			return false;
		}
		if (clipY && Math.Abs(p.y - clipRange.y) > clipRange.w * 0.5f)
		{
			return false;
		}
		return true;
	}

	/// <summary>Would rebuild the panel's geometry; nothing is drawn, so there is nothing to rebuild.</summary>
	public void Refresh()
	{
	}

	/// <summary>The nearest UIPanel on the transform or its parents; if none, one is added to the root.</summary>
	public static UIPanel Find(Transform trans)
	{
		if (trans == null)
		{
			return null;
		}
		Transform root = trans;
		for (Transform t = trans; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null)
			{
				return panel;
			}
			root = t;
		}
		return root.gameObject.AddComponent<UIPanel>();
	}
}
