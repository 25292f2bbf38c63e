/*
 * On Start, hands the word configured in the inspector to the required WordObject on the same
 * GameObject.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Core.Words
{
    [RequireComponent(typeof(WordObject))]
    public class WordObjectSetter : SerializedMonoBehaviour
    {
        public WordMatch.WordMatchBase wordMatchBase;
        void Start()
        {
            GetComponent<WordObject>().Word = wordMatchBase;
        }
    }
}
