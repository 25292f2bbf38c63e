// Story2 in Japanese (see Story2_en.ink).
=== Intro ===
@FadeOut 0
@!PlayBGM Suspicious
@Init Chef ChefLocation Right
@Init NPC_Critic Door Left
@FadeIn 1
長いコートの客が入ってきた。 #narration
NPC_Critic: ここがうわさのレストランか。
@!Emote Chef Surprised
@SetMainActor Chef
Chef: いらっしゃいませ！お一人様ですか？
* [`はい`]
    NPC_Critic: ああ。君の仕事をじっくり見せてもらうよ。 #critic
* [`メニュー`]
    NPC_Critic: もう読んだよ。二回ね。 #critic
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
NPC_Critic: 早く出してくれたら、いい記事を書こう。 #quest
-> END
= Q1
NPC_Critic: なかなかだ。星五つ！ #quest
@!Emote NPC_Critic Happy
-> END

=== Outro ===
@!StopBGM
@Init Chef ChefLocation Right
@Init NPC_Critic Door Left
NPC_Critic: 温かいスープに、早いサービス。
Chef: それで…星はいくつですか？
NPC_Critic: 明日の新聞を読みたまえ。
@Wait 0.5
@FadeOut 1
-> END
