/*
 * Runs an order-matching game. tempuraPieceCount sprite indices are picked at random as the order,
 * and three rows are built from templates: the order display, one key-bound button per sprite, and
 * one empty serve slot per ordered piece. Each press fills the next serve slot and records its
 * index. When the slot count is reached, both lists are sorted and compared, so serving the right
 * pieces in any order wins and anything else fails.
 */
using System.Collections.Generic;
using MB_Scripts;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameTempura : MiniGame
    {
        [Range(1, 3)]
        public int tempuraPieceCount;

        public List<Sprite> tempuraSprites;
        public Transform orderTempurasParent;
        public Transform availableTempurasParent;
        public Transform serveTempurasParent;

        public GameObject orderTempuraTemplate;
        public GameObject availableTempuraTemplate;
        public GameObject serveTempurasTemplate;
        
        private List<int> _tempurasToBeOrdered = new List<int>();
        private List<int> _tempurasToBeServed = new List<int>();

        private int _currentServeTempura = 0;

        protected override void Play()
        {
            base.Play();
            InitializeMiniGameTempura();
        }

        public void InitializeMiniGameTempura()
        {
            // Holds indices 0 to the sprite count minus 1, which the order is drawn from.
            List<int> tempuraIndices = new List<int>();
            
            for (int i = 0; i < tempuraSprites.Count; i++)
            {
                tempuraIndices.Add(i);
            }

            for (int i = 0; i < tempuraPieceCount; i++)
            {
                // The order holds sprite indices, which index tempuraSprites and match the button
                // positions.
                _tempurasToBeOrdered.Add(tempuraIndices.GetRandom());
            }
            
            // Generate Order Tempuras
            
            foreach (var tempura in _tempurasToBeOrdered)
            {
                GameObject orderTempura = Instantiate(orderTempuraTemplate, orderTempurasParent);
                Image image = orderTempura.GetComponentInChildren<Image>();
                image.sprite = tempuraSprites[tempura];
            }
            
            // Generate Available Tempuras
            
            for (int i = 0; i < tempuraSprites.Count; i++)
            {
                int index = i;
                Sprite sprite = tempuraSprites[i];
                GameObject obj = Instantiate(availableTempuraTemplate, availableTempurasParent);
                Image image = obj.GetComponentInChildren<Image>();
                image.sprite = sprite;

                ButtonKeyObject button = obj.GetComponentInChildren<ButtonKeyObject>();
                ButtonKeyView buttonView = obj.GetComponentInChildren<ButtonKeyView>();
                
                // Binds buttons to consecutive number keys: sprite 0 to Digit1, sprite 1 to
                // Digit2, and so on.
                button.keyCode = (Key)((int)Key.Digit1 + i);
                // index is a per-iteration copy, so each listener serves its own sprite.
                button.OnKeyPressed.AddListener(() =>
                {
                    AddTempuraToServe(index);
                });
                buttonView.RefreshUI();
            }

            // Generate Serve Tempuras
            
            foreach (var tempura in _tempurasToBeOrdered)
            {
                GameObject obj = Instantiate(serveTempurasTemplate, serveTempurasParent);
                Image image = obj.GetComponentInChildren<Image>();
                
                // Slots start invisible; AddTempuraToServe gives them a sprite and a white colour.
                image.color = Color.clear;
                image.sprite = null;
            }
            
            // The templates are destroyed only after all copies have been made.
            Destroy(orderTempuraTemplate);
            Destroy(availableTempuraTemplate);
            Destroy(serveTempurasTemplate);
        }

        public void AddTempuraToServe(int index)
        {
            // Presses are ignored unless the base game reports that it is running.
            if (isRunning == false) return;
            
            // _currentServeTempura is the next empty slot, counted in child order.
            Image image = serveTempurasParent.GetChild(_currentServeTempura).GetComponent<Image>();
            image.sprite = tempuraSprites[index];
            image.color = Color.white;
            
            _tempurasToBeServed.Add(index);
            _currentServeTempura++;
            
            CheckWinCondition();
        }

        private void CheckWinCondition()
        {
            // Nothing is judged until as many pieces have been served as were ordered.
            if (_currentServeTempura != tempuraPieceCount)
                return;
            
            bool isWin = true;
            
            // Sorting compares the lists as multisets: an order of [2, 0, 2] and a serve of [0, 2,
            // 2] both become [0, 2, 2] and win.
            _tempurasToBeOrdered.Sort();
            _tempurasToBeServed.Sort();
            
            for (int i = 0; i < _tempurasToBeOrdered.Count; i++)
            {
                if (_tempurasToBeOrdered[i] == _tempurasToBeServed[i])
                    continue;

                isWin = false;
                break;
            }

            if (isWin)
            {
                DelayInvokeSuccess(0);
                return;
            }
            // A mismatch raises failure after 0.3 seconds, while a win raises success at once.
            DelayInvokeFailure(0.3f);
        }
        
        private List<T> ShuffleList<T>(List<T> questions)
        {
            // Walks from the last position down, swapping each element with a random position
            // below it (Range excludes i), and shuffles the list in place before returning it.
            for (int i = questions.Count - 1; i > 0; i--)
            {
                int randomIndex = Random.Range(0, i);
                T temp = questions[i];
                questions[i] = questions[randomIndex];
                questions[randomIndex] = temp;
            }

            return questions;
        }
    }
}
