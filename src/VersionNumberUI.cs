/*
 * Writes Application.version into the TMP_Text on this object at start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TMP_Text))]
public class VersionNumberUI : MonoBehaviour
{
    private void Start()
    {
        GetComponent<TMP_Text>().text = Application.version;
    }
}
