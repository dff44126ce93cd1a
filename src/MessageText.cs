/*
 * Shows the current mode's drop interval and sensitivity in the attached Text, either at once
 * through SetText or typed out over two seconds through PlayTextAnimation; both do nothing while
 * mode is unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class MessageText : MonoBehaviour
{
    public Tetris mode { get; set; }
        
    // Use this for initialization
    void Start ()
    {
        InitText();
    }
	
    // Update is called once per frame
    void Update()
    {
    }

    public void InitText()
    {
        Common.SetFontSize(gameObject, 0.4f);
    }

    public void PlayTextAnimation()
    {
        string text = GetText();
        if (text == null)
            return;

        // Cleared first so DOText types the message in from empty.
        gameObject.GetComponent<Text>().text = string.Empty;
        gameObject.GetComponent<Text>().DOText(text, 2f);
    }

    string GetText()
    {
        if (mode == null)
            return null;
      
        float interval = Common.GetInterval(mode);
        // Rounded to two places for display, so 0.756 shows as 0.76.
        float sensitivity = (float)System.Math.Round(mode.sensitivity, 2);

        if (Common.IsChinese())
        {
            // The numbers are wrapped in rich-text color tags.
            return string.Format("方块下移间隔：<color=#ff1214ff>{0}</color> 秒\n方块灵敏度    ：<color=#ff1214ff>{1}</color>", interval, sensitivity);            
        }
        else
        {
            return string.Format("Interval      : <color=#ff1214ff>{0}</color> second(s)\nSensitivity : <color=#ff1214ff>{1}</color>", interval, sensitivity);            
        }
    }

    public void SetText()
    {
        string text = GetText();
        if (text == null)
            return;

        gameObject.GetComponent<Text>().text = text;
    }
}
