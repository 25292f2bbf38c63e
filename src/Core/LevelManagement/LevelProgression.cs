/*
 * Holds an ordered list of levels for one level type and answers progress questions about it. Its
 * position among other progressions and its availability come from the levelProgressions object on
 * the GlobalRef singleton, and the UnlockAll flag overrides availability. Per-level questions
 * (first, last, next, current, finished and star sums) are worked out from list order and from
 * each Level's win and star values.
 */
namespace Core.LevelManagement
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [CreateAssetMenu(fileName = "New Level Progression", menuName = "Level Management/LevelProgression")]
    public class LevelProgression : ScriptableObject
    {
        public LevelType levelType;
        public List<Level> progressions;

        public int GetIndex()
        {
            return SingletonSO<GlobalRef>.I.levelProgressions.GetLevelProgressionIndex(this);
        }

        public bool IsFirstProgression()
        {
            return SingletonSO<GlobalRef>.I.levelProgressions.GetIsFirstLevelProgression(this);
        }

        public bool IsLastProgression()
        {
            return SingletonSO<GlobalRef>.I.levelProgressions.GetIsLastLevelProgression(this);
        }

        public Level GetLevel(int level)
        {
            return this.progressions[level];
        }

        /// <summary>
        /// IndexOf returns -1 for a level not in the list, and Max turns that into 0, so an unknown
        /// level reports the same index as the first one; GetCurrentLevelIndex keeps the -1
        /// instead.
        /// </summary>
        public int GetLevelIndex(Level level)
        {
            return Mathf.Max(0, this.progressions.IndexOf(level));
        }

        public bool GetIsFirstLevel(Level level)
        {
            if (this.progressions.Count <= 0)
            {
                return false;
            }

            return this.progressions[0] == level;
        }

        public bool GetIsLastLevel(Level level)
        {
            if (this.progressions.Count <= 0)
            {
                return false;
            }

            return this.progressions[this.progressions.Count - 1] == level;
        }

        /// <summary>
        /// Divides the clamped index by a fixed 9 rather than by the level count, so index 3 gives
        /// about 0.333 and index 9 gives 1; an unknown level gives 0.
        /// </summary>
        public float GetLevelPercentage(Level level)
        {
            return this.GetLevelIndex(level) / 9.0f;
        }

        public int GetLevelsCount()
        {
            return this.progressions.Count;
        }

        /// <summary>
        /// An unknown level gives index -1, so the first level is returned when the list is
        /// non-empty; after the last level, or on an empty list, the result is null.
        /// </summary>
        public Level GetNextLevel(Level level)
        {
            var currentIndex = this.GetCurrentLevelIndex(level);

            if (currentIndex + 1 >= this.progressions.Count)
            {
                return null;
            }

            return this.progressions[currentIndex + 1];
        }

        /// <summary>
        /// Returns the index just after the last level whose current best is winning, clamped to
        /// the final index. With five levels and wins at 0, 1 and 3 it gives 4, and a win at 4 also
        /// gives 4 because 5 is clamped. Later wins overwrite earlier ones, and no wins or an empty
        /// list give 0.
        /// </summary>
        public int GetCurrentLevel()
        {
            var current = 0;
            for (var i = 0; i < this.progressions.Count; i++)
            {
                var level = this.progressions[i];
                if (!level.IsCurrentBestWinning())
                {
                    continue;
                }

                current = Mathf.Clamp(i + 1, 0, this.progressions.Count - 1);
            }

            return current;
        }

        /// <summary>
        /// Every level must report a current best win, and an empty list counts as finished.
        /// </summary>
        public bool IsFinished()
        {
            for (var i = 0; i < this.progressions.Count; i++)
            {
                var level = this.progressions[i];
                if (!level.IsCurrentBestWinning())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Follows the same rule as IsFinished but checks IsBestWinning: it is true for an empty
        /// list and false as soon as one level lacks a best win.
        /// </summary>
        public bool IsAnyFinished()
        {
            for (var i = 0; i < this.progressions.Count; i++)
            {
                var level = this.progressions[i];
                if (!level.IsBestWinning())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// When UnlockAll is set, the lookup on levelProgressions is skipped.
        /// </summary>
        public bool IsAvailable()
        {
            return SingletonSO<GlobalRef>.I.UnlockAll.Value || SingletonSO<GlobalRef>.I.levelProgressions.IsAvailable(this);
        }

        public bool IsAnyAvailable()
        {
            return SingletonSO<GlobalRef>.I.UnlockAll.Value || SingletonSO<GlobalRef>.I.levelProgressions.IsAnyAvailable(this);
        }

        public int SumAllCurrentBestStarObtained()
        {
            return this.progressions.Sum(x => x.CurrentBestStarObtainedWithSideQuest);
        }

        public int SumAllBestStarObtained()
        {
            return this.progressions.Sum(x => x.BestStarObtainedWithSideQuest);
        }

        public int SumAllBestStarObtainedWithoutSideQuest()
        {
            return this.progressions.Sum(x => x.BestStarObtained);
        }

        /// <summary>
        /// Allows four stars per level whatever the level holds, so 10 levels give 40.
        /// </summary>
        public int SumAllStarTotal()
        {
            return this.progressions.Count * 4;
        }

        /// <summary>
        /// Returns -1 when the level is absent, which GetNextLevel relies on.
        /// </summary>
        public int GetCurrentLevelIndex(Level level)
        {
            return this.progressions.IndexOf(level);
        }
    }
}
