/*
 * Shares the saved screenshot and a localized best-score message through Android's share sheet.
 * ShareAndroid builds the image path under Application.persistentDataPath, GetShareAndroidText
 * assembles the message from the current mode and its stored best score, and the static Share
 * method drives the Android Intent API through Unity's Java bridge.
 */
using UnityEngine;
using System;

public class NativeShare : MonoBehaviour {

	public GameManager gameManager;
	public void ShareAndroid(){
		// The file name comes from Common.screenshotName; this method only builds the path and
		// does not write the image.
		string screenShotName = Application.persistentDataPath + "/" + Common.screenshotName;
		string shareText=GetShareAndroidText();
		Share( shareText, screenShotName,string.Empty,string.Empty);
	}
	private string GetShareAndroidText(){
		// Brightens the welcome background as a side effect before any text is built.
		gameManager.BrightenWelcomeBackground();
		int modeIndex=gameManager.modeIndex;
		string modeName=Common.GetModeName(modeIndex);
		// Chinese mode names lose every space, while other languages lose only leading and
		// trailing whitespace.
		if(Common.IsChinese()){
			modeName=modeName.Replace(" ",string.Empty);
		}else{
			modeName=modeName.Trim();
		}

		// The key is "BestScore" plus the mode index, for example "BestScore2" for the three-group
		// mode; PlayerPrefs.GetInt returns 0 when the key is missing.
		int bestScore=PlayerPrefs.GetInt("BestScore"+gameManager.modeIndex.ToString());

		bool isChinese=Common.IsChinese();
		string shareText;
		if(isChinese){
		// Mode index 0 gets wording about several boards with no count; other modes print
		// modeIndex + 1, so mode index 3 reads 4.
		if(modeIndex==0){
			shareText=string.Format("玩过没？同时控制多个俄罗斯方块，我的最高得分是{0}，一个都不能死！俄罗斯方块{1}，求超越！求打败！",bestScore,modeName);
		}else{
			shareText=string.Format("玩过没？同时控制{0}个俄罗斯方块，我的最高得分是{1}，一个都不能死！俄罗斯方块！{2}，求超越！求打败！",modeIndex+1,bestScore,modeName);
		}
		}else{
			if(modeIndex==0){
				shareText=string.Format("Play multiple tetrises at the same time! my BEST score is {0}！Who can beat me in MultiTetris {1}?",bestScore,modeName);
			}else{
				shareText=string.Format("Play {0} tetrises at the same time! my BEST score is {1}！Who can beat me in MultiTetris,{2}?",modeIndex+1,bestScore,modeName);	
			}

		}
		// A store link is appended in every language.
		shareText+=" https://play.google.com/store/apps/details?id=com.galvotix.multitetris";
		return shareText;
	}

	/// <summary>
	/// Builds an ACTION_SEND intent with the image as the stream extra, MIME type image/png and the
	/// message as EXTRA_TEXT. It then opens a chooser titled with subject from Unity's current
	/// activity. These Java classes exist only on Android.
	/// </summary>
	public static void Share(string shareText,string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", jChooser);
    }
}
