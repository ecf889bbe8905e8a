// Stand-in for 2D Toolkit (tk2d): sprites with no art, each a blank placeholder BLANK_SIZE units square,
// sprite animations that are blank clips finishing after CLIP_LENGTH seconds, and the tk2d camera's extents.
using System;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
    public const float BLANK_SIZE = 64f;

    tk2dSpriteDefinition _sprite = new tk2dSpriteDefinition { name = string.Empty };
    public Vector3 scale = Vector3.one;
    public Color color = Color.white;

    public tk2dSpriteDefinition CurrentSprite => _sprite;

    public void SetSprite(string spriteName) { _sprite = new tk2dSpriteDefinition { name = spriteName }; }

    /// <summary>Local bounds of the blank placeholder, scaled by the sprite's own scale.</summary>
    public Bounds GetBounds() => new Bounds(Vector3.zero, new Vector3(Math.Abs(BLANK_SIZE * scale.x), Math.Abs(BLANK_SIZE * scale.y), 0));

    public Bounds GetUntrimmedBounds() => GetBounds();

    /// <summary>A sprite object carries a Renderer.</summary>
    internal override void OnAttached()
    {
        if (gameObject.GetComponent<Renderer>() == null) gameObject.AddComponent<Renderer>();
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimationClip
{
    public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public const float CLIP_LENGTH = 0.5f;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    tk2dSpriteAnimationClip _clip;
    float _time;
    bool _playing;

    public tk2dSpriteAnimationClip CurrentClip => _clip;

    public void Play(string clipName)
    {
        _clip = new tk2dSpriteAnimationClip { name = clipName };
        _time = 0;
        _playing = true;
    }

    public bool IsPlaying(string clipName) => _playing && _clip.name == clipName;

    void Update()
    {
        if (!_playing) return;
        _time += Time.deltaTime;
        if (_time < CLIP_LENGTH) return;
        _playing = false;
        if (AnimationCompleted != null) AnimationCompleted(this, _clip);
    }
}

public class tk2dCamera
{
    public static tk2dCamera Instance { get; } = new tk2dCamera();

    public Rect ScreenExtents => new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
    public Rect NativeScreenExtents => ScreenExtents;
    public float ZoomFactor => 1f;
}
