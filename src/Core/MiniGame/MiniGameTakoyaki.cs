/*
 * Runs a lockstep cooking game: a template is cloned takoyakiCount times, each clone gets a key
 * from keys by its sibling index, and each press advances that clone's SpriteState. A piece may
 * move only up to the current target step, and the target rises once every piece has reached it.
 * When the target reaches the state count, the game is marked done and success is raised.
 */
using System.Collections.Generic;
using MB_Scripts;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameTakoyaki : MiniGame
    {
        public GameObject takoyakiTemplate;
        public Transform takoyakiParent;
        public List<Sprite> stepSprites;
        /// <summary>
        /// Indexed by sibling order, so it needs at least takoyakiCount entries.
        /// </summary>
        public Key[] keys;

        [Range(2, 10)]
        public int takoyakiCount;
        
        [Range(3, 5)]
        public int columnCount;
        
        private int _lastStep;
        private int _nextStep;
        private int _steppedTakos;
        private bool _isMiniGameDone;
        private List<SpriteState> takoyakis = new List<SpriteState>();
        [System.Serializable]
        public class Takoyaki
        {
                public Image stepImage;
                public int currentStep;
        }
        
        protected override void Play()
        {
                base.Play();
                InitializeMiniGameTakoyaki();
        }


        private void InitializeMiniGameTakoyaki()
        {
                for (int i = 0; i < takoyakiCount; i++)
                {
                        Instantiate(takoyakiTemplate, takoyakiParent);
                }
                
                // The template is destroyed only after the copies are made; Destroy takes effect
                // at frame end, so it first leaves the parent, where the loop below would see it.
                takoyakiTemplate.transform.SetParent(null);
                Destroy(takoyakiTemplate);
                
                _lastStep = stepSprites.Count - 1;
                _nextStep = 1;
                _steppedTakos = 0;

                foreach (var t in takoyakiParent)
                {
                        Transform takoyakiT = (Transform)t;
                        SpriteState spriteState = takoyakiT.GetComponentInChildren<SpriteState>();
                        // Resets the piece before it joins the list that IncrementStep scans.
                        spriteState.SetFirst();
                        takoyakis.Add(spriteState);
                        
                        ButtonKeyObject keyObject = takoyakiT.GetComponentInChildren<ButtonKeyObject>();
                        ButtonKeyView keyView = takoyakiT.GetComponentInChildren<ButtonKeyView>();
                        // Uses the sibling index after the template has left the parent: the first
                        // clone gets keys[0], the next keys[1], and so on.
                        keyObject.keyCode = keys[takoyakiT.GetSiblingIndex()];
                        keyObject.OnKeyPressed.AddListener(() =>
                        {
                                // The captured spriteState ties each key to its own piece.
                                IncrementStep(spriteState);
                        });
                        keyView.RefreshUI();
                }
        }
        
        private void IncrementStep(SpriteState takoyaki)
        {
                // Presses after success are ignored.
                if (_isMiniGameDone)
                {
                        return;
                }
                          
                // A piece can go up at most one step per round. Once it reaches _nextStep, further
                // presses leave it unchanged until every piece catches up.
                if(takoyaki.State < _nextStep) 
                {
                        takoyaki.State++;
                        _steppedTakos++;
                }

                int sameStateCount = 0;
                foreach (var t in takoyakis)
                {
                        if (t.State == _nextStep)
                        {
                                sameStateCount++;
                        }
                }

                // Example with three states (0, 1, 2): when all pieces reach 1, the target rises
                // to 2; when all reach 2, it rises to 3, which is not below a StateCount of 3, so
                // the game ends with success.
                if (sameStateCount == takoyakis.Count)
                {
                        _nextStep++;
                        
                        // Compares against the pressed piece's StateCount, so all pieces are taken
                        // to share the same count.
                        if (_nextStep >= takoyaki.StateCount)
                        {
                                _isMiniGameDone = true;
                                DelayInvokeSuccess(0);
                        }
                }
        }
}
}
