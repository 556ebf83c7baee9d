/*
 * Lightens graphics on hardware judged slow, at start and again after each level load. A card
 * counts as slow when the given shader reports no support, or when the vendor contains "intel" or
 * "nvidia" and the lowercased device name contains one of the listed substrings. Slow cards get
 * lighter terrain settings, the slowCardQualityLevel preset and the glow effect turned off. In the
 * editor, disabling the component sets the quality back to Good.
 */
using UnityEngine;
using System.Collections;

public class StaticPerformanceOptimization : MonoBehaviour {
	public Shader shaderDetectFragmentPrograms;
	public MonoBehaviour glowEffectToDisable;
	
	ArrayList slowNvidiaCards;
	ArrayList slowIntelCards;
	public QualityLevel slowCardQualityLevel=QualityLevel.Fast;
	
	private QualityLevel originalQualitySettings=QualityLevel.Good;

	void Start () {
		// Both lists are created anew on each call, so running Start again after a level load does
		// not duplicate entries.
		slowNvidiaCards=new ArrayList();
		slowIntelCards=new ArrayList();
		
		slowNvidiaCards.Add("asus v9520");
		slowNvidiaCards.Add("asus v9560");
		slowNvidiaCards.Add("geforce fx 51");
		slowNvidiaCards.Add("geforce fx 52");
		slowNvidiaCards.Add("geforce fx 55");
		slowNvidiaCards.Add("geforce fx 56");
		slowNvidiaCards.Add("geforce fx 57");
		slowNvidiaCards.Add("geforce fx go");
		slowNvidiaCards.Add("geforce pcx 53");
		slowNvidiaCards.Add("geforce pcx 57");
		slowNvidiaCards.Add("nv34map");

		// The leading space means an entry only matches after a space in the device name, not
		// inside a longer number.
		slowIntelCards.Add(" 915");
		slowIntelCards.Add(" 945");
		slowIntelCards.Add(" 965");
		slowIntelCards.Add(" broadwater");
		slowIntelCards.Add(" gma 900");
		slowIntelCards.Add(" gma 950");
		slowIntelCards.Add(" gma x3100");
		slowIntelCards.Add(" 82915");
		slowIntelCards.Add(" 82945");
		slowIntelCards.Add(" 946g");
		slowIntelCards.Add(" g33/");
		slowIntelCards.Add(" g965");
		slowIntelCards.Add(" q35 ");
		slowIntelCards.Add(" q965/");
	
		Terrain terrain= (Terrain) FindObjectOfType(typeof(Terrain));
		
		bool slowCard=false;
		// Detect if shaders can be used
		if (!shaderDetectFragmentPrograms.isSupported){
			Debug.Log("Old graphics card detected");
			slowCard=true;
		}
			
		// Detect Slow cards
		string deviceName=SystemInfo.graphicsDeviceName.ToLower();
		string deviceVendor=SystemInfo.graphicsDeviceVendor.ToLower();
		
		if (deviceVendor.Contains("intel") && StringContainsAny(deviceName,slowIntelCards)){
			Debug.Log("Slow Intel card detected");
			slowCard=true;	
		}
		if (deviceVendor.Contains("nvidia") && StringContainsAny(deviceName,slowNvidiaCards)){
			Debug.Log("Slow NVIDIA card detected");
			slowCard=true;	
		}
		
		if (slowCard){
			if (terrain){
				// Make terrain less heavy
				terrain.heightmapPixelError+=10;
				terrain.treeDistance*=0.5f;
				terrain.treeBillboardDistance*=0.6f;
				terrain.detailObjectDistance*=0;
			}
			
			// Make game lighter
			QualitySettings.currentLevel=slowCardQualityLevel;
			
			// Don't glow
			if (glowEffectToDisable){
				glowEffectToDisable.enabled=false;
			}
		}
	}
	
	void OnLevelWasLoaded(){
		// Detection runs again for the new scene, whose terrain and glow effect may differ.
		Start();
	}
	
	void OnDisable(){
		if (Application.isEditor){
			QualitySettings.currentLevel=originalQualitySettings;	
		}
	}
	
	static bool StringContainsAny(string str,ArrayList arr){
        // Returns on the first substring found; an empty list gives false.
        foreach (string s in arr)  {
            if (str.Contains(s)){
				return true;
			}
        }
		return false;
	}
}
