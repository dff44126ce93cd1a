/*
 * Shows a score that counts up from lastScore to score over two seconds; until PlayScoreAnimation
 * runs, it shows the share bonus for the current mode.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ScoreText : MonoBehaviour
{

    int scoreUpdating;
    bool isAnimation = false;
    // Use this for initialization
    void Start()
    {
        InitText();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isAnimation)
        {
            return;
        }
        // DOTween changes scoreUpdating each frame, and copying it into the text stops once it
        // reaches score.
        gameObject.GetComponent<Text>().text = scoreUpdating.ToString();
        if (scoreUpdating == this.score)
        {
            isAnimation = false;
        }
    }

    public GameManager gameManager { get; set; }
	public int lastScore {get; set; }
	public int score { get; set; }

    public void InitText()
    {
        Common.SetFontSize(gameObject, 0.5f);
        // gameManager must be assigned before Start, because it is read here.
        int shareValue = 0;
        shareValue += gameManager.bonusShareMode[gameManager.modeIndex];
        gameObject.GetComponent<Text>().text = shareValue.ToString();
    }
    public void PlayScoreAnimation()
    {
        isAnimation = true;
        scoreUpdating = this.lastScore;
        Tweener t = DOTween.To(() => scoreUpdating, x => scoreUpdating = x, score, 2);
        t.SetEase(Ease.InOutSine);
    }
}
