/*
 * Wraps the Facebook Unity SDK for the game: initialization, read-permission login, fetching the
 * player's profile and granted permissions, deep-link handling, and screen-orientation switching
 * around the login dialog. Control starts at FacebookInit. Its OnInit runs any queued login, then
 * resumes an existing session through OnLoginSuccess, or sends a player with a stored Facebook id
 * back through login. Login flows FacebookLogin → FacebookLoginInternal → OnLoginDone →
 * OnLoginDoneCor, which routes to OnLoginSuccess (profile and permission requests) or
 * OnLoginFailed. All state is static and shared: stored callbacks, the permission set, the login
 * throttle, the window-block flag and the saved orientation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.MiniJSON;
using UnityEngine;
using Facebook.Unity;

public static class SocialNetworkFacebook {
    // The string[] version of the permissions that this app needs to function.
    // Some documentation about permissions: https://developers.facebook.com/docs/facebook-login/permissions/v2.1
    public static string[] PERMISSIONS_READ = new string[] { "public_profile", "email", "user_friends" };
    /// <summary>
    /// Login requests only PERMISSIONS_READ; this array is consulted by
    /// AreAllPermissionsGranted(true).
    /// </summary>
    public static string[] PERMISSIONS_PUBLISH = new string[] { "publish_actions" };
    /// <summary>
    /// Joined with commas by _userInfoFields and sent as the "fields" parameter of the /me request
    /// in GetMyInfo; "picture{url}" asks for the nested picture object that GetPictureURL reads.
    /// </summary>
    public static string[] USER_INFO_FIELDS = new string[] { "id", "age_range", "gender", "first_name", "locale", "picture{url}", "email" };

    /// <summary>
    /// Set on the first initialized OnInit so the app-link query there runs once; OnResumeFromPause
    /// re-queries links only after that first setup.
    /// </summary>
    static bool _setupDeepLink = false;

    // The event handlers for Facebook Login completed and error.
    static Action<string, string> _onConnected = null; // Action<name, pictureURL>
    /// <summary>
    /// Replaced only when FacebookLogin receives a non-null handler, so a handler stays registered
    /// across later logins; invoked on a /me error and by OnLoginFailed.
    /// </summary>
    static Action<string> _onError = null;
    /// <summary>
    /// Time.time before which OnLoginSuccess returns early; each accepted call sets it one second
    /// ahead, so success reports at 10.0s and 10.4s trigger only one profile fetch.
    /// </summary>
    public static float _nextLoginAllowed;
    /// <summary>
    /// Permission names from the last /me/permissions response, cleared and refilled by
    /// GetPermissionsCallback and read by AreAllPermissionsGranted.
    /// </summary>
    public static HashSet<string> _privs = new HashSet<string>();
    /// <summary>
    /// Holds a login requested before the SDK was initialized; OnInit runs it once and clears it.
    /// </summary>
    static Action _onInitCallback;

    // The event for Facebook connection completed - unlike _onConnected, it's for UI stuff that doesn't
    //  need the fb.me result.
    public static event System.Action _onFbConnected;
    public static event System.Action _onFriendsListUpdated;
    public static event System.Action _onRequestsListUpdated;
    public static List<FacebookUser> _friends = new List<FacebookUser>();
    public static List<FacebookUser> _invitableFriends = new List<FacebookUser>();
    public static List<FacebookRequest> _requests = new List<FacebookRequest>();
    /// <summary>
    /// Makes the friends-count tracking event in GetMyInfoCallback go out only on the first
    /// notification of friends-list listeners.
    /// </summary>
    static bool _isFirstUpdate = true;
    /// <summary>
    /// True from FacebookLoginInternal until OnLoginDoneCor or OnResumeFromPause clears it; while
    /// true the "FbLogin" window block is in place.
    /// </summary>
    static bool _inFbLoginFlow;
    /// <summary>
    /// Raw result of the last app link handled; an identical result is ignored, so querying again
    /// on resume doesn't process the same link twice.
    /// </summary>
    static string _lastDeepLink;
    /// <summary>
    /// Landscape orientation saved by SetPortraitEnabled for SetPortraitDisabled to restore;
    /// Unknown means none was saved.
    /// </summary>
    public static ScreenOrientation _orientation = ScreenOrientation.AutoRotation;
    /// <summary>
    /// True between SetPortraitEnabled and SetPortraitDisabled; only then does SetPortraitDisabled
    /// force the orientation back.
    /// </summary>
    public static bool _inPortraitMode = false;
    /// <summary>
    /// When false, both portrait methods return at once and leave screen settings untouched.
    /// </summary>
    public static bool _allowPortraitMode = true;

    /// <summary>
    /// Comma-joined read permissions, e.g. "public_profile,email,user_friends".
    /// </summary>
    public static string _permisionsRead {
        get {
            var res = String.Join( ",", PERMISSIONS_READ );
            return res;
        }
    }

    public static string _permisionsPublish {
        get {
            var res = String.Join( ",", PERMISSIONS_PUBLISH );
            return res;
        }
    }

    public static string _userInfoFields {
        get {
            return String.Join( ",", USER_INFO_FIELDS );
        }
    }

    // Returns if user is logged in into Facebook
    public static bool _loggedIn {
        get {
            return FB.IsLoggedIn;
        }
    }

    // Returns if FB already initialized and ready
    public static bool _init {
        get {
            return FB.IsInitialized;
        }
    }

    /// <summary>
    /// Called by FB.Init on completion and directly by FacebookInit when already initialized; does
    /// nothing unless the SDK reports initialized. The queued login runs first, then activation,
    /// session resume and the one-time app-link query.
    /// </summary>
    private static void OnInit() {
        FC.Debug.Log( string.Format( "Facebook OnInit: LoggedIn({0}) Init({1})", _loggedIn, _init ) );

        if ( _init ) {
            if ( _onInitCallback != null ) {
                _onInitCallback();
                _onInitCallback = null;
            }

            ActivateApp();

            // A live session with a token goes straight to the success path; a player with a saved
            // Facebook id is sent through the dialog again; a player who never connected is left
            // alone.
            if ( _loggedIn && AccessToken != null ) {
                OnLoginSuccess();
            } else if ( Brain.instance._pd.fbUserId.IsNotEmpty() ) {
                // No handlers are passed here, so previously stored _onConnected and _onError stay
                // in effect.
                FacebookLogin();
            }

            FC.Debug.Log( "SocialNetworkFacebook.OnInit: _setupDeepLink = " + _setupDeepLink );
            if ( !_setupDeepLink ) {
                _setupDeepLink = true;
                FB.GetAppLink( GotDeepLink );
            }
        }
    }

    /// <summary>
    /// Grants the tuned credit amount once: completing the FacebookConnected objective makes later
    /// calls skip, and an amount of zero or less grants nothing.
    /// </summary>
    public static void GiveConnectReward() {
        var amt = TuningDataManager._data._fbcr;
        if ( amt > 0 && !Tracking.IsObjectiveComplete( TrackingObjective.FacebookConnected )) {
            Brain.instance._credits.AddCredits( amt, false, CreditBalanceModel.Giver.SlotMachineWin );
            Tracking.CompleteObjective( TrackingObjective.FacebookConnected, amt );
            UiManager.instance.ShowRewardDialog( "Facebook Gift", amt );
        }
    }

    /// <summary>
    /// Filters out empty text and the literal placeholder strings the SDK can return, then defers
    /// processing to a coroutine on the loading manager.
    /// </summary>
    private static void GotDeepLink( string text ) {
        if ( text.IsNotEmpty() && text != "null" && text != "<platform dependent>" ) {
            GameLoadingManager.instance.StartCoroutine( GotDeepLinkCor( text ) );
        }
    }

    /// <summary>
    /// Waits five frames, then until the game is fully loaded and tuning data is downloaded, so the
    /// claim or dialog runs against loaded state.
    /// </summary>
    private static IEnumerator GotDeepLinkCor( string text ) {
        if ( text.IsEmpty() ) {
            yield break;
        }

        yield return 1;
        yield return 1;
        yield return 1;
        yield return 1;
        yield return 1;

        while ( !Brain.FullyLoaded ) {
            yield return 1;
        }

        while ( !TuningDataManager.instance._tuningDataDownloaded ) {
            yield return 1;
        }

        string[] segments = text.Split( new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries );
        if ( segments.Length >= 4 ) {
            string action = segments[1];
            string linkId = segments[2];
            string playerGuid = segments[3];

            if ( action == "al" ) {
                FC.Debug.Log( String.Format( "DeepLink.ActionLink: id={0} guid={1}", linkId, playerGuid ) );
                RemoteSaves.instance.ClaimActionLink( linkId, playerGuid );
                yield break;
            }
        }

        // Links carrying the feed or user-to-user request markers, plain or URL-encoded ("=" as
        // "%3D"), only get an informational dialog and no reward.
        if ( text.Contains( "action=feed" ) || text.Contains( "action%3Dfeed" ) ||
             text.Contains( "app_request_type=user_to_user" ) || text.Contains( "app_request_type%3Duser_to_user" ) ) {
            UiManager.instance.ShowGenericDialog( "New Daily Bonus!", "Sorry, Facebook gifts are no longer supported. Instead, log in each day to increase your daily bonus!", null, "OK" );
        }

        yield break;
    }

    public class SocialUserData {
        public int x;
    }

    /// <summary>
    /// Callback for FB.GetAppLink. The raw result is recorded before the error check, so a failing
    /// result is not handled again until a different one arrives; the Url then goes to the string
    /// overload.
    /// </summary>
    private static void GotDeepLink( IAppLinkResult result ) {
        if ( result == null || result.RawResult.IsEmpty() ) {
            return;
        }

        if ( result.RawResult == _lastDeepLink ) {
            return;
        }
        _lastDeepLink = result.RawResult;

        FC.Debug.Log( "SocialNetworkFacebook.GotDeepLink: result.RawResult = " + ( result.RawResult ?? "null" ) + " and result.Error = " + ( result.Error ?? "null" ) );

        if ( !string.IsNullOrEmpty( result.Error ) ) {
            FC.Debug.LogWarning( "Facebook.GotDeepLink: error: " + result.Error );
            return;
        }

        GotDeepLink( result.Url );
    }

    private static void OnHideUnity( bool isGameShown ) {
        FC.Debug.Log( "Facebook: Is game showing? " + isGameShown );
    }

    private static void HandleEtceteraManagerMailComposerFinishedEvent( string msg ) {
        // Returns to landscape lock and clears the feedback-sending flag once the mail composer
        // finishes.
        SetPortraitDisabled();
        OptionsScreen._sendingFeedback = false;
    }

    /// <summary>
    /// Under-age players get no login at all. The cloud-sync flag is set to 1 for OnLoginSuccess to
    /// advance to 2. If the SDK isn't initialized, the login is queued and later runs from OnInit
    /// without the tracking event and with requirePublish false.
    /// </summary>
    public static void FacebookLogin( Action<string, string> onConnected = null, Action<string> onError = null, bool requirePublish = false ) {
        if ( DataPersister.instance._data.IsUnderAge() ) {
            return;
        }

        UiManager._facebookConnectedCloudSync = 1;

        if ( onConnected != null ) {
            _onConnected = onConnected;
        }

        if ( onError != null ) {
            _onError = onError;
        }

        if ( !_init ) {
            FC.Debug.Log( "Facebook: tried to login but we're not init'd yet." );
            _onInitCallback = FacebookLoginInternal;
            return;
        }

        TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.debug, TrackingEventType.info ) {
            sub1 = TrackingEventSub1.fb_connect,
            sub2 = TrackingEventSub2.login,
            cnt = 1
        }, true );

        FacebookLoginInternal( requirePublish );
    }

    private static void FacebookLoginInternal() {
        FacebookLoginInternal( false );
    }

    private static void FacebookLoginInternal( bool requirePublish ) {
        FC.Debug.Log( "Facebook: logging in" );
        // Portrait is unlocked for the login dialog; the flag and window block set next are undone
        // by OnLoginDoneCor.
        SetPortraitEnabled();
        _inFbLoginFlow = true;
        WindowManager.instance.AddWindowBlock( "FbLogin" );
        FB.LogInWithReadPermissions( PERMISSIONS_READ, OnLoginDone );
    }

    /// <summary>
    /// Does nothing outside play mode; when already initialized it calls OnInit directly so its
    /// resume and deep-link steps still happen; exceptions from FB.Init are logged and swallowed.
    /// </summary>
    public static void FacebookInit() {
        if ( HelperMethods.IsApplicationPlaying() ) {
            if ( _init ) {
                FC.Debug.Log( "FacebookInit: already init" );
                OnInit();
            } else {
                FC.Debug.Log( "FacebookInit: starting init" );
                try {
                    FB.Init( OnInit, OnHideUnity );
                } catch ( Exception e ) {
                    FC.Debug.LogException( e );
                }
            }
        }
    }

    private static void GetPermissions( System.Action cb = null ) {
        FC.Debug.Log( "Facebook: GetPermissions" );
        // The request is sent only while logged in; otherwise cb is never called.
        if ( _loggedIn ) {
            FB.API( "/me/permissions", Facebook.Unity.HttpMethod.GET, delegate ( IGraphResult response ) {
                GetPermissionsCallback( response, cb );
            } );
        }
    }

    private static void GetPermissionsCallback( IGraphResult response, System.Action cb ) {
        FC.Debug.Log( "Facebook: GetPermissions: " + response.RawResult );

        // On a Graph error, returns without invoking cb.
        if ( !string.IsNullOrEmpty( response.Error ) ) {
            FC.Debug.LogError( "Facebook: GetPermissions. Error: " + response.Error );
            return;
        }

        try {
            // Expected shape is {"data":[{"permission":"email","status":"granted"},...]}; each
            // granted entry adds its permission name to the set.
            var deser = Json.Deserialize( response.RawResult ) as Dictionary<string, object>;
            if ( deser.ContainsKey( "data" ) ) {
                var list = deser["data"] as List<object>;
                _privs.Clear();
                list.Map( obj => {
                    var obj2 = obj as Dictionary<string, object>;
                    if ( obj2.ContainsKey( "status" ) && obj2.ContainsKey( "permission" ) && obj2["status"].ToString().Equals( "granted" ) ) {
                        _privs.Add( obj2["permission"].ToString() );
                    } else {
                        foreach ( var obj3 in obj2 ) {
                            _privs.Add( obj3.Key );
                        }
                    }
                } );

                FC.Debug.Log( "Facebook: GetPermissions: got all privs success! count=" + _privs.Count );
            }
        } catch ( Exception e ) {
            // If parsing throws, a substring search runs instead: finding the quoted name sets the
            // set to exactly {"publish_actions"}.
            FC.Debug.LogWarning( "Facebook: GetPermissions: failed parsing. falling back to naive mode" );
            FC.Debug.LogWarning( e.ToString() );

            if ( response.RawResult.Contains( "\"publish_actions\"" ) ) {
                FC.Debug.Log( "Facebook: GetPermissions: got priv!" );
                _privs.Clear();
                _privs.Add( "publish_actions" );
            }
        }

        // Reached after both a successful parse and the fallback path.
        if ( cb != null ) {
            cb();
        }
    }

    /// <summary>
    /// Copies the set to a list and checks that it holds every name of the chosen array; before
    /// permissions are fetched the set is empty and this returns false.
    /// </summary>
    public static bool AreAllPermissionsGranted( bool publishPermissions = false ) {
        var list = new List<string>( _privs );

        if ( publishPermissions ) {
            return list.ContainsAll( new List<string>( PERMISSIONS_PUBLISH ) );
        } else {
            return list.ContainsAll( new List<string>( PERMISSIONS_READ ) );            
        }
    }

    private static void GetMyInfo() {
        // Without a token the player is disconnected, which also pushes the next connect time 48
        // hours ahead.
        if ( string.IsNullOrEmpty( AccessToken ) ) {
            FC.Debug.LogError( "Facebook: GetMyInfo: disconnecting because access token is null" );
            Disconnect();
            return;
        }

        FC.Debug.Log( "Facebook: GetMyInfo: start" );
        FB.API( "/me", Facebook.Unity.HttpMethod.GET, GetMyInfoCallback, new Dictionary<string, string>() { { "fields", _userInfoFields } } );
        // Activation is reported right after the /me request is sent, without waiting for its
        // response.
        ActivateApp();
    }

    // Call ActivateApp when we want to track user attribution
    public static void ActivateApp() {
        if ( _init ) {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// Stores the id and profile fields into UserTrackingData and uploads it, then notifies
    /// _onConnected, _onFbConnected and _onFriendsListUpdated in that order. A Graph error goes to
    /// _onError; a null, empty or non-object response returns without any callback.
    /// </summary>
    private static void GetMyInfoCallback( IResult response ) {
        if ( response == null ) {
            FC.Debug.LogWarning( "Facebook get info failed. response is null." );
            return;
        }

        if ( !string.IsNullOrEmpty( response.Error ) ) {
            FC.Debug.LogErrorFormat( "Facebook get info failed with error: {0}\nRawResult: {1}", response.Error, response.RawResult );
            if ( _onError != null ) {
                _onError( response.Error );
            }

            return;
        }

        if ( string.IsNullOrEmpty( response.RawResult ) ) {
            FC.Debug.LogWarning( "Facebook get info failed. response.text is empty." );
            return;
        }

        FC.Debug.Log( "Facebook: api response: " + response.RawResult.MaxLength( 200 ) );

        var deserializedJson = Json.Deserialize( response.RawResult ) as Dictionary<string, object>;

        if ( deserializedJson == null ) {
            return;
        }

        if ( deserializedJson.ContainsKey( "id" ) ) {
            DataPersister.instance._FacebookUserId = deserializedJson["id"].ToString();
            FC.Debug.Log( "Facebook: got Facebook user id: " + DataPersister.instance._FacebookUserId );
        }

        UserTrackingData ud = UserTrackingData._instance;

        if ( deserializedJson.ContainsKey( "email" ) ) {
            ud.email = (string)deserializedJson["email"];
        }

        if ( deserializedJson.ContainsKey( "birthday" ) ) {
            // Expects month/day/year: "07/04/1990" splits into ["07","04","1990"], giving 4 July
            // 1990; any other part count is skipped, and int.Parse throws on non-numeric parts.
            var bday = ( (string)deserializedJson["birthday"] ).Split( new[] { '/' }, StringSplitOptions.RemoveEmptyEntries );
            if ( bday.Length == 3 ) {
                ud.birthday = new DateTime( int.Parse( bday[2] ), int.Parse( bday[0] ), int.Parse( bday[1] ) );
            }
        }

        if ( deserializedJson.ContainsKey( "gender" ) ) {
            var gender = deserializedJson["gender"] as string;
            ud.gender = gender;
        }

        if ( deserializedJson.ContainsKey( "picture" ) ) {
            var pictureObj = deserializedJson["picture"] as Dictionary<string, object>;
            ud.avatarUrl = GetPictureURL( pictureObj );
        }

        if ( deserializedJson.ContainsKey( "first_name" ) ) {
            ud.first_name = (string)deserializedJson["first_name"];
            DataPersister.instance._log.firstName = ud.first_name;
        }

        if ( deserializedJson.ContainsKey( "locale" ) ) {
            ud.locale = (string)deserializedJson["locale"];
        }

        if ( deserializedJson.ContainsKey( "location" ) ) {
            var loc = (Dictionary<string, object>)deserializedJson["location"];
            if ( loc.ContainsKey( "name" ) ) {
                ud.location = (string)loc["name"];
            }
        }

        // Tracking data is uploaded before any listener is notified.
        RemoteSaves.instance.UploadUserTrackingData();

        if ( _onConnected != null ) {
            // The second argument is the Facebook user id.
            _onConnected( DataPersister.instance._log.firstName, DataPersister.instance._FacebookUserId );
        }

        if ( SocialNetworkFacebook._onFbConnected != null ) {
            _onFbConnected();
        }

        if ( _onFriendsListUpdated != null ) {
            _onFriendsListUpdated();

            if ( _isFirstUpdate ) {
                _isFirstUpdate = false;

                TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.channel ) {
                    sub2 = TrackingEventSub2.friends,
                    val = _friends.Count,
                    cnt = 1
                }, true );
            }
        }
    }

    /// <summary>
    /// Reads picture.data.url; returns null when the dictionary, its "data" object or the url is
    /// missing.
    /// </summary>
    private static string GetPictureURL( Dictionary<string, object> dic ) {
        if ( dic != null ) {
            var dataObj = dic.SafeGet<Dictionary<string, object>>( "data" );
            if ( dataObj != null ) {
                string pictureURL = dataObj.SafeGet<string>( "url" );
                return pictureURL;
            }
        }

        return null;
    }

    // Login
    private static void OnLoginDone( ILoginResult result ) {
        // Restores landscape right away and moves result handling into a coroutine on Brain.
        SetPortraitDisabled();

        FC.Debug.Log( string.Format( "Facebook: OnLoginDone. Text({0}) Error({1}) LoggedIn({2}) Init({3})", result.RawResult, result.Error, _loggedIn, _init ) );

        Brain.instance.StartCoroutine( OnLoginDoneCor( result ) );
    }

    private static IEnumerator OnLoginDoneCor( ILoginResult result ) {
        // Waits half a second before reading login state. Success is decided by FB.IsLoggedIn
        // rather than result.Error: logged in with an error still counts as success; not logged in
        // uses the error text or "fb.loggedIn = false".
        yield return new WaitForSeconds( 0.5f );
        _inFbLoginFlow = false;
        WindowManager.instance.RemoveWindowBlock( "FbLogin" );

        // If result has no errors, it means we have authenticated in Facebook successfully
        var isLoggedIn = true;
        string error = null;
        if ( !_loggedIn ) {
            isLoggedIn = false;
            if ( !string.IsNullOrEmpty( result.Error ) ) {
                error = result.Error;
            } else {
                error = "fb.loggedIn = false";
            }
        } else {
            isLoggedIn = true;
            error = result.Error;
        }

        if ( isLoggedIn ) {
            FC.Debug.Log( "----> SNFB: isLoggedIn = true" );
            OnLoginSuccess();
        } else {
            OnLoginFailed( error );
        }
    }

    private static void OnLoginSuccess() {
        FC.Debug.Log( "----> SNFB: Entering OnLoginSuccess method!" );

        if ( Time.time < _nextLoginAllowed ) {
            FC.Debug.Log( "----> SNFB: OnLoginSuccess - bailing out because " + Time.time + " < " + _nextLoginAllowed );
            return;
        }
        // Throttles repeat calls: both OnInit and OnLoginDoneCor can report success for the same
        // session.
        _nextLoginAllowed = Time.time + 1f;

        // Advances the cloud-sync flag only when the login was started through FacebookLogin,
        // which set it to 1.
        if ( UiManager._facebookConnectedCloudSync == 1 ) {
            UiManager._facebookConnectedCloudSync = 2;
        }

        GetMyInfo();

        GetPermissions();

        TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.debug, TrackingEventType.info ) {
            sub1 = TrackingEventSub1.fb_connect,
            sub2 = TrackingEventSub2.connected,
            cnt = 1
        }, true );
    }

    // Facebook login failed
    private static void OnLoginFailed( string error ) {
        FC.Debug.LogWarning( "Facebook: OnLoginFailed: " + error );

        // Logs out so no partial session remains, then reports the error to tracking and to
        // _onError.
        FB.LogOut();

        TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.debug, TrackingEventType.warning ) {
            sub1 = TrackingEventSub1.fb_connect,
            sub2 = TrackingEventSub2.error,
            cnt = 1,
            txt_val = error
        }, true );

        if ( _onError != null ) {
            _onError( error );
        }
    }

    // Allow portrait modes
    public static void SetPortraitEnabled() {
        if ( !_allowPortraitMode ) {
            return;
        }

        // Only a landscape orientation is saved; otherwise Unknown stays, and SetPortraitDisabled
        // falls back to plain Landscape.
        _orientation = ScreenOrientation.Unknown;

        if ( Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight ) {
            _orientation = Screen.orientation;
            FC.Debug.Log( "SetPortraitEnabled: saving orientiation: " + _orientation );
        }

        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        _inPortraitMode = true;
    }

    // Do not allow portrait modes
    public static void SetPortraitDisabled() {
        if ( !_allowPortraitMode ) {
            return;
        }

        if ( _inPortraitMode ) {
            _inPortraitMode = false;
            // Forces the saved landscape side, or Landscape, then AutoRotation so the device
            // rotates freely within the landscape-only allowances set below; the autorotation
            // flags are reset on every call.
            if ( _orientation == ScreenOrientation.LandscapeLeft || _orientation == ScreenOrientation.LandscapeRight ) {
                FC.Debug.Log( "SetPortraitDisabled: returning to previous orientiation: " + _orientation );
                Screen.orientation = _orientation;
            } else {
                FC.Debug.Log( "SetPortraitDisabled: returning to default orientiation: " + ScreenOrientation.Landscape );
                Screen.orientation = ScreenOrientation.Landscape;
            }

            Screen.orientation = ScreenOrientation.AutoRotation;
        }

        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
    }

    public static void Disconnect() {
        // Clears the stored id, resets the tries counter and sets the next connect time 48 hours
        // ahead in UTC before logging out of the SDK.
        DataPersister.instance._FacebookUserId = null;
        DataPersister.instance._log.fbTries = 0;
        DataPersister.instance._log.fbConxNextTime = System.DateTime.UtcNow.AddHours( 48 );

        FB.LogOut();
    }

    public static void LogPurchase( TrackingEvent e ) {
    }

    /// <summary>
    /// Only while logged in; requests the picture field for fbid. A missing picture key logs an
    /// error and calls neither callback; a Graph error calls onFail if given.
    /// </summary>
    public static void GetAvatarURL( string fbid, Action<string> onSuccess, Action onFail=null) {
        if ( _loggedIn ) {
            FB.API(String.Format("/{0}?fields=picture",fbid), Facebook.Unity.HttpMethod.GET, delegate( IGraphResult response ) {
                if (String.IsNullOrEmpty(response.Error)) {
                    var deserializedJson = Json.Deserialize( response.RawResult ) as Dictionary<string,object>;
                    if (deserializedJson.ContainsKey("picture")) {
                        var pictureObj = deserializedJson["picture"] as Dictionary<string,object>;
                        var pictureURL = GetPictureURL(pictureObj);
                        if ( onSuccess != null) {
                            onSuccess(pictureURL);
                        }
                    } else {
                        FC.Debug.LogError("Facebook.GetAvatarURL: response.text doesn't contain picture key");    
                    }
                } else if ( onFail != null ) {
                    onFail();
                }
            } );
        }
    }

    public static string UserId {
        get {
            // Both token properties return null when no current token exists.
            if ( Facebook.Unity.AccessToken.CurrentAccessToken == null ) {
                return null;
            }

            return Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
        }
    }

    public static string AccessToken {
        get {
            if ( Facebook.Unity.AccessToken.CurrentAccessToken == null ) {
                return null;
            }

            return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        }
    }

    /// <summary>
    /// On return from background: reports activation, re-queries the app link only after its first
    /// setup, and removes a login window block left by a dialog that never returned.
    /// </summary>
    internal static void OnResumeFromPause() {
        ActivateApp();

        if ( _setupDeepLink ) {
            FB.GetAppLink( GotDeepLink );
        }

        if ( _inFbLoginFlow ) {
            _inFbLoginFlow = false;
            WindowManager.instance.RemoveWindowBlock( "FbLogin" );
        }
    }

    #region Handling social profile pictures
    public static string FACEBOOK_URL = "http://graph.facebook.com/{0}/picture?type=square";
    public static string FACEBOOK_URL_LARGE = "http://graph.facebook.com/{0}/picture?type=large";

    /// <summary>
    /// Fills the id into the square or large picture url; a null id gives null.
    /// </summary>
    public static string GetFacebookPicFilename( string facebookId, bool large = false ) {
        if ( facebookId == null ) {
            return null;
        }

        return string.Format( large ? FACEBOOK_URL_LARGE : FACEBOOK_URL, facebookId );
    }
    #endregion

    public static void OnSetAge() {
        // Disconnects when the age setting marks the player under age and a session exists,
        // matching FacebookLogin's under-age refusal.
        if ( DataPersister.instance._data.IsUnderAge() && _loggedIn ) {
            Disconnect();            
        }
    }
}
