/*
 * Drives a pooled speech bubble. CreateTextBubble sizes the background and shadow to the text,
 * stacks them on the next sorting layer, and pops the bubble in with scale and fade tweens.
 * CoRemove must then be run as a coroutine. It fades everything out, raises the bubble, and after
 * 0.6 seconds returns it to the "Pool" pool.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PathologicalGames;

public class TextBubble : MonoBehaviour {

	public tk2dSlicedSprite bg;
	public tk2dSlicedSprite shadow;
	public tk2dTextMesh text;

	public void CreateTextBubble(string bubbleText, Color32 bubbleColor, Vector3 bubblePos)
	{
		// Alpha is zeroed first so the fade-in tweens below start from invisible, even on a reused
		// pooled bubble.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0);
		shadow.color = new Color (shadow.color.r, shadow.color.g, shadow.color.b, 0);
		text.color = new Color(text.color.r, text.color.g, text.color.b, 0);

		// Bounds are measured for the incoming string, so the panel sizes below match the new
		// text.
		var size = text.GetEstimatedMeshBoundsForString(bubbleText);

		text.text = bubbleText;
		text.Commit();

		var nextSortingOrder = GameController.Instance.layerManager.GetNextHighestSortingLayer();

		// Text sits one order above the background and the shadow one below it. For example, 50
		// gives text 51, background 50 and shadow 49.
		text.SortingOrder = nextSortingOrder + 1;
		bg.SortingOrder = nextSortingOrder;
		shadow.SortingOrder = nextSortingOrder - 1;

		// Padding is 120 wide and 200 tall. Text extents of 100 by 20 give a 320 by 240 panel.
		bg.dimensions = new Vector2(size.extents.x * 2 + 120, size.extents.y * 2 + 200);
		shadow.dimensions = new Vector2(size.extents.x * 2 + 120, size.extents.y * 2 + 200);
		// Shifts the text left by half its measured width and raises it by 30.
		text.transform.localPosition = new Vector3(-size.extents.x, 30, text.transform.localPosition.z);

		// Starts the bubble at a tenth of its size, then bounces it up to full scale over 0.5
		// seconds.
		gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		gameObject.transform.position = bubblePos;

		HOTween.To( transform,0.5f, "localScale", Vector3.one, false, EaseType.EaseOutBounce, 0);

		HOTween.To(text, 0.3f, new TweenParms().Prop ("color", new Color (text.color.r, text.color.g, text.color.b, 1)));
		HOTween.To(bg, 0.3f, new TweenParms().Prop ("color", new Color (bg.color.r,  bg.color.g,  bg.color.b,  1)));
		// The shadow fades in only to half alpha.
		HOTween.To (shadow, 0.3f, new TweenParms().Prop ("color", new Color (shadow.color.r, shadow.color.g, shadow.color.b, 0.5f)));

	}

	public IEnumerator CoRemove()
	{
		HOTween.To (text, 0.3f, new TweenParms().Prop ("color", new Color (text.color.r,  text.color.g,  text.color.b,  0f)));
		HOTween.To(bg, 0.3f, new TweenParms().Prop("color", new Color (bg.color.r, bg.color.g, bg.color.b, 0)));
		HOTween.To (shadow, 0.3f, new TweenParms().Prop ("color", new Color (shadow.color.r, shadow.color.g, shadow.color.b, 0)));
		// The bubble drifts up 25 units while it fades out.
		HOTween.To (transform, 0.5f, "localPosition", new Vector3(transform.localPosition.x, transform.localPosition.y + 25, transform.localPosition.z), false, EaseType.EaseOutBounce, 0);

		// Waits out the longest tween, 0.5 seconds, before despawning.
		yield return new WaitForSeconds(0.6f);

		PoolManager.Pools["Pool"].Despawn(transform, PoolManager.Pools["Pool"].transform);
	}
}
