/*
 * Wiki page asset whose title and body text prefer localized strings and fall back to plain
 * serialized text. Unlock state lives in save data under lockCheck's Guid, and a page with no
 * lockCheck is always unlocked.
 */
using System.Linq;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "Wiki Content", menuName = "Wiki/Content")]
public class WikiContentSO : SerializedScriptableObject
{
    public LocalizedString titleLoc;
    public ILockableWiki lockCheck;
    [SerializeField] string title;

    /// <summary>
    /// A blank or whitespace translation falls back to the plain title.
    /// </summary>
    public string Title => !string.IsNullOrWhiteSpace(titleLoc) ? titleLoc : title;

    public LocalizedString[] contentLoc = new LocalizedString[] { };

    [TextArea(2, 5), SerializeField]
    string[] content = new string[] { };
    /// <summary>
    /// Any localized entry replaces the whole plain content array, not just the matching lines.
    /// </summary>
    public virtual string[] Content => contentLoc.Length > 0 ? contentLoc.Select(x => x.ToString()).ToArray() : content;
    [SerializeField] protected Sprite[] contentSprite = new Sprite[] { };
    [SerializeField] protected GameObject[] contentPrefab = new GameObject[] { };
    public Sprite[] ContentSprite => contentSprite;
    public GameObject[] ContentPrefab => contentPrefab;
    public virtual bool IsUnlocked()
    {
        if(lockCheck == null)
            return true;
        return SingletonSO<SavingManager>.I.saveData.IsContentUnlocked(lockCheck.Guid);
    }

    void Unlock()
    {
        if(lockCheck != null)
            SingletonSO<SavingManager>.I.saveData.UnlockContent(lockCheck.Guid);
    }
}
