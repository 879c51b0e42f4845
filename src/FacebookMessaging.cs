/*
 * Drives Facebook login, logout, feed posts and app-request dialogs on Android through a state
 * machine that runs one command at a time from Update. Callers start work with SendMessage, Login
 * or Logout, which are accepted only while the machine is idle and which remember a requester
 * Transform. Native FacebookManager events set result flags. Each Update reads those flags against
 * the current state, chooses nextState, runs entry actions that set request flags, clears the
 * result flags, and then issues at most one native call per frame. When the machine reaches done
 * or error, the requester receives OnFacebookDone with true or false, and the machine returns to
 * idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * API GRAPH, Encargada de utilizar las nuevas apis de Facebook
 * 
 * */
public class FacebookMessaging:MonoBehaviour
{
    /// <summary>
    /// How a message is delivered: user posts to the player's own feed, friends posts to each
    /// friend's feed one at a time, and friendsWithDialog shows one app-request dialog addressed to
    /// many friends at once.
    /// </summary>
    public enum MessageTarget
    {
        user = 0,
        friends = 1,
        friendsWithDialog = 2,
    }

    /// <summary>
    /// Per-call options; when a caller passes none, SendMessage builds one with both flags set to
    /// true.
    /// </summary>
    public class SendMessageOptions
    {
        /// <summary>
        /// When set, the friend order is randomized before friendsMessagesLimit cuts the dialog
        /// recipient list, so the limit selects a random subset of friends.
        /// </summary>
        public bool shuffleFriends;
        /// <summary>
        /// Lets a send without publish permission go through login and reauthorization first,
        /// instead of failing straight away.
        /// </summary>
        public bool doLoginIfNeeded;

        public SendMessageOptions()
        {
            this.shuffleFriends = true;
            this.doLoginIfNeeded = true;
        }
    }

    [System.Serializable]
    public class MessageData
    {
        public string message;
        public MessageTarget target;
        /// <summary>
        /// A 1-based index into messageExtrasData; 0 or less means the message has no extras.
        /// </summary>
        public int extras;
    }

    /// <summary>
    /// Optional post fields; any field that is empty or only whitespace is left out of the post.
    /// </summary>
    [System.Serializable]
    public class MessageExtrasData
    {
        public string picture;
        public string link;
        public string name;
        public string caption;
    }

    /// <summary>
    /// initial is the idle state. getGrants and getWriteGrants wait for login and for publish
    /// reauthorization, getFriends waits for the friends list, and the send states wait for their
    /// request or dialog result. done and error each last one frame before the machine returns to
    /// initial.
    /// </summary>
    private enum State
    {
        initial = 0,
        getGrants = 1,
        getWriteGrants = 2,
        checkCommand = 3,
        getFriends = 4,
        sendToFriends = 5,
        sendToUser = 6,
        sendToFriendsWithDialog = 7,
        done = 8,
        error = 9,
    }

    private enum CommandId
    {
        sendMessage,
        login,
        logout,
    }

    /// <summary>
    /// Upper bound on the recipients placed in the dialog's to list; further friends are dropped,
    /// so 30 friends with a limit of 25 gives 25 ids.
    /// </summary>
    public int friendsMessagesLimit = 25;

    private CommandId command;
    private SendMessageOptions sendMessageOptions;

    public MessageExtrasData[] messageExtrasData;
    public MessageData[] messagesData;

    /// <summary>
    /// state is what Update acts on this frame and nextState is what Update computes; when the two
    /// differ, the entry actions for nextState run.
    /// </summary>
    private State state;
    private State nextState;

    /// <summary>
    /// Result flags set by the FacebookManager event handlers; Update reads them once and then
    /// clears them all on every frame.
    /// </summary>
    private bool loginFailed;
    private bool loginSuccess;
    private bool reauthorizationSuccess;
    private bool reauthorizationFailed;
    private bool graphRequestSuccess;
    private bool graphRequestFailed;
    private bool dialogSuccess;
    private bool dialogFailed;

