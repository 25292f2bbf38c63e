// Story2: the critic's visit, with the side quest's lines. Intro, Setup and Outro as in Story1_en.ink;
// Quest.Q1_before is said when the quest starts and Quest.Q1 when it is done (StoryManager.PlayQuest).
=== Intro ===
@FadeOut 0
@!PlayBGM Suspicious
@Init Chef ChefLocation Right
@Init NPC_Critic Door Left
@FadeIn 1
A stranger in a long coat walks in. #narration
NPC_Critic: So this is the restaurant everyone talks about.
@!Emote Chef Surprised
@SetMainActor Chef
Chef: Welcome! Table for one?
* [`Yes`]
    NPC_Critic: Yes. And I will watch your every move. #critic
* [`Menu`]
    NPC_Critic: I have read it already. Twice. #critic
- @UnsetMainActor
@FadeOut 1
-> END

=== Setup ===
@Init Chef ChefLocation Right
@!PlayBGM /Gameplay/RestaurantJapanese
-> END

=== Quest ===
= Q1_before
@Init NPC_Critic Door Left
NPC_Critic: Serve my order quickly and I will write a good review. #quest
-> END
= Q1
NPC_Critic: Not bad at all. Five stars! #quest
@!Emote NPC_Critic Happy
-> END

=== Outro ===
@!StopBGM
@Init Chef ChefLocation Right
@Init NPC_Critic Door Left
NPC_Critic: Warm soup, quick service.
Chef: So... how many stars?
NPC_Critic: Read the paper tomorrow.
@Wait 0.5
@FadeOut 1
-> END
