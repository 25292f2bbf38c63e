using UnityEngine;

public class OpenURL : MonoBehaviour
{
    [TextArea]
    public string url;

    public void DoOpenURL()
    {
        // Opens the inspector-set url with the platform's default handler.
        Application.OpenURL(url);
    }
}
