/*
 * Runs a counting game with three columns. Each column randomly shows one to maxItem silhouettes,
 * and each button press drops a copy of that column's object onto the next silhouette slot. Once
 * no drop tween is still running, any column with more drops than silhouettes fails the game, and
 * all three columns matching exactly makes it succeed. Drops per column are capped at maxItem, and
 * every drop plays a sound.
 */
using DG.Tweening;
using MB_Scripts;
using UnityEngine;

namespace Core.MiniGame
{
    public class MiniGameTangYuan : MiniGame
    {
        [SerializeField] private int maxItem = 5;
        [SerializeField] private GameObject left;
        [SerializeField] private GameObject mid;
        [SerializeField] private GameObject right;
        
        [SerializeField] private ButtonKeyObject leftButton;
        [SerializeField] private ButtonKeyObject midButton;
        [SerializeField] private ButtonKeyObject rightButton;

        [SerializeField] private Transform panelTransform;
        [SerializeField] private Transform leftTransform;
        [SerializeField] private Transform midTransform;
        [SerializeField] private Transform rightTransform;
        
        /// <summary>
        /// Silhouettes shown per column, set on Play; these are the targets the drops are compared
        /// with.
        /// </summary>
        private int _leftCount;
        private int _midCount;
        private int _rightCount;

        /// <summary>
        /// Drops made per column, which is also the index of the slot the next drop lands on.
        /// </summary>
        private int _leftInput;
        private int _midInput;
        private int _rightInput;

        /// <summary>
        /// Drop tweens still in flight across all three columns.
        /// </summary>
        private int _tweenCount;

        protected override void Play()
        {
            int SpawnSilhouette(Transform parent, GameObject obj)
            {
                // This integer overload has an exclusive upper bound, so select runs from 1 to
                // maxItem; with maxItem 5, the values are 1 to 5.
                int select = Random.Range(1, maxItem + 1);
                
                for(int i = 0; i < parent.childCount; i++)
                {
                    // Shows the first select children and hides the rest; with select 3, children
                    // 0 to 2 are shown.
                    parent.GetChild(i).GetComponent<UnityEngine.UI.Image>().enabled = i < select;
                }

                return select;
            }

            base.Play();
            
            leftButton.OnKeyPressed.AddListener(OnLeftButtonPressed);
            midButton.OnKeyPressed.AddListener(OnMidButtonPressed);
            rightButton.OnKeyPressed.AddListener(OnRightButtonPressed);
            
            _leftInput = 0;
            _midInput = 0;
            _rightInput = 0;

            _leftCount = SpawnSilhouette(leftTransform, left);
            _midCount = SpawnSilhouette(midTransform, mid);
            _rightCount = SpawnSilhouette(rightTransform, right);
        }

        private void OnLeftButtonPressed()
        {
            // Caps drops per column at maxItem; a single drop past the shown count is already
            // enough to fail.
            if (_leftInput >= maxItem)
                return;

            DropItem(leftTransform, left, _leftInput);
            _leftInput++;
        }

        private void OnMidButtonPressed()
        {
            if (_midInput >= maxItem)
                return;

            DropItem(midTransform, mid, _midInput);
            _midInput++;
        }

        private void OnRightButtonPressed()
        {
            if (_rightInput >= maxItem)
                return;

            DropItem(rightTransform, right, _rightInput);
            _rightInput++;
        }

        private void DropItem(Transform parent, GameObject obj, int index)
        {
            // Spawns at the column's position but parents the copy under the panel, not the
            // column.
            var item = Instantiate(obj, parent.position, Quaternion.identity, panelTransform);
            
            if (item.transform is RectTransform rectTransform)
            {
                // Centre anchors stop the spawned copy from being stretched or shifted by its
                // source anchors.
                rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            }
            
            // The slot at the drop index gives the landing height. Hidden slots past the shown
            // count still exist and can be landed on.
            var silhouette = parent.GetChild(index) as RectTransform;
            if (silhouette != null)
            {
                _tweenCount++;
                // Tweens world Y from the source object's height down to the slot. SetLink stops
                // the tween along with this GameObject.
                item.transform.DOMoveY(silhouette.position.y, 0.5f).From(obj.transform.position.y).SetLink(gameObject).OnComplete(() =>
                {
                    // This is a bandaid fix to wait for all the dropping items to be done
                    if (--_tweenCount > 0)
                    {
                        return;
                    }

                    // Dropping too much items on a side would trigger failure condition
                    if (_leftInput > _leftCount || _midInput > _midCount || _rightInput > _rightCount)
                    {
                        DelayInvokeFailure(0.3f);
                        return;
                    }

                    // Filling all sides would trigger Success Condition
                    if (_leftInput == _leftCount && _midInput == _midCount && _rightInput == _rightCount)
                    {
                        DelayInvokeSuccess(0);
                    }
                });
            }

            SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.DropTangYuan);
        }
    }
}
