/*
 * Asset describing a wiki category: its image height, plain and localized titles, its content
 * entries and the entry shown while it is locked, all exposed through read-only properties.
 */
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "Wiki Category", menuName = "Wiki/Category")]
public class WikiCategorySO : ScriptableObject
{
    [SerializeField] private float imageHeight = 440;
    [SerializeField] private string title;
    [SerializeField] private LocalizedString titleLoc;
    [SerializeField] private WikiContentSO[] contents;
    [SerializeField] private WikiContentSO lockedCharacter;

    public float ImageHeight => imageHeight;
    public string Title => title;
    public LocalizedString TitleLoc => titleLoc;
    public WikiContentSO[] Contents => contents;
    public WikiContentSO Locked => lockedCharacter;
}
