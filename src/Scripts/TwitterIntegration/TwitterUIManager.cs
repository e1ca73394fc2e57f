/*
 * Runs a Twitter sign-in and tweet-posting UI. The open button first loads saved credentials from
 * PlayerPrefs to pick which panel to show, and then, if no user id is saved, asks for a request
 * token and opens the authorization page. Submitting the PIN trades it, together with that request
 * token, for an access token, which is saved under four PlayerPrefs keys before the post panel
 * opens. Posting sends the tweet text with the access token and reports the outcome through
 * OnNewMessageSet and a fading callback text, while panels open and close with DOTween scale
 * tweens that also set the static twitterMenuOpened flag.
 */
using System;
using DG.Tweening;
using Localization;
using TMPro;
using Twitter;
using UnityEngine;
using UnityEngine.UI;

namespace TwitterAPI
{
    public class TwitterUIManager : MonoBehaviour {

        /// <summary>
        /// The last write wins. OpenTweetPanel and OpenMainMenuPanel close one panel before opening
        /// the other, so the flag ends true, while ClosePin, CloseTweet and LogOut leave it false.
        /// </summary>
        public static bool twitterMenuOpened;
        
        [SerializeField] private GameObject mainMenuPanel, tweetPostPanel;
        [SerializeField] private TMP_InputField pin, tweet;
        [SerializeField] private string consumerKey, consumerSecret;
        [SerializeField] private TextMeshProUGUI tweetPostingCallback;

        [SerializeField] private Button submitPin, openUIButton,  closePinButton, closeTweetButton, logoutButton, postTweetButton;

        [SerializeField] private Color inactiveMessageColor;

        /// <summary>
        /// PlayerPrefs keys for the saved access token. LoadTwitterUserInfo treats the user as
        /// signed in only when all four hold non-empty strings.
        /// </summary>
        private const string USER_ID = "USERID";
        private const string SCREEN_NAME = "SCREENNAME";
        private const string TOKEN = "TOKEN";
        private const string TOKEN_SECRET = "TOKENSECRET";

        private const float CALLBACK_TWEEN_TIME = 1.5f;
        private const float EXTRA_SCALE = 1.1f;
        private const float NORMAL_SCALE = 1f;
        private const float TWEEN_TIME = .25f;
        private const float EXTRA_SCALE_TIME = .1f;

        /// <summary>
        /// Set only by a successful request-token callback. SubmitPin does nothing while this is
        /// still null.
        /// </summary>
        private RequestTokenResponse _mRequestTokenResponse;
        /// <summary>
        /// Rebuilt from PlayerPrefs each time the UI opens, so its fields may be empty strings, and
        /// replaced by the real response once a PIN is accepted.
        /// </summary>
        private AccessTokenResponse _mAccessTokenResponse;

        public static event Action OnTweetPosted;
        public static event Action<InformationalMessagesFields>  OnNewMessageSet;

        private void Awake() {
            // This listener is added before AuthenticateTwitter, so the panel choice from saved
            // credentials runs before any new authorization request.
            openUIButton.onClick.AddListener(LoadTwitterUserInfo);
            openUIButton.onClick.AddListener(AuthenticateTwitter);
            submitPin.onClick.AddListener(SubmitPin);
            postTweetButton.onClick.AddListener(PostTweet);
            closePinButton.onClick.AddListener(ClosePin);
            closeTweetButton.onClick.AddListener(CloseTweet);
            logoutButton.onClick.AddListener(LogOut);
        }

        #region Tweet Posting

        private void PostTweet()
        {
            // Null or empty text never reaches the API. It shows the EmptyString message instead.
            if (tweet.text != null && tweet.text != "")
                StartCoroutine(API.PostTweet(tweet.text, consumerKey, consumerSecret, _mAccessTokenResponse,
                    OnPostTweet));
            else
            {
                OnNewMessageSet?.Invoke(InformationalMessagesFields.EmptyString);
                TweenCallbackText();
            }
        }

        private void OnPostTweet(bool success)
        {
            print("OnMessageSend - " + (success ? "succedded." : "failed."));

            // On success the message is shown, the panel is closed and the input cleared, and only
            // then is OnTweetPosted raised.
            if (success)
            {
                OnNewMessageSet?.Invoke(InformationalMessagesFields.PostTweetSuccess);
                TweenCallbackText();
                
                //close out the tweet posting panel
                CloseTweet();
                tweet.text = "";
                
                OnTweetPosted?.Invoke();
            }
            else
            {
                OnNewMessageSet?.Invoke(InformationalMessagesFields.PostTweetFailed);
                TweenCallbackText();
            }
        }

        private void TweenCallbackText()
        {
            // Completing any running tween first makes repeated calls restart the cycle from
            // inactive color to white and back, 1.5 s each way and 3 s in all, rather than
            // stacking tweens.
            tweetPostingCallback.DOComplete();
            tweetPostingCallback.color = inactiveMessageColor;
            tweetPostingCallback.DOColor(Color.white, CALLBACK_TWEEN_TIME).OnComplete(() =>
            {
                tweetPostingCallback.DOColor(inactiveMessageColor, CALLBACK_TWEEN_TIME);
            });
        }

        #endregion
        
        #region Authentication

