/*
 * Fills one leaderboard row: Setup shows the row, sets its background state by whether the entry
 * is the player's own, and writes the rank, name and value text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardItemUI : MonoBehaviour
{
    [SerializeField] private SpriteState background = default;

    [SerializeField] private TextMeshProUGUI rankText = default;
    [SerializeField] private TextMeshProUGUI nameText  = default;
    [SerializeField] private TextMeshProUGUI valueText = default;
    
    public void Setup(int rank, string playerName, string value,bool isMine)
    {
        var highlight = Color.white;
        gameObject.SetActive(true);
        // The player's own row gets the Selected state and every other row gets Normal.
        background.State = isMine ? SpriteStates.State.Selected : SpriteStates.State.Normal;
        rankText.gameObject.SetActive(false);
        rankText.SetText(string.Format("{0}", rank));
        nameText.SetText(playerName);
        valueText.SetText(value);
        // Only the player's own row has its labels recoloured white; other rows keep their current
        // colours.
        if (isMine)
        {
            rankText.color  = highlight;
            nameText.color  = highlight;
            valueText.color = highlight;
        }
    }
}
