/*
 * Shuffles the mold pairs, picks one of the displayed molds at random as the match, and shows that
 * pair's target sprite. SelectMold succeeds only for the matching index and fails on any other
 * index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameMoonCake : MiniGame
    {
        [SerializeField] private TargetMold[] molds;
        [SerializeField] private Image mainImage;
        [SerializeField] private Image[] moldsImage;

        private int _matchIndex;

        protected override void Play()
        {
            base.Play();

            molds.Shuffle();
            // The index is drawn below moldsImage.Length, and only the first moldsImage.Length
            // shuffled pairs are displayed, so molds needs at least that many entries.
            _matchIndex = Random.Range(0, moldsImage.Length);
            mainImage.sprite = molds[_matchIndex].target;

            for (int i = 0; i < moldsImage.Length; i++)
            {
                moldsImage[i].sprite = molds[i].mold;
            }
        }
        
        public void SelectMold(int index)
        {
            if (index == _matchIndex)
            {
                DelayInvokeSuccess();
            }
            else
            {
                InvokeFailure();
            }
        }

        [System.Serializable]
        public class TargetMold
        {
            public Sprite target;
            public Sprite mold;
        }
    }
}
