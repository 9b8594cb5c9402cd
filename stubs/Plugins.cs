// Stand-ins for the asset-store plug-ins that the game draws and stores with: GAF movie clips
// (GAF.Core), 2D Toolkit sprites and text (tk2d), CodeStage's ObscuredPrefs and the AudioController
// sound player. Only the members that the game calls; none of it is the plug-ins' code. Nothing is
// drawn or played: the host prints the board and the sounds' names instead.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GAF.Core
{
	public class GAFMovieClip : MonoBehaviour
	{
		public string sequence;
		public int frame;
		public Color color;
		public Vector4 colorOffset;

		public void setColorAndOffset(Color color, Vector4 offset)
		{
			this.color = color;
			colorOffset = offset;
		}

		/// <summary>Plays the named sequence from the given frame.</summary>
		public void PlaySequence(string sequenceName, int startFrame)
		{
			sequence = sequenceName;
			frame = startFrame;
		}
	}
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>A plain in-memory store: no encoding and no decoding.</summary>
	public static class ObscuredPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static string GetString(string key)
		{
			return values.TryGetValue(key, out var value) ? value : "";
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}
	}
}

/// <summary>What the tk2d sprites and text share: a colour and a sorting order on a Renderer.</summary>
public class tk2dDrawable : MonoBehaviour
{
	public Color color = new Color(1, 1, 1, 1);

	public int SortingOrder
	{
		get => Renderer().sortingOrder;
		set => Renderer().sortingOrder = value;
	}

	Renderer Renderer()
	{
		return GetComponent<Renderer>() ?? gameObject.AddComponent<Renderer>();
	}
}

public class tk2dSprite : tk2dDrawable
{
	public string spriteName;
	public Vector3 scale = Vector3.one;
	public bool FlipX;
	public bool FlipY;

	public void SetSprite(string name)
	{
		spriteName = name;
	}
}

public class tk2dSlicedSprite : tk2dDrawable
{
	public Vector2 dimensions;
}

public class tk2dTextMesh : tk2dDrawable
{
	public string text = "";

	/// <summary>tk2d rebuilds the text mesh here; with nothing drawn there is nothing to build.</summary>
	public void Commit()
	{
	}

	/// <summary>Half of 20 units a character wide and 30 a line high.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Math.Max(longest, line.Length);
		}
		return new Bounds { extents = new Vector3(longest * 10f, lines.Length * 15f, 0) };
	}
}

public static class AudioController
{
	/// <summary>The sound device's stand-in: writes the sound's name to the console.</summary>
	public static void Play(string audioID)
	{
		Console.WriteLine("[sound] " + audioID);
	}
}