    /// <summary>
    /// Request flags set by entry actions; the end of Update turns the first one that is set into a
    /// native call and then clears them all. doCommand is set by the public entry methods instead,
    /// and is cleared after the idle state has had a chance to read it.
    /// </summary>
    private bool doLogin;        
    private bool doReauthorize;        
    private bool doGetFriendsList;        
    private bool doSendMessage;        
    private bool doSendMessageWithDialog;
    private bool notifyRequester;
    private bool doCommand;

    /// <summary>
    /// Last graph response, stored by OnGraphRequestCompleted and read by the getFriends state.
    /// </summary>
    private object graphRequestObject;
    private ArrayList friendsList;        
    /// <summary>
    /// Position in friendsList of the friend whose feed post is in flight during sendToFriends.
    /// </summary>
    private int friendIndex;

    /// <summary>
    /// Feed targets: a feed post uses only the first entry, while the dialog joins all of them into
    /// one list.
    /// </summary>
    private List<string> messageTargetIds;
    private Hashtable messageParams;        
    /// <summary>
    /// Receives a single OnFacebookDone per command and is then cleared; notifySuccess carries the
    /// result to it.
    /// </summary>
    private Transform requester;
    private bool notifySuccess;
    private MessageTarget messageTarget;

    /// <summary>
    /// Initializes the native plugin and subscribes the event handlers before any command can run;
    /// OnDestroy removes the same handlers.
    /// </summary>
    void Start()
    {
        FacebookAndroid.init();
        FacebookManager.sessionOpenedEvent += OnSessionOpened;
        FacebookManager.preLoginSucceededEvent += OnPreloginSucceeded;
        FacebookManager.loginFailedEvent += OnLoginFailed;
        FacebookManager.dialogCompletedWithUrlEvent += OnDialogCompletedWithUrl;
        FacebookManager.dialogCompletedEvent += OnDialogCompleted;
        FacebookManager.dialogDidNotCompleteEvent += OnDialogDidNotComplete;
        FacebookManager.dialogFailedEvent += OnDialogFailed;
        FacebookManager.graphRequestCompletedEvent += OnGraphRequestCompleted;
        FacebookManager.graphRequestFailedEvent += OnGraphRequestFailed;
        FacebookManager.restRequestCompletedEvent += OnRestRequestCompleted;
        FacebookManager.restRequestFailedEvent += OnRestRequestFailed;
        FacebookManager.facebookComposerCompletedEvent += OnFacebookComposerCompleted;
        FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSucceeded;
        FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailed;

        state = State.initial;
        nextState = State.initial;

        messageTargetIds = new List<string>();
    }

