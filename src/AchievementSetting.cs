/*
 * Declares two enums, one naming achievements and one naming stats. Neither assigns explicit
 * values, so each member's number is its declaration position, starting at zero.
 */
using Steamworks;
using UnityEngine;

public enum Achievement
{
	FirstPerfect,
	PerfectAccuracy,
	CompleteChapter1,
	CompleteChapter2,
	CompleteChapter3,
	CompleteChapter4,
	CompleteChapter5,
	CompleteChapter6,
	FullStarChapter1,
	FullStarChapter2,
	FullStarChapter3,
	FullStarChapter4,
	FullStarChapter5,
	FullStarChapter6,
	RatExterminator1,
	FirstUpgrade,
	CompleteUpgrade,
	AllStarsAchieve,
	AllStarsHardAchieve,
	EndlessReach,
	NoDiscrimination,
	PeopleFavorite,
	GourmetChef,
	ALaCarte,
	TypingGame,
	MeanChef,
	CompleteSideQuest,
	AfterHours,
	Pizzaiolo,
	NoodlingAround,
	TacoEmpire,
	DonburiDynasty,
	GrillMaster,
	InstantNoodle
}

/// <summary>
/// Inserting or reordering members here changes the numeric value of every member after the change.
/// </summary>
public enum SteamStats
{
	StarChapter1,
	StarChapter2,
	StarChapter3,
	StarChapter4,
	StarChapter5,
	StarChapter6,
	AllStars,
	AllStarsHard,
	RatKilled,
	DishCooked,
	WordTyped,
	PizzaServed,
	NoodleServed,
	TacoServed,
	DonburiServed,
	BBQServed,
	IndomieServed,
	SideQuest
}
