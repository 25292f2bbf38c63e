// Story1 in Chinese (see Story1_en.ink).
=== Intro ===
@FadeOut 0
@!PlayBGM Playful
@Init Chef ChefLocation Right
@FadeIn 1
朝阳照在一家小餐馆上。 #narration
Chef: 新的一天，新的营业！ #happy
@!Emote Chef Happy
@SetMainActor Chef
Chef: 准备好做菜了吗？
* [`好/hao`]
    Chef: 那就开门吧！
* [`等等/deng,deng`]
    Chef: 没时间等了，客人来了！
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
Chef: 呼，今天真忙！ #tired
NPC_Guest: 太好吃了，明天见！
@!Emote NPC_Guest Happy
@Wait 0.5
@FadeOut 1
-> END
