/*
 * Assigns random sprites to SpriteState children, either to every state at once after a sprite
 * list change, or to one state found by its child name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationSpriteStateController : MonoBehaviour
{
    public List<SpriteState> spriteStates = new List<SpriteState>();

    public void SetSprites (List<Sprite> sprites)
    {
        foreach (SpriteState state in spriteStates)
        {
            // Every state gets the same list reference and then picks its own random sprite from
            // it.
            state.sprites = sprites;
            state.SetRandom();
        }
    }

    public void ChangeToRandomSpriteByName(string spriteStateName)
    {
        // transform.Find looks among this object's children by name; a missing child or component
        // yields null, and the call then does nothing.
        var state = transform.Find(spriteStateName)?.GetComponent<SpriteState>();
        ChangeToRandomSprite(state);
    }

    public void ChangeToRandomSprite(SpriteState spriteState)
    {
        spriteState?.SetRandom();
    }
}
