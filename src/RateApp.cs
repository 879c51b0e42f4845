/*
 * Shows the native rate-this-app prompt through RateMe and stores the player's answer in
 * PlayerPrefs, so the prompt is either skipped later or shown again after a delay. DoLaunch runs
 * from Start when autolaunch is set, or from the next Update after ShowScreen. RateMeListener
 * button events store the new answer and mark the object for destruction, which Update then
 * carries out. The prompt texts are per-language arrays resolved through MLUtils.
 */
using System;
using UnityEngine;

public class RateApp : MonoBehaviour
{
    /// <summary>
    /// Each text array is indexed by the stored language, so it needs an entry for every language
    /// id in use.
    /// </summary>
    public string[] title;
    public string[] message;
    public string[] cancelButton;
    public int daysToRemind = 5;
    public string[] remindMeButton;
    public string[] rateButton;
    
    /// <summary>
    /// The values saved under RateState; when the key is missing, it reads as stateUnanswered.
    /// </summary>
    private static int stateUnanswered = 0;
    private static int stateRemind = 1;
    private static int stateCancelled = 2;
    private static int stateDone = 3;

    public bool autolaunch;

    /// <summary>
    /// Set by callbacks and ShowScreen, then acted on and cleared in the next Update.
    /// </summary>
    private bool destroyMe;
    private bool launch;
    
    void Start()
    {
        RateMeListener.OnRemindMeClickedEvent += OnRemindMeClicked;
        RateMeListener.OnRateClickedEvent += OnRateClicked;
        RateMeListener.OnCancelClickedEvent += OnCancelClicked;
        
        if (autolaunch)
        {
            DoLaunch();
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        if (launch)
        {
            DoLaunch();
        }

        if (destroyMe)
        {
            UnityEngine.Object.Destroy(transform.gameObject);
        }

        destroyMe = false;
        launch = false;
    }

    private void OnRemindMeClicked()
    {
        Debug.Log("Remind me clicked");
        PlayerPrefs.SetInt("RateState", stateRemind);
        // Saves only the day of the year, without the year, for DoLaunch to compare with the
        // current day.
        PlayerPrefs.SetInt("RateRemindDay", DateTime.UtcNow.DayOfYear);
        
        destroyMe = true;
    }

    private void OnRateClicked()
    {
        Debug.Log("Rate me clicked");
        PlayerPrefs.SetInt("RateState", stateDone);
        
        destroyMe = true;
    }

    private void OnCancelClicked()
    {
        Debug.Log("Cancel clicked");
        PlayerPrefs.SetInt("RateState", stateCancelled);
        
        destroyMe = true;
    }
    
    void OnDestroy()
    {
        RateMeListener.OnRemindMeClickedEvent -= OnRemindMeClicked;
        RateMeListener.OnRateClickedEvent -= OnRateClicked;
        RateMeListener.OnCancelClickedEvent -= OnCancelClicked;
    }

    public void ShowScreen()
    {
        launch = true;
    }

    private void DoLaunch()
    {
        string appId = Constants.appId;
        
        if (Flags.isLiteVersion)
        {
            appId = Constants.appIdLite;
        }
        
        // When set, both the plugin's stored state and RateState are cleared so that the prompt
        // shows again.
        if (Flags.resetRateDialog)
        {
            RateMe.resetState();
            PlayerPrefs.SetInt("RateState", stateUnanswered);
        }
        
        Debug.Log("Open rate dialog for appId "+appId);
        
        // stateCancelled and stateDone fall through both branches, so after either answer the
        // prompt is not shown again.
        int state = PlayerPrefs.GetInt("RateState", stateUnanswered);
        
        Debug.Log("Rate state is "+state);
        
        if (state==stateUnanswered)
        {
            RateMe.askToRate(appId, MLUtils.GetText(title), MLUtils.GetText(message), MLUtils.GetText(rateButton), MLUtils.GetText(remindMeButton), MLUtils.GetText(cancelButton));
        }
        else if (state==stateRemind)
        {
            int day = DateTime.UtcNow.DayOfYear;
            int dayRemind = PlayerPrefs.GetInt("RateRemindDay", 1);
            
            // The reminder prompt appears once at least daysToRemind days have passed, or when the
            // difference is negative because the year has changed. With daysToRemind 5 and a
            // remind day of 100, day 104 gives 4 and no prompt, while day 105 gives 5 and a
            // prompt. A remind day of 360 with day 3 gives -357, which also prompts.
            if ((day-dayRemind)>=daysToRemind || (day-dayRemind)<0)
            {
                RateMe.askToRate(appId, MLUtils.GetText(title), MLUtils.GetText(message), MLUtils.GetText(rateButton), MLUtils.GetText(remindMeButton), MLUtils.GetText(cancelButton));
            }
        }
    }
}