        private void LoadTwitterUserInfo()
        {
            _mAccessTokenResponse = new AccessTokenResponse();
            _mAccessTokenResponse.UserId = PlayerPrefs.GetString(USER_ID);
            _mAccessTokenResponse.ScreenName = PlayerPrefs.GetString(SCREEN_NAME);
            _mAccessTokenResponse.Token = PlayerPrefs.GetString(TOKEN);
            _mAccessTokenResponse.TokenSecret = PlayerPrefs.GetString(TOKEN_SECRET);

            // If any of the four values is empty, the user counts as signed out and the PIN/main
            // panel opens. The activeSelf checks keep an already visible panel from replaying its
            // open tween.
            if (string.IsNullOrEmpty(_mAccessTokenResponse.UserId) ||
                string.IsNullOrEmpty(_mAccessTokenResponse.ScreenName) ||
                string.IsNullOrEmpty(_mAccessTokenResponse.Token) || string.IsNullOrEmpty(_mAccessTokenResponse.TokenSecret))
            {
                //no token, so open the main menu
                if (!mainMenuPanel.activeSelf)
                    OpenMainMenuPanel();
            }
            else
            {
                //token already stored, so set to post panel
                Debug.Log("LoadTwitterUserInfo - succeeded"
                               + "\n    UserId : " + _mAccessTokenResponse.UserId
                               + "\n    ScreenName : " + _mAccessTokenResponse.ScreenName);
                
                if (!tweetPostPanel.activeSelf)
                    OpenTweetPanel();

            }
        }

        private void SubmitPin()
        {
            // Needs a non-empty PIN and a request token from an earlier successful
            // AuthenticateTwitter call, and otherwise returns silently.
            if (pin.text != null && pin.text != "" && _mRequestTokenResponse != null)
                StartCoroutine(API.GetAccessToken(consumerKey, consumerSecret, _mRequestTokenResponse.Token, pin.text,
                    OnAccessTokenCallback));
        }

        private void OnAccessTokenCallback(bool success, AccessTokenResponse response)
        {
            // On failure nothing changes, and the PIN stays in the field so it can be resubmitted.
            if (!success) return;
            
            Debug.Log("OnAccessTokenCallback - succeeded"
                           + "\n    UserId : " + response.UserId
                           + "\n    ScreenName : " + response.ScreenName);
            Debug.Log("Name : " + response.ScreenName);

            _mAccessTokenResponse = response;

            // Saving these lets the next LoadTwitterUserInfo go straight to the post panel, and
            // makes AuthenticateTwitter skip a new request.
            PlayerPrefs.SetString(USER_ID, response.UserId);
            PlayerPrefs.SetString(SCREEN_NAME, response.ScreenName);
            PlayerPrefs.SetString(TOKEN, response.Token);
            PlayerPrefs.SetString(TOKEN_SECRET, response.TokenSecret);

            OpenTweetPanel();
            pin.text = "";
        }

        private void OpenTweetPanel()
        {
            TweenClosePanel(mainMenuPanel);
            TweenOpenPanel(tweetPostPanel);
        }
        
        private void OpenMainMenuPanel()
        {
            TweenClosePanel(tweetPostPanel);
            TweenOpenPanel(mainMenuPanel);
        }
        #endregion
        
        private void AuthenticateTwitter()
        {
            // Only the user id is checked here, unlike the four-value check in
            // LoadTwitterUserInfo.
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString(USER_ID))) return;

            if (string.IsNullOrEmpty(consumerKey) || string.IsNullOrEmpty(consumerSecret))
            {
                Debug.LogError(
                    "You need to register your game or application first.\n Click on below link, register and fill CONSUMER_KEY and CONSUMER_SECRET of Demo game object. \n http://dev.twitter.com/apps/new");
                return;
            }

            StartCoroutine(API.GetRequestToken(consumerKey, consumerSecret, OnRequestTokenCallback));
        }

        private void OnRequestTokenCallback(bool success, RequestTokenResponse response)
        {
            if (success)
            {
                Debug.Log("OnRequestTokenCallback - succeeded");
                _mRequestTokenResponse = response;
                // The user reads the PIN from this page and types it into the pin field, which
                // SubmitPin then sends.
                API.OpenAuthorizationPage(response.Token);
            }
            else
            {
                Debug.Log("OnRequestTokenCallback - failed.");
            }
        }

        private void ClosePin()
        {
            TweenClosePanel(mainMenuPanel);
        }

        private void CloseTweet()
        {
            TweenClosePanel(tweetPostPanel);
        }

        private void LogOut()
        {
            CloseTweet();
            // DeleteAll removes every PlayerPrefs key, the four credential keys included, so the
            // next open starts authorization again.
            PlayerPrefs.DeleteAll();
        }

        private void TweenOpenPanel(GameObject panel)
        {
            twitterMenuOpened = true;
            panel.SetActive(true);
            // Killing running tweens stops a pending close tween's OnComplete from deactivating
            // the panel after it is reopened. The panel then overshoots to 1.1 scale over 0.25 s
            // and settles to 1 over 0.1 s.
            panel.transform.DOKill();
            panel.transform.DOScale(EXTRA_SCALE, TWEEN_TIME).OnComplete(()=>panel.transform.DOScale(NORMAL_SCALE, EXTRA_SCALE_TIME));
        }

        private void TweenClosePanel(GameObject panel)
        {
            twitterMenuOpened = false;
            panel.transform.DOKill();
            // The panel is deactivated only once it has shrunk to zero over 0.25 s.
            panel.transform.DOScale(0f, TWEEN_TIME).OnComplete(()=>panel.SetActive(false));
        }
    }
}
