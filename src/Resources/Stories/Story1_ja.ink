// Story1 in Japanese (see Story1_en.ink).
=== Intro ===
@FadeOut 0
@!PlayBGM Playful
@Init Chef ChefLocation Right
@FadeIn 1
小さなレストランに朝日がのぼる。 #narration
Chef: 今日も一日、がんばろう！ #happy
@!Emote Chef Happy
@SetMainActor Chef
Chef: 料理の準備はいい？
* [`はい`]
    Chef: じゃあ、お店を開けよう！
* [`まだ`]
    Chef: 待つ時間はないよ、お客さんが来た！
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
Chef: ふう、大変な一日だった！ #tired
NPC_Guest: とてもおいしかった。また明日ね！
@!Emote NPC_Guest Happy
@Wait 0.5
@FadeOut 1
-> END
