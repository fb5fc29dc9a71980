/*
 * Turns on emission for every listed particle system when a collider enters the trigger; Reset
 * turns them all off again.
 */
using UnityEngine;

public class CameraFlashes : MonoBehaviour {
	public ParticleSystem[] cameraFlashEmitters;
	
	void OnTriggerEnter() {
		foreach (ParticleSystem ps in cameraFlashEmitters) {
			ps.enableEmission = true;
		}
		
	}
	
	public void Reset() {
		foreach (ParticleSystem ps in cameraFlashEmitters) {
			ps.enableEmission = false;
		}
	}
}
