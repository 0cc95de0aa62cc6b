/*
 * Holds per-player counters, scores and the remove-ads flag, saves them as JSON in player.dat, and
 * reports gameplay, ad and purchase events to analytics along with the current session and play
 * count. The serialized fields are what JsonUtility writes, so they define the saved file's
 * layout. Session and score changes call Save. OnGameStart and the ad callbacks only log, so their
 * counts reach disk with the next Save.
 */
using UnityEngine;

public class BRAVOLIA_Player
{
    [SerializeField] protected int session = 0;
    [SerializeField] protected int playCount = 0 ;
    [SerializeField] protected bool _boughtRemoveAds = false; 
    
    
    public BRAVOLIA_Player ()
    { 
    }
    
    public int Session {
        get { return  session ; } 
    }
    
    public int PlayCount {
        get { return playCount ; }
    }
    
    
    /// <summary>
    /// The setter only changes the field and does not call Save, so the flag is persisted by
    /// whichever Save comes next.
    /// </summary>
    public bool hasBoughtRemoveAds {
        get { return _boughtRemoveAds ;}
        set {
            if (value == _boughtRemoveAds)
                return ;

            _boughtRemoveAds = value ;
        } 
    }
    
    public void SaveSync ()
    {
        BRAVOLIA_Utils.WriteToFile<BRAVOLIA_Player> (this, "player.dat");
    }

    /// <summary>
    /// Hands SaveSync to gc.Async.Call with delayTime 1, a fixed id and replace set to false,
    /// instead of writing the file at once.
    /// </summary>
    public void Save()
    {
        gc.Async.Call(func: SaveSync, delayTime:1, id: "bravolia_player.save", replace: false); 
    }

    /// <summary>
    /// Session counts from 1. The first call on a new player logs first_open, and later calls log
    /// session_open with the new count, so the third start logs session 3.
    /// </summary>
    public void OnStartsession() {
        session ++;
        if (session == 1) 
            BRAVOLIA_Analytics.LogEvent("first_open");
        else 
            BRAVOLIA_Analytics.LogEvent("session_open", "session", session);
            
        Save();
    }
    
    public void OnGameStart()
    { 
        playCount++;
        BRAVOLIA_Analytics.LogEvent("game_start", "session", session, "times", playCount);  
    }
    
    
    [SerializeField] int _lastScore;
    public int LastScore {
        get {
            return _lastScore ;
        } 
    }

    [SerializeField] int _bestScore;
    public int BestScore {
        get {
            return _bestScore ;
        } 
    }
    
    /// <summary>
    /// Best score only moves on a strictly higher score, while the last score is always replaced.
    /// Example: with best 50, a score of 40 gives last 40 and best 50.
    /// </summary>
    public virtual void OnGameEnd(int score)
    {
        if (score > _bestScore)
            _bestScore = score ;
        
        _lastScore = score ;
        
        Save();
    }

    internal void OnFullAds_Callback(BRAVOLIA_Ads.Event evt)
    {
        string id = string.Empty ;
        
        Debug.Log("OnFullAds_Callback: " + evt); 
        
        // Close and any event without a case here, such as Reward, leave id empty, so nothing is
        // logged for them.
        switch (evt)
        {
            case BRAVOLIA_Ads.Event.NotReady:
                id = "fullads_not_ready";
                break ;
            case BRAVOLIA_Ads.Event.ShowCalled :
                id ="fullads_show";
                break ;
            case BRAVOLIA_Ads.Event.ShowSuccess :
                id ="fullads_show_success" ;
                break ;
            case BRAVOLIA_Ads.Event.ShowFailed :
                id ="fullads_show_fail" ;
                break ;
            case BRAVOLIA_Ads.Event.Click:
                id ="fullads_click" ;
                break ;
            case BRAVOLIA_Ads.Event.Close:
                break;
        }

        if (string.IsNullOrEmpty(id))
            return;
        
        BRAVOLIA_Analytics.LogEvent(id, "session", session, "times", playCount);  
    }

    internal void VideoAds_Callback(BRAVOLIA_Ads.Event evt)
    {
        string id = string.Empty;

        // Unlike the full-screen handler, this one maps Reward; Close and unlisted events still
        // log nothing.
        switch (evt)
        {
            case BRAVOLIA_Ads.Event.NotReady:                      
                id = "videoads_not_ready";
                break ;
            case BRAVOLIA_Ads.Event.ShowCalled :
                id ="videoads_show";
                break;
            case BRAVOLIA_Ads.Event.ShowSuccess :           
                id ="videoads_show_success";                        
                break ;
            case BRAVOLIA_Ads.Event.Reward:
                id ="videoads_reward";
                break;
            case BRAVOLIA_Ads.Event.ShowFailed :             
                id ="videoads_show_fail";                        
                break ;
            case BRAVOLIA_Ads.Event.Click:         
                id ="videoads_click";                        
                break ;
            case BRAVOLIA_Ads.Event.Close:
                break ;
        }

        if (string.IsNullOrEmpty(id))
            return ;
        
        BRAVOLIA_Analytics.LogEvent(id, "session", session, "times", playCount);  
    }
    
    // Event when you click into banner ads
    public void OnBannerAds_Click()
    {
        BRAVOLIA_Analytics.LogEvent("bannerads_click", "session", session, "times", playCount);  
    }
    
    public void OnBuyRemoveAds()
    {
        BRAVOLIA_Analytics.LogEvent("buy_remove_ads", "session", session);  
    }
    
    /// <summary>
    /// The flag is set only on success and never cleared on failure. The event name matches
    /// OnBuyRemoveAds and is told apart by the success value, 1 or 0.
    /// </summary>
    public void OnBuyRemoveAdsResult(bool success)
    {
        if (success)
            hasBoughtRemoveAds = true;
        BRAVOLIA_Analytics.LogEvent("buy_remove_ads", "session", session, "success", success ? 1 : 0);  
    }

    // If open this application from notification
    void OnOpenFromNotification (string pn_type)
    {
        // add session parameter to session-specific-events
        BRAVOLIA_Analytics.LogEvent("open_pn", "session", session, "pn_type", pn_type, "system_time", System.DateTime.Now.ToShortDateString());  
    }
}