    void Update()
    {
        // Idle: a pending command decides the first state. Logout is issued right here, while
        // login and send skip the grant steps when the session already holds publish_stream.
        if (state == State.initial)
        {
            if (doCommand)
            {
                if (command == CommandId.logout)
                {
                    FacebookAndroid.logout();                    
                    nextState = State.checkCommand;
                }
                else if (command == CommandId.login || command == CommandId.sendMessage)
                {
                    bool authorized = UtilCheckAuthorized();

                    if (command == CommandId.login)
                    {
                        if (authorized)
                        {
                            nextState = State.checkCommand;
                        }
                        else
                        {
                            nextState = State.getGrants;
                        }
                    }
                    else if (command == CommandId.sendMessage)
                    {
                        if (authorized)
                        {
                            nextState = State.checkCommand;
                        }
                        else if (sendMessageOptions.doLoginIfNeeded)
                        {
                            nextState = State.getGrants;
                        }
                        else
                        {
                            nextState = State.error;
                        }
                    }
                }
                else
                {
                    Debug.Log("Facebook: Command not recognized");
                    nextState = State.error;
                }
            }
        }
        else if (state == State.getGrants)
        {
            // If neither the success flag nor the failure flag is set, the machine simply stays in
            // this state for another frame.
            if (loginSuccess)
            {
                // A successful login still needs publish permissions, so the next step is always
                // reauthorization.
                nextState = State.getWriteGrants;
            }
            else if (loginFailed)
            {
                nextState = State.error;
            }
        }
        else if (state == State.getWriteGrants)
        {
            if (reauthorizationSuccess)
            {
                nextState = State.checkCommand;
            }
            else if (reauthorizationFailed)
            {
                nextState = State.error;
            }
        }
        else if (state == State.checkCommand)
        {
            // Routes by command: login and logout are finished at this point, both friend targets
            // fetch the friends list first, and the user target posts straight away.
            if (command == CommandId.login)
            {
                nextState = State.done;
            }
            else if (command == CommandId.logout)
            {
                nextState = State.done;
            }
            else if (command == CommandId.sendMessage)
            {
                if (messageTarget == MessageTarget.friends)
                {
                    nextState = State.getFriends;
                }
                else if (messageTarget == MessageTarget.user)
                {
                    nextState = State.sendToUser;
                }
                else if (messageTarget == MessageTarget.friendsWithDialog)
                {
                    nextState = State.getFriends;
                }
            }
        }
        else if (state == State.getFriends)
        {
            if (graphRequestSuccess)
            {
                // The response is expected to be a Hashtable whose data entry lists the friends,
                // each friend a Hashtable with id and name.
                Hashtable table = (Hashtable)graphRequestObject;
                friendsList = (ArrayList) table["data"];

                foreach (Hashtable h in friendsList)
                {
                    Debug.Log("Friend " + h["id"] + ": " + h["name"]);
                }

                if (friendsList.Count > 0)
                {
                    if (messageTarget == MessageTarget.friendsWithDialog)
                    {
                        nextState = State.sendToFriendsWithDialog;
                    }
                    else if (messageTarget == MessageTarget.friends)
                    {
                        nextState = State.sendToFriends;
                    }
                }
                else
                {
                    // An empty friends list counts as success with nothing sent.
                    nextState = State.done;
                }
            }
            else if (graphRequestFailed)
            {
                nextState = State.error;
            }
        }
        else if (state == State.sendToFriends)
        {
            if (graphRequestSuccess)
            {
                // Each success means the current friend's post has finished, so the machine moves
                // to the next friend or ends after the last one. With 3 friends, entry posts to
                // index 0 and the first two successes post to indexes 1 and 2. The third success
                // finds 2+1>=3 and goes to done.
                if ((friendIndex + 1) >= friendsList.Count)
                {
                    nextState = State.done;
                }
                else
                {
                    // The state does not change here, so the end of this same Update makes the
                    // post to the next friend.
                    ++friendIndex;
                    Hashtable h = (Hashtable)friendsList[friendIndex];

                    messageTargetIds.Clear();
                    messageTargetIds.Add((string) h["id"]);                    

                    doSendMessage = true;
                }
            }
            else if (graphRequestFailed)
            {
                // One failed post stops the posts to all the remaining friends.
                nextState = State.error;
            }
        }
        else if (state == State.sendToUser)
        {
            if (graphRequestSuccess)
            {
                nextState = State.done;
            }
            else if (graphRequestFailed)
            {
                nextState = State.error;
            }                           
        }
        else if (state == State.sendToFriendsWithDialog)
        {
            // The result is set by the dialog events; an empty url reported by
            // OnDialogCompletedWithUrl counts as failure.
            if (dialogSuccess)
            {
                nextState = State.done;
            }
            else if (dialogFailed)
            {
                nextState = State.error;
            }            
        }
        else if (state == State.done)
        {
            // The notification is set here and delivered at the end of this same Update, while the
            // machine goes back to idle.
            notifyRequester = true;
            notifySuccess = true;
            nextState = State.initial;
        }
        else if (state == State.error)
        {
            // A failure also calls logout before false is reported.
            FacebookAndroid.logout();
            notifyRequester = true;
            notifySuccess = false;
            nextState = State.initial;
        }

        // State changed!
        if (state != nextState)
        {
            // Entry actions run once, on the frame a state is entered, and queue the request that
            // the new state waits on.
            if (nextState == State.getGrants)
            {
                doLogin = true;
            }
            else if (nextState == State.getWriteGrants)
            {
                doReauthorize = true;
            }
            else if (nextState == State.getFriends)
            {
                doGetFriendsList = true;
            }
            else if (nextState == State.sendToFriends)
            {
                // Posting starts with the first friend; the sendToFriends state queues each later
                // friend.
                friendIndex = 0;
                Hashtable h = (Hashtable)friendsList[friendIndex];

                messageTargetIds.Clear();
                messageTargetIds.Add((string)h["id"]);

                doSendMessage = true;
            }
            else if (nextState == State.sendToUser)
            {
                messageTargetIds.Clear();
                // The target "me" makes the post go to /me/feed.
                messageTargetIds.Add("me");                

                doSendMessage = true;
            }
            else if (nextState == State.sendToFriendsWithDialog)
            {
                messageTargetIds.Clear();

                foreach (Hashtable h in friendsList)
                {
                    messageTargetIds.Add((string)h["id"]);                    
                }

                if (sendMessageOptions.shuffleFriends)
                {
                    // Moves ids one at a time from a random position in the old list to the end of
                    // a new list. Random.Range with int arguments excludes its upper bound, so i
                    // always names a valid index. For example, [a,b,c] might draw b, then c, then
                    // a.
                    List<string> originalList = messageTargetIds;
                    messageTargetIds = new List<string>();

                    while (originalList.Count != 0)
                    {
                        int i = Random.Range(0, originalList.Count);

                        messageTargetIds.Add(originalList[i]);
                        originalList.RemoveAt(i);
                    }
                }

                doSendMessageWithDialog = true;
            }

            Debug.Log("Going to State " + nextState);
            state = nextState;
        }

        // Flags for next iteration of Update:
        loginSuccess = false;
        // Results seen this frame are discarded here, so a request issued below can only report
        // back in a later frame.
        loginFailed = false;
        reauthorizationSuccess = false;
        reauthorizationFailed = false;
        graphRequestSuccess = false;
        graphRequestFailed = false;
        dialogSuccess = false;
        dialogFailed = false;

        // Because doCommand is cleared here, a queued command is handled by the first Update that
        // runs after the request.
        doCommand = false;

        // The native calls are tried in this priority order. The request flags are all cleared at
        // the end of Update, whether or not a call was made.
        if (doLogin)
        {
            Debug.Log("Facebook: Doing login");
            FacebookAndroid.login();
        }
        else if (doReauthorize)
        {
            // These publish permissions are requested, but UtilCheckAuthorized checks only for
            // publish_stream.
            string[] permissions = { "publish_stream", "publish_actions" };
            Debug.Log("Facebook: Reauthorizing");
            FacebookAndroid.reauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.Friends);
        }
        else if (doGetFriendsList)
        {
            Debug.Log("Facebook: Getting friends list");
            Dictionary<string, string> args = new Dictionary<string, string>();
            // Only the id and name of each friend are requested.
            args.Add("fields", "id,name");
            FacebookAndroid.graphRequest("me/friends", "GET", args);
        }
        else if (doSendMessage || doSendMessageWithDialog)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();

