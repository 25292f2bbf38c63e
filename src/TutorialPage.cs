/*
 * Serializable page data: an image, a title and a description edited in a TextArea.
 */
using UnityEngine;

[System.Serializable]
public struct TutorialPage
{
    public Sprite pageImage;
    public string pageTitle;
    [TextArea] public string pageDesc;
}
