/*
 * Hands out car prefabs by number from Resources under "Cars/<number>", with LoadCars setting the
 * count to 51 and IsCarReady reporting every car as ready.
 */
using UnityEngine;
using System.Collections;

public class AssetBundleLoader : MonoBehaviour {
	public static GameObject[] allCarTransforms;
	
	public static int carCount=0;
		
	public static bool currentlyLoading=false;
	
	public static float downloadProgress=0f;
	
	public static IEnumerator LoadCars(MonoBehaviour coroutine){
				
		carCount=51;
		
		yield return 0;
	}
	
	public static bool IsCarReady(int nr){
		return true;
	}
	
	public static GameObject GetCar(int nr){
		// Valid numbers run from 1 to carCount; anything else logs an error and falls back to car
		// 1.
		if (nr>carCount || nr<=0){
			Debug.LogError("GetCar number wrong! Namelijk:"+nr);
			nr=1;
		}
		
		GameObject firstObject=(GameObject)Resources.Load("Cars/"+nr,typeof(GameObject));
		return firstObject;
	}
}