            // The caller's parameters are copied as strings; the as cast turns any value that is
            // not a string into null.
            foreach (string key in messageParams.Keys)
            {
                args.Add(key, messageParams[key] as string);
            }
            
            if (doSendMessage)
            {
                // A feed post goes to one target at a time, which is the first id in the list.
                string targetId = messageTargetIds[0];

                Debug.Log("Sending message : /" + targetId + "/feed");
                FacebookAndroid.graphRequest("/" + targetId + "/feed", "POST", args);
            }
            else if (doSendMessageWithDialog)
            {
                string toList = string.Empty;
                int count = 0;

                // count keeps rising past the limit, but ids beyond friendsMessagesLimit are not
                // appended, and the first id gets no leading comma. For example, ids x, y, z with
                // a limit of 2 give "x,y".
                foreach (string targetId in messageTargetIds)
                {
                    if (count < friendsMessagesLimit)
                    {
                        toList += (count==0)?targetId:(","+targetId);
                    }
                    ++count;
                }

                Debug.Log("Show dialog to "+toList);
                args.Add("to", toList);
                // The outcome arrives through the dialog events, which the sendToFriendsWithDialog
                // state checks.
                FacebookAndroid.showDialog("apprequests", args);
                Debug.Log("Show dialog done");
            }
        }

        if (notifyRequester)
        {
            if (requester != null)
            {
                // Clearing requester after the call keeps the notification to one per command.
                requester.gameObject.SendMessage("OnFacebookDone", notifySuccess);
                requester = null;
            }
        }

        notifyRequester = false;
        doGetFriendsList = false;
        doSendMessage = false;
        doSendMessageWithDialog = false;
        doReauthorize = false;
        doLogin = false;
    }

    /// <summary>
    /// The FacebookManager events are static, so the handlers are removed here; otherwise they
    /// would keep calling this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        FacebookManager.sessionOpenedEvent -= OnSessionOpened;
        FacebookManager.preLoginSucceededEvent -= OnPreloginSucceeded;
        FacebookManager.loginFailedEvent -= OnLoginFailed;
        FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompletedWithUrl;
        FacebookManager.dialogCompletedEvent -= OnDialogCompleted;
        FacebookManager.dialogDidNotCompleteEvent -= OnDialogDidNotComplete;
        FacebookManager.dialogFailedEvent -= OnDialogFailed;
        FacebookManager.graphRequestCompletedEvent -= OnGraphRequestCompleted;
        FacebookManager.graphRequestFailedEvent -= OnGraphRequestFailed;
        FacebookManager.restRequestCompletedEvent -= OnRestRequestCompleted;
        FacebookManager.restRequestFailedEvent -= OnRestRequestFailed;
        FacebookManager.facebookComposerCompletedEvent -= OnFacebookComposerCompleted;
        FacebookManager.reauthorizationSucceededEvent -= OnReauthorizationSucceeded;
        FacebookManager.reauthorizationFailedEvent -= OnReauthorizationFailed;
    }    

    // API GRAPH
    public bool SendMessage(int index, Transform _requester, SendMessageOptions _options = null)
    {
        // index is 1-based, so 1 selects messagesData[0]. An index of 0 or one past Length returns
        // false and queues nothing.
        if ((index-1)<0 || (index-1)>=messagesData.Length)
        {
            Debug.LogWarning("Facebook: Message "+index+" not found. ");
            return false;
        }        

        MessageData data = messagesData[index-1];

        // Only fields that are not empty become post parameters.
        Hashtable postData = new Hashtable();

        if (!UtilsIsEmpty(data.message))
        {
            postData.Add("message", data.message);
        }

        // extras is also 1-based. A value out of range only logs a warning, and the message is
        // still sent without extras.
        if (data.extras>0)
        {
            if ((data.extras-1)<0 || (data.extras-1)>=messageExtrasData.Length)
            {
                Debug.LogWarning("Facebook: Message extras "+index+" not found. ");
            }
            else
            {
                MessageExtrasData messageExtras = messageExtrasData[data.extras-1];

                if (!UtilsIsEmpty(messageExtras.picture))
                {
                    postData.Add("picture", messageExtras.picture);
                }                

                if (!UtilsIsEmpty(messageExtras.link))
                {
                    postData.Add("link", messageExtras.link);
                }

                if (!UtilsIsEmpty(messageExtras.caption))
                {
                    postData.Add("caption", messageExtras.caption);
                }

                if (!UtilsIsEmpty(messageExtras.name))
                {
                    postData.Add("name", messageExtras.name);
                }
            }
        }

        // Returns the result of the lower-level overload, so false can also mean the machine is
        // busy.
        return SendMessage(data.target, postData, _requester, _options);
    }

    /// <summary>
    /// Accepted only while idle. It stores the parameters and sets doCommand, and the work begins
    /// on the next Update. The Hashtable is held by reference until the send takes place.
    /// </summary>
    public bool SendMessage(MessageTarget _target, Hashtable _messageParams, Transform _requester, SendMessageOptions _options = null)
    {
        if (state == State.initial)
        {
            command = CommandId.sendMessage;            
            sendMessageOptions = _options==null?new SendMessageOptions():_options;
            doCommand = true;

            messageParams = _messageParams;
            messageTarget = _target;
            requester = _requester;

            return true;
        }
        else
        {            
            Debug.Log("Facebook: Cannot send message. Object is busy "+state);
            return false;
        }        
    }

    /// <summary>
    /// Only queues the command; success or failure arrives later through OnFacebookDone.
    /// </summary>
    public bool Login(Transform _requester)
    {
        if (state == State.initial)
        {
            command = CommandId.login;            
            requester = _requester;
            doCommand = true;

            return true;
        }
        else
        {            
            Debug.Log("Facebook: Cannot logout. Object is busy "+state);
            return false;
        }        
    }

    /// <summary>
    /// Queues a logout. The idle state issues it, and done reports success without waiting for any
    /// Facebook event.
    /// </summary>
    public bool Logout(Transform _requester)
    {
        if (state == State.initial)
        {
            command = CommandId.logout;            
            requester = _requester;
            doCommand = true;

            return true;
        }
        else
        {            
            Debug.Log("Facebook: Cannot logout. Object is busy "+state);
            return false;
        }        
    }

    /// <summary>
    /// True only when the session is valid and holds publish_stream; a read-only login gives false.
    /// </summary>
    public bool IsLogged()
    {
        return UtilCheckAuthorized();        
    }

    // FACEBOOK EVENTS
    
    public void OnSessionOpened()
    {
        Debug.Log("Facebook: On session opened");
        loginSuccess = true;
    }

    /// <summary>
    /// Only logged; getGrants waits for OnSessionOpened instead.
    /// </summary>
    public void OnPreloginSucceeded()
    {
        Debug.Log("Facebook: On prelogin succeeded");
    }

    public void OnLoginFailed(string error)
    {
        Debug.LogWarning("Facebook: On login failed: " + error);
        loginFailed = true;
    }

    public void OnDialogCompletedWithUrl(string url)
    {
        Debug.Log("Facebook: On dialog completed with url "+url);

        // A null, empty or whitespace url counts as a failed dialog.
        if (!UtilsIsEmpty(url))
        {
            dialogSuccess = true;
        }
        else
        {
            dialogFailed = true;
        }
    }

    public void OnDialogCompleted()
    {
        Debug.Log("Facebook: On dialog completed");
        dialogSuccess = true;
    }

    public void OnDialogDidNotComplete()
    {
        Debug.Log("Facebook: On dialog did not complete");
        dialogFailed = true;
    }

    public void OnDialogFailed(string error)
    {
        Debug.Log("Facebook: On dialog failed "+error);
        dialogFailed = true;
    }

    public void OnGraphRequestCompleted(object o)
    {
        Debug.Log("Facebook: On graph request completed");
        // The response is kept for the getFriends state to read.
        graphRequestObject = o;
        graphRequestSuccess = true;
    }

    public void OnGraphRequestFailed(string error)
    {
        Debug.Log("Facebook: On graph request failed "+error);
        graphRequestFailed = true;
    }

    /// <summary>
    /// REST results are only logged and do not move the state machine.
    /// </summary>
    public void OnRestRequestCompleted(object o)
    {
        Debug.Log("Facebook: On request completed "+o);
    }

    public void OnRestRequestFailed(string error)
    {
        Debug.Log("Facebook: On request failed "+error);
    }

    /// <summary>
    /// Only logged; the composer result does not affect any state.
    /// </summary>
    public void OnFacebookComposerCompleted(bool done)
    {
        Debug.Log("Facebook: On facebook composer completed");
    }

    public void OnReauthorizationSucceeded()
    {
        Debug.Log("Facebook: On reauthorization succeeded");
        reauthorizationSuccess = true;
    }

    public void OnReauthorizationFailed(string error)
    {
        Debug.Log("Facebook: On reauthorization failed "+error);
        reauthorizationFailed = true;
    }

    private bool UtilsIsEmpty(string s)
    {
        // Null, empty and whitespace-only strings all count as empty.
        return (s == null || s.Trim().Length == 0);
    }

    /// <summary>
    /// Returns false for an invalid session without asking for permissions. With a valid session,
    /// it returns true if any granted permission equals publish_stream.
    /// </summary>
    private bool UtilCheckAuthorized()
    {
        bool authorizedForWrite = false;
        
        bool valid = FacebookAndroid.isSessionValid();

        if (valid)
        {
            Debug.Log("Session is valid");
            List<object> grantedPerms = FacebookAndroid.getSessionPermissions();
        
            foreach (string s in grantedPerms)
            {
                Debug.Log("Permission found " + s);
        
                if (s == "publish_stream")
                {
                    authorizedForWrite = true;
                }
            }
        }

        return authorizedForWrite;
    }
}
