/*
 * Unity helpers: finding a direct child by partial name, placing an Image's sprite pivot in world
 * space, running an action later with UniTask, and testing whether an I2 LocalizedString has no
 * term.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class MiscUtil
{
	public static Transform RecursiveFindChild(this Transform parent, string childName)
	{
		// Only direct children are scanned, and the first whose name contains childName is
		// returned.
		foreach (Transform child in parent)
		{
			if (child.name.Contains(childName))
			{
				return child;
			}
		}
		return null;
	}

	public static Vector3 GetImagePivotWorld(this Image image)
	{
		return GetImagePivotWorld(image, image.sprite);
	}

	public static Vector3 GetImagePivotWorld(this Image image, Sprite sprite)
	{
		var tempCorners = new Vector3[4];
		image.GetComponent<RectTransform>().GetWorldCorners(tempCorners);
		var rect = new Rect(tempCorners[0], tempCorners[2] - tempCorners[0]);
		// The sprite pivot is normalized, shifted so the sprite centre is zero and scaled by the
		// world rect size; a bottom-left pivot gives (-0.5, -0.5) times that size.
		var spritePivot = sprite != null ? (Vector3)(((sprite.pivot / sprite.rect.size) - new Vector2(0.5f, 0.5f)) * rect.size) : Vector3.zero;
		return image.transform.position + spritePivot;
	}

	public static async UniTaskVoid NextFrame(Action action)
	{
		// Defers the action to the LastPostLateUpdate timing of the player loop.
		await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
		action();
	}

	public static async UniTaskVoid AfterTask(UniTask task, Action action)
	{
		await task;
		action();
	}

	public static bool IsEmpty(this LocalizedString localizedString)
	{
		// A term of "-" counts as empty, just like null or whitespace.
		return string.IsNullOrWhiteSpace(localizedString.mTerm) || localizedString.mTerm == "-";
	}
}
