/*
 * Wraps Facebook sign-in and Graph API profile queries. Awake subscribes to the framework's
 * sign-in event. On sign-in it requests the name, picture and age range, marks the statistics ID
 * type as Facebook, and raises OnLogInFBCompleted. Each Graph response is parsed with MiniJSON and
 * handed to its listener. The age range is grouped into a bucket and logged as an analytics event.
 */
using System.Collections.Generic;
using H.Framework;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using H.Common.Analytics;
using H.Internal;

namespace H.Common {
    public class SocialController : MonoBehaviour, ISocialController {
        private const string TEEN = "teen";
        private const string YOUNG_ADULT = "young_adult";
        private const string ADULT = "adult";

        private UnityAction<string> onFBNameFetched;
        private UnityAction<string> onFBImageFetched;
        private UnityAction<bool> onLogInFBCompleted;

        public UnityAction<bool> OnLogInFBCompleted {
            get {
                return onLogInFBCompleted;
            }

            set {
                onLogInFBCompleted = value;
            }
        }

        public UnityAction<string> OnFBNameFetched {
            get {
                return onFBNameFetched;
            }

            set {
                onFBNameFetched = value;
            }
        }

        public UnityAction<string> OnFBPictureFetched {
            get {
                return onFBImageFetched;
            }

            set {
                onFBImageFetched = value;
            }
        }

        /// <summary>
        /// Reads and writes the framework's auth handler directly rather than a field of this
        /// class.
        /// </summary>
        public UnityAction OnSignOut {
            get { return HFramework.Auth.SignOutHandler; }
            set { HFramework.Auth.SignOutHandler = value; }
        }

        public void LogInFacebook() {
            HFramework.Auth.SignInFacebook();
        }

        public void FetchProfilePicture() {
            // Asks for a 256 by 256 square picture; the answer holds the link under picture, then
            // data, then url.
            FB.API("/me?fields=picture.type(square).width(256).height(256)", HttpMethod.GET, OnFBGetPicture);
        }

        public void FetchProfileName() {
            FB.API("/me?fields=name", HttpMethod.GET, OnFBGetName);
        }

        public void FetchProfileAgeRange() {
            FB.API("me?fields=age_range", HttpMethod.GET, OnFBGetAgeRange);
        }

        public bool IsFBLoggedIn() {
            return HFramework.Auth.IsFBAuthenticated;
        }

        public void LogOutFacebook() {
            HFramework.Auth.SignOut();
        }

        private void Awake() {
             HFramework.Auth.SignInFBHandler += OnFbSignInCompleted;
        }

        private void OnFbSignInCompleted(bool firstTimeSignIn) {
            // These calls only send the Graph requests; their callbacks arrive separately from the
            // OnLogInFBCompleted call below.
            FetchProfileName();
            FetchProfilePicture();
            FetchProfileAgeRange();
            HInternal.Save.GetProfileStatisticsSave().IDType = AnalyticsConst.VALUE_FACEBOOK_ID;
            onLogInFBCompleted?.Invoke(firstTimeSignIn);
        }

        private void OnFBGetPicture(IGraphResult result) {
            var graphResult = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            var picture = graphResult["picture"] as Dictionary<string, object>;
            var data = picture["data"] as Dictionary<string, object>;

            var url = data["url"].ToString();
            onFBImageFetched?.Invoke(url);
        }

        private void OnFBGetName(IGraphResult result) {
            var graphResult = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

            onFBNameFetched?.Invoke(graphResult["name"].ToString());
        }

        private void OnFBGetAgeRange(IGraphResult result) {
            var graphResult = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

            var ageRange = graphResult["age_range"] as Dictionary<string, object>;

            int ageMin = int.Parse(ageRange["min"].ToString());

            // Buckets by the lower bound: below 18 gives teen, 18 to 20 gives young_adult, and 21
            // or more passes both checks, so adult wins, e.g. min 21 gives adult.
            string ageRangeParam = TEEN;
            if (ageMin >= 18)
                ageRangeParam = YOUNG_ADULT;
            if (ageMin >= 21)
                ageRangeParam = ADULT;

            Dictionary<string, object> parameters = new Dictionary<string, object>
                { {AnalyticsConst.PARAM_AGE_RANGE, ageRangeParam } };

            // The targets are combined flags, so one call sends the event to all three.
            HCommon.Analytics.LogCustomEvent(new CustomEventData("fb_connect_age_range",
                AnalyticsConst.VALUE_MENU, AnalyticsConst.VALUE_OPTIONS, AnalyticsConst.VALUE_FACEBOOK,
                parameters,
                AnalyticsTarget.AppsFlyer | AnalyticsTarget.Firebase | AnalyticsTarget.HBI));
        }
    }
}
