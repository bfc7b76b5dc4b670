using UnityEngine.Events;

namespace H.Common {
    public interface ISocialController {
        UnityAction<bool> OnLogInFBCompleted { get; set; }
        UnityAction<string> OnFBNameFetched { get; set; }
        UnityAction<string> OnFBPictureFetched { get; set; }
        UnityAction OnSignOut { get; set; }
        void LogInFacebook();
        void FetchProfilePicture();
        void FetchProfileName();
        void FetchProfileAgeRange();
        bool IsFBLoggedIn();
        void LogOutFacebook();
    }
}
