// Story1: the first shift. Intro plays before the level, Setup when the shift starts, Outro after it.
// "@Command args" runs a console command and waits for it, "@!Command args" runs it without waiting,
// "Name: text" is said by that character (names starting with NPC use the NPC character), other
// lines are narration, and `word` is a word to type. Each choice holds one word to type.
=== Intro ===
@FadeOut 0
@!PlayBGM Playful
@Init Chef ChefLocation Right
@FadeIn 1
The sun rises over a small restaurant. #narration
Chef: Another day, another shift! #happy
@!Emote Chef Happy
@SetMainActor Chef
Chef: Ready to cook?
* [`Ready`]
    Chef: Then let's open the doors!
* [`Wait`]
    Chef: No time to wait, here come the customers!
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
Chef: Phew, what a shift! #tired
NPC_Guest: That was delicious. See you tomorrow!
@!Emote NPC_Guest Happy
@Wait 0.5
@FadeOut 1
-> END
