/*
 * Shows an optional frame-rate readout toggled with the 0 key, and unless the player chose a
 * quality by hand, moves Unity's quality level up or down from the measured average.
 * adjustPerformance runs at 5, 10, 20 and 45 seconds, then every 120 seconds from 60, each time
 * averaging frames over the time since the previous check and then restarting that window. The
 * readout and the adjuster share lastFrameCount and lastTime, so the shown Avg covers the same
 * window.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour {
	bool show; // Do show the fps
	public Texture FPSPixel;
	float lastUpdate;
	
	float lastLowestTime;
	ArrayList FPSlist=new ArrayList();
	int lowest=500;
	int highest;
	int last=99;
	static public bool MANUALLYCHANGEDQ=false;
	
	int lastFrameCount;
	float lastTime;
	
	void Awake(){
		// True when "autoOptimize" is 0, saved when the player picks a quality by hand; then
		// automatic quality changes are skipped.
		MANUALLYCHANGEDQ=PlayerPrefs.GetInt("autoOptimize",1)==0;
		lastFrameCount=Time.frameCount;
		lastTime=Time.time;
	}
	
	IEnumerator Start(){
		if (MANUALLYCHANGEDQ){
			yield break;
		}
		Invoke("adjustPerformance",5);
		Invoke("adjustPerformance",10);
		Invoke("adjustPerformance",20);
		Invoke("adjustPerformance",45);
		InvokeRepeating("adjustPerformance",60,120);
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown("0") && !Chat.usingChat){
			show=!show;
			guiText.text=string.Empty;
		}
		
		if (show){
			// Refreshes at most every half second; the lowest value is also replaced after 3
			// seconds, so one slow frame does not stick.
			if (lastUpdate+0.5f<Time.time){
				lastUpdate=Time.time;
				int f=(int)(1/Time.deltaTime);
				if (f>0){
					if (f<lowest || lastLowestTime+3<Time.time){
						lowest=f;
						lastLowestTime=Time.time;
					}
					if (f>highest){
						highest=f;
					}
					last=f;
					int avg=(int)((Time.frameCount-lastFrameCount)/(Time.time-lastTime));
					guiText.text="Press 0 to hide\n"+"Lowest:"+lowest+" Highest:"+highest+"\n"+"Last:"+last + " Avg:"+avg;
				}
			}
			// FPSlist keeps at most 49 recent samples, scaled by timeScale.
			float fps=Time.timeScale/Time.deltaTime;
			FPSlist.Add(fps);
			if (FPSlist.Count>=50) FPSlist.RemoveAt(0);
		}
	}
	
	void adjustPerformance(){
		if (MANUALLYCHANGEDQ){
			return;
		}
		
		// Example: 600 frames over 20 seconds gives 30 fps, which falls in no band and leaves the
		// quality unchanged.
		float avg=(Time.frameCount-lastFrameCount)/(Time.time-lastTime);
				
		// Below 10 fps drops two levels, 10 to 20 drops one, and both save the new level under
		// "quality".
		if (avg<10){
			QualitySettings.currentLevel=(QualityLevel)((int)QualitySettings.currentLevel-2);
			Debug.Log("Quality Adjuster: lower settings, now:"+QualitySettings.currentLevel + "/6 "+avg+" fps");
			PlayerPrefs.SetInt("quality",(int)QualitySettings.currentLevel);
		}
		else if (avg<=20){
			QualitySettings.currentLevel=(QualityLevel)((int)QualitySettings.currentLevel-1);
			Debug.Log("Quality Adjuster: lower settings, now:"+QualitySettings.currentLevel + "/6 "+avg+" fps");
			PlayerPrefs.SetInt("quality",(int)QualitySettings.currentLevel);
		}
		else if (avg>=45 && lowest>=25 && (int)QualitySettings.currentLevel<6){
			if ((int)QualitySettings.currentLevel<3){
			QualitySettings.currentLevel=(QualityLevel)((int)QualitySettings.currentLevel+1);
			Debug.Log("Quality Adjuster: higher settings, now:"+QualitySettings.currentLevel + "/6 "+avg+" fps");
			}
		}
		else{
			Debug.Log("Quality Adjuster: No Change:" +avg+" fps");
		}
		
		lastFrameCount=Time.frameCount;
		lastTime=Time.time;
	}
}
