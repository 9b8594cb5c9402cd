// The scene that a Unity scene file would hold: the pool and its prefabs (blank placeholder art),
// the board with its tile and unit anchors, and the controllers with their references.
using System;
using GAF.Core;
using PathologicalGames;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class Scene
{
	static readonly string[] movieClips = { "player", "meleeAnim", "rangedAnim", "pushAnim", "bombAnim", "flyingAnim", "hookAnim", "blockerAnim", "mimicAnimation" };

	/// <summary>
	/// A fresh scene for the game mode (normal, daily or tutorial). The level is Resources/Level.txt
	/// unless levelText is given. GameController.Start runs on the first frame.
	/// </summary>
	public static GameController Build(string mode, int seed, int depth, string levelText = null)
	{
		EngineLoop.Reset();
		ObscuredPrefs.SetString("gameMode", mode);
		UnityEngine.Random.InitState(seed);

		var pool = new GameObject("Pool").AddComponent<SpawnPool>();
		PoolManager.Pools["Pool"] = pool;
		pool.prefabs["Tile"] = () =>
		{
			var tile = new GameObject().AddComponent<Tile>();
			tile.sprite = tile.gameObject.AddComponent<tk2dSprite>();
			return tile.gameObject;
		};
		pool.prefabs["Unit"] = () =>
		{
			var unit = new GameObject().AddComponent<Unit>();
			unit.sprite = unit.gameObject.AddComponent<tk2dSprite>();
			return unit.gameObject;
		};
		foreach (string clip in movieClips)
		{
			pool.prefabs[clip] = () =>
			{
				var movieClip = new GameObject().AddComponent<GAFMovieClip>();
				Child<Renderer>(movieClip.gameObject);
				return movieClip.gameObject;
			};
		}
		foreach (string particle in new[] { "stunParticle", "leapParticle" })
		{
			pool.prefabs[particle] = () =>
			{
				var effect = new GameObject().AddComponent<SortingLayerExposed>();
				effect.gameObject.AddComponent<Renderer>();
				return effect.gameObject;
			};
		}
		pool.prefabs["TextBubble"] = () =>
		{
			var bubble = new GameObject().AddComponent<TextBubble>();
			bubble.shadow = Child<tk2dSlicedSprite>(bubble.gameObject);
			bubble.bg = Child<tk2dSlicedSprite>(bubble.gameObject);
			bubble.text = Child<tk2dTextMesh>(bubble.gameObject);
			return bubble.gameObject;
		};

		var gc = new GameObject("Board").AddComponent<GameController>();
		gc.seed = seed;
		gc.depth = depth;
		gc.level = levelText == null ? Resources.Load<TextAsset>("Level") : new TextAsset(levelText);
		gc.tileAnchor = Child<Transform>(gc.gameObject);
		gc.unitAnchor = Child<Transform>(gc.gameObject);
		gc.layerManager = new GameObject("LayerManager").AddComponent<LayerManager>();
		gc.uiController = new GameObject("UI").AddComponent<UIController>();
		gc.levelController = new GameObject("LevelController").AddComponent<LevelController>();
		gc.spawnController = new GameObject("SpawnController").AddComponent<SpawnController>();
		gc.spawnController.GC = gc;
		return gc;
	}

	static T Child<T>(GameObject parent) where T : Component, new()
	{
		var child = new GameObject();
		child.transform.parent = parent.transform;
		return typeof(T) == typeof(Transform) ? child.transform as T : child.AddComponent<T>();
	}
}
