// Story1 in French (see Story1_en.ink).
=== Intro ===
@FadeOut 0
@!PlayBGM Playful
@Init Chef ChefLocation Right
@FadeIn 1
Le soleil se lève sur un petit restaurant. #narration
Chef: Encore une journée de service ! #happy
@!Emote Chef Happy
@SetMainActor Chef
Chef: Prêt à cuisiner ?
* [`Prêt`]
    Chef: Alors ouvrons les portes !
* [`Attends`]
    Chef: Pas le temps d'attendre, voilà les clients !
- @UnsetMainActor
@FadeOut 1
-> END

=== Setup ===
@Init Chef ChefLocation Right
@!PlayBGM /Gameplay/RestaurantChinese
-> END

=== Outro ===
@!StopBGM
@Init Chef ChefLocation Right
@Init NPC_Guest Door Left
Chef: Ouf, quel service ! #tired
NPC_Guest: C'était délicieux. À demain !
@!Emote NPC_Guest Happy
@Wait 0.5
@FadeOut 1
-> END
