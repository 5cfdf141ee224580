// Replacement for 2D Toolkit (tk2d), written from the game's calls (not the maker's code): sprites keep their sprite by name and their colour, animators their library, clip and play state, tiled sprites and scroll areas their sizes. Draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition {
	public string name;
}

public class tk2dSprite : MonoBehaviour {
	// One name registry stands for every sprite collection: a name always gives the same id.
	static List<string> names = new List<string> { "" };
	static Dictionary<string, int> ids = new Dictionary<string, int> { { "", 0 } };

	// Inspector field: the sprite shown, by name (a view sets the starting one).
	public string spriteName = "";
	public Color color = Color.white;

	public int spriteId {
		get { return GetSpriteIdByName(spriteName); }
		set { spriteName = value >= 0 && value < names.Count ? names[value] : ""; }
	}

	public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = spriteName }; } }

	public int GetSpriteIdByName(string name) {
		name = name ?? "";
		int id;
		if (!ids.TryGetValue(name, out id)) {
			id = names.Count;
			names.Add(name);
			ids[name] = id;
		}
		return id;
	}
}

public class tk2dSpriteAnimationClip {
	public string name;
}

// An animation library is art: a placeholder holds one clip named after the library.
public class tk2dSpriteAnimation : Object {
	tk2dSpriteAnimationClip[] list;
	public tk2dSpriteAnimationClip[] clips {
		get { return list ?? (list = new[] { new tk2dSpriteAnimationClip { name = name } }); }
		set { list = value; }
	}
}

public class tk2dSpriteAnimator : MonoBehaviour {
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;
	public bool playAutomatically;
	public bool IsPlaying { get; private set; }

	void Start() {
		if (playAutomatically)
			Play();
	}

	public int GetClipIdByName(string name) {
		if (Library != null)
			for (int i = 0; i < Library.clips.Length; i++)
				if (Library.clips[i].name == name)
					return i;
		return -1;
	}

	public void Play() { IsPlaying = true; }
	public void PlayFrom(float clipStartTime) { Play(); }
	public void PlayFromFrame(int frame) { Play(); }
	public void Stop() { IsPlaying = false; }
}

public class tk2dTiledSprite : MonoBehaviour {
	public Vector2 dimensions;
}

public class tk2dUIScrollableArea : MonoBehaviour {
	public float ContentLength;
}
