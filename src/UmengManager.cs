/*
 * Survives scene loads so that app pause, resume and quit always reach Umeng analytics.
 */
using UnityEngine;

public class UmengManager : MonoBehaviour 
{
	void Awake () 
	{
		DontDestroyOnLoad(transform.gameObject);
	}

	void OnApplicationPause(bool isPause)
	{
		if( isPause ){
			Umeng.Analytics.onPause(); 
		}else{
			Umeng.Analytics.onResume(); 
		}
	}

	void OnApplicationQuit()
	{
		Umeng.Analytics.onKillProcess(); 
	}
}
