/*
 * A skewering minigame: an order stick shows three dango types in a random order, and three piece
 * slots hold the same types in another random order. The player moves the serving stick between
 * the three slots, skewers the piece at the current slot, and the stick then slides right. After
 * each horizontal move finishes, CheckWinCondition compares the skewered sequence with the order.
 * The result is checked only once all three pieces have been served.
 */
using DG.Tweening;
using I2.Loc;
using MB_Scripts;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameDango : MiniGame
    {
        public Transform stickServe;
        public Transform stickOrder;
        public Transform dangoPieces;

        public Transform stickPosTop;
        public Transform stickPosMid;
        public Transform stickPosBot;

        /// <summary>
        /// Vertical index 0, 1 or 2 for the top, middle or bottom slot; horizontal 0 is left at the
        /// pieces and 1 is right, after skewering.
        /// </summary>
        private int _verticalStickPosition;
        private int _horizontalStickPosition;

        public int VerticalStickPosition
        {
            get => _verticalStickPosition;
            set
            {
                _verticalStickPosition = value;
                // Any value other than 0 to 2 resolves to the current position, so the stick stays
                // where it is.
                Vector3 targetLocalPos = _verticalStickPosition switch
                {
                    0 => stickPosTop.localPosition,
                    1 => stickPosMid.localPosition,
                    2 => stickPosBot.localPosition,
                    _ => stickServe.localPosition
                };

                // When the stick is already at the target, no tween is started.
                if (stickServe.localPosition == targetLocalPos)
                    stickServe.localPosition = targetLocalPos;
                else
                    stickServe.DOLocalMove(targetLocalPos, 0.1f)
                        .SetLink(stickServe.gameObject);
            }
        }

        public int HorizontalStickPosition
        {
            get => _horizontalStickPosition;
            set
            {
                _horizontalStickPosition = value;
                // Any value other than 1 maps to the left x of -90.
                float targetX = value switch
                {
                    0 => -90,
                    1 => 85,
                    _ => -90
                };

                // The win check runs when the slide finishes, so the result waits for the move.
                stickServe.DOLocalMoveX(targetX, 0.1f).SetLink(stickServe.gameObject).OnComplete(CheckWinCondition);

            }
        }

        protected override void Play()
        {
            base.Play();
            InitializeMiniGameDango();
        }

        public void InitializeMiniGameDango()
        {
            foreach (Transform dango in stickOrder)
            {
                // The lists are filled on every call, so the index-based lookups below rely on the
                // first three entries.
                _stickOrderDangos.Add(dango.GetComponent<SpriteState>());
            }

            foreach (Transform dango in stickServe.GetChild(0))
            {
                // Only children with an Image are treated as skewer slots; they start hidden and
                // are shown as pieces are added.
                if (dango.GetComponent<Image>() != null)
                {
                    _stickServeDangos.Add(dango.GetComponent<SpriteState>());
                    dango.gameObject.SetActive(false);
                }
            }

            foreach (Transform dango in dangoPieces)
            {
                _dangoPiecesDangos.Add(dango.GetComponent<SpriteState>());
            }

            // Example: order [2, 0, 1] and positions [1, 2, 0] put type 1 at the top, 2 in the
            // middle and 0 at the bottom, so the winning moves are middle, bottom, top.
            _dangoOrder = ShuffleList(new List<int> { 0, 1, 2 });

            for (int i = 0; i < _dangoOrder.Count; i++)
            {
                _stickOrderDangos[i].State = _dangoOrder[i];
            }

            _dangoPositions = ShuffleList(new List<int> { 0, 1, 2 });

            for (int i = 0; i < _dangoOrder.Count; i++)
            {
                _dangoPiecesDangos[i].State = _dangoPositions[i];
            }

            _dangoServing = new List<int>();
            // Sets the field directly, bypassing the setter, so the stick is not moved here.
            _verticalStickPosition = 1;
        }

        public void GoUp()
        {
            // While the stick is on the right, vertical moves are ignored until GoBack.
            if (HorizontalStickPosition == 1)
                return;

            // At the top (0), GoUp does nothing; GoDown works the same way at the bottom (2).
            switch (VerticalStickPosition)
            {
                case 1:
                    VerticalStickPosition = 0;
                    break;
                case 2:
                    VerticalStickPosition = 1;
                    break;
            }
        }

        public void GoDown()
        {
            if (HorizontalStickPosition == 1)
                return;

            switch (VerticalStickPosition)
            {
                case 1:
                    VerticalStickPosition = 2;
                    break;
                case 0:
                    VerticalStickPosition = 1;
                    break;
            }
        }

        public void Skewer()
        {
            if (HorizontalStickPosition == 1)
                return;

            // A slot already emptied holds -1; skewering it adds nothing but still moves the stick
            // right.
            if (_dangoPositions[VerticalStickPosition] != -1)
            {
                _dangoServing.Add(_dangoPositions[VerticalStickPosition]);

                // The piece goes into the next free skewer slot, taken from the number already
                // served.
                _stickServeDangos[_dangoServing.Count - 1].State = _dangoPositions[VerticalStickPosition];
                _stickServeDangos[_dangoServing.Count - 1].gameObject.SetActive(true);
                _dangoPiecesDangos[VerticalStickPosition].gameObject.SetActive(false);
                _dangoPositions[VerticalStickPosition] = -1;
            }

            HorizontalStickPosition = 1;
            SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.SkewerDango);
            // The timer stops once three pieces are served; the result comes from the win check
            // after the slide.
            if(_dangoServing.Count == _dangoOrder.Count) 
                StopTimer();
        }

        private List<SpriteState> _stickServeDangos = new List<SpriteState>(); 
        private List<SpriteState> _stickOrderDangos = new List<SpriteState>(); 
        private List<SpriteState> _dangoPiecesDangos = new List<SpriteState>(); 
        private List<int> _dangoOrder = new List<int>(); 
        private List<int> _dangoPositions = new List<int>();
        private List<int> _dangoServing = new List<int>();
        

        private void CheckWinCondition()
        {
            if (_dangoServing.Count != _dangoOrder.Count)
                return;

            var isWin = true;
            // Order matters: the same three types in a different sequence lose.
            for (int i = 0; i < _dangoServing.Count; i++)
            {
                if (_dangoServing[i] != _dangoOrder[i])
                {
                    isWin = false;
                    break;
                }
            }
            if (isWin)
            { 
                DelayInvokeSuccess(0, 0.3f);
                return;
            }
            DelayInvokeFailure(0.3f);
        }

        public void GoBack()
        {
            if (HorizontalStickPosition == 0)
                return;

            HorizontalStickPosition = 0;
        }

        private List<T> ShuffleList<T>(List<T> questions)
        {
            for (int i = questions.Count - 1; i > 0; i--)
            {
                // Range with ints excludes the upper bound, so i + 1 lets index i stay in place and
                // every order is equally likely.
                int rand = UnityEngine.Random.Range(0, i + 1);
                (questions[i], questions[rand]) = (questions[rand], questions[i]);
            }

            return questions;
        }
        
    }
}
