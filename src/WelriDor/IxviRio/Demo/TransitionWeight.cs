using UnityEngine;

namespace WelriDor.IxviRio.Demo {
	/// <summary>
	/// A modifier for transition weights
	/// </summary>
	public class TransitionWeight : MonoBehaviour {
		/// <summary>
		/// Weight for transitions; defaults to 1.0.
		/// </summary>
		public float weight = 1.0f;
	}
}
