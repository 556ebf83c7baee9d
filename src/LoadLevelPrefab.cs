/*
 * Spawns either the green or the desert level prefab at this object's position and rotation two
 * frames after start, clearing the static loadedLevel flag in Awake and setting it once the level
 * exists.
 */
using UnityEngine;
using System.Collections;

public class LoadLevelPrefab : MonoBehaviour {
	public bool isGreenLevel=false;
	
	public static bool loadedLevel=false;
	
	void Awake(){
		loadedLevel=false;
	}
	
	IEnumerator Start () {
		yield return 0;
		yield return 0;
		
		Transform levelPrefab=null;
		
		if (isGreenLevel){
			levelPrefab=(Transform)Resources.Load("GreenLevel",typeof(Transform));
			
		} else {
			levelPrefab=(Transform)Resources.Load("DesertLevel",typeof(Transform));
		}
		
		Instantiate(levelPrefab,transform.position,transform.rotation);
		
		loadedLevel=true;
	}
}
