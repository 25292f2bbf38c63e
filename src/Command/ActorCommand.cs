/*
 * Exposes actor staging actions as static commands. ConsoleMethod registers each one with the
 * in-game debug console, and Preserve keeps it from being stripped from Unity builds. Overloads
 * that take a name resolve the actor through GetCharacterSO and GetOrSpawn, then forward to the
 * overloads that take an Actor. Targeted moves come in two kinds: those without offsets hand the
 * Transform to the actor's world-space methods, and those with offsets convert the target to game
 * coordinates first and add the offset there. Variants that take a Facing place or move the actor
 * before turning it, so the facing applies at the destination.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Scripting;
using IngameDebugConsole;
using I2.Loc;

namespace Command
{
    /// <summary>
    /// Stateless helpers: every command acts on the Actor it is given or resolves, plus shared
    /// singletons such as GlobalRef, GameBalance and StoryManager.
    /// </summary>
    public static class ActorCommand
    {
        /// <summary>
        /// SetFace and Face turn this into the bool that SetFacing takes: Left becomes true and
        /// Right becomes false.
        /// </summary>
        public enum Facing
        {
            Right,
            Left
        }

        /// <summary>
        /// The result may be null, and the callers here guard it with the null-conditional
        /// operator.
        /// </summary>
        public static CharacterSO GetCharacterSO(string name)
        {
            return SingletonSO<GlobalRef>.I.GetCharacterByName(name);
        }

        public static Actor GetActor(string name)
        {
            // The same name is used to find the character data and to get or spawn its actor, so
            // an unknown name yields null without spawning anything.
            return GetCharacterSO(name)?.GetOrSpawn(name);
        }
        
        [ConsoleMethod("Init", "Init Actor Location")]
        [Preserve]
        public static void Init(string actorName, Transform position)
        {
            Init(GetActor(actorName), position);
        }
        
        [ConsoleMethod("Init", "Init Actor Location")]
        [Preserve]
        public static void Init(string actorName, Transform position, float offsetX, float offsetY)
        {
            Init(GetActor(actorName), position, offsetX, offsetY);
        }
        
        /// <summary>
        /// Activates the object before positioning it, so a single call both shows the actor and
        /// places it.
        /// </summary>
        public static void Init(Actor actor, Transform position)
        {
            actor.gameObject.SetActive(true);
            SetPos(actor, position);
        }
        
        /// <summary>
        /// The offsets are in game coordinates, because the SetPos overload that takes offsets adds
        /// them after WorldToGameCoordinate.
        /// </summary>
        public static void Init(Actor actor, Transform position, float offsetX, float offsetY)
        {
            actor.gameObject.SetActive(true);
            SetPos(actor, position, offsetX, offsetY);
        }
        
        [ConsoleMethod("Init", "Init Actor Location and Facing")]
        [Preserve]
        public static void Init(string actorName, Transform position, Facing facing)
        {
            Init(GetActor(actorName), position, facing);
        }
        
        [ConsoleMethod("Init", "Init Actor Location and Facing")]
        [Preserve]
        public static void Init(string actorName, Transform position, float offsetX, float offsetY, Facing facing)
        {
            Init(GetActor(actorName), position, offsetX, offsetY, facing);
        }
        
        public static void Init(Actor actor, Transform position, Facing facing)
        {
            // Position first, then facing. SetFace does not wait for the turn, so this returns
            // straight after starting it.
            Init(actor, position);
            SetFace(actor, facing);
        }
        
        public static void Init(Actor actor, Transform position, float offsetX, float offsetY, Facing facing)
        {
            Init(actor, position, offsetX, offsetY);
            SetFace(actor, facing);
        }
        
        [ConsoleMethod("SetMainActor", "Set Main Actor")]
        [Preserve]
        public static void SetMainActor(Actor actor)
        {
            // UnsetMainActor clears this same field by passing null.
            StoryManager.I.SetMainActor(actor);
        }
        
        [ConsoleMethod("UnsetMainActor", "Unset Main Actor")]
        [Preserve]
        public static void UnsetMainActor()
        {
            StoryManager.I.SetMainActor(null);
        }

        [ConsoleMethod("Emote", "Show Emoticon")]
        [Preserve]
        public static async UniTask Emote(Actor actor, string emoticonName)
        {
            // The emoticon is parented to the actor's head transform, so it moves along with the
            // head while it is shown.
            var emoticon = UnityEngine.Object.Instantiate(SingletonSO<GlobalRef>.I.EmoticonPrefab, actor.headPosition);
            emoticon.Setup(emoticonName);
            // Completes only once the emoticon object is destroyed, which Unity's overloaded ==
            // reports as null. The command therefore lasts as long as the emoticon decides to
            // stay.
            await UniTask.WaitUntil(() => emoticon == null);
        }

        /// <summary>
        /// Converts the localized string with ToString and takes the string path with the default
        /// duration.
        /// </summary>
        public static async UniTask<int> Say(Actor actor, LocalizedString dialogue) => await Say(actor, dialogue.ToString());
        
        [ConsoleMethod("Say", "Actor Say Something")]
        [Preserve]
        public static async UniTask<int> Say(Actor actor, string dialogue) => await Say(actor, dialogue, -1);

        public static async UniTask<int> Say(Actor actor, LocalizedString dialogue, float duration = -1) => await Say(actor, dialogue.ToString(), duration);
        
        [ConsoleMethod("Say", "Actor Say Something")]
        [Preserve]
        public static async UniTask<int> Say(Actor actor, string dialogue, float duration = -1)
        {
            // Records the speaker on StoryManager before the box is spawned.
            StoryManager.I.lastActor = actor;
            
            // prepare output word
            UniTaskCompletionSource<int> utcs = new UniTaskCompletionSource<int>();
            // The callback completes the completion source with whatever int the box reports.
            // TrySetResult ignores any later reports, so only the first one counts.
            var dialogueBox = DialogueBox.Spawn(actor.name, dialogue, actor.transform, i => utcs.TrySetResult(i));
            // Places the box in world space a fixed DialogueBoxHeightFromHead above the head
            // anchor, rather than at the actor's root.
            dialogueBox.transform.position = actor.headPosition.position + Vector3.up * DialogueBox.DialogueBoxHeightFromHead;

            // Stays -1 unless the box has actionable words, so timed or input-ended lines always
            // return -1.
            var result = -1;
            // Exactly one way to end is chosen. If actionable words exist, it waits for the
            // callback's value. Otherwise, a duration of 0 or less (including the default -1)
            // waits for player input. Any other value uses GameplayCommand.Wait. For example,
            // duration 2 with no actionable words calls Wait(2), closes the box, and returns -1.
            try
            {
                // wait for dialogue to end
                if (dialogueBox.actionableWords.Count > 0) result = await utcs.Task;
                else if (duration <= 0f) await GameplayCommand.WaitInput();
                else await GameplayCommand.Wait(duration);
            
                // Close is awaited inside the try, so the destroy in finally runs after closing
                // finishes, or at once if an earlier await throws or is cancelled.
                await dialogueBox.Close();
            } finally
            {
                // Unity's == treats an already destroyed box as null, so this destroys the box
                // only if it still exists.
                if (dialogueBox != null) GameObject.Destroy(dialogueBox.gameObject);
            }

            return result;
        }

        [ConsoleMethod("AimGun", "Aim Gun to target")]
        [Preserve]
        public static async UniTask AimGun(Actor actor, Transform target, float offsetX, float offsetY) =>
            await actor.AimGun(target, new(offsetX, offsetY));

        [ConsoleMethod("AimGun", "Aim Gun to target")]
        [Preserve]
        public static async UniTask AimGun(Actor actor, Transform target) => await actor.AimGun(target);
        
        [ConsoleMethod("HideGun", "Hide Gun")]
        [Preserve]
        public static async UniTask HideGun(Actor actor) => await actor.HideGun();

        [ConsoleMethod("SetState", "Set State of Actor")]
        [Preserve]
        public static void SetState(Actor actor, string state)
        {
            // Looks up the character by the actor's GameObject name; if no character matches,
            // nothing happens.
            GetCharacterSO(actor.name)?.SetState(actor, state);
        }

        [ConsoleMethod("SetSprite", "Set Sprite of Actor")]
        [Preserve]
        public static void SetSprite(Actor actor, Sprite sprite)
        {
            actor.SetSprite(sprite);
        }

        [ConsoleMethod("HandHold", "Set Actor to Hold Sprite")]
        [Preserve]
        public static void HandHold(Actor actor, string spriteName)
        {
            // Same lookup as the overload below, with a zero offset.
            HandHold(actor, spriteName, 0f, 0f);
        }

        [ConsoleMethod("HandHold", "Set Actor to Hold Sprite")]
        [Preserve]
        public static void HandHold(Actor actor, string spriteName, float offsetX, float offsetY)
        {
            // A prefab with the given name takes priority over a sprite with the same name. If
            // neither exists, the call does nothing.
            var prefab = SingletonSO<GlobalRef>.I.spriteLibrary.GetPrefab(spriteName);
            // Unity's bool conversion is false for both a null and a destroyed object.
            if (prefab)
            {
                HandHold(actor, prefab, offsetX, offsetY);
                return;
            }
            
            var sprite = SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(spriteName);
            if (sprite)
            {
                HandHold(actor, sprite, offsetX, offsetY);
                return;
            }
        }
        
        public static void HandHold(Actor actor, Sprite sprite)
        {
            actor.HandHold(sprite);
        }
        
        public static void HandHold(Actor actor, Sprite sprite, float offsetX, float offsetY)
        {
            actor.HandHold(sprite, offsetX, offsetY);
        }

        public static void HandHold(Actor actor, GameObject prefab)
        {
            actor.HandHold(prefab);
        }
        
        public static void HandHold(Actor actor, GameObject prefab, float offsetX, float offsetY)
        {
            actor.HandHold(prefab, offsetX, offsetY);
        }

        [ConsoleMethod("HandHide", "Set Actor to Hold nothig")]
        [Preserve]
        public static void HandHide(Actor actor)
        {
            actor.HandHide();
        }
        
        [ConsoleMethod("SetFace", "Set Actor Facing Left or Right")]
        [Preserve]
        public static void SetFace(Actor actor, Facing facing)
        {
            // Starts the turn without waiting for it (Forget), so the command returns at once.
            // Face is the awaited, animated version.
            actor.SetFacing(facing == Facing.Left).Forget();
        }
        
        [ConsoleMethod("SetFaceTo", "Set Actor Facing To Transform")]
        [Preserve]
        public static void SetFaceTo(Actor actor, Transform target)
        {
            // Passes the signed x distance to the target. For example, an actor at x = 2 and a
            // target at x = 5 give 3, so the actor faces right toward the target. Only x matters.
            actor.SetFacing(target.position.x - actor.transform.position.x).Forget();
        }
        
        [ConsoleMethod("SetFaceAway", "Set Actor Facing Away From Transform")]
        [Preserve]
        public static void SetFaceAway(Actor actor, Transform target)
        {
            // The operands are swapped compared with SetFaceTo, so the sign flips and the actor
            // turns its back to the target.
            actor.SetFacing(actor.transform.position.x - target.position.x).Forget();
        }

        [ConsoleMethod("Face", "Animate Actor Facing Left or Right")]
        [Preserve]
        public static async UniTask Face(Actor actor, Facing facing)
        {
            // The extra true argument requests the animated turn, and this command waits until it
            // finishes.
            await actor.SetFacing(facing == Facing.Left, true);
        }
        
        [ConsoleMethod("FaceTo", "Animate Actor Facing To Transform")]
        [Preserve]
        public static async UniTask FaceTo(Actor actor, Transform target)
        {
            await actor.SetFacing(target.position.x - actor.transform.position.x, true);
        }
        
        [ConsoleMethod("FaceAway", "Animate Actor Facing Away From Transform")]
        [Preserve]
        public static async UniTask FaceAway(Actor actor, Transform target)
        {
            await actor.SetFacing(actor.transform.position.x - target.position.x, true);
        }

        [ConsoleMethod("Lean", "Rotate Actor to lying")]
        [Preserve]
        public static async UniTask Lean(Actor actor, float amount)
        {
            // Uses a default duration of 0.2.
            await actor.Lean(amount , 0.2f);
        }
        
        [ConsoleMethod("Lean", "Rotate Actor to lying")]
        [Preserve]
        public static async UniTask Lean(Actor actor, float amount, float duration)
        {
            await actor.Lean(amount, duration);
        }

        [ConsoleMethod("Shake", "Shake Actor")]
        [Preserve]
        public static async UniTask Shake(Actor actor, int count)
        {
            // Uses a default amount of 0.1 and a default duration of 0.2.
            await actor.Shake(count, 0.1f, 0.2f);
        }
        
        [ConsoleMethod("Shake", "Shake Actor")]
        [Preserve]
        public static async UniTask Shake(Actor actor, int count, float amount)
        {
            await actor.Shake(count, amount, 0.2f);
        }

        [ConsoleMethod("Shake", "Shake Actor")]
        [Preserve]
        public static async UniTask Shake(Actor actor, int count, float amount, float duration)
        {
            await actor.Shake(count, amount, duration);
        }

        [ConsoleMethod("SetPos", "Set Actor Position")]
        [Preserve]
        public static void SetPos(Actor actor, Transform position, Facing facing)
        {
            // The facing is applied without waiting, after the position is set.
            SetPos(actor, position);
            SetFace(actor, facing);
        }
        
        [ConsoleMethod("SetPos", "Set Actor Position")]
        [Preserve]
        public static void SetPos(Actor actor, Transform position)
        {
            // Without offsets, the Transform goes straight to SetToWorld and no coordinate
            // conversion happens here.
            actor.SetToWorld(position);
        }
        
        [ConsoleMethod("SetPos", "Set Actor Position")]
        [Preserve]
        public static void SetPos(Actor actor, Transform target, float offsetX, float offsetY, Facing facing)
        {
            SetPos(actor, target, offsetX, offsetY);
            SetFace(actor, facing);
        }
        
        [ConsoleMethod("SetPos", "Set Actor Position")]
        [Preserve]
        public static void SetPos(Actor actor, Transform target, float offsetX, float offsetY)
        {
            // Converts the target's world position to game coordinates, then adds the offset. For
            // example, a target at game (3, 1, 0) with offsets 0.5 and -1 puts the actor at (3.5,
            // 0, 0). The z value is never offset.
            var position = CustomCoordinate.WorldToGameCoordinate(target.position) + new Vector3(offsetX, offsetY, 0);
            actor.SetTo(position);
        }

        [ConsoleMethod("SetSpeed", "Set Actor Speed")]
        [Preserve]
        public static void SetSpeed(Actor actor, float speed)
        {
            // The raw number is wrapped in a NumberModifier and mapped through GameBalance, so
            // walkSpeed receives the balanced value rather than the raw speed.
            actor.walkSpeed = SingletonSO<GameBalance>.I.GetWalkSpeed(new NumberModifier(speed));
        }
        
        [ConsoleMethod("ResetSpeed", "Reset Actor Speed")]
        [Preserve]
        public static void ResetSpeed(string actorName)
        {
            // Resolving by name can spawn the actor through GetOrSpawn before its speed is
            // restored.
            var actor = GetActor(actorName);
            var characterSO = GetCharacterSO(actorName);
            // Returns silently if either the actor or the character data is missing. Otherwise it
            // restores the WalkSpeed stored in the character data.
            if (actor == null || characterSO == null) return;
            actor.walkSpeed = characterSO.WalkSpeed;
        }
        
        [ConsoleMethod("Move", "Move Actor to Target")]
        [Preserve]
        public static async UniTask Move(Actor actor, Transform target, Facing facing)
        {
            // The animated turn starts only after the walk has completed.
            await Move(actor, target);
            await Face(actor, facing);
        }

        [ConsoleMethod("Move", "Move Actor to Target")]
        [Preserve]
        public static async UniTask Move(Actor actor, Transform target)
        {
            // Moonwalk and Strafe repeat this same set of overloads and differ only in the
            // WalkType they pass.
            await actor.GoToWorld(target, walkType:WalkType.Normal);
        }

        [ConsoleMethod("Move", "Move Actor to Target")]
        [Preserve]
        public static async UniTask Move(Actor actor, Transform target, float offsetX, float offsetY, Facing facing)
        {
            await Move(actor, target, offsetX, offsetY);
            await Face(actor, facing);
        }
        
        [ConsoleMethod("Move", "Move Actor to Target")]
        [Preserve]
        public static async UniTask Move(Actor actor, Transform target, float offsetX, float offsetY)
        {
            // Same game-coordinate offset rule as SetPos, but the actor walks there instead of
            // snapping to it.
            var position = CustomCoordinate.WorldToGameCoordinate(target.position) + new Vector3(offsetX, offsetY, 0);
            await actor.GoTo(position, walkType: WalkType.Normal);
        }
        
        [ConsoleMethod("MoveSelf", "Move Actor to Offset")]
        [Preserve]
        public static async UniTask MoveSelf(Actor actor, float offsetX, float offsetY, Facing facing)
        {
            await MoveSelf(actor, offsetX, offsetY);
            await Face(actor, facing);
        }
        
        [ConsoleMethod("MoveSelf", "Move Actor to Offset")]
        [Preserve]
        public static async UniTask MoveSelf(Actor actor, float offsetX, float offsetY)
        {
            // Relative to the actor itself: the offset is added to its current game-coordinate
            // position. For example, an actor at (1, 0, 0) with offsets 2 and 0 walks to (3, 0,
            // 0).
            var position = CustomCoordinate.WorldToGameCoordinate(actor.transform.position) + new Vector3(offsetX, offsetY, 0);
            await actor.GoTo(position, walkType: WalkType.Normal);
        }



        [ConsoleMethod("Moonwalk", "Moonwalk Actor to Target")]
        [Preserve]
        public static async UniTask Moonwalk(Actor actor, Transform target, Facing facing)
        {
            await Moonwalk(actor, target);
            await Face(actor, facing);
        }

        [ConsoleMethod("Moonwalk", "Moonwalk Actor to Target")]
        [Preserve]
        public static async UniTask Moonwalk(Actor actor, Transform target)
        {
            // Takes the world-space path with no offset and only changes the walk style.
            await actor.GoToWorld(target, walkType:WalkType.Moonwalk);
        }

        [ConsoleMethod("Moonwalk", "Moonwalk Actor to Target")]
        [Preserve]
        public static async UniTask Moonwalk(Actor actor, Transform target, float offsetX, float offsetY, Facing facing)
        {
            await Moonwalk(actor, target, offsetX, offsetY);
            await Face(actor, facing);
        }
        
        [ConsoleMethod("Moonwalk", "Moonwalk Actor to Target")]
        [Preserve]
        public static async UniTask Moonwalk(Actor actor, Transform target, float offsetX, float offsetY)
        {
            var position = CustomCoordinate.WorldToGameCoordinate(target.position) + new Vector3(offsetX, offsetY, 0);
            // Differs from Move only in walkType.
            await actor.GoTo(position, walkType: WalkType.Moonwalk);
        }
        
        [ConsoleMethod("MoonwalkSelf", "Moonwalk Actor to Offset")]
        [Preserve]
        public static async UniTask MoonwalkSelf(Actor actor, float offsetX, float offsetY, Facing facing)
        {
            await MoonwalkSelf(actor, offsetX, offsetY);
            await Face(actor, facing);
        }
        
        [ConsoleMethod("MoonwalkSelf", "Moonwalk Actor to Offset")]
        [Preserve]
        public static async UniTask MoonwalkSelf(Actor actor, float offsetX, float offsetY)
        {
            // Uses the same self-relative offset calculation as MoveSelf.
            var position = CustomCoordinate.WorldToGameCoordinate(actor.transform.position) + new Vector3(offsetX, offsetY, 0);
            await actor.GoTo(position, walkType: WalkType.Moonwalk);
        }



        [ConsoleMethod("Strafe", "Strafe Actor to Target")]
        [Preserve]
        public static async UniTask Strafe(Actor actor, Transform target, Facing facing)
        {
            await Strafe(actor, target);
            await Face(actor, facing);
        }

        [ConsoleMethod("Strafe", "Strafe Actor to Target")]
        [Preserve]
        public static async UniTask Strafe(Actor actor, Transform target)
        {
            // Takes the world-space path with the Strafe walk style.
            await actor.GoToWorld(target, walkType:WalkType.Strafe);
        }

        [ConsoleMethod("Strafe", "Strafe Actor to Target")]
        [Preserve]
        public static async UniTask Strafe(Actor actor, Transform target, float offsetX, float offsetY, Facing facing)
        {
            await Strafe(actor, target, offsetX, offsetY);
            await Face(actor, facing);
        }
        
        [ConsoleMethod("Strafe", "Strafe Actor to Target")]
        [Preserve]
        public static async UniTask Strafe(Actor actor, Transform target, float offsetX, float offsetY)
        {
            var position = CustomCoordinate.WorldToGameCoordinate(target.position) + new Vector3(offsetX, offsetY, 0);
            await actor.GoTo(position, walkType: WalkType.Strafe);
        }
        
        [ConsoleMethod("StrafeSelf", "Strafe Actor to Offset")]
        [Preserve]
        public static async UniTask StrafeSelf(Actor actor, float offsetX, float offsetY, Facing facing)
        {
            await StrafeSelf(actor, offsetX, offsetY);
            await Face(actor, facing);
        }
        
        [ConsoleMethod("StrafeSelf", "Strafe Actor to Offset")]
        [Preserve]
        public static async UniTask StrafeSelf(Actor actor, float offsetX, float offsetY)
        {
            var position = CustomCoordinate.WorldToGameCoordinate(actor.transform.position) + new Vector3(offsetX, offsetY, 0);
            // Uses the same self-relative offset calculation as MoveSelf, with the Strafe walk
            // style.
            await actor.GoTo(position, walkType: WalkType.Strafe);
        }
        
        [ConsoleMethod("StrafeDirectSelf", "Strafe Direct Actor to Offset")]
        [Preserve]
        public static async UniTask StrafeDirectSelf(Actor actor, float offsetX, float offsetY)
        {
            var position = CustomCoordinate.WorldToGameCoordinate(actor.transform.position) + new Vector3(offsetX, offsetY, 0);
            // Uses GoToDirect instead of GoTo, which is the only call to that method in this
            // class.
            await actor.GoToDirect(position, walkType: WalkType.Strafe);
        }
    }
}
