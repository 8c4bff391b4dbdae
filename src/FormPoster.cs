/*
 * Builds an application/x-www-form-urlencoded body one field at a time, then sends it as a
 * blocking HTTP POST and returns the response body as text. AddField calls add to one string, and
 * PostForm encodes that string as UTF-8. Nothing resets the string after posting, so reusing the
 * same poster sends the earlier fields again.
 */
using System;

class FormPoster {
    string formData = "";

    public FormPoster() {}

    public void AddField(string name, string value) {
        // The separator goes only between fields: AddField("a","1") then AddField("b","x y") gives
        // a=1&b=x+y, because UrlEncode turns a space into a plus sign.
        if (!String.IsNullOrEmpty(formData)) {
            formData += "&";
        }
        formData += System.Net.WebUtility.UrlEncode(name) + "=" + System.Net.WebUtility.UrlEncode(value);
    }

    public string PostForm(string url) {
        string responseText = "";

        // form data
        byte[] data = System.Text.Encoding.UTF8.GetBytes(formData);

        // prepare access to a web object
        System.Net.WebRequest req = null;
        req = System.Net.WebRequest.Create(url);
        req.Method = "POST";
        req.ContentType = "application/x-www-form-urlencoded";
        req.ContentLength = data.Length;

        // send off the 'post'
        System.IO.Stream stream = null;
        try 
        {
            stream = req.GetRequestStream();
            stream.Write(data, 0, data.Length);
        } 
        finally 
        {
            if (stream != null) 
                stream.Close();
        }
        
        // capture the response
        System.Net.WebResponse response = null;
        try 
        {
            // GetResponse blocks until the server answers and throws WebException for error
            // statuses, so no text is returned then; the nested finally blocks close the stream
            // and the response on every path.
            response = req.GetResponse();
            string status = ((System.Net.HttpWebResponse)response).StatusDescription;
            System.IO.Stream resStream = null;
            try 
            {
                resStream = response.GetResponseStream();
                responseText = new System.IO.StreamReader(resStream).ReadToEnd();
            } 
            finally 
            {
                if (resStream != null) 
                    resStream.Close();
            }
        } 
        finally {
            if (response != null)
                response.Close();
        }
        
        return responseText;
    }
}
