/*
 * Registers this object with the StoryManager singleton when it awakes.
 */
using RS;
using UnityEngine;

public class StoryContextRef : MonoBehaviour
{
    private void Awake()
    {
        SingletonMB<StoryManager>.I.SetStoryContextRef(this);
    }
}
