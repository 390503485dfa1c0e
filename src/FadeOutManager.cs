/*
 * Fades this object's sprite over fadeTime seconds: a fade out raises alpha from 0 to 1 and a fade
 * in lowers it from 1 to 0, in a grey chosen by the caller. Update advances the running fade and
 * at its end sets the final alpha, optionally hides the renderer and returns to DISABLED; pausing
 * saves the state that resuming restores.
 */
using UnityEngine;

public class FadeOutManager : MonoBehaviour
{
	private enum FadeOutState{
		DISABLED,
		FADE_IN,
		FADE_OUT,
		PAUSED,
	};

	public float fadeTime;
	public bool startsDisabled;
	private FadeOutState state;
	private float fadeTimer;
	private ForgeSprite sprite;
	private Color fadeColor;
	private bool disableAfterFading;
	private FadeOutState previousState;

	void Start () 
	{
		state = FadeOutState.DISABLED;
		previousState = FadeOutState.DISABLED;
		if (startsDisabled) {
			renderer.enabled = false;
			disableAfterFading = true;
		}else{
			disableAfterFading = false;
		}
		fadeTimer = 0;
		sprite = GetComponent<ForgeSprite>();
		fadeColor = sprite.color;
	}

	public void PauseFadeOut(){
		previousState = state;
		state = FadeOutState.PAUSED;
	}

	public void ResumeFadeOut(){
		state = previousState;
		previousState = FadeOutState.DISABLED;
	}
	
	void Update () 
	{
		switch(state){
		case FadeOutState.PAUSED:
			break;
		case FadeOutState.FADE_OUT:
			fadeTimer += Time.deltaTime;
			if(fadeTimer > fadeTime){
				fadeColor.a = 1;
				sprite.color = fadeColor;
				if(disableAfterFading){
					sprite.renderer.enabled = false;
				}
				state = FadeOutState.DISABLED;
			}else{
				// With fadeTime 2 and 0.5 seconds elapsed, alpha is 0.25.
				fadeColor.a = fadeTimer / fadeTime;
				sprite.color = fadeColor;
			}
			break;
		case FadeOutState.FADE_IN:
			fadeTimer += Time.deltaTime;
			if(fadeTimer > fadeTime){
				fadeColor.a = 0;
				sprite.color = fadeColor;
				if(disableAfterFading){
					sprite.renderer.enabled = false;
				}
				state = FadeOutState.DISABLED;
			}else{
				fadeColor.a = 1 - (fadeTimer / fadeTime);
				sprite.color = fadeColor;
			}
			break;
		}
	}
	
	public void startFadeOut(bool _disableAfterFading=true, float color=0){
		disableAfterFading = _disableAfterFading;
		sprite.renderer.enabled = true;
		// The grey level fills all three colour channels, so 0 gives black and 1 white.
		fadeColor = new Color(color,color,color, 1);
		fadeTimer = 0;
		state = FadeOutState.FADE_OUT;
	}

	public void startFadeIn(bool _disableAfterFading=true, float color=0){
		disableAfterFading = _disableAfterFading;
		sprite.renderer.enabled = true;
		fadeColor = new Color(color,color,color, 1);
		fadeTimer = 0;
		state = FadeOutState.FADE_IN;
	}

	public bool isDisabled(){
		return state == FadeOutState.DISABLED;
	}

	public bool hasFadeEnded(){
		// Stays true after a fade ends until the next start resets the timer.
		return fadeTimer > fadeTime;
	}
}
