// Stands in for Firebase (Firebase.Messaging) and Lottie (Com.Airbnb.Lottie): a messaging service with its callbacks, an animation view that keeps its state.
using System.Collections.Generic;

namespace Firebase.Messaging
{
    /// <summary>The service that Firebase hands new tokens and data messages to.</summary>
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }
    }
}

namespace Com.Airbnb.Lottie
{
    /// <summary>Plays an animation file from assets; here it only remembers which one and whether it runs.</summary>
    public class LottieAnimationView : Android.Widget.ImageView
    {
        public LottieAnimationView(Android.Content.Context context) : base(context) { }
        public LottieAnimationView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public string AnimationName { get; private set; }
        public int RepeatCount { get; set; }
        public bool IsAnimating { get; private set; }

        public void SetAnimation(string assetName) => AnimationName = assetName;
        public void PlayAnimation() => IsAnimating = true;
        public void PauseAnimation() => IsAnimating = false;
    }
}
