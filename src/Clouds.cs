using UnityEngine;

public class Clouds : MonoBehaviour {

	Material thisMaterial;
	public float scrollSpeed = 0.25f;

	// Use this for initialization
	void Awake () {
		thisMaterial = renderer.material;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// The offset grows with elapsed time, so both axes scroll at scrollSpeed per second. At
		// 0.25 the texture moves a quarter of its size each second.
		float offset = Time.time * scrollSpeed;
		thisMaterial.mainTextureOffset = new Vector2(offset, offset);
	}
}
