/*
 * A beer-pouring minigame: holding the action button adds foam, and foam keeps turning into beer
 * every frame at a rate drawn for the round. One press and one release are allowed per round.
 * After the release, the last foam settles, and the final beer level is checked against a random
 * target band. Update drives the whole flow: it adds foam, converts it, runs CheckWin and then
 * redraws the bars. InitializeMiniGameBeer resets the shared state whenever a new round starts.
 */
using I2.Loc;
using MB_Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameBeer : MiniGame
    {
        /// <summary>
        /// Scene rects whose vertical anchors are driven from the beer and foam levels, using
        /// normalized 0..1 heights.
        /// </summary>
        [Header("Images")]
        public RectTransform imageFill;
        public RectTransform imageFoam;
        public RectTransform imageFoamBottom;
        public RectTransform imageFoamTop;
        public RectTransform rectMinMaxTarget;

        [Header("Button")]
        [SerializeField] private ButtonKeyObject actionButton;

        /// <summary>
        /// Each Vector2 is a min..max range, and InitializeMiniGameBeer draws one value from each
        /// of them per round.
        /// </summary>
        [Header("Rate Setting")]
        public Vector2 foamRateRange;
        public Vector2 convertRateRange;
        public Vector2 convertSpeedRange;

        [Header("Target Setting")]
        public Vector2 targetRange;
        public Vector2 targetSpanRange;

        /// <summary>
        /// Beer level and foam height, in the same 0..1 units as the anchors; a beer level above 1
        /// counts as overflow.
        /// </summary>
        private float _fill;
        private float _foam;
        private float _foamRate;
        private float _convertRate;
        private float _convertSpeed;
        private float _target;
        private float _targetSpan;
        private float _targetMin;
        private float _targetMax;
        /// <summary>
        /// _isFilling is true while the button is held; _isFinishedFilling blocks further presses
        /// until the next round resets it.
        /// </summary>
        private bool _isFilling;
        private bool _isFinishedFilling;

        private void OnDestroy()
        {
            SingletonSO<AudioManager2>.I.StopAmbience(SoundEvent.Ambience.Gameplay.BeerDispenser_Begin);
        }

        protected override void Play()
        {
            base.Play();
            InitializeMiniGameBeer();

            // Event
            actionButton.OnKeyPressed.AddListener(() =>
            {
                // A second press in the same round is ignored, so only one pour is possible per
                // round.
                if(_isFilling == true || _isFinishedFilling == true) return;
                _isFilling = true;
                SingletonSO<AudioManager2>.I.PlayAmbience(SoundEvent.Ambience.Gameplay.BeerDispenser_Begin);
            });

            actionButton.OnKeyReleased.AddListener(() =>
            {
                // A release without a matching press does nothing; otherwise input is shut off
                // until InitializeMiniGameBeer turns it back on.
                if(_isFilling == false) return;
                _isFilling = false;
                _isFinishedFilling = true;
                actionButton.SetReceiveInput(false);
                SingletonSO<AudioManager2>.I.StopAmbience(SoundEvent.Ambience.Gameplay.BeerDispenser_Begin);
                SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.BeerDispenser_End);
            });
        }

        private void InitializeMiniGameBeer()
        {
            actionButton.SetReceiveInput(true);
            // The target band is centered on _target, e.g. target 0.6 and span 0.2 give a band of
            // 0.5..0.7.
            _target = UnityEngine.Random.Range(targetRange.x, targetRange.y);
            _targetSpan = UnityEngine.Random.Range(targetSpanRange.x, targetSpanRange.y);
            _targetMin = _target - _targetSpan / 2;
            _targetMax = _target + _targetSpan / 2;
            _foamRate = UnityEngine.Random.Range(foamRateRange.x, foamRateRange.y);
            _convertRate = UnityEngine.Random.Range(convertRateRange.x, convertRateRange.y);
            _convertSpeed = UnityEngine.Random.Range(convertSpeedRange.x, convertSpeedRange.y);
            _foam = 0;
            _fill = 0;
            _isFilling = false;
            _isFinishedFilling = false;
            // Redraws both the bars and the target band so that a restarted round shows its new
            // values straight away.
            UpdateFill();
            UpdateTarget();
        }

        protected override void Update()
        {
            base.Update();
            if(isRunning == false) return;

            // Foam is added only while the button is held, but conversion below runs every frame,
            // so foam keeps settling after release.
            if(_isFilling == true) DoFill();
            // Example: foamRate 0.5, convertSpeed 2 and deltaTime 0.02 give 0.02 foam removed;
            // with convertRate 0.5 the beer rises by 0.01.
            float amount = _foamRate * _convertSpeed * Time.deltaTime;
            // Capping the amount at the remaining foam makes _foam reach exactly 0, which CheckWin
            // depends on.
            if(amount > _foam) amount = _foam;
            
            float delta = amount * _convertRate;
            _foam -= amount;
            _fill += delta;

            CheckWin();
            UpdateFill();
        }

        private void UpdateFill()
        {
            var rectFill = imageFill;
            var rectFoam = imageFoam;
            var rectFoamBottom = imageFoamBottom;
            var rectFoamTop = imageFoamTop;
            var pivot = new Vector2(0.5f, 0);
            // The beer bar spans from the bottom up to _fill, and the foam spans from _fill to
            // _fill + _foam, both clamped into 0..1.
            var anchorMinY = Mathf.Clamp01(_fill);
            var anchorMaxY = Mathf.Clamp01(_fill + _foam);

            // Chained assignment: the bottom foam edge, the foam's lower anchor and the beer's
            // upper anchor all share the beer height; pivot only carries the x of 0.5.
            rectFoamBottom.anchorMin = rectFoamBottom.anchorMax = rectFoam.anchorMin = rectFill.anchorMax = pivot = new Vector2(pivot.x, anchorMinY); 
            // The foam's upper anchor and the top foam edge share the combined beer-plus-foam
            // height.
            rectFoamTop.anchorMin = rectFoam.anchorMax = rectFoamTop.anchorMax = pivot = new Vector2(pivot.x, anchorMaxY); 
        }

        private void UpdateTarget()
        {
            // Only the y of each anchor changes, taken from the band edges computed in
            // InitializeMiniGameBeer.
            rectMinMaxTarget.anchorMax = new Vector2(0.5f, _targetMin);
            rectMinMaxTarget.anchorMin = new Vector2(0.5f, _targetMax);
        }

        private void DoFill()
        {
            _foam += _foamRate * Time.deltaTime;
        }

        private void CheckWin()
        {
            if(isRunning == false) return;

            // 넘침
            if(_fill > 1)
            {
                DelayInvokeFailure(0.3f);
                return;
            }

            // 적절하게 채움
            else if(_isFinishedFilling == true && _foam == 0)
            {
                if(_targetMin <= _fill && _fill <= _targetMax)
                {
                    DelayInvokeSuccess(0, 0.3f);
                    return;
                }

                // A settled pour outside the band does not fail; the round restarts with new
                // random rates and a new target.
                InitializeMiniGameBeer();
            }
        }
    }
}
