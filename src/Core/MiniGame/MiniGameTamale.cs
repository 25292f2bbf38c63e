/*
 * Makes the buttons work as an ordered sequence. Only the button whose index equals _step is live,
 * and each accepted press disables it, advances the tamale's sprite state and enables the next
 * button. The press on the last button raises success.
 */
using MB_Scripts;
using UnityEngine;

namespace Core.MiniGame
{
    public class MiniGameTamale : MiniGame
    {
        [SerializeField] private SpriteState tamale;
        [SerializeField] private ButtonKeyObject[] buttons;
            
        private int _step;
        
        protected override void Play()
        {
            base.Play();
            
            for (int i = 0; i < buttons.Length; i++)
            {
	            // Copied on each iteration so each listener keeps its own index rather than the
	            // shared loop variable.
	            int id = i;
                var button = buttons[i];
                button.OnKeyPressed.AddListener(() =>
                {
	                if (id != _step)
	                {
		                return;
	                }

	                button.SetReceiveInput(false);
	                _step++;
                    tamale.State = _step;

                    if (_step >= buttons.Length)
                    {
	                    DelayInvokeSuccess(0);
                	    return;
                    }
                    
                    buttons[_step].SetReceiveInput(true);
                });
	            button.SetReceiveInput(false);
            }
            tamale.State = _step;
            buttons[0].SetReceiveInput(true);
        }
    }
}
