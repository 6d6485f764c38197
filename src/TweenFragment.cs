using UnityEngine;


public class TweenFragment : MonoBehaviour {

	public Transform TargetPos;
	Vector3 initPos;
	float time;
	public float LerpTime;

	// Use this for initialization
	void Start () {
		initPos = transform.position;
		time = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// The random factor averages 1, so arrival takes about LerpTime seconds but varies per
		// frame.
		time += Time.deltaTime * Random.value * 2;
		// Lerp clamps at 1, so once time reaches LerpTime the object stays on the target, even if
		// the target moves.
		transform.position = Vector3.Lerp(initPos ,TargetPos.position ,time / LerpTime);
	}
}
