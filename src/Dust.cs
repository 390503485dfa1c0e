/*
 * Drives a particle emitter that starts off; the first Emit call only arms it, and later calls
 * emit particles.
 */
using UnityEngine;

public class Dust : MonoBehaviour {
	ParticleEmitter emitter;
	bool emit;
	
	void Start () 
	{
		emitter = GetComponent<ParticleEmitter>();
		emitter.enabled = false;
		emit = false;
	}
	
	public void Emit()
	{
		if (emit) {
			emitter.enabled = true;
			emitter.Emit();
		} else {
			emit = true;
		}
	}
	
	public void Stop() {
		emitter.enabled = false;
	}
}
