using System;
using UnityEngine;

/// <summary>
/// What one tutorial pop-up shows; an empty content shows nothing and waits for nothing.
/// </summary>
[Serializable]
public class TutorialContent
{
    public Sprite image;
    public string title;
    [TextArea] public string description;

    public bool isEmpty => image == null && string.IsNullOrEmpty(title) && string.IsNullOrEmpty(description);
}
