// Stand-in for Prime31 Etcetera: no device web view here, so it prints the URL.
public class EtceteraAndroid
{
    public static void showWebView(string url)
    {
        UnityEngine.Debug.Log("showWebView: " + url);
    }
}
