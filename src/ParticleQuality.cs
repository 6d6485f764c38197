/*
 * At quality levels below 2, trims the assigned particle system at start. It can zero every burst
 * after the first, removes and hides the listed sub-emitters, and adds one birth sub-emitter that
 * inherits nothing.
 */
using UnityEngine;

public class ParticleQuality : MonoBehaviour {
	//Setcount関連
	public ParticleSystem particle ;
	public int[] deactiveSubEmitter;
	public ParticleSystem addSubEmitter;

	public bool burstOnce ;

	// Use this for initialization
	void Start () {
		if (QualitySettings.GetQualityLevel () >= 2)
			return;
		
		if(burstOnce) {
			ParticleSystem.EmissionModule ep = particle.emission ;

			int burstCount = ep.burstCount;
			ParticleSystem.Burst setBurst = new ParticleSystem.Burst (0, 0);
			// Burst 0 is kept; each later burst is replaced with a zero-count burst at time zero.
			for (int i = 1; i < burstCount; i++) {
				ep.SetBurst (i, setBurst);
			}
		}

		ParticleSystem.SubEmittersModule sub = particle.subEmitters;
		for (int i = 0 ; i < deactiveSubEmitter.Length; i++ ) {
			// The sub-emitter's object is deactivated before it is removed from the module.
			sub.GetSubEmitterSystem(deactiveSubEmitter[i]).gameObject.SetActive (false);
			sub.RemoveSubEmitter(deactiveSubEmitter[i]);
		}

		if (addSubEmitter) {
			// The added sub-emitter's object is activated first if it was inactive.
			if (!addSubEmitter.gameObject.activeSelf) {
				addSubEmitter.gameObject.SetActive (true); 
			}
			sub.AddSubEmitter (addSubEmitter, ParticleSystemSubEmitterType.Birth, ParticleSystemSubEmitterProperties.InheritNothing);
		}
	}
}
