/*
 * Plays frame-based animations on the ForgeSprite of the same GameObject. Each Update advances
 * local time by the playback rate, finds the frame whose cumulative endTime covers that time, and
 * copies that frame's texture, material, color, pivot, scale and rotation onto the sprite. At the
 * end, a looping animation wraps around. A non-looping one applies its last frame and clears
 * itself.
 */
using UnityEngine;


public class ForgeAnimation2d : MonoBehaviour
{
	protected ForgeAnimationInfo _currentAnimation;
	
	protected float _playBackRate = 1.0f;
	protected float _localTime = 0;
	protected bool _isLooping = true;
	protected bool _isPaused = false;
	protected int _currentFrame = 0;
	
	protected ForgeSprite _sprite;
	
	
	public float PlayBackRate
	{
		get
		{
			return _playBackRate;
		}
		set
		{
			_playBackRate = value;
		}
	}
	
	public bool IsPaused
	{
		get 
		{
			return _isPaused;
		}
		set
		{
			_isPaused = value;
		}
	}
	
	public bool IsLooping
	{
		get 
		{
			return _isLooping;
		}
	}
	
	public ForgeAnimationInfo CurrentAnimation
	{
		get
		{
			return _currentAnimation;
		}
	}
	
	void Start()
	{
		_sprite = GetComponent<ForgeSprite>();
	}
	
	void OnDestroy()
	{
		// Stop the animation
		if(IsPlaying())
		{
			StopAnimation();
		}
	}
	
	public void PlayAnimation(string animationName, bool looping)
	{
		// Look up animation in the manager
		ForgeAnimationInfo animationInfo = ForgeAnimationManager.GetAnimation(animationName);
		if(animationInfo == null)
		{
			Utils.LogError ("Error: animation named \"{0}\" not found!", animationName);
		}
		
		PlayAnimation(animationInfo, looping);
	}
	
	public void PlayAnimation(ForgeAnimationInfo animationInfo, bool looping)
	{
		if(animationInfo == null)
		{
			Utils.LogError("Error starting animation: animationInfo is null!");
		}
		
		_currentAnimation = animationInfo;
		
		_localTime = 0.0f;
		// Starting an animation resets the rate to 1, so set PlayBackRate after calling
		// PlayAnimation.
		_playBackRate = 1.0f;
		_isLooping = looping;
		
		_currentFrame = 0;
		
		// Update all frame parameters...
		ApplyFrame(GetCurrentFrame());
	}
	
	public bool IsPlaying()
	{
		return (_currentAnimation != null);
	}
	
	public void StopAnimation()
	{
		// release animation
		_currentAnimation = null;
	}
	
	protected void UpdateLocalTime()
	{
		if(IsPaused)
		{
			return;
		}
		
		// Example: rate 2 with a frame deltaTime of 0.016 adds 0.032 seconds.
		_localTime += (_playBackRate * UnityEngine.Time.deltaTime);
		
		if (_localTime >= _currentAnimation.duration)
		{
			if (_isLooping)
			{
				// Example: duration 1.0 and time 1.05 wrap to 0.05. The frame index resets because
				// GetCurrentFrame only searches forward.
				_localTime = _localTime % _currentAnimation.duration;
				_currentFrame = 0;
			}
			else
			{
				// The animation is cleared here, so Update's second null check skips applying a
				// frame again.
				ApplyFrame(_currentAnimation.frames[_currentAnimation.frames.Length - 1]);
				StopAnimation();
			}
		}
	}
	
	protected ForgeAnimationFrame GetCurrentFrame()
	{
		ForgeAnimationFrame frame = _currentAnimation.frames[_currentFrame];
		float time = _localTime;
		
		// Linear forward search from the cached index. With endTimes 0.1, 0.2, 0.3 and time 0.15,
		// it stops at index 1; a time equal to an endTime stays in that frame.
		while (frame.endTime < time)
		{
			_currentFrame++;
			if(_currentFrame >= _currentAnimation.frames.Length)
			{
				Utils.LogError("Animation frame index out of bounds");
			}
			frame = _currentAnimation.frames[_currentFrame];
		}
		return frame;
	}
	
	protected void ApplyFrame(ForgeAnimationFrame frame)
	{
		if(_sprite == null)
		{
			// Fetched lazily because PlayAnimation can run before Start.
			_sprite = GetComponent<ForgeSprite>();
		}
		
		if(_sprite != null)
		{
			_sprite.textureName = frame.texture;
			_sprite.materialType = frame.materialType;
			_sprite.color = frame.color;
			_sprite.pivot = frame.pivot;
			_sprite.spriteScale = frame.scale;
			_sprite.ccwRotation = frame.ccwRotation;
			_sprite.ForcedUpdate();
		}
	}
	
	void Update()
	{
		if (_currentAnimation != null)
		{
			UpdateLocalTime();
		}
		
		// Checked again because UpdateLocalTime may have just stopped the animation.
		if (_currentAnimation != null)
		{
			ApplyFrame(GetCurrentFrame());
		}
	}
}

public class ForgeAnimationFrame
{
	public string texture;
	public Vector2 pivot = new Vector2(0, 0);
	public Vector2 scale = new Vector2(1.0f, 1.0f);
	public Color color = Color.white;
	public float ccwRotation;
	public ForgeMaterialType materialType;
	
	/// <summary>
	/// Seconds from the animation's start to this frame's end, summed over all preceding frames.
	/// </summary>
	public float endTime;
}

public class ForgeAnimationInfo
{
	public ForgeAnimationFrame[] frames;
	/// <summary>
	/// Total length in seconds, equal to the last frame's endTime.
	/// </summary>
	public float duration;
}
