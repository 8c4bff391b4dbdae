/// <summary>
/// Android message sender: a lazily created singleton that opens a URL by starting a view intent
/// through a stored context. The Context setter must be called before OpenUrl, because OpenUrl uses
/// the stored context directly.
/// </summary>
class AndroidMessageSender : MessageSenderBase {
    static AndroidMessageSender instance;
    Android.Content.Context context;

    AndroidMessageSender() {}

    public static AndroidMessageSender Instance {
        get {
            if (instance == null)
                instance = new AndroidMessageSender();

            return instance;
        }
    }

    public Android.Content.Context Context {
        set { context = value; }
    }

    public override void OpenUrl(string thisUrl) {
        Android.Net.Uri uri = Android.Net.Uri.Parse(thisUrl);
        Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);
        context.StartActivity(intent);
    }
}
