/*
 * Runs the tutorial menu. Init greys out each of the five entries whose PlayerPrefs flag is 1 and,
 * when a controller is present, focuses the first button. Tutorials 0 to 3 switch the music and
 * open the tutorial after the loading transition; entry 4 instead opens the scoring info panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TutorialMenuManager : zfMonoBehaviourSingleton<TutorialMenuManager>
{
    public Image TutorialImage0;
    public Image TutorialImage1;
    public Image TutorialImage2;
    public Image TutorialImage3;
    public Image TutorialImage4;
    public Button FocusButton0;
    public zfUGUITweener scoringInfo;

    public void Init()
    {
		// A flag that was never set reads as the default 0 and leaves the image as it is;
		// Color(0.5, 0.5, 0.5) gives half-bright grey with alpha 1.
		if (PlayerPrefs.GetInt("Tutorial0", 0) == 1){
			TutorialImage0.color = new Color(0.5f, 0.5f, 0.5f);
		}
		if (PlayerPrefs.GetInt("Tutorial1", 0) == 1){
			TutorialImage1.color = new Color(0.5f, 0.5f, 0.5f);
		}
		if (PlayerPrefs.GetInt("Tutorial2", 0) == 1){
			TutorialImage2.color = new Color(0.5f, 0.5f, 0.5f);
		}
		if (PlayerPrefs.GetInt("Tutorial3", 0) == 1){
			TutorialImage3.color = new Color(0.5f, 0.5f, 0.5f);
		}
		if (PlayerPrefs.GetInt("Tutorial4", 0) == 1){
			TutorialImage4.color = new Color(0.5f, 0.5f, 0.5f);
		}

        // Focus is set only when at least one joystick name is reported and FocusButton0 is
        // assigned, so a missing button is skipped rather than dereferenced.
        if (Input.GetJoystickNames().Length > 0 && FocusButton0 != null)
        {
            EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject(FocusButton0.gameObject);
        }
    }

	public void StartTutorial0(){
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		// The tutorial index is sent only when the transition runs its callback, after the music
		// has already switched.
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
		{
			MessageManager.Instance.DisplayStartTutorial(0);
		});
	}

	public void StartTutorial1(){
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
		{
			MessageManager.Instance.DisplayStartTutorial(1);
		});
	}
	public void StartTutorial2(){
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
		{
			MessageManager.Instance.DisplayStartTutorial(2);
		});
	}
	public void StartTutorial3(){
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
		{
			MessageManager.Instance.DisplayStartTutorial(3);
		});
	}
	public void StartTutorial4(){
        // Unlike StartTutorial0 to 3, this sets its own flag here, so the entry greys out on the
        // next Init; it starts no game.
        PlayerPrefs.SetInt("Tutorial4", 1);
        scoringInfo.StartTransition("Enter", null);
	}
    public void CloseScoringInfo()
    {
        scoringInfo.StartTransition("Exit", null);
    }
}
