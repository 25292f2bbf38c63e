// Story2 in Chinese (see Story2_en.ink).
=== Intro ===
@FadeOut 0
@!PlayBGM Suspicious
@Init Chef ChefLocation Right
@Init NPC_Critic Door Left
@FadeIn 1
一位穿长大衣的陌生人走了进来。 #narration
NPC_Critic: 这就是大家都在说的那家餐厅。
@!Emote Chef Surprised
@SetMainActor Chef
Chef: 欢迎光临！一位吗？
* [`是/shi`]
    NPC_Critic: 是的。我会仔细看着你做的每一步。 #critic
* [`菜单/cai,dan`]
    NPC_Critic: 我已经看过了，看了两遍。 #critic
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
NPC_Critic: 快点上菜，我就写一篇好评。 #quest
-> END
= Q1
NPC_Critic: 相当不错。五颗星！ #quest
@!Emote NPC_Critic Happy
-> END

=== Outro ===
@!StopBGM
@Init Chef ChefLocation Right
@Init NPC_Critic Door Left
NPC_Critic: 汤很热，上菜很快。
Chef: 那么……几颗星？
NPC_Critic: 明天看报纸吧。
@Wait 0.5
@FadeOut 1
-> END
