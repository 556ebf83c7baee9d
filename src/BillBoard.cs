/*
 * Puts one randomly chosen texture on the object's second material when it starts.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour {
	public Texture[] textures;
	
	void Awake () {
		
	}
	
	// Use this for initialization
	void Start () {
		ChangeImage();
	}
	
	void ChangeImage(){
		// Integer Random.Range excludes the top, so the index stays inside the array.
		int r=Random.Range(0,textures.Length);
		renderer.materials[1].mainTexture=textures[r];
	}
}
