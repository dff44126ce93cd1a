/*
 * Turns share outcomes into UI: score-share success or failure shows the game-over panel's
 * ShareScoreResult with a matching flag, mode-share outcomes show the manager's ShareModeResult,
 * and invalid outcomes only brighten the game-over or welcome background. Every handler reads
 * gameManager, which GameOver.OnShareClick assigns for score shares, so it has to be set before
 * any handler runs.
 */
using UnityEngine;

public class IOSCallback : MonoBehaviour {

    public GameManager gameManager;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnShareScoreSuccessHandler()
    {
        // The result panel gets the manager and the flag before Show, so both are in place when it
        // opens.
        var shareResult = gameManager.gameOverPanel.GetComponent<GameOver>().shareScoreResultPanel.GetComponent<ShareScoreResult>();
        shareResult.gameManager = gameManager;
        shareResult.shareSuccess = true;
        shareResult.Show();
    }

    public void OnShareScoreFailedHandler()
    {
        var shareResult = gameManager.gameOverPanel.GetComponent<GameOver>().shareScoreResultPanel.GetComponent<ShareScoreResult>();
        shareResult.gameManager = gameManager;
        shareResult.shareSuccess = false;
        shareResult.Show();
    }

    public void OnShareScoreInvalidHandler()
    {
        gameManager.BrightenGameOverBackground();
    }

    public void OnShareModeSuccessHandler()
    {
        var shareResult = gameManager.shareModeResultPanel.GetComponent<ShareModeResult>();
        shareResult.gameManager = gameManager;
        shareResult.shareSuccess = true;
        shareResult.Show();
    }

    public void OnShareModeFailedHandler()
    {
        var shareResult = gameManager.shareModeResultPanel.GetComponent<ShareModeResult>();
        shareResult.gameManager = gameManager;
        shareResult.shareSuccess = false;
        shareResult.Show();
    }

    public void OnShareModeInvalidHandler()
    {
        gameManager.BrightenWelcomeBackground();
    }
}
