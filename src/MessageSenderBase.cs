/// <summary>
/// Shared upload and link-opening logic for the platform message senders. Subclasses supply
/// OpenUrl; SendMessage and SendData build a form with FormPoster, post it to one of two fixed
/// endpoints and report success as a bool. Both add the app name, the version, the package name and
/// each name/value pair from the game loop. Any exception while building or posting is logged and
/// turned into false rather than passed on.
/// </summary>
abstract class MessageSenderBase : IProfileStore {
#region Appspace API reference
    const string MessageSenderUrl = "http://messaging.example/appmsg/msgsender.php";
    const string DataSenderUrl = "http://messaging.example/appmsg/appdatasender.php";
    
    public abstract void OpenUrl(string thisUrl);

    public void ReceiveMessage(string thisUrl) {
    }

    /// <summary>
    /// Returns true once the post completes without throwing; the response text is discarded.
    /// </summary>
    public bool SendMessage(string name) {
        try {
            FormPoster post = new FormPoster();
            post.AddField("Upload", "Upload");
            post.AddField("ty_pe_id", "1");
            post.AddField("name", name);
            post.AddField("AppName", GameEngine.Instance.CallingAssembly.GetName().Name);
            post.AddField("AppVer", GameEngine.Instance.CallingAssembly.GetName().Version.ToString());
            post.AddField("AppPn", Services.Debugger.PackageName );
            foreach (GameRenderer.NamePair item in GameEngine.Instance.GameLoop.NamePairs)
            {
                post.AddField(item.Key, item.Value);
            }
            post.PostForm(MessageSenderUrl);
            return true;
        }
        catch (System.Exception ex)
        {
            Logger.Instance.LogWarning("Exception caught,");
            Logger.Instance.LogWarning(ex.Message);
            Logger.Instance.WriteBlankLine();
        }

        return false;
    }

    /// <summary>
    /// Unlike SendMessage, this lowercases each pair's key and appends the caller's payload as a
    /// last hypertext field; the console's edit commands pass their tab-joined tokens as name.
    /// </summary>
    public bool SendData(string name, string hypertext) {
        try {
            FormPoster post = new FormPoster();
            post.AddField("upload", "upload");
            post.AddField("name", name);
            post.AddField("AppName", GameEngine.Instance.CallingAssembly.GetName().Name);
            post.AddField("AppVer", GameEngine.Instance.CallingAssembly.GetName().Version.ToString());
            post.AddField("AppPn", Services.Debugger.PackageName );
            foreach (GameRenderer.NamePair item in GameEngine.Instance.GameLoop.NamePairs)
            {
                post.AddField(item.Key.ToLower(), item.Value); // server side db table col names will be in lowercase - but keep this all the same to ease the passing of data
            }
            post.AddField("hypertext", hypertext);
            post.PostForm(DataSenderUrl);
            return true;
        } catch (System.Exception ex) {
            Logger.Instance.LogWarning("Exception caught,");
            Logger.Instance.LogWarning(ex.Message);
            Logger.Instance.WriteBlankLine();
        }
        return false;
    }


    /// <summary>
    /// Only spaces become %20, so "a b&amp;c" gives "a%20b&amp;c".
    /// </summary>
    public string EscapeUrl(string url) {
        // protect characters used as command sequence delimiters (send them to the external application as a 'url')
        return url.Replace(" ", "%20");
    }
#endregion

    /// <summary>
    /// These open fixed external pages through the subclass's OpenUrl.
    /// </summary>
    public void ShowFacebookPage() {
        OpenUrl( "http://www.facebook.com/SampleGames");
    }

    public void ShowTwitterPage() {
        OpenUrl( "http://twitter.com/SampleGames" );
    }

    public void ShowMoreGames() {
        OpenUrl("http://blog.samplegames.example/" );
    }
}
