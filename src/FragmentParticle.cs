using UnityEngine;
using ParticleBulletSystem;

public class FragmentParticle : MonoBehaviour {

	public Transform tr;
	

	void Reset(){
		tr = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Emits every frame at tr's local position, which matches its world position only without
		// a parent.
		ParticleManager.manager.Emit (29, 5, tr.localPosition);
	}
}
