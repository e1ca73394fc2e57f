// Stand-in for the Twitter web API (OAuth 1.0a PIN flow and statuses/update): tokens and tweets kept in a local file (env TWITTER_STANDIN_STATE, default <persistentDataPath>/twitter-standin.json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Twitter
{
    public static class API
    {
        internal class Credential
        {
            public string Token { get; set; }
            public string Secret { get; set; }
            public string Pin { get; set; }
            public string UserId { get; set; }
            public string ScreenName { get; set; }
        }

        internal class State
        {
            public List<Credential> RequestTokens { get; set; } = new List<Credential>();
            public List<Credential> AccessTokens { get; set; } = new List<Credential>();
            public List<string> Tweets { get; set; } = new List<string>();
        }

        private static readonly System.Random Random = new System.Random();

        private static string StatePath =>
            Environment.GetEnvironmentVariable("TWITTER_STANDIN_STATE") is { Length: > 0 } path
                ? path
                : Path.Combine(Application.persistentDataPath, "twitter-standin.json");

        private static State Load() =>
            File.Exists(StatePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(StatePath)) : new State();

        private static void Store(State state)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StatePath)));
            File.WriteAllText(StatePath, JsonSerializer.Serialize(state));
        }

        private static string NewToken() => Guid.NewGuid().ToString("N");

        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, Action<bool, RequestTokenResponse> callback)
        {
            yield return null;
            // Keys are only checked for being non-empty here; Twitter rejects keys it does not
            // know.
            if (string.IsNullOrEmpty(consumerKey) || string.IsNullOrEmpty(consumerSecret))
            {
                callback(false, null);
                yield break;
            }
            var state = Load();
            var credential = new Credential { Token = NewToken(), Secret = NewToken(), Pin = Random.Next(1000000, 10000000).ToString() };
            state.RequestTokens.Add(credential);
            Store(state);
            callback(true, new RequestTokenResponse { Token = credential.Token, TokenSecret = credential.Secret });
        }

        public static void OpenAuthorizationPage(string requestToken)
        {
            var credential = Load().RequestTokens.Find(c => c.Token == requestToken);
            // Twitter shows the PIN on this page in a browser; here the address and the stored PIN
            // are printed to the console.
            Console.WriteLine("[twitter] https://api.twitter.com/oauth/authorize?oauth_token=" + requestToken);
            Console.WriteLine("[twitter] PIN " + (credential == null ? "(unknown token)" : credential.Pin));
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, Action<bool, AccessTokenResponse> callback)
        {
            yield return null;
            var state = Load();
            var request = state.RequestTokens.Find(c => c.Token == requestToken && c.Pin == pin);
            if (request == null)
            {
                callback(false, null);
                yield break;
            }
            state.RequestTokens.Remove(request);
            var id = state.AccessTokens.Count + 1;
            var access = new Credential { Token = NewToken(), Secret = NewToken(), UserId = id.ToString(), ScreenName = "player" + id };
            state.AccessTokens.Add(access);
            Store(state);
            callback(true, new AccessTokenResponse { Token = access.Token, TokenSecret = access.Secret, UserId = access.UserId, ScreenName = access.ScreenName });
        }

        public static IEnumerator PostTweet(string text, string consumerKey, string consumerSecret, AccessTokenResponse response, Action<bool> callback)
        {
            yield return null;
            var state = Load();
            // Only the token pair is checked: consumer keys are ignored and any text is kept,
            // including repeats and text over Twitter's length limit, which the real API refuses.
            var ok = response != null && state.AccessTokens.Exists(c => c.Token == response.Token && c.Secret == response.TokenSecret);
            if (ok)
            {
                state.Tweets.Add(text);
                Store(state);
                Console.WriteLine("[twitter] tweet by " + response.ScreenName + ": " + text);
            }
            callback(ok);
        }
    }
}
